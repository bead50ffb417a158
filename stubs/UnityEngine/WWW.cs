// Stand-in for the Unity engine's WWW: a real fetch over HTTP(S) or from a file:// path, done on a
// background task while the caller polls isDone.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly string url;
        volatile bool done;
        Texture2D loadedTexture;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        public bool isDone { get { return done; } }

        /// <summary>
        /// Null on success; otherwise the HTTP status or the failure.
        /// </summary>
        public string error { get; private set; }

        public byte[] bytes { get; private set; } = new byte[0];

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        /// <summary>
        /// Null unless the bytes are an image.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (loadedTexture == null)
                {
                    var image = new Texture2D(2, 2);
                    loadedTexture = image.LoadImage(bytes) ? image : null;
                }
                return loadedTexture;
            }
        }

        public AudioClip GetAudioClipCompressed()
        {
            return new AudioClip(Path.GetFileNameWithoutExtension(url));
        }

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else
                {
                    using (var response = await client.GetAsync(url))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            bytes = await response.Content.ReadAsByteArrayAsync();
                        }
                        else
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        public void Dispose()
        {
        }
    }
}
