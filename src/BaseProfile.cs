/*
 * Stores values by key in profile.json and reads them back. Each call re-reads the whole file.
 * ResolveValue returns the default when the key or file is absent. StoreValue loads everything,
 * sets the key, creates the folder if needed and rewrites the file. Load turns arrays into lists
 * recursively and numbers into long, and reads other values as booleans.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps values by key in a JSON file under Application.persistentDataPath, so they survive a
/// restart. Numbers read back as long, lists as List&lt;object&gt;.
/// </summary>
public class BaseProfile
{
    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "profile.json"); }
    }

    public static T ResolveValue<T>(string key, T defaultValue)
    {
        object value;
        // The stored object is cast straight to T, with no conversion.
        return Load().TryGetValue(key, out value) ? (T)value : defaultValue;
    }

    public static void StoreValue<T>(T value, string key)
    {
        Dictionary<string, object> values = Load();
        values[key] = value;
        Directory.CreateDirectory(Application.persistentDataPath);
        // The whole dictionary is written back, so keys set earlier are kept.
        File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
    }

    private static Dictionary<string, object> Load()
    {
        Dictionary<string, object> values = new Dictionary<string, object>();
        if (File.Exists(FilePath))
        {
            foreach (JsonProperty property in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
            {
                values[property.Name] = ToValue(property.Value);
            }
        }
        return values;
    }

    private static object ToValue(JsonElement element)
    {
        if (element.ValueKind == JsonValueKind.Array)
        {
            List<object> list = new List<object>();
            foreach (JsonElement item in element.EnumerateArray())
            {
                list.Add(ToValue(item));
            }
            return list;
        }
        if (element.ValueKind == JsonValueKind.Number)
        {
            return element.GetInt64();
        }
        return element.GetBoolean();
    }
}
