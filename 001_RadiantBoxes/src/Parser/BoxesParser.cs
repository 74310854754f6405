/*
 * Parses the compact text form of a Boxes program into an action tree by recursive descent. The
 * text is split into tokens, which are words and single non-space characters. ParseSequence walks
 * the tokens with one shared position. Each statement takes the statements after it as its next
 * node. Each block (if, RepeatUntil, RepeatTimes) takes an inside body and an outside
 * continuation. Unreadable input becomes a FormatException; TryParseTree reports it as false and
 * ParseTree returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using Radiant.Core.ActionTree;

namespace Radiant.Boxes.Parser
{
    /// <summary>
    /// Reads the text BoxesActionTree.DisplayCompactActionTree writes, e.g.
    /// "Right RepeatUntil(OnRedTile){Forward if(OnBlueTile){Left}Forward}Backward".
    /// </summary>
    public static class BoxesParser
    {
        /// <summary>
        /// Splits "RepeatTimes(3){Left}" into "RepeatTimes", "(", "3", ")", "{", "Left", "}";
        /// whitespace only separates tokens.
        /// </summary>
        private static readonly Regex s_tokenMatcher = new Regex(@"\w+|\S");

        /// <returns>The program's root node; null for empty or unreadable text.</returns>
        public static IActionTreeNode<BoxesGameBoard, ABoxesAction> ParseTree(string code)
        {
            IActionTreeNode<BoxesGameBoard, ABoxesAction> root;
            // The success flag is dropped; root is already null for every failure.
            TryParseTree(code, out root);
            return root;
        }

        public static bool TryParseTree(string code, out IActionTreeNode<BoxesGameBoard, ABoxesAction> root)
        {
            // Set first so the out value is null on every early return.
            root = null;
            if (string.IsNullOrEmpty(code)) return false;

            var tokens = s_tokenMatcher.Matches(code).Cast<Match>().Select(m => m.Value).ToList();
            int pos = 0;
            try
            {
                root = ParseSequence(tokens, ref pos);
            }
            catch (FormatException)
            {
                // root is still null here, because the throwing assignment never completed.
                return false;
            }
            // A stray "}" stops the sequence before the end of the text.
            if (pos < tokens.Count) root = null;
            return root != null;
        }

        /// <summary>
        /// Reads statements up to the end or a "}"; each one's following statements become its
        /// next node, or a block's outside branch.
        /// </summary>
        private static IActionTreeNode<BoxesGameBoard, ABoxesAction> ParseSequence(List<string> tokens, ref int pos)
        {
            // A "}" is left unconsumed so the enclosing block's Expect can take it.
            if (pos == tokens.Count || tokens[pos] == "}") return null;

            string word = tokens[pos++];
            switch (word)
            {
                case "Forward":
                case "Left":
                case "Right":
                case "Backward":
                    var move = (ActionType) Enum.Parse(typeof(ActionType), word);
                    // The rest of the sequence is parsed first and becomes this move's next node,
                    // so "Left Forward" gives Left pointing to Forward.
                    return ActionFactory.MakeSimpleNode(move, ParseSequence(tokens, ref pos));
                case "if":
                case "RepeatUntil":
                case "RepeatTimes":
                    // Block words share the header and body parsing below.
                    break;
                default:
                    throw new FormatException("Unknown word: " + word);
            }

            Expect(tokens, ref pos, "(");
            // Any token is taken as the argument; it is checked only after the body has been read.
            string argument = Expect(tokens, ref pos, null);
            Expect(tokens, ref pos, ")");
            Expect(tokens, ref pos, "{");
            var inside = ParseSequence(tokens, ref pos);
            Expect(tokens, ref pos, "}");
            // For "if(OnBlueTile){Left}Forward", inside is the Left node and outside is the
            // Forward node.
            var outside = ParseSequence(tokens, ref pos);

            if (word == "RepeatTimes")
            {
                int count;
                // A count of "-2" never gets here: it splits into "-" and "2", so the ")" check
                // fails first.
                if (!int.TryParse(argument, out count)) throw new FormatException("Not a count: " + argument);
                return ActionFactory.MakeRepeatTimesNode(count, inside, outside);
            }

            // IsDefined matches exact names only, so a numeric string such as "1" is rejected
            // here; Enum.Parse alone would accept it.
            if (!Enum.IsDefined(typeof(ConditionType), argument)) throw new FormatException("Not a condition: " + argument);
            var condition = ConditionalFactory.GetCondition((ConditionType) Enum.Parse(typeof(ConditionType), argument));
            // The cast gives both branches of the conditional the same type.
            return word == "if"
                ? (IActionTreeNode<BoxesGameBoard, ABoxesAction>) ActionFactory.MakeifNode(condition, inside, outside)
                : ActionFactory.MakeRepeatUntilNode(condition, inside, outside);
        }

        /// <summary>
        /// Takes the next token, which must equal expected unless expected is null.
        /// </summary>
        private static string Expect(List<string> tokens, ref int pos, string expected)
        {
            // Running out of tokens also throws, so an unclosed "{" makes the whole parse fail.
            if (pos == tokens.Count || (expected != null && tokens[pos] != expected))
                throw new FormatException("Expected " + (expected ?? "a word") + " at token " + pos);
            return tokens[pos++];
        }
    }
}
