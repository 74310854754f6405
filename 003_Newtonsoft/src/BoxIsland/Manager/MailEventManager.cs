/*
 * Sends analytics events and email sign-ups to a web API from Unity coroutines. Each operation
 * first runs GetUserID, which checks stored credentials against the user endpoint. If they are
 * missing or rejected, it requests a new id and key pair and keeps them in the settings manager.
 * GenerateEvent turns a payload into an EventRequest, appends it to the persistent queue and
 * triggers a flush, and FlushEventQueue posts queued events one at a time in order. All HTTP
 * traffic passes through MakeAPIRequest, which fills a wrapper that the caller inspects after
 * yielding the nested coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using BoxIsland.MailEventAPI;

namespace BoxIsland.Manager
{
    public class MailEventManager : IMailEventManager
    {
        private const string BASE_URL = "https://events.example/api";
        private const string USER_URL = "https://events.example/api/user";
        private const string EVENT_URL = "https://events.example/api/event";
        private const string EMAIL_URL = "https://events.example/api/email";
        private const string API_KEY_HEADER = "X-boxes-key";
        private const string API_KEY = "YOUR_API_KEY";

        private static readonly MailEventManager instance = new MailEventManager();
        private static IMailEventQueue _mailEventQueue = MailEventQueue.Instance;
        public MailEventManager() { }

        public static MailEventManager Instance { get { return instance; } }

        public static IMailEventQueue EventQueue { get { return _mailEventQueue; } }

        private string UserID
        {
            get { return Managers.SettingsManager.MailEventAPIUserID; }
            set { Managers.SettingsManager.MailEventAPIUserID = value; }
        }

        private string UserKey
        {
            get { return Managers.SettingsManager.MailEventAPIUserKey; }
            set { Managers.SettingsManager.MailEventAPIUserKey = value; }
        }

        private long GetTimestamp()
        {
            System.DateTime unixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            // Truncated to whole seconds since the Unix epoch.
            return (long)(System.DateTime.UtcNow - unixEpoch).TotalSeconds;
        }

        private bool HasCredentials()
        {
            // Empty strings still count as present; only null means missing.
            return UserID != null && UserKey != null;
        }

        private void CallHandler<T>(APIResponseWrapper<T> response, Action<bool, APIResponse> onComplete)
        {
            if (onComplete != null)
            {
                onComplete(response.Success, response.GetErrorOrResult());
            }
        }

        /// <summary>
        /// Sends a POST when a form is given and a GET otherwise, waits for the WWW to finish, then
        /// records the outcome on response. The caller must yield this coroutine before reading
        /// response.
        /// </summary>
        IEnumerator MakeAPIRequest<T>(string url, WWWForm form, APIResponseWrapper<T> response, bool auth = false)
        {
            WWW request = null;
            if (form != null)
            {
				request = new WWW(url, form.data, GetAPIHeaders(form.headers, auth));
            }
            else
            {
				request = new WWW(url, null, GetAPIHeaders(new Dictionary<string, string>(), auth));
            }
            yield return request;
            try
            {
                // No body is treated as a transport failure: the WWW error text is stored with
                // status 0 and error number 1.
                if (string.IsNullOrEmpty(request.text))
                {
                    response.Success = false;
                    response.Error = new APIError(0, request.error, 1);
                    Debug.Log(request.error);
                }
                else
                {
                    // A body that parses but has no Result is treated as an error document and
                    // parsed a second time as APIError.
                    var r = JsonConvert.DeserializeObject<APIResult<T>>(request.text);
                    if (r == null || r.Result == null)
                    {
                        response.Success = false;
                        response.Error = JsonConvert.DeserializeObject<APIError>(request.text);
                        Debug.LogWarning(response.Error.Error.Message);
                    }
                    else
                    {
                        response.Success = true;
                        response.Result = r;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while parsing becomes a status-0 error, so the caller still sees
                // Success false.
                response.Success = false;
                response.Error = new APIError(0, "Error parsing json " + e.Message, 1);
                Debug.LogWarning("Error parsing json: " + e.Message);
            }
            finally
            {
                request.Dispose();
            }
            // Each request ends with a one-second pause inside the coroutine, so callers that
            // yield it in sequence, such as the loop in FlushEventQueue, are spaced at least a
            // second apart.
            yield return new WaitForSeconds(1.0f);
        }

        Dictionary<string, string> GetAPIHeaders(Dictionary<string, string> headers, bool auth = false)
        {
            // The passed dictionary is modified in place and returned. The key header goes on
            // every request.
            headers.Add(API_KEY_HEADER, API_KEY);
            if (auth && HasCredentials())
            {
                // Basic auth is added only when requested and both parts are set, as the ASCII
                // bytes of "id:key" encoded in Base64.
                headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(UserID + ":" + UserKey)));
            }
            return headers;
        }

        IEnumerator ValideteCredentials(APIResponseWrapper<UserResult> response)
        {
            var validate_response = new APIResponseWrapper<EmptyResult>();
            yield return MakeAPIRequest(USER_URL, null, validate_response, true);
            // Only a 401 rejects the stored pair. Any other failure, including a network error
            // reported as status 0, keeps it. On a 401 the response stays unsuccessful.
            if (validate_response.Success || validate_response.Error.StatusCode != 401) // Valid id always success or error on saving id
            {
                response.Success = true;
                response.Result = new APIResult<UserResult>(200, new UserResult(UserID, UserKey));
            }
        }

        IEnumerator RequestUserIDKeyPair(APIResponseWrapper<UserResult> response)
        {
            var form = new WWWForm();
            form.AddField("fake", string.Empty); // Add Fake field to create content-type header
            yield return MakeAPIRequest(USER_URL, form, response);
            if (response.Success)
            {
                // The new pair is stored through the settings manager so later runs reuse it, and
                // the id is also passed to the event manager.
                UserID = response.Result.Result.UserID;
                Managers.EventManager.SetUserId(UserID);
                UserKey = response.Result.Result.UserKey;
            }
        }

        /// <summary>
        /// Reuses stored credentials when they validate; otherwise clears them and falls through to
        /// requesting a fresh pair, so a rejected pair is not tried again.
        /// </summary>
        IEnumerator GetUserID(APIResponseWrapper<UserResult> response)
        {
            if (HasCredentials())
            {
                var validate = new APIResponseWrapper<UserResult>();
                yield return ValideteCredentials(validate);
                if (validate.Success)
                {
                    response.Success = true;
                    response.Result = validate.Result;
                    yield break;
                }
                else // Delete the stored user id
                {
                    Debug.Log("User ID did not validate, deleting it!");
                    UserID = null;
                    UserKey = null;
                }
            }
            Debug.Log("Requesting new user id");
            yield return RequestUserIDKeyPair(response);
        }

        /// <summary>
        /// Runs the credential flow and reports success plus either the UserResult or the error to
        /// onComplete.
        /// </summary>
        public IEnumerator GetUserID(Action<bool, APIResponse> onComplete = null)
        {
            var response = new APIResponseWrapper<UserResult>();
            yield return GetUserID(response);
            CallHandler(response, onComplete);
        }

        IEnumerator PostEvent(EventRequest requestEvent, APIResponseWrapper<EmptyResult> response)
        {
            WWWForm form = new WWWForm();
            // The current UserID is written at send time, replacing whatever id the event was
            // queued with, which may have been null before credentials existed.
            requestEvent.UserID = UserID;
            // The whole event is sent as one JSON string in a form field named json.
            form.AddField("json", JsonConvert.SerializeObject(requestEvent));
            yield return MakeAPIRequest(EVENT_URL, form, response, true);
        }

        public IEnumerator FlushEventQueue(Action onComplete)
        {
            var user_response = new APIResponseWrapper<UserResult>();
            yield return GetUserID(user_response);
            if (!user_response.Success) // If unable to gather credentials
            {
                Debug.Log("Failed, unable to fetch valid credentials");
                if (onComplete != null)
                {
                    onComplete();
                }
                yield break;
            }
            var response = new APIResponseWrapper<EmptyResult>();
            EventRequest ev = EventQueue.EventPeek();
            while (ev != null)
            {
                // Each event is peeked, posted and only then popped, so it stays in PlayerPrefs
                // until the server has answered it.
                yield return PostEvent(ev, response);
                if (!response.Success)
                {
                    Managers.EventManager.LogMailEventSendError(response.Error.StatusCode, (APIEventType)ev.EventType);
                    // A 400 means the server rejected the event itself, so it is dropped and the
                    // loop goes on. Any other failure stops the flush and leaves the event at the
                    // head for the next attempt.
                    if (response.Error.StatusCode == 400)
                    {
                        Debug.LogWarning("Event did not validate on the server!");
                    }
                    else
                    {
                        break;
                    }
                }
                EventQueue.EventPop();
                ev = EventQueue.EventPeek();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void GenerateEvent<T>(APIEventType type, T data)
        {
            // Once more than 10000 events are stored, new ones are silently dropped.
            if (EventQueue.EventCount > 10000)
            {
                return;
            }
            // The payload is serialized and read back as a string-keyed dictionary, so any
            // object's serialized members become EventData entries. The id is a GUID in 32-digit
            // hex form, and the type is stored as its integer value.
            var ev = new EventRequest()
            {
                EventID = Guid.NewGuid().ToString("N"),
                UserID = UserID,
                EventType = Convert.ToInt32(type),
                ProfileID = Managers.UserProfileManager.ProfileID,
                ProfileName = Managers.UserProfileManager.ProfileName,
                Timestamp = GetTimestamp(),
                EventData = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(data))
        };
            EventQueue.EventAppend(ev);
            // Each new event immediately asks SceneController to flush the queue.
            SceneController.FlushEvents();
        }
        
        /// <summary>
        /// Credentials are ensured first. On failure the callback gets the credential error;
        /// otherwise it gets the result of the authenticated email POST.
        /// </summary>
        public IEnumerator SubscribeEmail(string email,  Action<bool, APIResponse> onComplete = null)
        {
            var response = new APIResponseWrapper<UserResult>();
            yield return GetUserID(response);
            if (!response.Success) // If unable to gather credentials
            {
                Debug.Log("Failed, unable to fetch valid credentials");
                CallHandler(response, onComplete);
                yield break;
            }

            var email_response = new APIResponseWrapper<EmptyResult>();
            WWWForm form = new WWWForm();
            form.AddField("email", email);
            yield return MakeAPIRequest(EMAIL_URL, form, email_response, true);
            CallHandler(email_response, onComplete);
        }
    }
}
