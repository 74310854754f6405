/*
 * Lists the event kinds for the mail event API; the numbering jumps from 2 to 10.
 */
namespace BoxIsland.MailEventAPI
{
    public enum APIEventType
    {
        DEBUG = 0,
        ACHIVEMENT = 1,
        LEVEL_COMPLETE = 2,
        TOKEN_STATS = 10,
        STAR_STATS = 11
    }
}
