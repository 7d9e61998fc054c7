// Stands in for the JSON library shared by the Monsu.JSON and Weldarix.JSON namespaces: one JSON
// value (string, number, object, array, boolean or null). The types live in Monsu.JSON; the
// Weldarix names are the same types (see Weldarix.cs).
using System.Globalization;
using System.Text;

namespace Monsu.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }

    /// <summary>
    /// A value read as the wrong kind gives the empty answer: null for Str, Obj and Array, 0 for
    /// Number and false for Boolean.
    /// </summary>
    public class JSONValue
    {
        private readonly string str;
        private readonly double number;
        private readonly bool boolean;
        private readonly JSONObject obj;
        private readonly JSONArray array;

        public JSONValueType Type { get; private set; }

        public JSONValue(string str)
        {
            if (str == null)
            {
                Type = JSONValueType.Null;
                return;
            }
            Type = JSONValueType.String;
            this.str = str;
        }

        public JSONValue(double number)
        {
            Type = JSONValueType.Number;
            this.number = number;
        }

        public JSONValue(bool boolean)
        {
            Type = JSONValueType.Boolean;
            this.boolean = boolean;
        }

        public JSONValue(JSONObject obj)
        {
            if (obj == null)
            {
                Type = JSONValueType.Null;
                return;
            }
            Type = JSONValueType.Object;
            this.obj = obj;
        }

        public JSONValue(JSONArray array)
        {
            if (array == null)
            {
                Type = JSONValueType.Null;
                return;
            }
            Type = JSONValueType.Array;
            this.array = array;
        }

        private JSONValue()
        {
            Type = JSONValueType.Null;
        }

        internal static JSONValue Null()
        {
            return new JSONValue();
        }

        public string Str
        {
            get { return Type == JSONValueType.String ? str : null; }
        }

        public double Number
        {
            get { return Type == JSONValueType.Number ? number : 0d; }
        }

        public bool Boolean
        {
            get { return Type == JSONValueType.Boolean && boolean; }
        }

        public JSONObject Obj
        {
            get { return Type == JSONValueType.Object ? obj : null; }
        }

        public JSONArray Array
        {
            get { return Type == JSONValueType.Array ? array : null; }
        }

        public static implicit operator JSONValue(string str)
        {
            return new JSONValue(str);
        }

        public static implicit operator JSONValue(double number)
        {
            return new JSONValue(number);
        }

        public static implicit operator JSONValue(bool boolean)
        {
            return new JSONValue(boolean);
        }

        public static implicit operator JSONValue(JSONObject obj)
        {
            return new JSONValue(obj);
        }

        public static implicit operator JSONValue(JSONArray array)
        {
            return new JSONValue(array);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal void WriteTo(StringBuilder sb)
        {
            switch (Type)
            {
                case JSONValueType.String:
                    WriteString(sb, str);
                    break;
                case JSONValueType.Number:
                    if (double.IsNaN(number) || double.IsInfinity(number))
                    {
                        sb.Append("null");
                    }
                    else
                    {
                        sb.Append(number.ToString("R", CultureInfo.InvariantCulture));
                    }
                    break;
                case JSONValueType.Boolean:
                    sb.Append(boolean ? "true" : "false");
                    break;
                case JSONValueType.Object:
                    obj.WriteTo(sb);
                    break;
                case JSONValueType.Array:
                    array.WriteTo(sb);
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
