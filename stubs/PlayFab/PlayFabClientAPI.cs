// Stand-in of the PlayFab SDK (the backend): not the SDK. PlayFabSettings keeps the values the game
// sets; every PlayFabClientAPI call answers through its error callback with a PlayFabError that says
// the service is unavailable (HTTP 503). Nothing goes to the network. As in the SDK, the answer comes
// later: at the end of the frame in which the call was made (EngineLoop.FrameEnded).
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }

    // Values as the SDK numbers them.
    public enum PlayFabErrorCode
    {
        Unknown = 1,
        ServiceUnavailable = 1123
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }

    // What PlayFab.SimpleJson (in src/) hands the JSON work to.
    public interface ISerializer
    {
        T DeserializeObject<T>(string json);
        T DeserializeObject<T>(string json, object jsonSerializerStrategy);
        string SerializeObject(object json);
        string SerializeObject(object json, object jsonSerializerStrategy);
    }

    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Unavailable("LoginWithCustomID", errorCallback);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Unavailable("ExecuteCloudScript " + request.FunctionName, errorCallback);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Unavailable("ValidateGooglePlayPurchase", errorCallback);
        }

        static void Unavailable(string api, Action<PlayFabError> errorCallback)
        {
            var error = new PlayFabError
            {
                HttpCode = 503,
                HttpStatus = "ServiceUnavailable",
                Error = PlayFabErrorCode.ServiceUnavailable,
                ErrorMessage = "The PlayFab service is unavailable: " + api
            };
            Action answer = null;
            answer = () =>
            {
                EngineLoop.FrameEnded -= answer;
                if (errorCallback != null) errorCallback(error);
            };
            EngineLoop.FrameEnded += answer;
        }
    }
}
