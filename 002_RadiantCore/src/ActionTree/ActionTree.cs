using System;
using Radiant.Core.Actions;
using System.Collections.Generic;
using System.Linq;

namespace Radiant.Core.ActionTree
{
    /// <summary>
    ///  <c>ActionTree</c> class: Lowest level of the action tree system. Holds the root node in the Action Tree
    /// and contains methods that modify it.
    /// </summary>
    /// <typeparam name="TState"> Must implement the IGameState interface </typeparam>
    /// <typeparam name="TActionRoot"> Top level type that is of Iaction </typeparam>
    public class ActionTree<TState, TActionRoot> where TState : IGameState where TActionRoot : IAction<TState>
    {
        /// <summary>
        /// Class StateActionPair: This saves the opject when something on the tree is performed.
        /// </summary>
        public class StateActionPair
        {
            /// <summary>
            /// Holds the state passed to the callback as the step begins, before the node's
            /// branches run.
            /// </summary>
            public TState      GameBoard { get; set; }
            public TActionRoot Action    { get; set; }
        }

        /// <value>Property <c>Root</c> holds the root node for the tree.</value>
        public IActionTreeNode<TState, TActionRoot> Root { get; set; }

        /// <value>Property <c>Size</c> Holds the total size of the action tree.</value>
        public int Size {
            get { return Root == null ? 0 : Root.Size; }
        }

        public ActionTree(IActionTreeNode<TState, TActionRoot> root) {
            Root = root;
        }

        /// <summary>
        ///  <c>Perform</c> method: Performs the entire action tree passing in current state of the game grid
        /// and updating it as the actions are performed.
        /// </summary>
        ///  <param>Holds the tile types and objects for each tile.</param>
        public IEnumerable<StateActionPair> Perform(TState gameState) {
            if (Root != null) {
                List<StateActionPair> pairs = new List<StateActionPair>();
                // Each call installs a fresh callback on every node, replacing any earlier one, so
                // pairs only holds this run's steps.
                Root.SetCallBackRecursive((gs, action) => {
                    pairs.Add(new StateActionPair() { GameBoard = gs, Action = action});
                    // The 1001st recorded step throws, and the pairs kept so far, including that
                    // one, are returned.
                    if (pairs.Count > 1000)
                        throw new InvalidOperationException("Endless loop detected.");
                });

                // Any InvalidOperationException from the run ends it the same way. The final state
                // is not returned; only the recorded steps are.
                try{
                    Root.Perform(gameState);
                } catch (InvalidOperationException) {
                    return pairs;
                }
                return pairs;
            }

            return Enumerable.Empty<StateActionPair>();
        }

        public string DisplayActionTree () {
            return "Code:\r\n{\r\n" + DisplayTreeNode (Root, 4) + "\r\n}";
        }

        /// <summary>
        /// The base versions return empty text, and subclasses supply the formatting.
        /// </summary>
        protected virtual string DisplayTreeNode(IActionTreeNode<TState, TActionRoot> node, int indent) {
            return "";
        }

        public string DisplayCompactActionTree() {
            return DisplayCompactActionTree(Root);
        }

        protected virtual string DisplayCompactActionTree(IActionTreeNode<TState, TActionRoot> node) {
            return "";
        }
    }
}
