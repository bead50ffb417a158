// Stand-in for the PlayFab SDK's transport (PlayFab.Internal): holds the logged-in player and
// answers the entity token call for that player; any call without a login is refused.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.SharedModels;

namespace PlayFab.Internal
{
    public enum AuthType { None, LoginSession }

    public static class PlayFabHttp
    {
        internal static string PlayFabId;

        public static void ForgetAllCredentials()
        {
            PlayFabId = null;
        }

        public static void MakeApiCall<TResult>(string apiEndpoint, PlayFabRequestCommon request, AuthType authType,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null,
            Dictionary<string, string> extraHeaders = null) where TResult : PlayFabResultCommon
        {
            // Even a call made with AuthType.None is refused here, while the real transport sends
            // such calls without a session.
            if (authType != AuthType.LoginSession || PlayFabId == null)
            {
                errorCallback?.Invoke(new PlayFabError { HttpCode = 401, ErrorMessage = "Not logged in: " + apiEndpoint + " needs a login session" });
                return;
            }
            // Every endpoint but GetEntityToken gets a 404 here.
            if (apiEndpoint != "/Authentication/GetEntityToken")
            {
                errorCallback?.Invoke(new PlayFabError { HttpCode = 404, ErrorMessage = "Unknown API " + apiEndpoint });
                return;
            }
            var answer = new JObject
            {
                ["Entity"] = new JObject { ["Id"] = PlayFabId, ["Type"] = "title_player_account" },
                ["EntityToken"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()),
                ["TokenExpiration"] = DateTime.UtcNow.AddHours(24),
            };
            resultCallback?.Invoke(answer.ToObject<TResult>());
        }
    }
}
