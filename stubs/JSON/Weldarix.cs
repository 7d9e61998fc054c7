// Stands in for the Weldarix.JSON namespace of the shared JSON library. Callers hand Monsu.JSON
// arrays and objects to methods written with `using Weldarix.JSON;`, so both namespaces must name
// the very same types. The classes are declared once, in Monsu.JSON; the global aliases below make
// the plain names JSONObject, JSONArray, JSONValue and JSONValueType mean those classes in every
// file, whichever of the two namespaces the file imports (an alias is looked up before the types
// of imported namespaces, so `using Monsu.JSON;` files see the same type and no ambiguity).
global using JSONObject = Monsu.JSON.JSONObject;
global using JSONArray = Monsu.JSON.JSONArray;
global using JSONValue = Monsu.JSON.JSONValue;
global using JSONValueType = Monsu.JSON.JSONValueType;

namespace Weldarix.JSON
{
    /// <summary>
    /// Keeps the namespace in existence for `using Weldarix.JSON;`; the namespace's types are the
    /// Monsu.JSON ones, reached through the global aliases above.
    /// </summary>
    internal static class SharedWithMonsuJSON
    {
    }
}
