// Stand-in for Unity's UnityEngine.Resources: Load<T>(name) reads Resources/<name>.json, which the
// build copies beside the program, into the public fields of a new T.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var asset = JsonSerializer.Deserialize<T>(File.ReadAllText(file), options);
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }
}
