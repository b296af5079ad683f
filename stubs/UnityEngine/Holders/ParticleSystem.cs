// Stand-in for UnityEngine.ParticleSystem (Unity is not on this machine): no particles; it holds its emission rate and play state, and is alive while playing (a non-looping one until its duration and particle lifetime have passed).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>Unity's defaults: a 5-second looping system whose particles live 5 seconds.</summary>
        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] bool m_EmissionEnabled = true;

        // Playing from creation, as with Unity's "play on awake".
        bool playing = true;
        float startedAt = Time.time;
        float stoppedAt;

        bool Running { get { return playing && (loop || Time.time - startedAt < duration + startLifetime); } }

        public bool isPlaying { get { return Running; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public float emissionRate { get { return m_RateOverTime.constant; } set { m_RateOverTime = value; } }

        public void Play()
        {
            if (Running) return;
            playing = true;
            startedAt = Time.time;
        }

        /// <summary>Stops emitting; the particles already out live on for startLifetime.</summary>
        public void Stop()
        {
            if (!playing) return;
            playing = false;
            stoppedAt = loop ? Time.time : System.Math.Min(Time.time, startedAt + duration);
        }

        /// <summary>Moves the system's clock on by t seconds (from the start when restart is set).</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) startedAt = Time.time;
            startedAt -= t;
        }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return Running || (!playing && Time.time < stoppedAt + startLifetime); }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime { get { return system.m_RateOverTime; } set { system.m_RateOverTime = value; } }
        }

        [System.Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_Constant;

            public MinMaxCurve(float constant) { m_Constant = constant; }

            public float constant { get { return m_Constant; } set { m_Constant = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
