// Stand-in for Unity's engine (UnityEngine.ParticleSystem), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>
    /// Emits nothing visible. Play starts it (and the systems under it); it plays for duration seconds
    /// (for ever when looping) and its particles live startLifetime seconds longer; Stop ends the
    /// emitting at once. Like the engine it plays when its object becomes active if playOnAwake.
    /// </summary>
    public sealed class ParticleSystem : Component, ITicking, IActivated
    {
        public float duration = 5f;
        public bool loop;
        public float startLifetime = 5f;
        public bool playOnAwake = true;

        [EngineState] private bool playing;
        [EngineState] private float playedTime;
        [EngineState] private float aliveUntil = -1f;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.playing = true;
                system.playedTime = 0f;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system.playing)
                {
                    system.playing = false;
                    system.aliveUntil = Time.time + system.startLifetime;
                }
            }
        }

        /// <summary>Playing, or with particles still living, here or in a system under it.</summary>
        public bool IsAlive()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (system.playing || Time.time < system.aliveUntil)
                {
                    return true;
                }
            }
            return false;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!playing)
            {
                return;
            }
            playedTime += deltaTime;
            if (!loop && playedTime >= duration)
            {
                playing = false;
                aliveUntil = Time.time + startLifetime;
            }
        }

        void IActivated.ActiveChanged(bool active)
        {
            if (active && playOnAwake)
            {
                playing = true;
                playedTime = 0f;
            }
            else if (!active)
            {
                playing = false;
                aliveUntil = -1f;
            }
        }
    }
}
