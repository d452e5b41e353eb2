using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Belbeza.Core.Security;

/// <summary>
/// Par de chaves do caixa (ECDSA P-256). Usa o TPM quando preferido e disponível,
/// senão o provider de software. O hub confia na chave pública enviada no pareamento
/// e passa a exigir assinatura em cada requisição.
/// </summary>
public sealed class DeviceIdentity(
    SecretStore store,
    string keyName = DeviceIdentity.DefaultKeyName,
    bool preferTpm = true) : IDisposable
{
    public const string DefaultKeyName = "BELBEZA.PDV.DeviceSign";

    private readonly string _keyName = keyName;

    /// <summary>
    /// Quando falso, a chave é criada direto no provider de software, sem tentar o TPM.
    /// </summary>
    private readonly bool _preferTpm = preferTpm;

    private readonly SecretStore _store = store;

    // Criação, assinatura, limpeza e Dispose usam o mesmo lock: sem isso, um Dispose
    // concorrente com Sign deixaria escapar um ObjectDisposedException.
    private readonly Lock _signLock = new();
    private ECDsaCng? _signer;

    public string? DeviceId => _store.Get("device_id");
    public string? CompanyName => _store.Get("company");
    public string? UserEmail => _store.Get("email");

    public bool IsPaired
    {
        get
        {
            // Paired needs both the stored id and secret and a key that still opens in one of the
            // two providers; a wiped key store makes the till unpaired even with the store intact.
            if (DeviceId is null || _store.Get("secret") is null) return false;
            using var key = OpenKey();
            return key is not null;
        }
    }

    /// <summary>"tpm" ou "software" — gravado na criação da chave.</summary>
    public string? KeyStorage => _store.Get("key_storage");

    /// <summary>
    /// Offset (ms) entre o relógio desta máquina e o do servidor, na última medição.
    /// Sem medição gravada, vale 0.
    /// </summary>
    public long ClockOffsetMs
    {
        // Parsed with the invariant culture so the text written by the setter always reads back; a
        // missing or unparsable value yields 0.
        get => long.TryParse(_store.Get("clock_offset"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        set => _store.Set(("clock_offset", value.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>Offset medido pelo hub. Sem medição gravada, cai em
    /// <see cref="ClockOffsetMs"/>.</summary>
    public long HubClockOffsetMs
    {
        // Falls back to ClockOffsetMs, not 0, so a till never measured by the hub reuses the local
        // measurement.
        get => long.TryParse(_store.Get("hub_clock_offset"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : ClockOffsetMs;
        set => _store.Set(("hub_clock_offset", value.ToString(CultureInfo.InvariantCulture)));
    }

    private static CngKeyCreationParameters Parameters(CngProvider provider) => new()
    {
        Provider = provider,
        ExportPolicy = CngExportPolicies.None,   // chave não sai do chip/SO
        KeyUsage = CngKeyUsages.Signing,
        KeyCreationOptions = CngKeyCreationOptions.OverwriteExistingKey,
    };

    /// <summary>Gera o par e devolve o SPKI (Base64) que vai no pareamento.</summary>
    public string CreateSigningKey()
    {
        // Old signer and key go first so the OverwriteExistingKey create never races a cached
        // handle to the previous pair.
        using var _ = _signLock.EnterScope();
        _signer?.Dispose();
        _signer = null;
        DeleteKey();

        CngKey key;
        string storage;
        try
        {
            // Throwing here reuses the catch path, so a disabled TPM and a failed TPM create both
            // land on the software provider.
            if (!_preferTpm) throw new CryptographicException("TPM desligado");
            key = CngKey.Create(CngAlgorithm.ECDsaP256, _keyName,
                Parameters(CngProvider.MicrosoftPlatformCryptoProvider));
            storage = "tpm";
        }
        catch (CryptographicException)
        {
            key = CngKey.Create(CngAlgorithm.ECDsaP256, _keyName,
                Parameters(CngProvider.MicrosoftSoftwareKeyStorageProvider));
            storage = "software";
        }

        _store.Set(("key_storage", storage));
        // ECDsaCng keeps its own reference to the key, so the CngKey handle can be disposed right
        // after wrapping it.
        using (key)
            _signer = new ECDsaCng(key);

        return Convert.ToBase64String(_signer.ExportSubjectPublicKeyInfo());
    }

    /// <summary>Assina o payload canônico (Base64, DER).</summary>
    public string Sign(string payload)
    {
        using var _ = _signLock.EnterScope();
        if (_signer is null)
        {
            // The signer is built lazily from the persisted key, so a restarted process can sign
            // without creating a new pair.
            using var key = OpenKey()
                ?? throw new InvalidOperationException("PDV não conectado.");
            _signer = new ECDsaCng(key);
        }
        var data = Encoding.UTF8.GetBytes(payload);
        // DER (RFC 3279) rather than the raw r||s form; the hub must verify with the matching
        // format.
        var sig = _signer.SignData(data, HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
        return Convert.ToBase64String(sig);
    }

    public void SavePairing(string deviceId, string secret, string company, string email) =>
        _store.Set(("device_id", deviceId), ("secret", secret), ("company", company), ("email", email));

    /// <summary>Header de fallback com o segredo do pareamento.</summary>
    public string Authorization() =>
        "Device " + (DeviceId ?? throw new InvalidOperationException("PDV não conectado."))
        + "." + (_store.Get("secret") ?? throw new InvalidOperationException("PDV não conectado."));

    // --- Sessão do operador ------------------------------------------------
    // E-mail e token do operador, guardados no mesmo cofre DPAPI do pareamento.

    public string? OperatorEmail => _store.Get("op_email");
    public string? OperatorToken => _store.Get("op_token");

    public void SaveOperator(string email, string token) =>
        _store.Set(("op_email", email), ("op_token", token));

    public void ClearOperator() => _store.Set(("op_email", null), ("op_token", null));

    /// <summary>
    /// Troca de operador sem internet: grava só o e-mail e descarta o token anterior.
    /// </summary>
    public void SaveOfflineOperator(string email) =>
        _store.Set(("op_email", email), ("op_token", null));

    /// <summary>Chave do banco local: gerada no primeiro uso e guardada no DPAPI.</summary>
    public byte[] DatabaseKey()
    {
        // Once written the key is reused on every call; regenerating it would leave the existing
        // local database unreadable.
        if (_store.Get("db_key") is { } hex) return Convert.FromHexString(hex);
        var key = RandomNumberGenerator.GetBytes(32);
        _store.Set(("db_key", Convert.ToHexString(key)));
        return key;
    }

    /// <summary>Apaga identidade + segredo (suporte autorizado).</summary>
    public void Clear()
    {
        using var _ = _signLock.EnterScope();
        _signer?.Dispose();
        _signer = null;
        DeleteKey();
        _store.Clear();
    }

    /// <summary>
    /// Abre a chave no primeiro dos dois providers (TPM, depois software) em que ela existir.
    /// </summary>
    private CngKey? OpenKey()
    {
        // Order matters: the TPM is probed first, matching the order CreateSigningKey tries.
        foreach (var provider in new[]
            { CngProvider.MicrosoftPlatformCryptoProvider, CngProvider.MicrosoftSoftwareKeyStorageProvider })
        {
            try
            {
                // A provider that is absent or fails to open is skipped, not fatal.
                if (CngKey.Exists(_keyName, provider))
                    return CngKey.Open(_keyName, provider);
            }
            catch (CryptographicException) { }
        }
        return null;
    }

    private void DeleteKey()
    {
        // At most two passes, one per provider, so a key left in both the TPM and software
        // providers is removed from each.
        for (var i = 0; i < 2; i++)
        {
            using var key = OpenKey();
            if (key is null) break;
            key.Delete();
        }
    }

    public static string Sha256Hex(ReadOnlySpan<byte> data) =>
        Convert.ToHexStringLower(SHA256.HashData(data));

    public void Dispose()
    {
        // Mesmo lock de Sign/CreateSigningKey (ver o comentário do campo _signLock).
        using var _ = _signLock.EnterScope();
        _signer?.Dispose();
        _signer = null;
    }
}
