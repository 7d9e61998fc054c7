using UnityEngine;

/// <summary>
/// The run's screen overlay.
/// </summary>
public class UI_InGame : SceneSingleton<UI_InGame>
{
    public GameObject notEnoughGemsView;

    public void ShowNotEnoughGems()
    {
        if (notEnoughGemsView != null)
        {
            notEnoughGemsView.SetActive(true);
        }
    }

    /// <summary>
    /// The not-enough-gems view's close button: back to the revive offer it came from (revive or
    /// give up).
    /// </summary>
    public void CloseNotEnoughGems()
    {
        if (notEnoughGemsView != null)
        {
            notEnoughGemsView.SetActive(false);
        }
        ShowResurrectDialog(resurrectAccepted, resurrectDenied, ResurrectCost, ResurrectCount);
    }

    public GameObject pauseView;
    public GameObject resurrectView;

    private System.Action<bool> resurrectAccepted;
    private System.Action resurrectDenied;

    /// <summary>
    /// Lolipops collected in the run, as shown.
    /// </summary>
    public int LolipopNum { get; private set; }

    public bool IsPauseButtonInteractable { get; private set; } = true;

    public bool IsPauseDialogVisible { get; private set; }

    public bool IsResurrectDialogVisible { get; private set; }

    /// <summary>
    /// What the revive on offer costs, and how many revives the run has had.
    /// </summary>
    public NonIapPurchaseData ResurrectCost { get; private set; }

    public int ResurrectCount { get; private set; }

    public void UpdateLolipopNum(int count)
    {
        LolipopNum = count;
    }

    public void SetPauseButtonInteractable(bool interactable)
    {
        IsPauseButtonInteractable = interactable;
    }

    /// <summary>
    /// Offers a revive; the dialog's buttons answer through AcceptResurrect or DenyResurrect. The
    /// pause button is off while it is shown.
    /// </summary>
    public void ShowResurrectDialog(System.Action<bool> accepted, System.Action denied, NonIapPurchaseData cost, int resurrectCount)
    {
        resurrectAccepted = accepted;
        resurrectDenied = denied;
        ResurrectCost = cost;
        ResurrectCount = resurrectCount;
        IsResurrectDialogVisible = true;
        SetPauseButtonInteractable(false);
        if (resurrectView != null)
        {
            resurrectView.SetActive(true);
        }
    }

    /// <summary>
    /// The revive button (watchAds false, paid with gems) or the watch-an-ad button.
    /// </summary>
    public void AcceptResurrect(bool watchAds)
    {
        System.Action<bool> accepted = resurrectAccepted;
        CloseResurrectDialog();
        if (accepted != null)
        {
            accepted(watchAds);
        }
    }

    public void DenyResurrect()
    {
        System.Action denied = resurrectDenied;
        CloseResurrectDialog();
        if (denied != null)
        {
            denied();
        }
    }

    /// <summary>
    /// Pauses the run and shows the pause dialog.
    /// </summary>
    public void PausedGame()
    {
        IsPauseDialogVisible = true;
        if (pauseView != null)
        {
            pauseView.SetActive(true);
        }
        if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            SceneSingletonRequireExisting<IngameController>.Instance.Paused = true;
        }
    }

    /// <summary>
    /// The pause dialog's resume button.
    /// </summary>
    public void ResumeGame()
    {
        IsPauseDialogVisible = false;
        if (pauseView != null)
        {
            pauseView.SetActive(false);
        }
        if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            SceneSingletonRequireExisting<IngameController>.Instance.Paused = false;
        }
    }

    /// <summary>
    /// The offer's answers are kept, for the not-enough-gems view to lead back to it.
    /// </summary>
    private void CloseResurrectDialog()
    {
        IsResurrectDialogVisible = false;
        if (resurrectView != null)
        {
            resurrectView.SetActive(false);
        }
    }
}
