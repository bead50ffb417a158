// Stand-in for the PlayFab client SDK's models (PlayFab.ClientModels and PlayFab.SharedModels).
using System;
using System.Collections.Generic;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
    }
}

namespace PlayFab.ClientModels
{
    using PlayFab.SharedModels;

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string AndroidDeviceId;
    }

    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string DeviceId;
    }

    /// <summary>
    /// Unlike PlayFab's model, this carries only CustomId, without CreateAccount or the other
    /// optional fields.
    /// </summary>
    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
    }

    public class GetTimeRequest : PlayFabRequestCommon
    {
    }

    public class GetTimeResult : PlayFabResultCommon
    {
        public DateTime Time;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
        public string EventId;
    }
}
