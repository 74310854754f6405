/*
 * Configures the toolbox for each level and gates token spawning. Setup must run first: it
 * collects every spawner, including inactive ones, shows only those listed in the level data and
 * passes each its limit. AllowTokenSpawning then forwards to each collected spawner.
 */
using Radiant.Boxes.Action;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the toolbox visual behaviour and token dispensing.
/// </summary>
public class ToolBoxController : MonoBehaviour
{
    public RectTransform rectTransform { get; set; }

    public IEnumerable<ATokenSpawner> TokenSpawners { get; private set; }

    private Animator _toolboxAnimator;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        _toolboxAnimator = GetComponent<Animator>();
    }

    bool _allowTokenSpawning = true;

    public bool AllowTokenSpawning
    {
        get { return _allowTokenSpawning; }
        set
        {
            // Each spawner still applies its own limit, so true does not reopen a used-up spawner.
            // Before Setup the collection is null and this throws.
            foreach (var Spawner in TokenSpawners)
            {
                Spawner.AllowTokenSpawning = value;
            }
            _allowTokenSpawning = value;
        }
    }

    internal void Setup(Dictionary<ActionType, int> toolboxInfo)
    {
        TokenSpawners = GetComponentsInChildren<ATokenSpawner>(true);
        foreach (var spawner in TokenSpawners)
        {
            // Types missing from toolboxInfo are hidden and keep their previous limit.
            var isActive = toolboxInfo.ContainsKey(spawner.TokenType);
            spawner.gameObject.SetActive(isActive);
            if (isActive)
            {
                spawner.SetMaxSpawnCounter(toolboxInfo[spawner.TokenType]);
            }
        }
    }

    internal void ShowDebugFill()
    {
        _toolboxAnimator.SetBool("ShowDebugFill", true);
    }

    internal void HideDebugFill()
    {
        _toolboxAnimator.SetBool("ShowDebugFill", false);
    }

    internal void HideToolbox()
    {
        _toolboxAnimator.SetTrigger("HideToolbox");
    }
}
