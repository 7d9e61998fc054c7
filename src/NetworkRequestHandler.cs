using Monsu.JSON;

/// <summary>
/// Reads the server's answers. An answer carrying an "error" key (the server's refusal, or the
/// client's note of a lost connection or an unreadable answer) is a failure; any other answer is a
/// success, even one with an "errorMsg" for the caller to read.
/// </summary>
public static class NetworkRequestHandler
{
    internal const string ErrorKey = "error";

    /// <summary>
    /// A failure is logged as a warning, or only as a plain log line when silent is true (the
    /// caller reports it itself).
    /// </summary>
    public static bool CheckResponse(JSONObject json, bool silent = false)
    {
        string error = null;
        if (json == null)
        {
            error = "no answer";
        }
        else if (json.ContainsKey(ErrorKey))
        {
            error = json.GetString(ErrorKey) ?? "error";
        }
        if (error == null)
        {
            return true;
        }
        if (silent)
        {
            Logger.Log("server request failed: " + error);
        }
        else
        {
            Logger.Warning("server request failed: " + error);
        }
        return false;
    }

    /// <summary>
    /// On success the answer is loaded into the player's profile (every section of GameState that
    /// the answer holds) before true is returned.
    /// </summary>
    public static bool CheckResponseThenLoadGameState(JSONObject json, bool silent = false)
    {
        if (!CheckResponse(json, silent))
        {
            return false;
        }
        Singleton<GameState>.Instance.LoadDataFromJson(json);
        return true;
    }
}
