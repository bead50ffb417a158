using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace pie.liveops
{
    /// <summary>
    /// Asks PlayFab for the current server time.
    /// </summary>
    public static class ServerTime
    {
        /// <summary>
        /// Gets the server time
        /// </summary>
        /// <param name="postCallback">the result of the server time</param>
        /// <param name="errorCallback">An optional callback to call in the event of an error</param>
        public static void UpdateTime(Action<DateTime> postCallback, Action errorCallback = null)
        {
            // When not logged in, nothing is requested and neither callback is invoked, so callers
            // must not wait on either one.
            if (!LiveOps.IsLoggedIn())
            {
                return;
            }

            Action<GetTimeResult> onUpdateTime = result =>
            {
                Debug.Log("Server time received!");
                // Unity's PlayFab SDK invokes this callback on the main thread.
                postCallback(result.Time);
            };
            Action<PlayFabError> onUpdateTimeError = fabError =>
            {
                Debug.LogError("Couldn't get time from PlayFab! Error: " + fabError.ErrorMessage);
                errorCallback?.Invoke();
            };

            var request = new GetTimeRequest();
            PlayFabClientAPI.GetTime(request, onUpdateTime, onUpdateTimeError);
        }
    }
}
