// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener): play state and timing only, no sound.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; settable by the host (default 1).</summary>
        public float length = 1f;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;

        [NonSerialized] private bool playing;
        [NonSerialized] private float playedTime;

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || playedTime < clip.length); }
        }

        public void Play()
        {
            playing = true;
            playedTime = 0f;
        }

        public void Stop()
        {
            playing = false;
            playedTime = 0f;
        }

        /// <summary>
        /// Empty here, so nothing plays and no object is made; Unity creates a temporary one-shot
        /// audio source for the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        internal void Advance()
        {
            if (!playing || (AudioListener.pause && !ignoreListenerPause))
            {
                return;
            }
            playedTime += Time.unscaledDeltaTime;
            if (!isPlaying)
            {
                playing = false;
            }
        }
    }
}
