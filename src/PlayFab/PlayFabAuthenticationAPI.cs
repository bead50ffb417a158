using System;
using System.Diagnostics;
using System.Collections.Generic;
using PlayFab.AuthenticationModels;
using PlayFab.Internal;
using PlayFab.SharedModels;
using Debug = UnityEngine.Debug;

namespace PlayFab
{
    /// <summary>
    /// Class handling the overall lifecycle and authenitcation tokens of PlayFab's API, 
    /// whether you authenticate using Client, Server, or Entity authentication.
    /// For the full API, see https://docs.microsoft.com/rest/api/playfab/authentication/
    /// </summary>
    public static class PlayFabAuthenticationAPI
    {
        /// <summary>
        /// Erases the session tickets used by all PlayFab SDK API calls.
        /// In addition to being useful for switching between accounts,
        /// calling this is necessary to call any account creation or login API.
        /// For the full API, see https://docs.microsoft.com/rest/api/playfab/authentication/ForgetAllCredentials
        /// </summary>
        public static void ForgetAllCredentials()
        {
            PlayFabHttp.ForgetAllCredentials();
        }

        /// <summary>
        /// Method to exchange a legacy AuthenticationTicket or title SecretKey for an Entity Token or to refresh
        /// an existing token.  If token is expired or not provided, attempts to use the information provided
        /// during the last Client/Server/Authentication API call, so a call to LoginWithX may result
        /// in a new entity being created.
        /// For the full API, see https://docs.microsoft.com/rest/api/playfab/authentication/GetEntityToken
        /// </summary>
        public static void GetEntityToken(
            GetEntityTokenRequest request,
            Action<GetEntityTokenResponse> resultCallback,
            Action<PlayFabError> errorCallback,
            object customData = null,
            Dictionary<string, string> extraHeaders = null)
        {
            // With no client login, the call goes unauthenticated.
            var authKey = AuthType.None;
            if (authKey == AuthType.None && PlayFabClientAPI.IsClientLoggedIn()) { authKey = AuthType.LoginSession; }

            // The result or the error is delivered through the callbacks, not returned.
            PlayFabHttp.MakeApiCall("/Authentication/GetEntityToken", request, authKey, resultCallback, errorCallback, customData, extraHeaders);
        }
    }
}
