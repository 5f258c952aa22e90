using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace arpeggio.net {

    /// <summary>
    /// A JSON object as plain dictionary values: objects are JsonObject, arrays JsonArray, whole
    /// numbers int (long when they do not fit), other numbers double. Each instance has its own
    /// instanceId, which the connector uses to match a request with its queue entry.
    /// </summary>
    public class JsonObject : Dictionary<string, object> {
        private static long lastInstanceId;

        public long instanceId { get; private set; }

        public JsonObject() {
            instanceId = Interlocked.Increment(ref lastInstanceId);
        }

        public JsonObject(IDictionary<string, object> other) : base(other) {
            instanceId = Interlocked.Increment(ref lastInstanceId);
        }

        public static JsonObject parse(string json) {
            return (JsonObject)fromToken(JToken.Parse(json));
        }

        public static JsonArray parseArray(string json) {
            return (JsonArray)fromToken(JToken.Parse(json));
        }

        public static string stringify(object value) {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// The value under key converted to T; a missing key or a JSON null gives default(T).
        /// </summary>
        public T get<T>(string key) {
            object value;
            if (!TryGetValue(key, out value) || value == null) {
                return default(T);
            }
            if (value is T) {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>The value under key; a missing key gives null (callers test for null).</summary>
        public new object this[string key] {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        /// <summary>Puts value under key, replacing any value already there.</summary>
        public void set(string key, object value) {
            this[key] = value;
        }

        public override string ToString() {
            return stringify(this);
        }

        private static object fromToken(JToken token) {
            switch (token.Type) {
                case JTokenType.Object:
                    var obj = new JsonObject();
                    foreach (var p in (JObject)token) {
                        obj[p.Key] = fromToken(p.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    var arr = new JsonArray();
                    arr.AddRange(token.Select(fromToken));
                    return arr;
                case JTokenType.Integer:
                    long l = token.Value<long>();
                    if (l >= int.MinValue && l <= int.MaxValue) {
                        return (int)l;
                    }
                    return l;
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    public class JsonArray : List<object> {
        public override string ToString() {
            return JsonObject.stringify(this);
        }
    }

    public class JsonObjects : List<JsonObject> {
        public JsonObjects() { }
        public JsonObjects(IEnumerable<JsonObject> items) : base(items) { }
    }
}
