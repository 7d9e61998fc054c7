/*
 * Shows a level-up result: Awake puts the model viewer on layer 4 and builds the current
 * character's model, and SetInfo picks the title sprite by enum position (uplevel 0, upgarde 1).
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_UpLevelSuccess : MonoBehaviour {
    public enum tittleStyle { uplevel, upgarde };
    public BagShowModelManage showModel;
    public Image tittle;
    public Sprite[] tittleSprite;



    void Awake()
    {
        showModel.SetLayer(4);
        showModel.CreateHeroModele(Singleton<GameState>.Instance.CurrentCharacter);
    }


    public void SetInfo(tittleStyle type)
    {
        tittle.sprite = tittleSprite[(int)type];
    }

}
