// Stand-in for the Unity engine's ParticleSystem: settings only, no particles.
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

        public EmissionModule emission
        {
            get { return new EmissionModule { system = this }; }
        }

        /// <summary>
        /// An empty body here, so nothing starts; Unity's Play sets the system emitting particles.
        /// </summary>
        public void Play()
        {
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
        }
    }
}
