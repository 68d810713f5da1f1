// Stand-in for Easy Save 2's ES2Writer: Write and Delete change the tags of the file, Save
// writes them back. The tags already in the file stay unless written again or deleted; a file
// that can't be read is replaced.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class ES2Writer : IDisposable
{
    private readonly string path;
    private Dictionary<string, JsonElement> tags;

    private ES2Writer(string path)
    {
        this.path = path;
        tags = File.Exists(path) ? ReadOldTags(path) : new Dictionary<string, JsonElement>();
    }

    private static Dictionary<string, JsonElement> ReadOldTags(string path)
    {
        try
        {
            return ES2Reader.ReadTags(path);
        }
        catch (JsonException)
        {
            return new Dictionary<string, JsonElement>();
        }
    }

    public static ES2Writer Create(string path)
    {
        return new ES2Writer(path);
    }

    public void Write<T>(T value, string tag)
    {
        tags[tag] = JsonSerializer.SerializeToElement(value);
    }

    public void Delete(string tag)
    {
        tags.Remove(tag);
    }

    public void Save()
    {
        File.WriteAllText(path, JsonSerializer.Serialize(tags));
    }

    public void Dispose()
    {
        tags = null;
    }
}
