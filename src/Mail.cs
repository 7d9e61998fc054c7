using System.Collections.Generic;

/// <summary>
/// One mail or notice. icon names its MailHandle.MailType; text holds the parameters of the
/// translated title; attachment holds the resources it gives when claimed.
/// </summary>
public class Mail
{
    public string id;

    public string icon;

    public string title;

    public string[] text;

    public List<ResourceContent> attachment;

    /// <summary>
    /// Reads {id, icon, title, text, attachment}; text may be one string or an array, and a missing
    /// attachment gives an empty list.
    /// </summary>
    public Mail(JSONObject json)
    {
        this.id = json.GetString("id");
        this.icon = json.GetString("icon");
        this.title = json.GetString("title");
        JSONArray textArray = json.GetArray("text");
        if (textArray != null)
        {
            this.text = new string[textArray.Length];
            for (int i = 0; i < textArray.Length; i++)
            {
                this.text[i] = textArray[i].Str ?? textArray[i].ToString();
            }
        }
        else
        {
            string singleText = json.GetString("text");
            this.text = singleText == null ? new string[0] : new string[] { singleText };
        }
        this.attachment = Utility.LoadResourceContents(json.GetArray("attachment"));
    }
}
