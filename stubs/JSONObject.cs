// Stand-in for the JSONObject helper the game used: a flat JSON object to and from Dictionary<string,string>, over System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

    public JSONObject(Dictionary<string, string> dic)
    {
        if (dic != null)
        {
            foreach (var pair in dic)
            {
                fields[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>
    /// Parses a JSON object; string values are unescaped, other values keep their raw JSON text.
    /// Text that is empty, invalid or not an object gives an empty object.
    /// </summary>
    public JSONObject(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        try
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (var doc = JsonDocument.Parse(json, options))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    return;
                }
                foreach (var property in doc.RootElement.EnumerateObject())
                {
                    fields[property.Name] = property.Value.ValueKind == JsonValueKind.String
                        ? property.Value.GetString()
                        : property.Value.GetRawText();
                }
            }
        }
        catch (JsonException)
        {
            fields.Clear();
        }
    }

    public Dictionary<string, string> ToDictionary()
    {
        return new Dictionary<string, string>(fields);
    }

    public override string ToString()
    {
        var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        return JsonSerializer.Serialize(fields, options);
    }
}
