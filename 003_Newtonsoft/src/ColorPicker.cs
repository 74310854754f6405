/*
 * Lets the player pick a tile colour for conditional tokens and supplies the sprites for each
 * colour in each environment. Start builds a lookup from sprite names, skins the four colour
 * buttons and wires up their clicks. Show reveals only the colours present on the board and, when
 * dismissal is allowed, makes the next token interaction close it. A colour click writes the
 * condition to SelectedToken, then either moves to the next token queued by
 * FillMissingColorConditions or closes the picker. Canvas clicks also close it.
 */
using Assets.Code.Token;
using Radiant.Boxes;
using Radiant.Boxes.Condition;
using Radiant.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour
{
    private Animator _animator;

    public ColorButton YellowButton;
    public ColorButton RedButton;
    public ColorButton GreenButton;
    public ColorButton BlueButton;

    public IConditionalToken SelectedToken { get; internal set; }
    public bool IsShowing { get; private set; }
    public Dictionary<ColorButtonType, ColorButton> ColorButtons { get; private set; }

    public bool AllowDismissal { get; set; }

    /// <summary>
    /// Keyed by condition and environment, and filled by ParseSprites before any lookup.
    /// </summary>
    private Dictionary<EnvironmentConditionMap, ConditionalSprites> Mapping;

    public Sprite[] ButtonBackgrounds;
    public Sprite[] ConditionalTokenImages;

    /// <summary>
    /// Tokens still waiting for a colour. Hide empties it, abandoning the rest.
    /// </summary>
    private readonly Queue<TwoBranchToken> _tokensMissingColorCondition = new Queue<TwoBranchToken>();

    /// <summary>
    /// Used as a dictionary key. Default struct equality compares both fields, so each condition
    /// and environment pair is one entry.
    /// </summary>
    public struct EnvironmentConditionMap
    {
        public EnvironmentType Environment;
        public ConditionType Condition;

        public EnvironmentConditionMap(ConditionType condition, EnvironmentType env)
        {
            Condition = condition;
            Environment = env;
        }
    }
    public class ConditionalSprites
    {
        public Sprite ButtonBackground;
        public Sprite ConditionalTokenImage;
    }

    [Serializable]
    public struct EnvironmentSpriteNames
    {
        public EnvironmentType Environment;
        public string SpriteName;
    }

    public EnvironmentSpriteNames[] NameMaping;

    void Awake()
    {
        AllowDismissal = true;
        _animator = GetComponent<Animator>();
        UIController.OnCanvasClick += ColorPicker_OnCanvasClick;
        ColorButtons = new Dictionary<ColorButtonType, ColorButton>
        {
            { ColorButtonType.Red, RedButton },
            { ColorButtonType.Yellow, YellowButton },
            { ColorButtonType.Green, GreenButton },
            { ColorButtonType.Blue, BlueButton },
        };
    }

    void Start()
    {
        ParseSprites();
        // Wraps each button in its own listener closure so that a click reports the button that
        // was pressed.
        Func<ColorButton, UnityEngine.Events.UnityAction> unityEventMethod = button => new UnityEngine.Events.UnityAction(() => ColorPalletClicked(button));

        foreach (var colorButton in ColorButtons.Select(i => i.Value))
        {
            colorButton.GetComponent<Button>().onClick.AddListener(unityEventMethod(colorButton));
            // Button backgrounds follow the environment that is current when Start runs.
            var sprite = GetSpriteForCondition(colorButton.conditionType).ButtonBackground;
            colorButton.GetComponent<Image>().sprite = sprite;
        }
    }

    void ParseSprites()
    {
        Mapping = new Dictionary<EnvironmentConditionMap, ConditionalSprites>();
        // Splits a name into two capitalised words. For example, RedDesert gives color Red and
        // spriteName Desert.
        var regex = new Regex("(?<color>[A-Z][a-z]*)(?<spriteName>[A-Z][a-z]*)");

        foreach (var sprite in ButtonBackgrounds)
        {
            // A later background for the same pair replaces the earlier entry.
            foreach (var map in ParseSpriteName(regex, sprite))
                Mapping[map] = new ConditionalSprites { ButtonBackground = sprite };
        }

        foreach (var sprite in ConditionalTokenImages)
        {
            // Indexing needs an entry from the background pass, so a token image with no matching
            // background throws KeyNotFoundException.
            foreach (var map in ParseSpriteName(regex, sprite))
                Mapping[map].ConditionalTokenImage = sprite;
        }
    }

    IEnumerable<EnvironmentConditionMap> ParseSpriteName(Regex nameParser, Sprite sprite)
    {
        var match = nameParser.Match(sprite.name);
        // For color Red this parses OnRedTile. The sprite then maps to every environment whose
        // NameMaping entry has the same spriteName, which can be none or several.
        var condition = Utils.ParseEnum<ConditionType>("On" + match.Groups["color"].Value + "Tile");
        var spriteName = match.Groups["spriteName"].Value;

        return NameMaping.Where(nm => nm.SpriteName == spriteName)
            .Select(nm => new EnvironmentConditionMap(condition, nm.Environment));
    }

    public ConditionalSprites GetSpriteForCondition(ConditionType conditionType)
    {
        return GetSpriteForCondition(conditionType, EnvironmentController.CurrentEnvironment);
    }

    /// <summary>
    /// None gets empty sprites (both null) instead of a lookup; any other pair with no entry
    /// throws KeyNotFoundException.
    /// </summary>
    public ConditionalSprites GetSpriteForCondition(ConditionType conditionType, EnvironmentType envType)
    {
        if (conditionType == ConditionType.None)
            return new ConditionalSprites();

        return Mapping[new EnvironmentConditionMap(conditionType, envType)];
    }

    void ColorPicker_OnCanvasClick(ref bool wasConsumed)
    {
        // Reports the click as consumed only when it actually closed the picker.
        if (IsShowing)
        {
            Hide();
            wasConsumed = true;
        }
    }

    public void Show()
    {
        IsShowing = true;
        _animator.SetBool("Show", true);

        ShowOnlyPalettesOnBoard();

        if (!AllowDismissal)
            return;

        // Filled during the loop but read only when a callback runs later, by which time it holds
        // every pooled token.
        var allTokens = new List<AToken>();
        foreach (var token in TokenPoolController.AllTokens)
        {
            allTokens.Add(token);
            // Each token's next interaction closes the picker and restores the default interaction
            // rule on all pooled tokens.
            token.AllowInteractionRecursive(t =>
            {
                Hide();
                foreach (var item in allTokens)
                    item.AllowInteractionRecursive(AToken.AllowInteractionFunc);
                return true;
            });
        }
    }

    void ShowOnlyPalettesOnBoard()
    {
        var allTiles = GameController.GameBoard.Tiles;

        // Each colour button stays visible only if some board tile has that colour.
        foreach (var pallet in ColorButtons)
        {
            var state = false;
            switch (pallet.Key)
            {
                case ColorButtonType.Yellow:
                    state = allTiles.Any(t => t.Value == TileType.YellowTile);
                    break;

                case ColorButtonType.Blue:
                    state = allTiles.Any(t => t.Value == TileType.BlueTile);
                    break;

                case ColorButtonType.Red:
                    state = allTiles.Any(t => t.Value == TileType.RedTile);
                    break;

                case ColorButtonType.Green:
                    state = allTiles.Any(t => t.Value == TileType.GreenTile);
                    break;
            }
            pallet.Value.gameObject.SetActive(state);
        }
    }

    public void FillMissingColorConditions(IEnumerable<TwoBranchToken> tokensMissingColorCondition)
    {
        // Replaces any earlier queue, then shows the first token. NextConditionLessToken dequeues,
        // which throws InvalidOperationException if the sequence was empty.
        _tokensMissingColorCondition.Clear();
        foreach (var token in tokensMissingColorCondition)
            _tokensMissingColorCondition.Enqueue(token);

        NextConditionLessToken();
    }

    public void Hide()
    {
        if (IsShowing)
        {
            // Clearing here means a dismissed picker does not resume the queue.
            _tokensMissingColorCondition.Clear();
            HidePicker();
        }
    }
    /// <summary>
    /// Leaves the queue untouched. ColorPalletClicked calls it only once the queue is empty.
    /// </summary>
    void HidePicker()
    {
        IsShowing = false;
        if (SelectedToken != null)
            SelectedToken.HideGlow();
        if (_animator != null)
            _animator.SetBool("Show", false);
        SelectedToken = null;
    }

    void ColorPalletClicked(ColorButton pallet)
    {
        // Clicks are ignored while no token is selected.
        if (SelectedToken != null)
        {
            SelectedToken.ConditionType = pallet.conditionType;

            // The queue holds only tokens not yet shown, so an empty queue means the selected
            // token was the last.
            if (_tokensMissingColorCondition.Count == 0)
                HidePicker();
            else
                NextConditionLessToken();
        }
    }

    private void NextConditionLessToken()
    {
        var token = _tokensMissingColorCondition.Dequeue();
        UIController.ShowColorPickerFor(token);
        token.ShowGlow();
    }

    void OnDestroy()
    {
        // Unsubscribing from the shared event stops it calling into a destroyed picker.
        UIController.OnCanvasClick -= ColorPicker_OnCanvasClick;
    }

    public void CheckEnvironments()
    {
    }
}
