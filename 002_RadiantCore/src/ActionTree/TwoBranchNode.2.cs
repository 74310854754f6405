using System;
using Radiant.Core.Actions;

namespace Radiant.Core.ActionTree
{
    public abstract class TwoBranchNode<TState, TAction, TActionRoot> :
    AActionTreeNode<TState, TAction, TActionRoot>, ITwoBranchNode<TState, TActionRoot>
      where TState : IGameState
      where TAction : TActionRoot
      where TActionRoot : IAction<TState>
    {
        protected TwoBranchNode(TAction action, 
            IActionTreeNode<TState, TActionRoot> insideBranch,
            IActionTreeNode<TState, TActionRoot> outsideBranch)
            : base(action)
        {
            // At least one branch must be given; one of them alone may be null.
            if(insideBranch == null && outsideBranch == null) throw new ArgumentNullException();
            InsideBranch = insideBranch;
            OutsideBranch = outsideBranch;
        }

        public IActionTreeNode<TState, TActionRoot> InsideBranch
        {
            get;
            private set;
        }

        public IActionTreeNode<TState, TActionRoot> OutsideBranch
        {
            get;
            private set;
        }

        public override int Size
        {
            get
            {
                // Counts this node plus both branches, skipping null ones, e.g. 1 + 2 + 3 = 6.
                return 1 + (InsideBranch == null ? 0 : InsideBranch.Size) + (OutsideBranch == null ? 0 : OutsideBranch.Size);
            }
        }

        public override void SetCallBackRecursive(OnPerform<TState, TActionRoot> onPerform)
        {
            // Sets this node's handler first, then each branch that exists, so the whole subtree
            // shares one handler.
            base.SetCallBackRecursive(onPerform);

            if (InsideBranch != null)
                InsideBranch.SetCallBackRecursive(onPerform);

            if (OutsideBranch != null)
                OutsideBranch.SetCallBackRecursive(onPerform);
        }
    }
}
