// Stand-in for the JSONObject library: a parsed JSON value with its items in list, an object's
// members by key, and a string's text in str. Parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public class JSONObject
{
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;

    public JSONObject(string json) : this(JsonNode.Parse(json)) { }

    JSONObject(JsonNode node)
    {
        if (node is JsonArray array) list = array.Select(n => new JSONObject(n)).ToList();
        else if (node is JsonObject obj)
        {
            keys = obj.Select(p => p.Key).ToList();
            list = obj.Select(p => new JSONObject(p.Value)).ToList();
        }
        else if (node is JsonValue value && value.TryGetValue(out string s)) str = s;
    }

    public JSONObject this[string key] => keys.IndexOf(key) is int i && i >= 0 ? list[i] : null;
}
