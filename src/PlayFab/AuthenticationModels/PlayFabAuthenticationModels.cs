using System;
using PlayFab.SharedModels;

namespace PlayFab.AuthenticationModels
{
    /// <summary>
    /// The entity key is the identifier for any entity object: title, title player account, character, namespace, etc.
    /// </summary>
    [Serializable]
    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    [Serializable]
    public class GetEntityTokenRequest : PlayFabRequestCommon
    {
        /// <summary>
        /// The entity whose token is requested.
        /// </summary>
        public EntityKey Entity;
    }

    [Serializable]
    public class GetEntityTokenResponse: PlayFabResultCommon
    {
        public EntityKey Entity;
        public string EntityToken;
        /// <summary>
        /// Null when the service gives no expiry.
        /// </summary>
        public DateTime? TokenExpiration;
    }
}
