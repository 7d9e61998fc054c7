// Stands in for the JSON library shared by the Monsu.JSON and Weldarix.JSON namespaces: a JSON
// object (keys in insertion order), parsed with System.Text.Json and printed by hand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Monsu.JSON
{
    /// <summary>
    /// A missing key, or a value of another kind, reads as null (string, object, array), 0 or false.
    /// Adding an existing key replaces its value in place.
    /// </summary>
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        public void Add(string key, JSONValue value)
        {
            if (value == null)
            {
                value = JSONValue.Null();
            }
            if (!values.ContainsKey(key))
            {
                keys.Add(key);
            }
            values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return key != null && values.ContainsKey(key);
        }

        private JSONValue Find(string key)
        {
            JSONValue value;
            if (key != null && values.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        public string GetString(string key)
        {
            JSONValue value = Find(key);
            return value == null ? null : value.Str;
        }

        public double GetNumber(string key)
        {
            JSONValue value = Find(key);
            return value == null ? 0d : value.Number;
        }

        public bool GetBoolean(string key)
        {
            JSONValue value = Find(key);
            return value != null && value.Boolean;
        }

        public JSONObject GetObject(string key)
        {
            JSONValue value = Find(key);
            return value == null ? null : value.Obj;
        }

        public JSONArray GetArray(string key)
        {
            JSONValue value = Find(key);
            return value == null ? null : value.Array;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            foreach (string key in keys.ToArray())
            {
                yield return new KeyValuePair<string, JSONValue>(key, values[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns null when the text is null, is not JSON, or is JSON whose root is not an object.
        /// </summary>
        public static JSONObject Parse(string text)
        {
            if (text == null)
            {
                return null;
            }
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            };
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text, options))
                {
                    JSONValue root = FromElement(doc.RootElement);
                    return root.Obj;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        internal static JSONValue FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return new JSONValue(element.GetString());
                case JsonValueKind.Number:
                    return new JSONValue(element.GetDouble());
                case JsonValueKind.True:
                    return new JSONValue(true);
                case JsonValueKind.False:
                    return new JSONValue(false);
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.Add(property.Name, FromElement(property.Value));
                    }
                    return new JSONValue(obj);
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return new JSONValue(array);
                default:
                    return JSONValue.Null();
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                JSONValue.WriteString(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].WriteTo(sb);
            }
            sb.Append('}');
        }
    }
}
