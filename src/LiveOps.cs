/*
 * Logs the client into PlayFab with a login type chosen by platform and records success in a
 * static flag that IsLoggedIn reports. The flag is set only from the asynchronous callbacks, so it
 * stays false until PlayFab answers.
 */
using PlayFab;
using PlayFab.ClientModels;
using pie.liveops;
using UnityEngine;

public static class LiveOps
{
    static bool loggedIn;

    public static bool IsLoggedIn()
    {
        return loggedIn;
    }

    public static void Login()
    {
        // A repeat call after a completed login is refused and logged rather than starting a
        // second session.
        if (loggedIn)
        {
            Debug.LogError("liveops.Login() called but we are already logged in");
            return;
        }
        
        Debug.Log("Logging into PlayFab...");
        PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        // Android and iOS log in by the device's unique identifier with CreateAccount set, so a
        // first launch creates the account; every other platform, editor included, shares one
        // fixed custom ID.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                var androidRequest = new LoginWithAndroidDeviceIDRequest
                {
                    CreateAccount = true,
                    AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
                };
                PlayFabClientAPI.LoginWithAndroidDeviceID(androidRequest, OnLoginSuccess, OnLoginFailure);
                break;
            case RuntimePlatform.IPhonePlayer:
                var iosRequest = new LoginWithIOSDeviceIDRequest
                {
                    CreateAccount = true,
                    DeviceId = SystemInfo.deviceUniqueIdentifier
                };
                PlayFabClientAPI.LoginWithIOSDeviceID(iosRequest, OnLoginSuccess, OnLoginFailure);
                break;
            default:
                var request = new LoginWithCustomIDRequest {CustomId = "TestPlayfabUser"};
                PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
                break;
        }
    }

    static void OnLoginSuccess(LoginResult result)
    {
        Debug.Log("Logged into PlayFab with id " + result.PlayFabId);
        loggedIn = true;
    }

    static void OnLoginFailure(PlayFabError error)
    {
        Debug.LogError("PlayFab login failed with following error report:");
        Debug.LogError(error.GenerateErrorReport());
        loggedIn = false;
    }
}
