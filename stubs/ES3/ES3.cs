// Stand-in for Easy Save 3 (ES3, ES3Settings): a key-to-value file store. Each file holds a JSON
// object of keys (System.Text.Json, fields included, shared references kept); with AES it is
// encrypted with a key drawn from the password (PBKDF2). A relative path lies under
// Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

public class ES3
{
    public enum EncryptionType { None, AES }

    public static bool FileExists(string filePath)
    {
        return File.Exists(FullPath(filePath));
    }

    public static void DeleteFile(string filePath)
    {
        File.Delete(FullPath(filePath));
    }

    /// <summary>Copies the file to the same path with ".bac" added.</summary>
    public static void CreateBackup(string filePath)
    {
        string path = FullPath(filePath);
        if (File.Exists(path))
            File.Copy(path, path + ".bac", true);
    }

    internal static string FullPath(string filePath)
    {
        return Path.IsPathRooted(filePath) ? filePath : Path.Combine(Application.persistentDataPath, filePath);
    }

    internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        ReferenceHandler = ReferenceHandler.Preserve,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        MaxDepth = 256,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedMembers } }
    };

    /// <summary>
    /// Saves what Unity saves: fields (not [NonSerialized] ones) and auto-properties, leaving out
    /// computed properties and references to engine objects; types without a parameterless
    /// constructor are created blank.
    /// </summary>
    static void SerializedMembers(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object)
            return;
        for (int i = info.Properties.Count - 1; i >= 0; i--)
        {
            JsonPropertyInfo property = info.Properties[i];
            MemberInfo member = property.AttributeProvider as MemberInfo;
            bool computed = member is PropertyInfo && member.DeclaringType.GetField("<" + member.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) == null;
            // Easy Save 3 saves references to engine objects by reference, but this stub drops
            // every member whose type derives from UnityEngine.Object, so such fields load back as
            // null or their default.
            if (computed || member.IsDefined(typeof(NonSerializedAttribute)) || typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType))
                info.Properties.RemoveAt(i);
        }
        Type type = info.Type;
        if (!type.IsValueType && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
    }

    internal static JsonObject ReadFile(string path, ES3Settings settings)
    {
        byte[] bytes = File.ReadAllBytes(path);
        if (settings.encryptionType == EncryptionType.AES)
        {
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[16];
                Array.Copy(bytes, iv, 16);
                aes.Key = Key(settings.encryptionPassword, iv);
                bytes = aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, 16, bytes.Length - 16), iv);
            }
        }
        return (JsonObject)JsonNode.Parse(bytes);
    }

    internal static void WriteFile(string path, JsonObject keys, ES3Settings settings)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(keys.ToJsonString());
        if (settings.encryptionType == EncryptionType.AES)
        {
            using (Aes aes = Aes.Create())
            {
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                aes.Key = Key(settings.encryptionPassword, iv);
                byte[] sealedBytes = aes.EncryptCbc(bytes, iv);
                bytes = new byte[16 + sealedBytes.Length];
                iv.CopyTo(bytes, 0);
                sealedBytes.CopyTo(bytes, 16);
            }
        }
        string directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
        File.WriteAllBytes(path + ".tmp", bytes);
        File.Move(path + ".tmp", path, true);
    }

    static byte[] Key(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 10000, HashAlgorithmName.SHA256, 16);
    }
}

public class ES3Settings
{
    public ES3.EncryptionType encryptionType;
    public string encryptionPassword;

    public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword)
    {
        this.encryptionType = encryptionType;
        this.encryptionPassword = encryptionPassword;
    }
}
