/*
 * A first-in, first-out queue of EventRequests kept in PlayerPrefs as one JSON list, so queued
 * events survive restarts. Every operation reads and deserializes the whole list, and operations
 * that change it write the whole list back. No copy is held in memory between calls.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BoxIsland.MailEventAPI;
using Newtonsoft.Json;

public class MailEventQueue : IMailEventQueue
{
    private static readonly MailEventQueue instance = new MailEventQueue();
    public MailEventQueue() { }

    public static MailEventQueue Instance { get { return instance; } }
    
    private List<EventRequest> GetEventList()
    {
        // A missing key yields the empty default and so an empty list.
        var storedJson = PlayerPrefs.GetString("StoredEvents", string.Empty);
        if (string.IsNullOrEmpty(storedJson))
        {
            return new List<EventRequest>();
        }
        return JsonConvert.DeserializeObject<List<EventRequest>>(storedJson);
    }

    private void SetEventList(List<EventRequest> list)
    {
        PlayerPrefs.SetString("StoredEvents", JsonConvert.SerializeObject(list));
    }

    public int EventCount
    {
        get
        {
            return GetEventList().Count;
        }
    }

    public void EventAppend(EventRequest ev)
    {
        var list_Copy = GetEventList();
        list_Copy.Add(ev);
        SetEventList(list_Copy);
    }

    public EventRequest EventPeek()
    {
        var list_Copy = GetEventList();
        if (list_Copy.Count > 0)
        {
            // Peeking leaves the event stored; FlushEventQueue pops it only after the server has
            // responded.
            return list_Copy[0];
        }
        else
        {
            return null;
        }
    }

    public EventRequest EventPop()
    {
        EventRequest poppedEvent = null;
        var list_Copy = GetEventList();
        if (list_Copy.Count > 0)
        {
            poppedEvent = list_Copy[0];
            list_Copy.RemoveAt(0);
            SetEventList(list_Copy);
        }
        // Null when the queue is empty, matching EventPeek.
        return poppedEvent;
    }
}
