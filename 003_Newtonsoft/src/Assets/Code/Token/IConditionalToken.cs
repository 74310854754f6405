/*
 * Describes a token that carries a condition type and can show or hide its glow.
 */
using Radiant.Boxes.Condition;
using UnityEngine;

namespace Assets.Code.Token
{
    public interface IConditionalToken
    {
        ConditionType ConditionType { get; set; }
        void HideGlow();
        void ShowGlow();
    }
}
