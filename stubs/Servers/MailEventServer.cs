// Stand-in for the mail-event API (events.example/api): creates users (id and key), checks their Basic
// authorisation, stores the events and e-mail addresses it receives and answers as MailEventModel reads it:
// {"StatusCode":200,"Result":{...}} or {"StatusCode":4xx,"Error":{"Message":...,"ErrorNumber":...}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class MailEventServer : LocalServer
    {
        static readonly int[] s_eventTypes = { 0, 1, 2, 10, 11 };

        public MailEventServer(int port) : base(port) { }

        /// <summary>User id to key.</summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();
        /// <summary>The events taken, as the game sent them.</summary>
        public List<JObject> Events { get; } = new List<JObject>();
        public HashSet<string> Emails { get; } = new HashSet<string>();

        protected override (int, byte[], string) Answer(HttpListenerRequest request, string body)
        {
            var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p.Length > 1 ? p[1] : ""));
            var route = request.HttpMethod + " " + request.Url.AbsolutePath.TrimEnd('/');
            if (route == "POST /api/user")
            {
                var id = Guid.NewGuid().ToString("N");
                Users[id] = Guid.NewGuid().ToString("N");
                return Result(new { UserID = id, UserKey = Users[id] }, "new user " + id);
            }
            var user = Authorised(request.Headers["Authorization"]);
            if (user == null)
                return Error(401, "Unknown credentials");
            switch (route)
            {
                case "GET /api/user":
                    return Result(new { }, "user " + user);
                case "POST /api/event":
                    JObject ev = null;
                    try { ev = JObject.Parse(form.GetValueOrDefault("json", "")); } catch (JsonException) { }
                    if (ev == null || string.IsNullOrEmpty((string)ev["EventID"]) || (string)ev["UserID"] != user
                        || ev["EventType"]?.Type != JTokenType.Integer || !s_eventTypes.Contains((int)ev["EventType"]) || ev["EventData"]?.Type != JTokenType.Object)
                        return Error(400, "Malformed event");
                    Events.Add(ev);
                    return Result(new { }, "event " + ev["EventType"] + " " + ev["EventData"].ToString(Formatting.None));
                case "POST /api/email":
                    var email = form.GetValueOrDefault("email", "");
                    var at = email.IndexOf('@');
                    if (at < 1 || email.LastIndexOf('.') < at + 2 || email.EndsWith(".") || email.Any(char.IsWhiteSpace))
                        return Error(400, "Invalid e-mail address");
                    if (!Emails.Add(email))
                        return Error(409, "E-mail address already registered");
                    return Result(new { }, "email " + email);
            }
            return Error(404, "Not found");
        }

        string Authorised(string header)
        {
            if (header == null || !header.StartsWith("Basic ")) return null;
            string[] pair;
            try { pair = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2); }
            catch (FormatException) { return null; }
            return pair.Length == 2 && Users.TryGetValue(pair[0], out var key) && key == pair[1] ? pair[0] : null;
        }

        static (int, byte[], string) Result(object result, string note) =>
            (200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { StatusCode = 200, Result = result })), note);

        static (int, byte[], string) Error(int status, string message) =>
            (status, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { StatusCode = status, Error = new { Message = message, ErrorNumber = status } })), message);
    }
}
