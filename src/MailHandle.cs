using System.Collections.Generic;

/// <summary>
/// The notices the server sends with the profile.
/// </summary>
public class MailHandle
{
    public enum MailType
    {
        Rests,
        Rank,
        Match,
        EndlessTiming
    }

    private List<Mail> notices;

    public MailHandle()
    {
        this.notices = new List<Mail>();
    }

    /// <summary>
    /// Replaces the notices with the ones in the array; entries that are not objects are skipped.
    /// </summary>
    public void LoadNotice(JSONArray noticeArray)
    {
        this.notices.Clear();
        if (noticeArray == null)
        {
            return;
        }
        foreach (JSONValue notice in noticeArray)
        {
            if (notice.Obj != null)
            {
                this.notices.Add(new Mail(notice.Obj));
            }
        }
    }

    /// <summary>
    /// The mails held, as a new list.
    /// </summary>
    public List<Mail> GetMails()
    {
        return new List<Mail>(this.notices);
    }

    /// <summary>
    /// Claims the attachments of one mail. The server's answer is loaded into the profile (its
    /// "notices", if sent, replace the mails) and the claimed mail is dropped before the callback
    /// gets the rewards; on failure the callback gets false and null.
    /// </summary>
    public void GetAttachment(string mailId, System.Action<bool, List<ResourceContent>> callback)
    {
        GenericRequest request = new GenericRequest("mail/claim", "mailId", mailId);
        Singleton<GameController>.Instance.ServerHandler.DoRequest(request, (JSONObject json) =>
        {
            if (!NetworkRequestHandler.CheckResponseThenLoadGameState(json))
            {
                callback(false, null);
                return;
            }
            this.notices.RemoveAll(m => m.id == mailId);
            callback(true, Utility.LoadResourceContents(json.GetArray("rewards")));
        });
    }
}
