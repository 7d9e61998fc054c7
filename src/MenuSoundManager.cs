using UnityEngine;

public class MenuSoundManager : SoundManager<MenuSoundManager> {
    private int muteCount = 0;

    private bool isMute  {
        get {
            return muteCount > 0;
        }
    }

    /// <summary>
    /// The count starts at 1 when music is disabled in settings, and the music is muted to match it;
    /// menu sounds are unmuted.
    /// </summary>
    private void OnEnable() {
        PlayBGM(BGMType.Mainmenu);
        muteCount = GameController.Instance.MusicEnable ? 0 : 1;
        base.SetMute(isMute, false);
    }

    /// <summary>
    /// An unmute takes effect only once every earlier mute has been matched by one; the music stays
    /// muted while the setting disables it.
    /// </summary>
    public override void SetMute(bool muteAll) {
        if(!muteAll) {
            muteCount--;
        }
        if(isMute && !muteAll) {
            // Back down to the mute of the music setting, the menu sounds are heard again.
            base.SetMute(true, muteCount > (GameController.Instance.MusicEnable ? 0 : 1));
            return;
        }
        
        base.SetMute(muteAll);

        if(muteAll) {
            muteCount++;
        }
    }

}
