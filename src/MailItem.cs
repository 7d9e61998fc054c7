/*
 * Fills one mail row from a Mail record: its icon, its title and a grid of attachment entries
 * cloned from a template. The title is built from the mail's type. GetAttachment sends the stored
 * mail id and the button's position to the mail script, so SetView must run first to set that id.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailItem : MonoBehaviour {
    public GameObject attachmentObj;
    public GridLayoutGroup attachementParent;

    public Image mailIcon;
    public Text mailTitle;
    public Text mailContent;

    public Button getBtn;

    /// <summary>
    /// Set by SetView and read by GetAttachment.
    /// </summary>
    string mailId;

    public void SetView(Mail mail)
    {
        mailId = mail.id;

        var iconTypeString = mail.icon;

        // An icon string that fails to parse falls back to the Rests type.
        var iconType = UtilityFunctions.StringToEnum<MailHandle.MailType>(iconTypeString, MailHandle.MailType.Rests, true);

        var iconSprite = SceneSingleton<UI_SpritesManager>.Instance.GetMailIconSprite(iconType);

        string title = null;

        if (iconType == MailHandle.MailType.Rank)
        {
            title = Translatable.GetTranslationWithParameters(mail.icon, mail.text);
        }
        else if(iconType == MailHandle.MailType.Match)
        {
            // Match mails carry a suffix after ';' in their id. For example "abc;3" gives the key
            // "Mail.Match_3". Any other number of parts leaves the title null.
            string[] idSplit = mail.id.Split(';');

            if(idSplit.Length == 2)
            {
                title = Translatable.GetTranslationWithParameters("Mail.Match_" + idSplit[1], mail.text);
            }
        }
        else if(iconType == MailHandle.MailType.EndlessTiming)
        {
            title = Translatable.GetTranslationWithParameters("Mail.Endless_" + mail.title, mail.text);
        }
        else
        {
            title = mail.title;
        }

        mailIcon.sprite = iconSprite;
        mailTitle.text = title;

        var childs = attachementParent.GetComponentsInChildren<Transform>();

        // Starts at 1 because GetComponentsInChildren includes the parent's own Transform, which
        // must survive.
        for (int i = 1; i < childs.Length; i++)
        {
            Destroy(childs[i].gameObject);
        }
        
        foreach (ResourceContent rc in mail.attachment)
        {
            // This local shadows the template field; this.attachmentObj is the template being
            // cloned.
            GameObject attachmentObj = Instantiate(this.attachmentObj);

            Image resourceIcon = attachmentObj.GetComponentInChildren<Image>();
            Text resourceAmount = attachmentObj.GetComponentInChildren<Text>();

            Sprite resourceSprite = SceneSingleton<UI_SpritesManager>.Instance.GetSprite(rc.type, rc.id);
            // When no sprite is found, the template's default image stays.
            if (resourceSprite != null)
            {
                resourceIcon.sprite = resourceSprite;
            }

            // JDCARD amounts show the number followed by the translated currency word; everything
            // else shows as "X5".
            if (rc.type == ResourceType.JDCARD)
            {
                resourceAmount.text = rc.amount + Translatable.GetTranslation("UI.Common.Currency");
            }
            else
            {
                resourceAmount.text = "X" + rc.amount;
            }

            attachmentObj.transform.SetParent(attachementParent.transform);
            // Resetting the local transform after parenting lets the grid layout place the entry
            // cleanly.
            attachmentObj.transform.ResetLocalTransform();

            // The clone is activated explicitly, since the template it is copied from may be
            // inactive.
            attachmentObj.SetActive(true);
        }

        gameObject.SetActive(true);
    }

    public void GetAttachment()
    {
        SceneSingleton<UIManage>.Instance.mailScript.GetAttachment(mailId, getBtn.transform.position);
    }
}
