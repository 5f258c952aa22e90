// Stand-in for the MiniJSON single-file JSON helper: Decode gives Dictionary<string, object>, List<object>, string, long, double, bool or null (parsed with Newtonsoft.Json).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    /// <summary>The value of the JSON text, or null when the text is not valid JSON.</summary>
    public static object Decode(string json)
    {
        if (json == null) return null;
        try
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return ToPlain(JToken.ReadFrom(reader));
        }
        catch (JsonException) { return null; }
    }

    static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            case JTokenType.Array: return token.Select(ToPlain).ToList();
            case JTokenType.Integer: return token.Value<long>();
            case JTokenType.Float: return token.Value<double>();
            case JTokenType.Boolean: return token.Value<bool>();
            case JTokenType.Null: case JTokenType.Undefined: return null;
            default: return token.ToString();
        }
    }
}
