// Stands in for SimpleJSON (in the namespaces NamcoNativeIAP.SimpleJSON and GaltanoNativeIAP.SimpleJSON): one implementation over Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    /// <summary>
    /// A node over a JToken. Each namespace names its own node classes; they all share this code.
    /// A missing key or index reads as an empty node (AsInt 0, AsArray/AsObject null).
    /// </summary>
    public abstract class JSONNodeBase<TNode, TArray, TClass> : IEnumerable
        where TNode : JSONNodeBase<TNode, TArray, TClass>, new()
        where TArray : TNode, new()
        where TClass : TNode, new()
    {
        protected JToken m_token = JValue.CreateNull();

        protected static T Wrap<T>(JToken token) where T : TNode, new()
        {
            T node = new T();
            node.m_token = token ?? JValue.CreateNull();
            return node;
        }

        public static TNode Parse(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return Wrap<TNode>(JToken.ReadFrom(reader));
        }

        public TNode this[int index]
        {
            get { JArray a = m_token as JArray; return Wrap<TNode>(a != null && index >= 0 && index < a.Count ? a[index] : null); }
        }

        public TNode this[string key]
        {
            get { JObject o = m_token as JObject; return Wrap<TNode>(o != null ? o[key] : null); }
        }

        public int Count { get { return m_token is JContainer c ? c.Count : 0; } }

        public TArray AsArray { get { return m_token is JArray ? Wrap<TArray>(m_token) : null; } }
        public TClass AsObject { get { return m_token is JObject ? Wrap<TClass>(m_token) : null; } }

        public int AsInt
        {
            get
            {
                if (m_token is JValue v && v.Value != null)
                {
                    double d;
                    if (double.TryParse(System.Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                        return (int)d;
                }
                return 0;
            }
        }

        /// <summary>
        /// Only an object takes the item: on an array this stub does nothing, unlike SimpleJSON,
        /// whose array appends the item and ignores the key.
        /// </summary>
        public void Add(string key, TNode item)
        {
            if (m_token is JObject o) o[key] = item.m_token;
        }

        /// <summary>The values of an array or object.</summary>
        public IEnumerator GetEnumerator()
        {
            if (m_token is JArray a) foreach (JToken t in a) yield return Wrap<TNode>(t);
            else if (m_token is JObject o) foreach (KeyValuePair<string, JToken> kv in o) yield return Wrap<TNode>(kv.Value);
        }

        public string ToJSON(int prefix) { return m_token.ToString(Formatting.None); }
        public override string ToString() { return m_token.ToString(Formatting.None); }
    }
}

namespace NamcoNativeIAP.SimpleJSON
{
    public class JSONNode : global::SimpleJSON.JSONNodeBase<JSONNode, JSONArray, JSONClass> { }
    public class JSONArray : JSONNode { public JSONArray() { m_token = new Newtonsoft.Json.Linq.JArray(); } }
    public class JSONClass : JSONNode { public JSONClass() { m_token = new Newtonsoft.Json.Linq.JObject(); } }
    public class JSONData : JSONNode
    {
        public JSONData() { }
        public JSONData(string value) { m_token = new Newtonsoft.Json.Linq.JValue(value); }
        public JSONData(int value) { m_token = new Newtonsoft.Json.Linq.JValue(value); }
    }
    public static class JSON { public static JSONNode Parse(string json) { return JSONNode.Parse(json); } }
}

namespace GaltanoNativeIAP.SimpleJSON
{
    public class JSONNode : global::SimpleJSON.JSONNodeBase<JSONNode, JSONArray, JSONClass> { }
    public class JSONArray : JSONNode { public JSONArray() { m_token = new Newtonsoft.Json.Linq.JArray(); } }
    public class JSONClass : JSONNode { public JSONClass() { m_token = new Newtonsoft.Json.Linq.JObject(); } }
    public class JSONData : JSONNode
    {
        public JSONData() { }
        public JSONData(string value) { m_token = new Newtonsoft.Json.Linq.JValue(value); }
        public JSONData(int value) { m_token = new Newtonsoft.Json.Linq.JValue(value); }
    }
    public static class JSON { public static JSONNode Parse(string json) { return JSONNode.Parse(json); } }
}
