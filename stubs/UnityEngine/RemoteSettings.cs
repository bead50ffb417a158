// Stand-in for Unity's remote settings service: fetches its JSON over HTTP from the address the
// host sets, at the first frame and on ForceUpdate, and raises Completed on the main thread at the
// first frame after the request, once it has finished.
using System;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        static JObject values = new JObject();
        static WWW request;
        static bool requested;

        /// <summary>
        /// Where the service answers; set by the host.
        /// </summary>
        public static string Url { get; set; }

        public static event Action<bool, bool, int> Completed;

        public static void ForceUpdate()
        {
            requested = true;
            request = new WWW(Url);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.Value<int?>(key) ?? defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return values.Value<bool?>(key) ?? defaultValue;
        }

        internal static void Tick()
        {
            if (!requested)
            {
                ForceUpdate();
            }
            if (request == null)
            {
                return;
            }
            while (!request.isDone)
            {
                System.Threading.Thread.Sleep(1);
            }
            var answer = request;
            request = null;
            if (answer.error != null)
            {
                Debug.LogWarning("RemoteSettings: " + answer.error);
                int.TryParse(answer.error.Split(' ')[0], out var status);
                Completed?.Invoke(false, false, status);
                return;
            }
            values = JObject.Parse(answer.text);
            Completed?.Invoke(true, true, 200);
        }
    }
}
