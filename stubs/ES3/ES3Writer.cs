// Stand-in for Easy Save 3's ES3Writer and ES3Reader: write keys to a file (kept only on Save, which
// also keeps the file's other keys) and read them back by key and type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public class ES3Writer : IDisposable
{
    readonly string path;
    readonly ES3Settings settings;
    readonly JsonObject written = new JsonObject();

    ES3Writer(string path, ES3Settings settings)
    {
        this.path = path;
        this.settings = settings;
    }

    public static ES3Writer Create(string filePath, ES3Settings settings)
    {
        return new ES3Writer(ES3.FullPath(filePath), settings);
    }

    public void Write<T>(string key, T value)
    {
        written[key] = JsonSerializer.SerializeToNode(value, value == null ? typeof(T) : value.GetType(), ES3.Json);
    }

    public void Save()
    {
        JsonObject keys = File.Exists(path) ? ES3.ReadFile(path, settings) : new JsonObject();
        foreach (KeyValuePair<string, JsonNode> pair in written)
            keys[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
        ES3.WriteFile(path, keys, settings);
    }

    public void Dispose()
    {
    }
}

public class ES3Reader : IDisposable
{
    readonly string path;
    readonly JsonObject keys;

    ES3Reader(string path, JsonObject keys)
    {
        this.path = path;
        this.keys = keys;
    }

    /// <summary>A reader of the file, or null when there is no such file.</summary>
    public static ES3Reader Create(string filePath, ES3Settings settings)
    {
        string path = ES3.FullPath(filePath);
        return File.Exists(path) ? new ES3Reader(path, ES3.ReadFile(path, settings)) : null;
    }

    public T Read<T>(string key)
    {
        JsonNode node;
        if (!keys.TryGetPropertyValue(key, out node))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + path + "\"");
        return node == null ? default(T) : node.Deserialize<T>(ES3.Json);
    }

    public void Dispose()
    {
    }
}
