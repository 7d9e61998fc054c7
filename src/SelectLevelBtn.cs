/*
 * Configures one level button on the level map. SetView stores the scene, difficulty and level
 * indices, chooses boss or ordinary artwork, dims stars beyond the earned count, shows an
 * unclaimed first-clear reward icon, and binds the click to claim that reward, open the level
 * through chooseScript, or show an unlock hint. Show plays a drop-and-bounce tween; for a
 * clickable boss level with no stars it then fades in highlighted artwork and only afterwards
 * enables the button. GetFirstRewardCallback rebinds the click to opening the level once a claim
 * succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LevelDefinitions;
using DG.Tweening;

public class SelectLevelBtn : MonoBehaviour {
	public Image generalImg;
	public Image bossImg;
	public Image levelNumber;
	public Image bossOn;
	public Image[] star;
	public Image rewardCard;
	public GameObject allowGetFirstRewardPraticle;
	public Sprite starOff;
	public UI_ChooseLevel chooseScript;

	[FMODUnity.EventRef]
	public string clickSound;

    //关在boss关卡开启动画
    public Animator animator;
    /// <summary>
    /// Indexed by SetAnimation: 0 for level index 3 and for the tallest ordinary button, 1 for
    /// other boss levels.
    /// </summary>
    public RuntimeAnimatorController[] animationControllers;
    public Button nowUseBtn;

	private int sceneId;
	private int dif;
	private int levelId;
	private string bossId;
    private bool tallest;
	private bool showFirstReward;
	private bool allowGetFirstReward;
	/// <summary>
	/// Set by SetView and read by ShowAnimation to start the boss highlight.
	/// </summary>
	private bool showOpenBossLevel; 

    public void SetView(int sceneId, int dif, int levelId, Sprite bg, Sprite number, int starAmount,bool allowOnClick, bool tallest,bool showHint,string bossID = null){
		this.sceneId = sceneId;
		this.dif = dif;
		this.levelId = levelId;
		this.bossId = bossID;
        this.tallest = tallest;
        animator.enabled = false;



		if (bossID != null) {
			levelNumber.gameObject.SetActive (false);
			bossImg.gameObject.SetActive (true);
			generalImg.gameObject.SetActive (false);
			// Artwork variant 2 once any star is earned, otherwise the difficulty, e.g. difficulty
			// 0 with no stars uses variant 0.
			int level= starAmount >0?2:dif;
			bossImg.sprite = SceneSingleton<UI_SpritesManager>.Instance.GetBossLevelBtnImage (bossID,level);
			// The button's hit area is sized to match the artwork shown.
			nowUseBtn.GetComponent<RectTransform> ().sizeDelta = bossImg.GetComponent<RectTransform> ().sizeDelta;
		} else {
            generalImg.gameObject.SetActive(true);
			bossImg.gameObject.SetActive (false);
			generalImg.sprite = bg;
            if (tallest)
            {
                RectTransform rt = levelNumber.GetComponent<RectTransform>();
                rt.localPosition += new Vector3(0, 10, 0);
            }
			levelNumber.sprite = number;
            nowUseBtn.GetComponent<RectTransform>().sizeDelta = generalImg.GetComponent<RectTransform>().sizeDelta;
		}

		if (starAmount == 0) {
			// With no stars the whole star row is hidden through its parent.
			star [0].transform.parent.gameObject.SetActive (false);
		} else {
			// Walks down from the third star, turning off each one above the earned count and
			// stopping at the first earned; 1 star dims stars 2 and 1 and leaves star 0.
			for (int i = 2; i >= 0; i--) {
				if ((i + 1) > starAmount) {
					star [i].sprite = starOff;
				} else {
					break;
				}
			}
		}

		allowGetFirstReward = false;
		LevelFirstGeneralReward rewardInfo= GameDatas.levels.GetLevelFirstReward (sceneId, levelId,dif);
		showFirstReward = rewardInfo != null;
		if (showFirstReward) {
			//检查是否领取过了(没领取过的标记仍是0，领取过t了）
			int getReward= Singleton<GameState>.Instance.pveHandler.GetFirstRewarded (dif, sceneId, levelId);
			if (getReward == (int)TaskHandle.TaskGetRewardState.Rewarded) { 
				showFirstReward = false;
			} else {
				
				//显示卡片图标
				ResourceType type = rewardInfo.类型;
				// When the reward names a card, that card's rarity replaces the reward's own type
				// for the icon.
				if (!string.IsNullOrEmpty (rewardInfo.奖励ID)) {
					switch (GameDatas.cards.GetCardDefinition(rewardInfo.奖励ID).Type) {
					case CardDefinition.CardType.Common:
						type = ResourceType.COMMON_CARD;
						break;
					case CardDefinition.CardType.Epic:
						type = ResourceType.EPIC_CARD;
						break;
					case CardDefinition.CardType.Rare:
						type = ResourceType.RARE_CARD;
						break;
					default:
						break;
					}
				}
				rewardCard.sprite = SceneSingleton<UI_SpritesManager>.Instance.GetCardTypeIconSprite(type);
		
				// Moving the parent last draws this button above its siblings.
				transform.parent.SetAsLastSibling ();
				// Claiming is offered only in the CanReward state and with at least one star.
				allowGetFirstReward = getReward ==(int) (TaskHandle.TaskGetRewardState.CanReward) && starAmount > 0;//达成领取条件则给个动画显示出来
				allowGetFirstRewardPraticle.SetActive (allowGetFirstReward);
				rewardCard.GetComponent<Animator> ().enabled = allowGetFirstReward;
			}
		}
		rewardCard.transform.parent.gameObject.SetActive (showFirstReward);
		
		gameObject.SetActive (true);
		
		// Starts non-interactable; a clickable boss level with no stars stays disabled until
		// ShowBossBtnAnimation enables it.
		nowUseBtn.interactable = false;
		
		if (allowOnClick && bossID !=null&& starAmount==0 ) {//第一个boss关不允许点击
			showOpenBossLevel = true;
		} else {
			nowUseBtn.interactable = allowOnClick;
		}

		// Cleared because SetView can be called again on the same button.
		nowUseBtn.onClick.RemoveAllListeners ();
		// Priority is claim, then open level, then hint; the hint branch enables the button even
		// though the level itself can't be opened.
		if (allowGetFirstReward) {
			RectTransform rect = rewardCard.transform.parent.GetComponent<RectTransform> ();
			rect.localScale*=1.5f;
			rect.localPosition = new Vector3 (0, 100, 0);
			nowUseBtn.onClick.AddListener (delegate {
				// The mark uses 1-based indices: difficulty 0, scene 1, level 2 give "1-2-3".
				string rewardMark = string.Format ("{0}-{1}-{2}", dif + 1, sceneId + 1, levelId + 1);
				Singleton<GameState>.Instance.pveHandler.GetFirstReward (GetFirstRewardCallback,rewardMark);
                SoundManager<MenuSoundManager>.instance.PlaySoundOnce(clickSound);
			});
		} else if (allowOnClick) {
			nowUseBtn.onClick.AddListener (delegate {
				chooseScript.LevelBtnOnClick (levelId);
                SoundManager<MenuSoundManager>.instance.PlaySoundOnce(clickSound);
			});
		} else if (showHint) {
			nowUseBtn.interactable = true;
			nowUseBtn.onClick.AddListener (delegate {
				ShowHint ();
			});
		}
        
	}

	public void Show(){
		StartCoroutine ("ShowAnimation");
	}

	private IEnumerator ShowAnimation(){
		RectTransform rt = GetComponent<RectTransform> ();
		// Slides to y 0 in 0.2 s, stretches Y to 1.2 over 0.1 s, then settles to 1 over 0.15 s.
		rt.DOAnchorPosY (0,0.2f);
		yield return new WaitForSeconds (0.2f);
		rt.DOScaleY (1.2f, 0.1f);
		yield return new WaitForSeconds (0.1f);;
		rt.DOScaleY (1f, 0.15f);

		if (showOpenBossLevel) {
			StartCoroutine (ShowBossBtnAnimation(bossId));  
		}
	}

	public IEnumerator ShowBossBtnAnimation(string bossID){ 
		yield return new WaitForSeconds (0.5f);
		bossOn.gameObject.SetActive (true);
		bossOn.sprite = SceneSingleton<UI_SpritesManager>.Instance.GetBossLevelBtnImage (bossID, 2);
		float t = 0;
		bossOn.color = new Color (1, 1, 1, 0);
		// Alpha rises with elapsed time, so the fade takes about a second before being set exactly
		// opaque and the button is enabled.
		while (t < 1) {
			t += Time.deltaTime;
			bossOn.color = new Color (1, 1, 1, t);
			yield return null;
		}
		bossOn.color = new Color (1, 1, 1, 1);
		nowUseBtn.interactable = true;
	}

	public void SetAnimation(){
		if (!string.IsNullOrEmpty (bossId)) {
            animator.enabled = true;
            animator.runtimeAnimatorController= animationControllers[levelId==3?0:1];

        } else if (tallest) {
            animator.enabled = true;
            animator.runtimeAnimatorController = animationControllers[0];
        } else {
            animator.enabled = false;
        }

	}

	/// <summary>
	/// On success the awards are shown, the reward icon hidden and the click switched to opening
	/// the level; on failure the claim listener stays so it can be tried again.
	/// </summary>
	public void GetFirstRewardCallback(bool result,List<ResourceContent> rewards){
		if (result) {
			SceneSingleton<UIManage>.Instance.ShowAward (rewards,null);
			rewardCard.transform.parent.gameObject.SetActive (false);
			nowUseBtn.onClick.RemoveAllListeners ();
			nowUseBtn.onClick.AddListener (() => {
				chooseScript.LevelBtnOnClick (levelId);
				SoundManager<MenuSoundManager>.instance.PlaySoundOnce (clickSound);
			});
		}
	}

	public void ShowHint(){
		string text = string.Empty;
		// Scenes 1–4 map to unlock text keys; any scene outside 0–4 returns without a hint.
		switch (sceneId) {
		case 0:
			break;
		case 1:
			text = "UI.Unlock.MachuPicchu";
			break;
		case 2: 
			text = "UI.Unlock.EasterIsland";
			break;
		case 3:
			text = "UI.Unlock.EasterIsland2";
			break;
		case 4:
			text = "UI.Unlock.China";
			break;
		default:
			return;
		}
		SceneSingleton<UIManage>.Instance.ShowHintView (Translatable.GetTranslation (text));
	}

}
