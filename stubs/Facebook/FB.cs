// Stand-in of the Facebook SDK (Facebook.Unity, the sign-in service): not the SDK. Init succeeds and
// calls its callback; log-in answers through its callback with a cancelled result, so nobody is ever
// logged in and AccessToken.CurrentAccessToken stays null; Graph API calls, app requests and app links
// answer through their callbacks with a result that carries an error. Nothing goes to the network.
// Callbacks are called at once, from inside the call.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public static class FB
    {
        public static string AppId { get; private set; }

        public static bool IsInitialized { get; private set; }

        // No log-in ever succeeds here.
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null) callback(Result.Cancel());
        }

        public static void LogOut() { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback != null) callback(Result.Fail(method + " " + query));
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null) callback(Result.Fail("app request"));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            if (callback != null) callback(Result.Fail("app link"));
        }
    }

    public class AccessToken
    {
        AccessToken() { }

        // Null while nobody is logged in, which is always here.
        public static AccessToken CurrentAccessToken { get { return null; } }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IAppLinkResult : IResult { }

    public interface IAppInviteResult : IResult { }

    // The one result this stand-in hands out: cancelled, or failed with an error naming the request.
    class Result : IGraphResult, IAppRequestResult, ILoginResult, IAppLinkResult, IAppInviteResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get { return null; } }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public Texture2D Texture { get { return null; } }
        public string RequestID { get { return null; } }
        public IEnumerable<string> To { get { return null; } }

        public static Result Cancel()
        {
            return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        }

        public static Result Fail(string request)
        {
            string error = "Facebook is not available here: " + request;
            return new Result { Error = error, RawResult = JsonConvert.SerializeObject(new Dictionary<string, string> { { "error", error } }) };
        }

        public override string ToString()
        {
            return "Facebook result: " + RawResult;
        }
    }
}
