// Stand-in of the PlayFab SDK's request and result models (PlayFab.ClientModels): not the SDK. Plain
// holders of the values the game sets; no call ever returns a result here.
namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId { get; set; }
        public string CustomId { get; set; }
        public bool? CreateAccount { get; set; }
    }

    public class LoginResult
    {
        public string PlayFabId { get; set; }
        public bool NewlyCreated { get; set; }
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName { get; set; }
        public object FunctionParameter { get; set; }
    }

    public class ExecuteCloudScriptResult
    {
        public object FunctionResult { get; set; }
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson { get; set; }
        public string Signature { get; set; }
    }

    public class ValidateGooglePlayPurchaseResult { }
}
