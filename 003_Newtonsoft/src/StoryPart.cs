/*
 * Names the story sections: beginning, repeat, conditional, oasis end, forest end and end.
 */
using SmartLocalization;
using UnityEngine.UI;

public enum StoryPart
{
    Beginning,
    Repeat,
    Conditional,
    OasisEnd,
    ForestEnd,
    End
}
