// Stand-in for the Unity engine's assets and media components: TextAsset, Texture2D (reads a PNG's
// size), AudioClip, AudioSource over simulated time, Animation with named clips and events, Canvas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Takes the size from a PNG's header; false for bytes that are not a PNG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var signature = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // JPG, which Unity's LoadImage also accepts, gives false here, and no pixels are kept:
            // only the width and height, read big-endian from bytes 16 to 23.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature))
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Plays without sound: time advances while playing and goes back to 0 on Stop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public float time { get; set; }

        public void Play()
        {
            time = 0;
            isPlaying = true;
        }

        public void Stop()
        {
            time = 0;
            isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = true;
        }

        /// <summary>
        /// Does nothing here; Unity plays the clip once over whatever is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        void Update()
        {
            // time keeps growing while playing, since AudioClip has no length here; in Unity a
            // source that does not loop stops at the clip's end.
            if (isPlaying)
            {
                time += Time.deltaTime;
            }
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
        }
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
    }

    /// <summary>
    /// Play runs the current clip at its state's speed over simulated time and sends each event's
    /// function to the object when its time is reached.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationClip playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
        }

        public AnimationClip GetClip(string name)
        {
            return clips.FirstOrDefault(c => c.name == name);
        }

        public AnimationState this[string name]
        {
            get
            {
                if (!states.ContainsKey(name))
                {
                    states[name] = new AnimationState();
                }
                return GetClip(name) == null ? null : states[name];
            }
        }

        public bool Play()
        {
            playing = clip;
            this[clip.name].time = 0;
            return true;
        }

        void Update()
        {
            if (playing == null)
            {
                return;
            }
            var state = this[playing.name];
            var from = state.time;
            state.time = Math.Min(from + Time.deltaTime * state.speed, playing.length);
            var current = playing;
            if (state.time >= playing.length)
            {
                playing = null;
            }
            foreach (var evt in current.events.Where(e => e.time > from && e.time <= state.time || e.time == 0 && from == 0))
            {
                gameObject.SendMessage(evt.functionName);
            }
        }
    }

    public class Canvas : Behaviour
    {
    }
}
