using System;
using Radiant.Core;

namespace Radiant.Core.Conditon
{  
    /// <summary>
    /// A means of representing conditionals as a monadic expwhih is a background design principal.
    /// </summary>
    /// <typeparam name="TState">The type of game board it will check against.</typeparam>
    public abstract class AConditional<TState> where TState : IGameState 
    {
        /// <summary>
        /// Name and code text are set once, and the subclasses build them from their operands at
        /// construction.
        /// </summary>
        private readonly string _name;
        private readonly string _codeRepresentation;

        /// <summary>
        /// The bread and butter of this class object and hierarchy.
        /// </summary>
        /// <param name="gameState">The current state of the game.</param>
        /// <returns>if this condition passes or not.</returns>
        public abstract bool CheckCondition(TState gameState);        

        protected AConditional(string name, string codeRepresentation)
        {
            _name = name;
            _codeRepresentation = codeRepresentation;
        }

        public string Name {
            get { return _name; }
        }

        public string CodeRepresentation {
            get { return _codeRepresentation; }
        }

        /// <summary>
        /// For an and-condition over a and b this gives "&amp;&amp; (a &amp;&amp; b)".
        /// </summary>
        public override string ToString() {
            return String.Format ("{0} {1}", Name, CodeRepresentation);
        }
    }

    /// <summary>
    /// Returns the opposite result from the negatedCondition.
    /// </summary>
    /// <typeparam name="TState"></typeparam>
    public class NegateCondition<TState> : AConditional<TState> where TState : IGameState 
    {           
        public AConditional<TState> NegatedConditon { get; set; }

        /// <summary>
        /// Reads the operand's CodeRepresentation, so a null operand throws here. The text is not
        /// rebuilt if NegatedConditon is replaced later.
        /// </summary>
        public NegateCondition(AConditional<TState> negatedConditon) :
            base("!", String.Format("!({0})", negatedConditon.CodeRepresentation))
        {
            NegatedConditon = negatedConditon;
        }

        public override bool CheckCondition(TState gameState)
        {
            return !(NegatedConditon.CheckCondition(gameState));
        }
    }

    /// <summary>
    /// If either condition passes, it will return true.
    /// </summary>
    /// <typeparam name="TState"></typeparam>
    public class OrCondition<TState> : ALocgicalOperationConditonal<TState> where TState : IGameState 
    {
        /// <summary>
        /// The code text is built from both sides here; later changes to LeftSide or RightSide do
        /// not update it.
        /// </summary>
        public OrCondition(AConditional<TState> leftSide, AConditional<TState> rightSide) :
            base(leftSide, rightSide, "||", String.Format("({0} || {1})", leftSide.CodeRepresentation, rightSide.CodeRepresentation))
        {
        }

        public override bool CheckCondition(TState gameState)
        {
            // Short-circuits, so the right side is not checked when the left passes.
            return LeftSide.CheckCondition(gameState) || RightSide.CheckCondition(gameState);
        }
    }

    public class AndCondition<TState> : ALocgicalOperationConditonal<TState> where TState : IGameState 
    {
        public AndCondition(AConditional<TState> leftSide, AConditional<TState> rightSide) :
            base(leftSide, rightSide, "&&", String.Format("({0} && {1})", leftSide.CodeRepresentation, rightSide.CodeRepresentation))            
        {
        }

        public override bool CheckCondition(TState gameState)
        {
            // Short-circuits, so the right side is not checked when the left fails.
            return LeftSide.CheckCondition(gameState) && RightSide.CheckCondition(gameState);
        }
    }

    /// <summary>
    /// Holds the two operands; both subclasses evaluate left before right.
    /// </summary>
    public abstract class ALocgicalOperationConditonal<TState> : AConditional<TState> where TState : IGameState 
    {
        protected ALocgicalOperationConditonal(AConditional<TState> leftSide, AConditional<TState> rightSide, string name, string codeRepresentation) :
            base(name, codeRepresentation)
        {
            LeftSide = leftSide;
            RightSide = rightSide;
        }


        public AConditional<TState> LeftSide { get; set; }
        public AConditional<TState> RightSide { get; set; }
    }
}
