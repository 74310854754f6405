/*
 * Lists achievement kinds in groups by value: story parts from 0, coder ranks from 10 and tool
 * achievements from 20.
 */
namespace BoxIsland.MailEventAPI
{
    public enum AchivementType
    {
        STORY_BEGINNING = 0,
        STORY_REPEAT = 1,
        STORY_OASIS_END = 2,
        STORY_CONDITIONAL = 3,
        STORY_FOREST_END = 4,
        STORY_END = 5,
        JUNIOR_CODER = 10,
        CHAMPION_CODER = 11,
        MASTER_CODER = 12,
        TOOL_REPEAT = 20,
        TOOL_CONDITIONAL = 21
    }
}
