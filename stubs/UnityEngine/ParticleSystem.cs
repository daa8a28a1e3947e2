// Stand-in for the Unity engine's ParticleSystem: play state and settings only, no particles.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system != null && system.emissionEnabled; }
                set
                {
                    if (system != null)
                    {
                        system.emissionEnabled = value;
                    }
                }
            }
        }

        public bool loop = true;
        public bool playOnAwake = true;
        internal bool emissionEnabled = true;
        [NonSerialized] private bool playing;

        public EmissionModule emission
        {
            get { return new EmissionModule { system = this }; }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Play(bool withChildren)
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
        }
    }
}
