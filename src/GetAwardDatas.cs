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

        // Unlike Utility.LoadResourceContents, entries are not checked: a missing "amount" or
        // "type" goes straight to the getters.
        foreach (var json in jsonArray)
        {
            ResourceContent freemiumLootData = new ResourceContent();
            if (json.Obj.ContainsKey("id"))
            {
                freemiumLootData.id = json.Obj.GetString("id");
            }
            freemiumLootData.amount = (int)json.Obj.GetNumber("amount");
            freemiumLootData.type = json.Obj.GetString("type").StringToEnum<ResourceType>();

            getResourceDatas.Add(freemiumLootData);
        }

        return getResourceDatas;
    }
}
