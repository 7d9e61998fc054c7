using UnityEngine;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// Base of a scene's sound manager: plays the background music picked from the BGMPathDefinition
/// table, one-shot and looping sounds by FMOD event path, and mutes music and sounds. Music is heard
/// only while it is unmuted and enabled in the settings (MusicEnable); sounds likewise (SFXEnable).
/// </summary>
public class SoundManager<T> : MonoBehaviour where T : SoundManager<T>
{
    public static T instance;

    public BGMPathDefinition[] bgmPathDefinitions;

    protected EventInstance BGMEvent;
    protected BGMType currentAmbientAudio;

    private string bgmEventPath;
    private bool bgmMuted;
    private bool uiMuted;
    private readonly Dictionary<string, EventInstance> loopSounds = new Dictionary<string, EventInstance>();

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (BGMEvent != null)
        {
            BGMEvent.stop(STOP_MODE.IMMEDIATE);
            BGMEvent.release();
            BGMEvent = null;
        }
        foreach (EventInstance loop in loopSounds.Values)
        {
            loop.stop(STOP_MODE.IMMEDIATE);
            loop.release();
        }
        loopSounds.Clear();

        if (instance == this)
        {
            instance = null;
        }
    }

    private bool MusicAudible
    {
        get { return !bgmMuted && GameController.Instance.MusicEnable; }
    }

    private bool SoundsAudible
    {
        get { return !uiMuted && GameController.Instance.SFXEnable; }
    }

    public virtual void SetMute(bool muteAll)
    {
        SetMute(muteAll, muteAll);
    }

    public void SetMute(bool BGM_mute, bool UI_Mute)
    {
        bgmMuted = BGM_mute;
        uiMuted = UI_Mute;

        if (BGMEvent != null)
        {
            BGMEvent.setVolume(MusicAudible ? 1f : 0f);
        }
        foreach (EventInstance loop in loopSounds.Values)
        {
            loop.setVolume(SoundsAudible ? 1f : 0f);
        }
    }

    public virtual void PlayBGM(BGMType type)
    {
        currentAmbientAudio = type;
        CheckBGMEventInstance();
    }

    /// <summary>
    /// Makes BGMEvent the running, unpaused event of currentAmbientAudio: an event of another music
    /// is stopped and replaced, the same one keeps playing where it is.
    /// </summary>
    protected void CheckBGMEventInstance()
    {
        string path = GetBGMPath(currentAmbientAudio);

        if (BGMEvent != null && bgmEventPath != path)
        {
            BGMEvent.stop(STOP_MODE.ALLOWFADEOUT);
            BGMEvent.release();
            BGMEvent = null;
        }

        if (BGMEvent == null)
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("No music path defined for " + currentAmbientAudio);
                return;
            }
            BGMEvent = RuntimeManager.CreateInstance(path);
            bgmEventPath = path;
            BGMEvent.start();
        }

        BGMEvent.setPaused(false);
        BGMEvent.setVolume(MusicAudible ? 1f : 0f);
    }

    private string GetBGMPath(BGMType type)
    {
        if (bgmPathDefinitions != null)
        {
            foreach (BGMPathDefinition definition in bgmPathDefinitions)
            {
                if (definition != null && definition.ambientAudioType == type)
                {
                    return definition.path;
                }
            }
        }
        return null;
    }

    public void PlaySoundOnce(string path)
    {
        if (string.IsNullOrEmpty(path) || !SoundsAudible)
        {
            return;
        }
        RuntimeManager.PlayOneShot(path);
    }

    /// <summary>
    /// Starts the looping event of the path unless it already runs; StopSound ends it.
    /// </summary>
    public void PlayLoopSounds(string path)
    {
        if (string.IsNullOrEmpty(path) || loopSounds.ContainsKey(path))
        {
            return;
        }
        EventInstance loop = RuntimeManager.CreateInstance(path);
        loop.setVolume(SoundsAudible ? 1f : 0f);
        loop.start();
        loopSounds.Add(path, loop);
    }

    public void StopSound(string path)
    {
        EventInstance loop;
        if (string.IsNullOrEmpty(path) || !loopSounds.TryGetValue(path, out loop))
        {
            return;
        }
        loop.stop(STOP_MODE.ALLOWFADEOUT);
        loop.release();
        loopSounds.Remove(path);
    }
}
