/*
 * Converts a JSON array of reward entries into a list of ResourceContent objects, returning an
 * empty list for a null array.
 */
using System.Collections.Generic;
using Weldarix.JSON;

public class GetAwardDatas
{
    public GetAwardDatas()
    {
    }

    public static List<ResourceContent> GetResourceContent(JSONArray jsonArray)
    {
        List<ResourceContent> getResourceDatas = new List<ResourceContent>();

        if (jsonArray == null)
        {
            return getResourceDatas;
        }

        foreach (var json in jsonArray)
        {
            ResourceContent resourceContent = new ResourceContent();
            // The id is optional, but amount and type are read from every entry; the amount is
            // truncated to an int.
            if (json.Obj.ContainsKey("id"))
            {
                resourceContent.id = json.Obj.GetString("id");
            }
            resourceContent.amount = (int)json.Obj.GetNumber("amount");
            resourceContent.type = json.Obj.GetString("type").StringToEnum<ResourceType>();

            getResourceDatas.Add(resourceContent);
        }

        return getResourceDatas;
    }
}
