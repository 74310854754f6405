/*
 * Describes a coroutine-based client for the mail event API. It fetches a user ID, queues typed
 * events, flushes that queue and subscribes an email, reporting each result through optional
 * callbacks.
 */
using BoxIsland.MailEventAPI;
using System;
using System.Collections;

public interface IMailEventManager
{
    IEnumerator GetUserID(Action<bool, APIResponse> onComplete = null);
    IEnumerator FlushEventQueue(Action onComplete);
    void GenerateEvent<T>(APIEventType type, T data);
    IEnumerator SubscribeEmail(string email, Action<bool, APIResponse> onComplete = null);
}
