// Stand-in for the JSONObject library: one parsed JSON value (System.Text.Json underneath) with the readers JSONHelper uses.
using System.Text.Json;

public class JSONObject
{
	readonly JsonElement element;

	/// <summary>Parses the text; text that is not JSON throws JsonException.</summary>
	public JSONObject(string str) : this(JsonDocument.Parse(str).RootElement) { }
	JSONObject(JsonElement element) { this.element = element; }

	public bool IsNumber { get { return element.ValueKind == JsonValueKind.Number; } }
	public bool IsString { get { return element.ValueKind == JsonValueKind.String; } }
	public bool IsBool { get { return element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False; } }

	public long i { get { return !IsNumber ? 0 : element.TryGetInt64(out long v) ? v : (long)element.GetDouble(); } }
	public float f { get { return IsNumber ? (float)element.GetDouble() : 0; } }
	public bool b { get { return element.ValueKind == JsonValueKind.True; } }
	/// <summary>A string's text as written between its quotes, escapes kept (so \" stays \"), as the original library gives it; null for other kinds.</summary>
	public string str { get { return IsString ? element.GetRawText()[1..^1] : null; } }

	/// <summary>The named field of an object, null when missing.</summary>
	public JSONObject this[string key]
	{
		get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement v) ? new JSONObject(v) : null; }
	}
}
