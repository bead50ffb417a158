/*
 * Manifest data types for series, seasons and episodes; Episode also loads its own script.
 * LoadStory reads the episode text once, compiles it into a Yarn Dialogue, and takes the lead
 * actor from the JSON array entry that carries an isMetaData key. SetEpisodeName must run first,
 * because it builds the file name that LoadStory loads.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Yarn;

namespace pie.Data.Stories
{
    [System.Serializable]
    public class Episode
    {
        public string title;
        public string synopsis;
        public string releaseData;
        public string status;
        public int version;

        public string Text;
        public string LeadActor { get; private set; }
        public Dialogue dialogue;
        public string file;

        private bool isLoaded;

        public void LoadStory()
        {
            // Later calls return at once and keep the first Text and dialogue.
            if (isLoaded)
            {
                return;
            }

            isLoaded = true;
            Text = IO.ResourceLoader.LoadEpisode(file);

            dialogue = new Dialogue(null)
            {
                LogDebugMessage = Debug.Log,
                LogErrorMessage = Debug.LogError
            };

            dialogue.LoadString(Text, "<input>");

            // Get json metadata and set the lead actor
            var jsonValues = (JArray)JsonConvert.DeserializeObject(Text);
            // Single requires exactly one metadata entry; none, or more than one, throws.
            JToken metaNode = jsonValues.Single(x => x["isMetaData"] != null);

            LeadActor = GetValue(metaNode, "actor");
        }

        private string GetValue(JToken node, string key)
        {
            // Key isn't required, so let's handle it by returning null
            object actorNode = node[key];
            // A missing key gives null here, and empty or whitespace values are treated the same
            // as missing.
            var value = actorNode?.ToString();
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            Debug.LogWarning("Episode '" + file + "' is missing '" + key + "'.");
            return null;
        }

        public void SetEpisodeName(string series, int season, int episode)
        {
            // Versions below 1 are raised to 1. Example: series "abc", season 2, episode 3,
            // version 0 gives "abc_s2_e3_v1".
            version = Mathf.Max(version, 1);
            file = series + "_s" + season + "_e" + episode + "_v" + version;
        }
    }

    [System.Serializable]
    public class Season
    {
        public string title;
        public string status;
        public string coverStore;
        public string coverDetail;
        public int seasonNumber;
        public Episode[] episodes;

        /// <summary>
        /// Any status other than exactly "released" counts as not fully released.
        /// </summary>
        public bool isFullyReleased => status == "released";
    }

    [System.Serializable]
    public class Series
    {
        public string name;
        public string title;
        public string[] franchises;
        public string[] genres;
        public Season[] seasons;
    }
}
