/*
 * Sends each analytics event to Unity Analytics, PlayFab and AppsFlyer from one call. A story
 * event first copies the caller's properties for Unity, adding the full story identifier and
 * version string. It then adds episode, season and series plus build, manifest and currency values
 * to the caller's own dictionary. That dictionary goes to PlayFab and, with every value turned
 * into a string, to AppsFlyer.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using pie.Control;
using static pie.Control.Game;
using UnityEngine;
using UnityEngine.Analytics;

namespace pie.liveops
{
    public static class Analytics
    {
        /// <summary>
        /// Sets up AppsFlyer with its developer key and app ID; the tracking calls below go through
        /// the same AppsFlyer class.
        /// </summary>
        public static void Connect()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        }
        
        public static void TrackStoryEventWithReplay(string eventName, Dictionary<string, object> properties = null)
        {
            // The replay count is added only to a dictionary the caller supplied; with null, the
            // event goes out without it.
            if (properties != null)
            {
                properties.Add("replay", DataManager.CurrentStoryIdentifier.ReplayCount);
            }

            TrackStoryEvent(eventName, properties);
        }

        public static void TrackStoryEvent(string eventName, Dictionary<string, object> properties = null)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, object>();
            }
            // Unity gets its copy before the story keys are added, since it sets "episode" to the
            // whole identifier string and Add throws on a key that already exists.
            TrackUnity(eventName, properties);
            AddStoryProperties(properties);
            TrackEvent(eventName, properties);
        }

        /// <summary>
        /// Callers' dictionaries are changed in place and must not already contain any key added
        /// here or in the story helpers, since Dictionary.Add throws on duplicates.
        /// </summary>
        private static void TrackEvent(string eventName, Dictionary<string, object> properties = null)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, object>();
            }

            AddDefaultProperties(properties);
            TrackPlayFab(eventName, properties);
            TrackAppsFlyer(eventName, properties.ToDictionary(x => x.Key, x => x.Value.ToString()));
        }

        private static void TrackUnity(string eventName, IDictionary<string, object> properties)
        {
            var props = new Dictionary<string, object>(properties);
            props.Add("episode", DataManager.CurrentStoryIdentifier.ToString());
            props.Add("version", Flow.VersionString);
            AnalyticsEvent.Custom(eventName, props);
        }

        private static void TrackAppsFlyer(string eventName, Dictionary<string, string> properties)
        {
            AppsFlyer.trackRichEvent(eventName, properties);
        }

        private static void TrackPlayFab(string eventName, Dictionary<string, object> properties)
        {
            // Events are dropped silently while the PlayFab client is not logged in, and a failed
            // write is only logged.
            if (!PlayFabClientAPI.IsClientLoggedIn())
            {
                return;
            }

            var request = new WriteClientPlayerEventRequest
            {
                EventName = eventName,
                Body = properties
            };

            PlayFabClientAPI.WritePlayerEvent(request, null, error =>
            {
                Debug.LogError(error.GenerateErrorReport());
                return;
            });
        }

        private static void AddStoryProperties(IDictionary<string, object> properties)
        {
            properties.Add("episode", DataManager.CurrentStoryIdentifier.Episode);
            properties.Add("season", DataManager.CurrentStoryIdentifier.Season);
            properties.Add("series", DataManager.CurrentStoryIdentifier.Series);
            
        }

        private static void AddDefaultProperties(IDictionary<string, object> properties)
        {
            properties.Add("version", Application.version); // not the same as Flow.VersionString
            properties.Add("build", Flow.BuildNumber); // not the same as Flow.VersionString
            properties.Add("manifest", Remote.ManifestVersion);
            properties.Add("keys", PlayerDataManager.Currencies.Keys);
            properties.Add("diamonds", PlayerDataManager.Currencies.Diamonds);
        }
    }
}
