/*
 * Keeps static lists of every token and placement created so far and hands out tokens by action
 * type. GetToken reuses an inactive token of the requested type, or instantiates a new one from
 * the prefab on the current instance. Each new token's placements are registered and the token
 * starts inactive. SetupPool pre-creates tokens from a toolbox layout, and Awake must have run
 * before any token is created. OnDestroy clears the static state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes.Action;
using UnityEngine;

public class TokenPoolController : MonoBehaviour
{
    /// <summary>
    /// Fallback counts, used when any count in the toolbox setup is negative.
    /// </summary>
    private static readonly Dictionary<ActionType, int> _defaultTokensInPool =
        new Dictionary<ActionType, int>()
        {
            { ActionType.Forward, 2 },
            { ActionType.Right, 2 },
            { ActionType.Left, 2 },
            { ActionType.RepeatUntil, 2 }
        };

    /// <summary>
    /// The lists are static, so they outlive any single controller; OnDestroy empties them.
    /// </summary>
    private static List<AToken> _allTokens = new List<AToken>();

    private static List<IPlacement> _allPlacements = new List<IPlacement>();

    public TwoBranchToken TwoBranchTokenPrefab;

    public SimpleToken SimpleTokenPrefab;

    public OnStartToken OnStartTokenPrefab;

    private static TokenPoolController _instance;

    public static TokenPoolController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        _instance = null;
        _allTokens.Clear();
        _allPlacements.Clear();
    }

    public static IEnumerable<IPlacement> AllPlacements
    {
        get { return _allPlacements; }
    }

    public static IEnumerable<AToken> AllTokens
    {
        get { return _allTokens; }
    }

    public static float TimeStampForLastTokenInteraction { get; set; }

    public static T GetToken<T>(ActionType tokenType) where T : AToken
    {
        // An inactive token counts as free, so a reused token has to have been deactivated first.
        AToken result = _allTokens.FirstOrDefault(t => t.IsActive() == false && t.TokenType == tokenType);
        if (result == null)
        {
            result = GetNewToken(tokenType);
        }

        // Every token handed out, reused or new, gets AToken.AllowInteractionFunc applied
        // recursively; if T does not match the token's class, the as-cast returns null.
        result.AllowInteractionRecursive(AToken.AllowInteractionFunc);
        return result as T;
    }

    private static AToken GetNewToken(ActionType tokenType)
    {
        AToken result = Instantiate(tokenType);
        _allTokens.Add(result);
        _allPlacements.AddRange(result.Placements);

        result.Setup(tokenType, TokenInteractionType.Normal);
        if (UIController.CodeCanvas != null)
            result.rectTransform.SetParent(UIController.CodeCanvas.parent);
        // Starting inactive leaves the new token available to GetToken's search for a free token.
        result.gameObject.SetActive(false);
        return result;
    }

    private static AToken Instantiate(ActionType tokenType)
    {
        return UnityEngine.Object.Instantiate<AToken>(GetPrefabForTokenType(tokenType));
    }

    /// <summary>
    /// Prefabs are read from _instance, so this needs an Awake to have run first.
    /// </summary>
    public static AToken GetPrefabForTokenType(ActionType tokenType)
    {
        switch (tokenType)
        {
            case ActionType.Forward:
            case ActionType.Right:
            case ActionType.Left:
            case ActionType.Backward:
                return _instance.SimpleTokenPrefab;
            case ActionType.RepeatUntil:
            case ActionType.If:
                return _instance.TwoBranchTokenPrefab;
            case ActionType.OnStart:
                return _instance.OnStartTokenPrefab;
            default:
                return null;
        }
    }

    internal static void SetupPool(Dictionary<ActionType, int> toolBoxSetup)
    {
        // Example: with {Forward: 3, If: -1}, the defaults are used, but only Forward is also a
        // toolbox key, so 2 Forward tokens are made and nothing else.
        var pool = _defaultTokensInPool;

        // An empty setup passes All, so the pool is empty and nothing is created.
        if (toolBoxSetup.All(i => (i.Value >= 0)))
        {
            pool = toolBoxSetup;
        }
        
        foreach (KeyValuePair<ActionType, int> token in pool)
        {
            // A type absent from the toolbox setup is never pre-created, even when the defaults
            // are used.
            if (toolBoxSetup.ContainsKey(token.Key))
            {
                for (int i = 0; i < token.Value; i++)
                {
                    GetNewToken(token.Key);
                }
            }
        }
    }
}
