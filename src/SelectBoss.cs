/*
 * Builds the boss selection list and drives the boss level-up panel. SetView runs on every enable:
 * it destroys the existing cards, then creates one BossCard per boss ID from game data and records
 * each in allBoss, which Equip and UpLevelCallback use to reach them. SetUpLvView opens the panel
 * for one boss, hides ShowUpLevelHideObjs, and fills the model, stars, stats and costs; SetUpLvBtn
 * binds the button to BossLvUp for the shown level. BossLvUp checks fragments, spends currency
 * through the wallet and asks cardUpLvHandle to raise the level, which reports back to
 * UpLevelCallback to refresh the panel. Level 5 is treated as the maximum.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LevelDefinitions;
using System.Collections;
using static CardDefinitions;

public class SelectBoss : MonoBehaviour {
	public GameObject bossItem;
	public GameObject[] ShowUpLevelHideObjs; 
	public ScrollRect content;
	public GameObject bossList;


	[Header("升级信息")]
	public GameObject lvUpView;
	public Text bossName;
	public Transform modelTransform;
	public GameObject[] maxLvHideObj;
	public Text maxLvDesc;
	public Image[] stars;
	public Sprite[] starSprites;
	public Text[] descs;
	public Text[] upDescs;
	public Image[] prices;
	public Text[] priceAmounts;

	public Button upLvBtn;

	[FMODUnity.EventRef]
	public string upgradeAudioPath;

   

	private int nowLevel; 
	//所有boss
	private Dictionary<string, GameObject> allBoss =new Dictionary<string,GameObject>() ;


	public void Close(){
		SceneSingleton<UIManage>.Instance.HideSelectBossView ();
	}

    public void Equip(string bossId)
    {
        // Passes true only to the card whose key matches bossId and false to every other, so at
        // most one card shows as equipped.
        foreach (KeyValuePair<string, GameObject> each in allBoss)
        {
            each.Value.GetComponent<BossCard>().Equip(each.Key.Equals(bossId));     
        }
    }

	/// <summary>
	/// Rebuilds the list every time the view is shown, so cards reflect current levels and
	/// fragments.
	/// </summary>
	void OnEnable(){
		SetView ();
	}

	public void SetView(){
		allBoss.Clear ();
		BossCard[] cards= bossList.GetComponentsInChildren<BossCard> ();
		for (int i = 0; i < cards.Length; i++) {
			// Destroy is deferred to the end of the frame, so old cards are still children while
			// the new ones are added.
			Destroy (cards [i].gameObject);
		}
		string[] bosses = GameDatas.bosses.GetAllBossID ();
		List<BossManage.Boss> boss = Singleton<GameState>.Instance.bossManage.GetAllBoss ();
		// Fewer than 4 bosses get a fixed width of 1000 and no horizontal scrolling; otherwise 330
		// per card plus 10, e.g. 5 bosses give 1660.
		bossList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (bosses.Length<4?1000: (330 * bosses.Length+10), 500);
		content.horizontal = bosses.Length >= 4;
		foreach (var item in bosses) {
			GameObject itemBoss = Instantiate (bossItem);
			itemBoss.transform.SetParent (bossList.transform);
			Utility.ResetLocalTransform (itemBoss.transform);

			itemBoss.GetComponent<BossCard> ().SetView (item, Singleton<GameState>.Instance.bossManage.GetBossFromId (item));
			itemBoss.SetActive (true);
			allBoss.Add (item,itemBoss );
		}
	}


	public void CloseUpLvView(){
		lvUpView.SetActive (false);
		for (int i = 0; i < ShowUpLevelHideObjs.Length; i++) {
			ShowUpLevelHideObjs [i].SetActive (true);
		}
	} 

	public void SetUpLvView(string bossId,int level){
		nowLevel = level;
		// GetComponentsInChildren includes modelTransform itself at index 0, so the loop starts at
		// 1 to remove only the previous model.
		Transform[] models = modelTransform.GetComponentsInChildren<Transform> ();
		for (int i = 1; i < models.Length; i++) {
			Destroy (models [i].gameObject);
		}
		GameBossDefinitions.GameBossData thisBoss= GameDatas.bosses.GetBossData (bossId);
		bossName.text = Translatable.GetTranslation("Boss.Name." + thisBoss.bossID);

		GameObject obj = Instantiate (thisBoss.GetBossUIPrefab());
		obj.transform.SetParent (modelTransform);
		Utility.ResetRectTransform (obj);
		obj.transform.localScale=new Vector2 (0.2f,0.2f);
		SetUpLvBtn (bossId,level);
		// Hidden here because setUpLvDesc re-shows it only for a level-5 boss.
		maxLvDesc.gameObject.SetActive (false);
		setBossLevel (bossId, level);
		setUpLvDesc (bossId, level);
		lvUpView.SetActive (true);
		for (int i = 0; i < ShowUpLevelHideObjs.Length; i++) {
			ShowUpLevelHideObjs [i].SetActive (false);
		}
	}

	private void setBossLevel(string bossId,int level){
		nowLevel = level;
		// The first `level` stars get starSprites[1] and the rest starSprites[0]; with 5 stars and
		// level 3, stars 0–2 are lit and 3–4 are not.
		for (int i = 0; i < stars.Length; i++) {
			if (i < level) {
				stars [i].sprite = starSprites [1];
			} else {
				stars [i].sprite = starSprites [0];
			}
		}
	}

	private void setUpLvDesc(string bossId,int level){
		GameBossDefinitions.GameBossData thisBoss = GameDatas.bosses.GetBossData (bossId);
		CardDefinition card1 = GameDatas.cards.GetCardDefinition (thisBoss.技能一);
		CardDefinition card2 = GameDatas.cards.GetCardDefinition (thisBoss.技能二);
		descs [0].text = Translatable.GetTranslationWithParameter ("UI.SelectBoss.NowLevel", level);
		descs [1].text = Translatable.GetTranslationWithParameters ("UI.SelectBoss." + bossId + ".Attribute",
			thisBoss.GetBossHealth (level).ToString (),
			Translatable.GetTranslation (card1.Name) + card1.GetAttribute (0, level, true),
			Translatable.GetTranslation (card2.Name) + card2.GetAttribute (0, level, true));  

		// Below level 5 the panel shows what the next level adds; at level 5 it shows the
		// max-level text instead.
		if (level<5){
			descs [2].text = Translatable.GetTranslation ("UI.SelectBoss.NextLevel");

			CardUpgrade card1upgrade = GameDatas.cards.GetCardUpgrade (thisBoss.技能一);
			CardUpgrade card2upgrade = GameDatas.cards.GetCardUpgrade (thisBoss.技能二);
			float card1Add = 0;
			float card2Add = 0;
			// Picks each skill's increment for the next level: level 1 reads the Boss增量2级 fields,
			// level 4 reads Boss增量5级.
			switch (level) {
			case 1:
				card1Add = card1upgrade.Boss增量2级;
				card2Add = card2upgrade.Boss增量2级;
				break;
			case 2:
				card1Add = card1upgrade.Boss增量3级;
				card2Add = card2upgrade.Boss增量3级;
				break;
			case 3:
				card1Add = card1upgrade.Boss增量4级;
				card2Add = card2upgrade.Boss增量4级;
				break;
			case 4:
				card1Add = card1upgrade.Boss增量5级;
				card2Add = card2upgrade.Boss增量5级;
				break;
			default:
				break;
			}
		
			// Health gain is the difference between consecutive levels, e.g. GetBossHealth(3)
			// minus GetBossHealth(2) when at level 2; skill increments are shown as magnitudes
			// through Mathf.Abs.
			upDescs[0].text = Translatable.GetTranslationWithParameter ("UI.SelectBoss." + bossId + ".NextAttribute1", thisBoss.GetBossHealth (level + 1) - thisBoss.GetBossHealth (level));
			upDescs[1].text = Translatable.GetTranslationWithParameter ("UI.SelectBoss." + bossId + ".NextAttribute2",Mathf.Abs( card1Add));
			upDescs[2].text = Translatable.GetTranslationWithParameter ("UI.SelectBoss." + bossId + ".NextAttribute3", Mathf.Abs(card2Add));
			GameDataBoss.BossUpCost bossUpCost = GameDatas.bosses.GetBossUpgradeCosts (bossId, level);
			// Without a cost entry both price texts keep whatever they showed before.
			if (bossUpCost!= null) {
				// Shows owned fragments against required, e.g. "12/20".
				priceAmounts [0].text = Singleton<GameState>.Instance.bossManage.GetBossFromId (bossId).frags + "/" + bossUpCost.fragAmount;
				priceAmounts [1].text = bossUpCost.otherAmount.ToString ("N0");
			}
		
			prices [0].sprite = SceneSingleton<UI_SpritesManager>.Instance.GetBossFragSprite (thisBoss.bossID);
		} else {
			maxLvDesc.gameObject.SetActive (true);
			maxLvDesc.text = Translatable.GetTranslationWithParameter ("Fitcard.BossLevelUp.MaxLvDesc",Translatable.GetTranslation("Boss.Name."+ bossId));
		}
		// These objects are visible at every level except 5.
		foreach (GameObject each in maxLvHideObj) {
			each.SetActive (level!=5);
		}

	}

	public void BossLvUp(string bossId,int level){
		int needCoins = 0;
		int needFrag = 0;
		// Costs come from the table entry for the current level; with no entry both requirements
		// stay 0.
		GameDataBoss.BossUpCost upgrade = GameDatas.bosses.GetBossUpgradeCosts (bossId, level);
		if (upgrade!=null){
			
			needFrag = upgrade.fragAmount;
			needCoins = upgrade.otherAmount;
		}
	
		int hasCount = Singleton<GameState>.Instance.bossManage.GetBossFromId (bossId).frags;
		// Too few fragments shows a prompt and returns before any currency is spent.
		if (hasCount < needFrag) {
		    var textTitle = Translatable.GetTranslation("UI.SelectBoss.UpgradeFailed");
             var text = Translatable.GetTranslation("UI.SelectBoss.NeedFrags");
            SceneSingleton<UIManage>.Instance.promptBoxScript.OrdinaryMsgHint(textTitle, text);
			
          
			return;
		}

		// Sound, the level-up request and the analytics event all sit inside the wallet delegate,
		// so they happen only when the wallet invokes it with the coin and gem amounts charged.
		Singleton<GameState>.Instance.Wallet.TryPurchaseItem (upgrade.otherType,needCoins, delegate(int coinCost, int gemCost) {
        

			SoundManager<MenuSoundManager>.instance.PlaySoundOnce (upgradeAudioPath);
			Singleton<GameState>.Instance.cardUpLvHandle.UpBossLevel (UpLevelCallback, bossId, coinCost,gemCost);
			SceneSingleton<MonsuAnalytics>.Instance.NonIAPPurchaseMade (upgrade.otherType, needCoins, "UpgradeBoss_" + bossId, 1);
		});
    }

	/// <summary>
	/// Receives the new level; the panel, button and card are refreshed so the next click is priced
	/// and bound for the following level.
	/// </summary>
	public void UpLevelCallback(bool result,string bossId,int level){
		if (result) {
 

			setBossLevel (bossId, level);
			setUpLvDesc (bossId, level);
			SetUpLvBtn (bossId,level);
			allBoss [bossId].GetComponent<BossCard> ().LevelUp ();

			// The newly lit star is at index level - 1, e.g. reaching level 3 animates stars[2].
			StartCoroutine (UpgradeAnimation (stars [level - 1]));

			// No cost entry for the new level means no further upgrade exists, which raises
			// BossUpgradeMax.
			if (GameDatas.bosses.GetBossUpgradeCosts (bossId, level) == null) {
				Singleton<EventController>.Instance.EventOccurred (GameEvent.BossUpgradeMax, null);
			}
		}

	}

	public void SetUpLvBtn(string bossId, int level){
		// At level 5 the earlier listener and price sprite are left as they are.
		if (level == 5) {
			return;
		}
		// Clearing first keeps one click to one BossLvUp call; the lambda captures this level,
		// which is why UpLevelCallback binds again after each upgrade.
		upLvBtn.onClick.RemoveAllListeners ();
		upLvBtn.onClick.AddListener (() => {
			BossLvUp (bossId, level);
		});
		prices [1].sprite = SceneSingleton<UI_SpritesManager>.Instance.GetCurrencySprite (GameDatas.bosses.GetBossUpgradeCosts (bossId, level).otherType);

	}

	private IEnumerator UpgradeAnimation(Image starObj){

		// Moved to last sibling so the growing star draws above its neighbours.
		starObj.transform.SetAsLastSibling ();
		float t = 0.2f;
		RectTransform starRectTransform=starObj.GetComponent<RectTransform>();


		// Scale jumps ×1.5, grows 2.5 per second for 0.2 s, then shrinks 1 per second for 1 s;
		// from 1 that is about 1.5, 2.0, then 1.0, and it ends pinned at exactly one.
		starRectTransform.localScale *= 1.5f;
		while (t > 0) {
			t -= Time.deltaTime;
			starRectTransform.localScale += Vector3.one * Time.deltaTime * 2.5f;
			yield return null;
		}
		t = 1;
		while (t > 0) {
			t -= Time.deltaTime;
			starRectTransform.localScale -= Vector3.one * Time.deltaTime;
			yield return null;
		}
		starRectTransform.localScale = Vector3.one;
	}

}
