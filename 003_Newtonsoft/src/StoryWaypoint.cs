/// <summary>
/// A story point on the path: it plays its story part and can be crossed once that part is seen.
/// </summary>
public class StoryWaypoint : Waypoint
{
    public StoryPart StoryPart;

    public override bool CanMoveOver()
    {
        var profile = Managers.UserProfileManager;
        switch (StoryPart)
        {
            case StoryPart.Beginning:
                return profile.HasSeenStoryBeginning;
            case StoryPart.Repeat:
                return profile.HasSeenRepeatStory;
            case StoryPart.Conditional:
                return profile.HasSeenConditionalStory;
            case StoryPart.OasisEnd:
                return profile.HasSeenOasisStoryEnd;
            case StoryPart.ForestEnd:
                return profile.HasSeenForestStoryEnd;
            default:
                return profile.HasSeenStoryEnd;
        }
    }

    /// <summary>
    /// Listener of the map's story play button; SceneController marks the part seen.
    /// </summary>
    public void StoryWaypointPressed()
    {
        SceneController.LoadStoryPart(StoryPart);
    }
}
