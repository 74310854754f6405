using System;
using Radiant.Core.Actions;

namespace Radiant.Core.ActionTree
{
    /// <summary>
    ///  <c>AActionTreeNode</c> class: Parent to extend it's child. The AActionTreeNode shares the functionality of the
    /// IActionTreeNode allowing the child to utilize its functionality.
    /// </summary>
    /// <typeparam name="TState"> Must implement the IGameState interface </typeparam>
    /// <typeparam name="TAction"> Extends the TActionRoot</typeparam>
    /// <typeparam name="TActionRoot"> Top level type that is of Iaction </typeparam>
    public abstract class AActionTreeNode<TState, TAction, TActionRoot> :

        IActionTreeNode<TState, TActionRoot>
        where TState       : IGameState
        where TAction      : TActionRoot
        where TActionRoot  : IAction<TState>
    {
        /// <summary>
        /// Depth beyond which a node returns the state unchanged.
        /// </summary>
        protected const int MAX_DEPTH      = 30;

        /// <value>Property <c>Action variable</c> holds the variable of the action.</value>
        public TAction Action { get; private set; }        
        /// <summary>
        /// Null until SetCallBackRecursive runs. Nodes invoke it with ?. so an unhooked tree runs
        /// without recording.
        /// </summary>
        internal OnPerform<TState, TActionRoot> OnPerform { get; private set; }
        /// <summary>
        /// This works because TAction derives from TActionRoot.
        /// </summary>
        TActionRoot IActionTreeNode<TState, TActionRoot>.Action {
            get { return Action; }
        }
        public abstract int Size { get; }
        public abstract TState Perform(TState gameState, int depth, ContinueChecker<TState> continueCallback);

        protected AActionTreeNode(TAction action) {
            // Every node must carry an action, so null is rejected here.
            if (action == null)
                throw new ArgumentNullException ("action");
            Action = action;
        }

        public TState Perform(TState gameState) {            
            // Entry point that starts at depth 0 with a continuation check that always allows
            // going on.
            return Perform(gameState, 0, (_) => {return true;});
        }

        public virtual void SetCallBackRecursive(OnPerform<TState, TActionRoot> onPerform) {
            OnPerform = onPerform;
        }
    }
}
