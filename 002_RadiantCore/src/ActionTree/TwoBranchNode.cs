using Radiant.Core.Actions;
using System;

namespace Radiant.Core.ActionTree
{
    /// <summary>
    ///  <c>TwoBranchNode</c> class: A parent to extend it's child.
    /// </summary>
    /// <typeparam name="TState"> Must implement the IGameState interface </typeparam>
    /// <typeparam name="TAction"> Extends the TActionRoot</typeparam>
    /// <typeparam name="TActionRoot"> Top level type that is of Iaction </typeparam>
    public abstract class TwoBranchNode<TState, TAction, TActionRoot> :

        AActionTreeNode<TState, TAction, TActionRoot>,
        ITwoBranchNode<TState, TActionRoot>
        where TState       : IGameState
        where TAction      : TActionRoot
        where TActionRoot  : IAction<TState>
    {
        /// <value>Property InsideBranch variable actual grab InsideBranch variable.</value>
        public IActionTreeNode<TState, TActionRoot> InsideBranch  { get; private set; }
        /// <value>Property OutsideBranch variable actual grab OutsideBranch variable.</value>
        public IActionTreeNode<TState, TActionRoot> OutsideBranch { get; private set; }

        /// <summary>
        /// Either branch may be null, and Size, SetCallBackRecursive and the subclasses' Perform
        /// skip a null branch. Branches cannot be replaced after construction.
        /// </summary>
        protected TwoBranchNode(
            TAction action,
            IActionTreeNode<TState, TActionRoot> insideBranch,
            IActionTreeNode<TState, TActionRoot> outsideBranch )

            : base(action)
        {
            InsideBranch  = insideBranch;
            OutsideBranch = outsideBranch;
        }

        /// <value>Property <c>Size</c> is abstracted to perform the size operation on the two branch nodes of the Action Tree.</value>
        public override int Size {
            // Counts this node plus both subtrees: with two branches of size 1 each, the result is
            // 3.
            get { return 1 + (InsideBranch == null ? 0 : InsideBranch.Size) + (OutsideBranch == null ? 0 : OutsideBranch.Size); }
        }

        /// <summary>
        ///  <c>SetCallBack</c> Recursively sets the call back for every node until the very end of the tree.
        /// </summary>
        public override void SetCallBackRecursive(OnPerform<TState, TActionRoot> onPerform) {
            // Sets this node's own callback first, then walks both subtrees so every reachable
            // node reports to the same callback.
            base.SetCallBackRecursive(onPerform);
            if (InsideBranch != null)
                InsideBranch.SetCallBackRecursive(onPerform);
            if (OutsideBranch != null)
                OutsideBranch.SetCallBackRecursive(onPerform);
        }
    }
}
