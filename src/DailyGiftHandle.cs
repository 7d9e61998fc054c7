/// <summary>
/// The player's daily gift state, kept as the server last sent it.
/// </summary>
public class DailyGiftHandle
{
    private JSONObject serverData;

    public void LoadServerData(JSONObject data)
    {
        this.serverData = data;
    }
}
