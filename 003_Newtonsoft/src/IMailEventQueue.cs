/*
 * Describes a queue of event requests with a count, append, peek and pop.
 */
using BoxIsland.MailEventAPI;

public interface IMailEventQueue
{
    int EventCount { get; }
    void EventAppend(EventRequest ev);
    EventRequest EventPeek();
    EventRequest EventPop();
}
