using System.Collections.Generic;
using Monsu.JSON;

/// <summary>
/// A request to the game's server: the path of the service and the parameters sent to it as a
/// JSON object.
/// </summary>
public class GenericRequest
{
    public string Path { get; private set; }

    public JSONObject Parameters { get; private set; }

    public GenericRequest(string path)
    {
        Path = path;
        Parameters = new JSONObject();
    }

    public GenericRequest(string path, string key, string value) : this(path)
    {
        Parameters.Add(key, new JSONValue(value));
    }

    /// <summary>
    /// A null list sends no parameters; a repeated key keeps its last value.
    /// </summary>
    public GenericRequest(string path, List<Pair<string, JSONValue>> parameters) : this(path)
    {
        if (parameters == null)
        {
            return;
        }
        foreach (Pair<string, JSONValue> parameter in parameters)
        {
            Parameters.Add(parameter.First, parameter.Second);
        }
    }
}
