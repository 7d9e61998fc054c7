using UnityEngine;

public class MenuSoundManager : SoundManager<MenuSoundManager> {
    private int muteCount = 0;

    private bool isMute  {
        get {
            return muteCount > 0;
        }
    }

    /// <summary>
    /// Order matters: SetMute(false) runs before muteCount is assigned, so its decrement is
    /// overwritten. The count starts at 1 when music is disabled in settings.
    /// </summary>
    private void OnEnable() {
        PlayBGM(BGMType.Mainmenu);
        SetMute(false);
        muteCount = GameController.Instance.MusicEnable ? 0 : 1;
    }

    /// <summary>
    /// An unmute takes effect only once every earlier mute has been matched by one.
    /// </summary>
    public override void SetMute(bool muteAll) {
        if(!muteAll) {
            muteCount--;
        }
        if(isMute && !muteAll) {
            return;
        }
        
        base.SetMute(muteAll);

        if(muteAll) {
            muteCount++;
        }
    }

}
