// Stand-in of the engine's ParticleSystem and its emission module: not the engine. Plain holders:
// Play keeps the state that isPlaying reports; nothing is simulated or drawn, so no particle is
// emitted: the system holds only the particles the game hands it with SetParticles.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
        }

        // A view of the system's emission settings, as in the engine: setting through it sets the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.enableEmission; } set { system.enableEmission = value; } }

            public MinMaxCurve rate
            {
                get { return new MinMaxCurve { constantMax = system.emissionRate }; }
                set { system.emissionRate = value.constantMax; }
            }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_EnableEmission = true;
        [SerializeField] float m_EmissionRate = 10f;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] float m_StartSize = 1f;
        [SerializeField] float m_StartSpeed = 5f;
        readonly List<Particle> particles = new List<Particle>();
        bool playing;

        public float duration { get { return m_Duration; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }

        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }

        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }

        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }

        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }

        public bool isPlaying { get { return playing; } }

        public int particleCount { get { return particles.Count; } }

        public void Play() { playing = true; }

        // Nothing is simulated.
        public void Simulate(float t, bool withChildren, bool restart) { }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        // The particles become the first size of the array; those whose lifetime ran out are removed.
        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                if (particles[i].remainingLifetime > 0f) this.particles.Add(particles[i]);
        }
    }
}
