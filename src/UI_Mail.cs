using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mail screen (UIManage.mailScript): one MailItem row per mail the profile holds, rebuilt each
/// time it opens and after a claim. Claiming a mail's attachments goes through the server
/// (MailHandle.GetAttachment); on success the rewards are shown and the rows show the mails the
/// answer left.
/// </summary>
public class UI_Mail : MonoBehaviour
{
    public MailItem mailItemPrefab;
    public Transform mailList;

    private readonly List<MailItem> rows = new List<MailItem>();

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        List<Mail> mails = Singleton<GameState>.Instance.mailHandle.GetMails();
        for (int i = 0; i < mails.Count; i++)
        {
            MailItem row;
            if (i < rows.Count)
            {
                row = rows[i];
            }
            else
            {
                row = Instantiate(mailItemPrefab);
                row.transform.SetParent(mailList);
                row.transform.ResetLocalTransform();
                rows.Add(row);
            }
            row.SetView(mails[i]);
        }
        for (int i = mails.Count; i < rows.Count; i++)
        {
            rows[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Claims one mail's attachments; position is where its claim button sits (the award view
    /// shown here does not need it).
    /// </summary>
    public void GetAttachment(string mailId, Vector3 position)
    {
        Singleton<GameState>.Instance.mailHandle.GetAttachment(mailId, (bool success, List<ResourceContent> rewards) =>
        {
            if (success)
            {
                SceneSingleton<UIManage>.Instance.ShowAward(rewards);
                Refresh();
            }
        });
    }
}
