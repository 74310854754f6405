using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shown on the world map once the game is finished; replays the end story.
/// </summary>
public class StoryButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        SoundController.PlayButtonClick();
        SceneController.LoadStoryPart(StoryPart.End);
    }
}
