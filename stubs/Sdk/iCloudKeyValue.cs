// Stand-in for the iCloud key-value store plugin: ints and strings kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class iCloudKeyValue
{
	class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "iCloudKeyValue.json"); } }

	static Store Read() { return File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store(); }
	static void Write(Store store) { Directory.CreateDirectory(Path.GetDirectoryName(FilePath)); File.WriteAllText(FilePath, JsonSerializer.Serialize(store)); }

	public static void iCloudKV_SetInt(string key, int value) { var s = Read(); s.ints[key] = value; Write(s); }
	public static void iCloudKV_SetString(string key, string value) { var s = Read(); s.strings[key] = value; Write(s); }
	/// <summary>0 for a missing key.</summary>
	public static int iCloudKV_GetInt(string key) { return Read().ints.TryGetValue(key, out int v) ? v : 0; }
	/// <summary>"" for a missing key.</summary>
	public static string iCloudKV_GetString(string key) { return Read().strings.TryGetValue(key, out string v) ? v : ""; }
	/// <summary>Values are written at once, so there is nothing left to push.</summary>
	public static void iCloudKV_Synchronize() { }
	/// <summary>Removes every key.</summary>
	public static void iCloudKV_Reset() { Write(new Store()); }
}
