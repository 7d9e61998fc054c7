// Stand-in for Unity's engine (UnityEngine.Animation), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    /// <summary>A clip of animation; only its length in seconds is kept (an asset {"length": seconds}).</summary>
    public sealed class AnimationClip : Object
    {
        public float length = 1f;
    }

    /// <summary>
    /// Plays its clip: it is playing from Play until the clip's length has passed as the loop advances
    /// (or Stop). Like the engine it plays automatically when its object becomes active, if it has a clip.
    /// </summary>
    public sealed class Animation : Behaviour, ITicking, IActivated
    {
        public AnimationClip clip;
        public bool playAutomatically = true;

        [EngineState] private float playedTime;
        [EngineState] private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            playing = true;
            playedTime = 0f;
            return true;
        }

        public void Stop()
        {
            playing = false;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (playing && enabled)
            {
                playedTime += deltaTime;
                playing = playedTime < clip.length;
            }
        }

        void IActivated.ActiveChanged(bool active)
        {
            if (active && playAutomatically)
            {
                Play();
            }
            else if (!active)
            {
                Stop();
            }
        }
    }
}
