// Stand-in for Easy Save 2's ES2Reader: reads the tags of a save file written by ES2Writer.
// The file is a JSON object of tag -> value; an unreadable file throws on Create and a missing
// tag throws on Read, as SaveManager's backup paths expect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class ES2Reader : IDisposable
{
    private Dictionary<string, JsonElement> tags;

    private ES2Reader(Dictionary<string, JsonElement> tags)
    {
        this.tags = tags;
    }

    public static ES2Reader Create(string path)
    {
        return new ES2Reader(ReadTags(path));
    }

    /// <summary>
    /// Throws when the file is not a JSON object of tags.
    /// </summary>
    internal static Dictionary<string, JsonElement> ReadTags(string path)
    {
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
            ?? throw new JsonException("Not an ES2 file: " + path);
    }

    public bool TagExists(string tag)
    {
        return tags.ContainsKey(tag);
    }

    public T Read<T>(string tag)
    {
        return tags[tag].Deserialize<T>();
    }

    public void Dispose()
    {
        tags = null;
    }
}
