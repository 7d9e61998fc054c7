// Stands in for the FMOD Studio API (namespace FMOD.Studio), not rebuilt: event instances and VCAs
// keep their state (playing, paused, pitch, volume, fader level); no sound is made.
using System.Collections.Generic;
using FMOD;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    /// <summary>
    /// One playing copy of an event. With no sound data an event has no length: once started it
    /// plays until stopped. A released instance becomes invalid once it is stopped (or at once if
    /// it is not playing); calls on an invalid instance do nothing and return ERR_INVALID_HANDLE.
    /// </summary>
    public class EventInstance
    {
        private bool valid;
        private bool released;
        private bool playing;
        private bool paused;
        private float pitch = 1f;
        private float volume = 1f;

        /// <summary>The event path the instance was made from.</summary>
        public string Path { get; private set; }

        /// <summary>How many times start() has been called on it.</summary>
        public int StartCount { get; private set; }

        internal EventInstance(string path, bool valid)
        {
            Path = path;
            this.valid = valid;
        }

        public bool isValid()
        {
            return valid;
        }

        public RESULT start()
        {
            if (!valid)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            playing = true;
            StartCount++;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!valid)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            playing = false;
            if (released)
            {
                valid = false;
            }
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!valid)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            released = true;
            if (!playing)
            {
                valid = false;
            }
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            if (!valid)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            this.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = this.paused;
            return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPitch(float pitch)
        {
            if (!valid)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            this.pitch = pitch;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (!valid)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = this.volume;
            return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>A volume control over a group of events.</summary>
    public class VCA
    {
        private float faderLevel = 1f;

        public string Path { get; private set; }

        internal VCA(string path)
        {
            Path = path;
        }

        public RESULT setFaderLevel(float level)
        {
            faderLevel = level;
            return RESULT.OK;
        }

        public RESULT getFaderLevel(out float level)
        {
            level = faderLevel;
            return RESULT.OK;
        }
    }

    /// <summary>
    /// The studio system reached through RuntimeManager.StudioSystem. Banks are not loaded, so it
    /// serves every "vca:/" path, one object per path, kept for the run.
    /// </summary>
    public class StudioSystem
    {
        private readonly Dictionary<string, VCA> vcas = new Dictionary<string, VCA>();

        internal StudioSystem()
        {
        }

        /// <summary>A path not starting with "vca:/" gives null and ERR_EVENT_NOTFOUND.</summary>
        public RESULT getVCA(string path, out VCA vca)
        {
            vca = null;
            if (path == null || !path.StartsWith("vca:/"))
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            if (!vcas.TryGetValue(path, out vca))
            {
                vca = new VCA(path);
                vcas.Add(path, vca);
            }
            return RESULT.OK;
        }
    }
}
