// Stand-in for the PlayFab client SDK (sign-in and backend service): logins succeed with a
// PlayFabId derived from the id, GetTime answers this machine's UTC time, player events are
// recorded and logged. Callbacks run at once on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return "PlayFab error " + HttpCode + ": " + ErrorMessage;
        }
    }

    public static class PlayFabClientAPI
    {
        public static readonly List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();

        public static bool IsClientLoggedIn()
        {
            return PlayFabHttp.PlayFabId != null;
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // errorCallback is never called, so every login succeeds; the real SDK reports a
            // failed login through it.
            Login("android:" + request.AndroidDeviceId, resultCallback);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login("ios:" + request.DeviceId, resultCallback);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Login("custom:" + request.CustomId, resultCallback);
        }

        static void Login(string id, Action<LoginResult> resultCallback)
        {
            // The real service assigns the PlayFabId; here it is the first 8 bytes of the SHA-256
            // of title id and login id, as 16 hex digits.
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(PlayFabSettings.TitleId + "/" + id));
            PlayFabHttp.PlayFabId = Convert.ToHexString(hash, 0, 8);
            resultCallback?.Invoke(new LoginResult { PlayFabId = PlayFabHttp.PlayFabId });
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            resultCallback?.Invoke(new GetTimeResult { Time = DateTime.UtcNow });
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            Events.Add(request);
            Debug.Log("PlayFab event: " + request.EventName + " {" + string.Join(", ", request.Body.Select(p => p.Key + "=" + p.Value)) + "}");
            resultCallback?.Invoke(new WriteEventResponse { EventId = Guid.NewGuid().ToString("N") });
        }
    }
}
