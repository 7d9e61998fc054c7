/*
 * Extends the shared sound manager with counted pause muting, an in-game sound effects fader,
 * boss-track substitution and pitch slides around pausing. Mutes and unmutes that change pause are
 * counted, so the music comes back only once every such mute has been matched by an unmute.
 * PitchBGMDown slides the music pitch to zero and then pauses the event. PitchBGMUp stops that
 * slide and ramps the pitch back up to one.
 */
using UnityEngine;
using System.Collections;
using FMOD.Studio;

public class GameSoundManager : SoundManager<GameSoundManager>
{
    /// <summary>
    /// Seconds a full pitch slide takes, measured in unscaled time, so the slide still runs while
    /// the game's time scale is zero.
    /// </summary>
    public float pitchChangeTime;
    /// <summary>
    /// Mutes with changePause minus unmutes with changePause; an unmute only goes through once this
    /// is back to zero or below.
    /// </summary>
    protected int pauseCalled = 0;
    #region CACHE VAIRBLE

    protected VCA inGame_sfxVCA;
    // The running pitch-down slide, stopped by a pitch-up so it cannot pause the music afterwards.
    Coroutine pitchDownCoroutine;

    #endregion

    public bool isPaused {
        get
        {
            return pauseCalled > 0;
        }
    }

    //======================================================================
    //  UNITY METHOD
    //======================================================================	
    protected override void Awake()
    {
        base.Awake();
        FMODUnity.RuntimeManager.StudioSystem.getVCA("vca:/inGameSFX", out inGame_sfxVCA);
    }

    private void OnEnable()
    {
        SetMute(false);
        // The count is reset after the unmute above, because that unmute has just decremented it.
        pauseCalled = 0;
    }
    ////======================================================================
    //// METHOD
    ////======================================================================
    public override void SetMute(bool muteAll)
    {
        SetMute(muteAll, muteAll, muteAll, true);
    }

    /// <summary>
    /// Example: two pause mutes leave the count at 2; the first unmute drops it to 1 and returns
    /// with the music still muted, and the second drops it to 0 and unmutes.
    /// </summary>
    public void SetMute(bool BGM_mute,bool UI_Mute,bool INGAME_SFX_Mute,bool changePause = true)
    {

        if (changePause && !BGM_mute)
        {
            pauseCalled--;
        }

        if (changePause && !BGM_mute && isPaused) return;
        base.SetMute(BGM_mute, UI_Mute);
        
        if (inGame_sfxVCA != null)
        {
            // The fader is 1 only when in-game effects are not muted and the effects setting is
            // on; otherwise it is 0.
            inGame_sfxVCA.setFaderLevel(!INGAME_SFX_Mute && GameController.Instance.SFXEnable ? 1 : 0);
        }
        
        if (changePause && BGM_mute)
        {
            // The count goes up only after the mute is applied, so the isPaused check above sees
            // the count from before this call.
            pauseCalled++;
        }
    }

    public override void PlayBGM(BGMType type)
    {
        CheckBGMType(ref type);
        base.PlayBGM(type);
    }

    /// <summary>
    /// PlayBGM and PitchBGMUp both pass through here, so the running track becomes the boss track
    /// during a boss battle.
    /// </summary>
    private void CheckBGMType(ref BGMType type)
    {
        if (type == BGMType.IngameRunning && IngameController.Instance.isBossBattle)
        {
            type = BGMType.IngameBoss;
        }
    }

    public void PitchBGMDown()
    {
        pitchDownCoroutine = StartCoroutine(PitchBGMDownIEnumerator());
    }

    IEnumerator PitchBGMDownIEnumerator()
    {
        if (BGMEvent != null)
        {
            bool isOnPause = false;
            BGMEvent.getPaused(out isOnPause);
            // An event that is already paused is left alone and gets no slide.
            if (!isOnPause)
            {
                float pitch = 1f;
                float t = 1f;

                while (t > 0)
                {
                    yield return null;
                    // Each frame takes off the elapsed share of pitchChangeTime, capped at 1. With
                    // pitchChangeTime at 0 the division gives infinity, the cap turns it into 1,
                    // and the slide ends after one frame.
                    t -= Mathf.Min(Time.unscaledDeltaTime / pitchChangeTime, 1f);
                    BGMEvent.setPitch(t * pitch);
                }
                BGMEvent.setPaused(true);
            }
        }
    }

    public void PitchBGMUp(BGMType bgm)
    {
        CheckBGMType(ref bgm);
        currentAmbientAudio = bgm;
        if (pitchDownCoroutine != null)
        {
            StopCoroutine(pitchDownCoroutine);
        }
        // The pitch-up routine is not stored, so nothing stops it once it has started.
        StartCoroutine(PitchBGMUpIEnumerator());
    }

    IEnumerator PitchBGMUpIEnumerator()
    {
        CheckBGMEventInstance();

        // When music is disabled, the pitch is restored at once and no ramp runs.
        if (!GameController.Instance.MusicEnable)
        {
            BGMEvent.setPitch(1f);
            yield break;
        }

        float targetPithch = 1;

        float t = 0;

        while (t < 1)
        {
            // The pitch is set before the yield, so the first frame plays at pitch 0. The line
            // after the loop sets exactly 1 in case t overshoots on the last step.
            BGMEvent.setPitch(t * targetPithch);
            yield return null;

            t += Mathf.Min(Time.unscaledDeltaTime / pitchChangeTime, 1f);
        }
        BGMEvent.setPitch(1f);
    }
}
