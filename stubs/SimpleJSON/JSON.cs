// Stand-in for the SimpleJSON library (JSON.Parse, JSONNode), handing the parsing on to Newtonsoft.Json.
// As in SimpleJSON, a missing key or index gives a node that equals null and whose Value is "".
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return new JSONNode(JToken.ReadFrom(reader));
            }
        }
    }

    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        bool Missing
        {
            get { return token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined; }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JObject obj = token as JObject;
                return new JSONNode(obj == null ? null : obj[aKey]);
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                JArray array = token as JArray;
                return new JSONNode(array == null || aIndex < 0 || aIndex >= array.Count ? null : array[aIndex]);
            }
        }

        public string Value
        {
            get
            {
                if (Missing)
                {
                    return "";
                }
                JValue v = token as JValue;
                if (v == null)
                {
                    // An object or array gives its compact JSON text here, whereas in SimpleJSON
                    // the Value of an object or array is empty.
                    return token.ToString(Formatting.None);
                }
                if (v.Type == JTokenType.Boolean)
                {
                    return (bool)v.Value ? "true" : "false";
                }
                return System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
        }

        public int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public override string ToString()
        {
            return Missing ? "" : token.ToString(Formatting.None);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Missing;
            if (b == null)
            {
                return aNull;
            }
            JSONNode nb = b as JSONNode;
            if (nb != null)
            {
                return aNull ? nb.Missing : !nb.Missing && JToken.DeepEquals(a.token, nb.token);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return Missing ? 0 : JToken.EqualityComparer.GetHashCode(token);
        }
    }
}
