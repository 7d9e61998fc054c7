// Stands in for the JSON library shared by the Monsu.JSON and Weldarix.JSON namespaces: a JSON
// array of values.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Monsu.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> items = new List<JSONValue>();

        public int Length
        {
            get { return items.Count; }
        }

        /// <summary>
        /// An index outside 0..Length-1 throws, as a list does.
        /// </summary>
        public JSONValue this[int index]
        {
            get { return items[index]; }
        }

        public void Add(JSONValue value)
        {
            items.Add(value ?? JSONValue.Null());
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                items[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
