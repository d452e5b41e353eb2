/*
 * Holds a string map in memory whose values are encrypted with Windows DPAPI for the current user
 * plus a fixed entropy, and stores it as Base64 text in a JSON file. The constructor loads the
 * file once. Get decrypts on each read, Set encrypts and rewrites the whole file, and Clear
 * empties the map and deletes the file. One lock orders these calls within an instance.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Security;

/// <summary>
/// Cofre DPAPI por usuário: cada valor é cifrado no próprio processo com o escopo
/// do usuário atual do Windows e gravado num arquivo JSON.
/// </summary>
public sealed class SecretStore
{
    /// <summary>
    /// Protect and Unprotect must receive these same bytes, or decryption fails and Get returns
    /// null.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("BELBEZA.PDV.SecretStore.v1");
    private readonly string _path;
    private Dictionary<string, string> _values;
    private readonly Lock _lock = new();

    public SecretStore(string directory, string fileName = "pdv.dat")
    {
        Directory.CreateDirectory(directory);
        _path = Path.Combine(directory, fileName);
        _values = Load();
    }

    public string? Get(string key)
    {
        using var _ = _lock.EnterScope();
        if (!_values.TryGetValue(key, out var encrypted))
            return null;

        try
        {
            var raw = ProtectedData.Unprotect(
                Convert.FromBase64String(encrypted),
                Entropy,
                DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(raw);
        }
        catch (CryptographicException)
        {
            // Perfil trocado / chave divergente — trata como store vazio.
            return null;
        }
    }

    /// <summary>
    /// Entries are applied in order, so a repeated key keeps its last value, and a null value
    /// removes the key. All entries are persisted with one file write.
    /// </summary>
    public void Set(params (string Key, string? Value)[] entries)
    {
        using var _ = _lock.EnterScope();
        foreach (var (key, value) in entries)
        {
            if (value is null) _values.Remove(key);
            else
            {
                var cipher = ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(value),
                    Entropy,
                    DataProtectionScope.CurrentUser);
                _values[key] = Convert.ToBase64String(cipher);
            }
        }
        Save();
    }

    public void Clear()
    {
        using var _ = _lock.EnterScope();
        _values = [];
        if (File.Exists(_path)) File.Delete(_path);
    }

    private Dictionary<string, string> Load()
    {
        try
        {
            // A missing file, a JSON null or invalid JSON each give an empty map instead of an
            // exception.
            return File.Exists(_path)
                ? JsonSerializer.Deserialize(File.ReadAllText(_path),
                    StoreJson.Default.DictionaryStringString) ?? []
                : [];
        }
        catch (JsonException) { return []; }
    }

    private void Save()
    {
        // The temporary file is moved over the target, so a write that stops partway leaves the
        // previous file in place.
        var tmp = _path + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(_values, StoreJson.Default.DictionaryStringString));
        File.Move(tmp, _path, overwrite: true);
    }
}

// JSON pelo contexto gerado: a serialização por reflexão não sobrevive ao trimming.
[JsonSerializable(typeof(Dictionary<string, string>))]
internal sealed partial class StoreJson : JsonSerializerContext;
