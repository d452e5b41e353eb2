using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Belbeza.Core.Security;

namespace Belbeza.Core.Hub;

/// <summary>
/// The hub's TLS identity: an ECDSA P-256 key and a self-signed certificate
/// over it. <see cref="SpkiSha256"/> is the SHA-256 pin of its public key.
/// The private half lives in the platform crypto provider (TPM) when one is
/// available, and otherwise as PKCS#8 bytes in the <see cref="SecretStore"/>.
/// </summary>
public sealed class HubCertificate : IDisposable
{
    /// <summary>Stock key name in the platform crypto provider (TPM on PC).</summary>
    public const string DefaultKeyName = "BELBEZA.Hub.Tls";

    /// <summary>
    /// Stored as base64 DER of the public certificate only; the private key never goes under this
    /// entry.
    /// </summary>
    private const string CertKey = "hub_tls_cert";                  // base64 DER
    /// <summary>
    /// Decides which load path TryLoad takes; any value other than "tpm" is read as software.
    /// </summary>
    private const string StorageKey = "hub_tls_storage";            // "tpm" | "software"
    /// <summary>
    /// Cleared to null whenever the identity is TPM-backed, so a stale software key cannot be
    /// paired with a TPM certificate.
    /// </summary>
    private const string SoftKey = "hub_tls_key";                   // base64 PKCS#8 (only when storage = software)

    private HubCertificate(X509Certificate2 certificate, string storage)
    {
        Certificate = certificate;
        Storage = storage;
        SpkiSha256 = SpkiPin(certificate);
    }

    /// <summary>The certificate, with a live private key.</summary>
    public X509Certificate2 Certificate { get; }

    /// <summary>"tpm" or "software" — which store backs the private key.</summary>
    public string Storage { get; }

    /// <summary>Base64 of the SHA-256 over the SubjectPublicKeyInfo — the pin.</summary>
    public string SpkiSha256 { get; }

    /// <summary>
    /// Hashes the full SubjectPublicKeyInfo, not just the raw point, so the pin changes if curve or
    /// algorithm changes; output is 44 base64 chars for 32 bytes.
    /// </summary>
    public static string SpkiPin(X509Certificate2 certificate)
    {
        ArgumentNullException.ThrowIfNull(certificate);
        var hash = SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo());
        return Convert.ToBase64String(hash);
    }

    /// <summary>Loads the persisted identity, or generates a fresh one.</summary>
    public static HubCertificate LoadOrCreate(
        SecretStore store, string deviceId, bool preferTpm = true,
        string keyName = DefaultKeyName)
    {
        ArgumentNullException.ThrowIfNull(store);
        // A missing, expiring, mismatched or unreadable identity all come back as null and fall
        // through to a fresh one.
        var loaded = TryLoad(store, keyName);
        if (loaded is not null) return loaded;
        return Create(store, deviceId, preferTpm, keyName);
    }

    private static HubCertificate? TryLoad(SecretStore store, string keyName)
    {
        var certB64 = store.Get(CertKey);
        var storage = store.Get(StorageKey);
        // Either entry missing means the identity is incomplete; treat it as absent rather than
        // guess the storage.
        if (certB64 is null || storage is null) return null;
        try
        {
            using var cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(certB64));
            // expiring within 30 days → make a new identity instead.
            if (cert.NotAfter.ToUniversalTime() < DateTime.UtcNow.AddDays(30)) return null;

            if (storage == "tpm")
            {
                // The persisted certificate may outlive its TPM key (cleared TPM, other machine),
                // so check before opening.
                if (!CngKey.Exists(keyName, CngProvider.MicrosoftPlatformCryptoProvider))
                    return null;
                using var tpm = CngKey.Open(keyName, CngProvider.MicrosoftPlatformCryptoProvider);
                using var ecdsa = new ECDsaCng(tpm);
                // Guards against a key under the same name that belongs to a different
                // certificate.
                if (!Matches(cert, ecdsa)) return null;
                // CopyWithPrivateKey returns a new certificate, so disposing cert and ecdsa after
                // this is fine for the returned copy.
                return new HubCertificate(cert.CopyWithPrivateKey(ecdsa), "tpm");
            }

            var soft = store.Get(SoftKey);
            if (soft is null) return null;
            using var key = ECDsa.Create();
            // Bad base64 throws FormatException and a bad PKCS#8 blob throws
            // CryptographicException; both are caught below.
            key.ImportPkcs8PrivateKey(Convert.FromBase64String(soft), out _);
            if (!Matches(cert, key)) return null;
            // The software key is re-imported through PKCS#12 so the returned certificate keeps a
            // usable key after key is disposed.
            return new HubCertificate(ForSchannel(cert, key), "software");
        }
        catch (Exception ex) when (ex is CryptographicException or FormatException)
        {
            // the stored identity no longer opens → create a fresh one.
            return null;
        }
    }

    private static HubCertificate Create(SecretStore store, string deviceId, bool preferTpm, string keyName)
    {
        // Clears the store and any old TPM key first, so a failure midway never leaves a half-old,
        // half-new identity.
        Delete(store, keyName);

        if (preferTpm)
        {
            try
            {
                // Non-exportable signing key: the private half can only be used, never read out of
                // the provider.
                var parameters = new CngKeyCreationParameters
                {
                    Provider = CngProvider.MicrosoftPlatformCryptoProvider,
                    ExportPolicy = CngExportPolicies.None,
                    KeyUsage = CngKeyUsages.Signing,
                    KeyCreationOptions = CngKeyCreationOptions.OverwriteExistingKey,
                };
                using var tpm = CngKey.Create(CngAlgorithm.ECDsaP256, keyName, parameters);
                using var ecdsa = new ECDsaCng(tpm);
                using var pub = SelfSigned(ecdsa, deviceId);
                // Written as one Set call so certificate, storage mode and software key change
                // together.
                store.Set(
                    (CertKey, Convert.ToBase64String(pub.Export(X509ContentType.Cert))),
                    (StorageKey, "tpm"),
                    (SoftKey, null));
                // hand out a fresh copy of the certificate bound to the TPM key.
                var again = X509CertificateLoader.LoadCertificate(pub.Export(X509ContentType.Cert));
                // Without the platform provider, CngKey.Create throws CryptographicException and
                // control drops to the software path.
                return new HubCertificate(again.CopyWithPrivateKey(ecdsa), "tpm");
            }
            catch (CryptographicException)
            {
                // no platform crypto provider on this box → software identity.
            }
        }

        // P-256 matches the TPM path, so both identities produce the same kind of pin.
        using var soft = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        using var certPub = SelfSigned(soft, deviceId);
        store.Set(
            (CertKey, Convert.ToBase64String(certPub.Export(X509ContentType.Cert))),
            (StorageKey, "software"),
            (SoftKey, Convert.ToBase64String(soft.ExportPkcs8PrivateKey())));
        // a private-key-bearing copy built from the exported certificate.
        using var schannel = X509CertificateLoader.LoadCertificate(certPub.Export(X509ContentType.Cert));
        // ForSchannel copies the key, so disposing soft and schannel at scope end leaves the
        // result intact.
        return new HubCertificate(ForSchannel(schannel, soft), "software");
    }

    public static void Delete(SecretStore store, string keyName = DefaultKeyName)
    {
        ArgumentNullException.ThrowIfNull(store);
        // Store entries are cleared even if deleting the TPM key below fails.
        store.Set((CertKey, null), (StorageKey, null), (SoftKey, null));
        try
        {
            if (CngKey.Exists(keyName, CngProvider.MicrosoftPlatformCryptoProvider))
            {
                // Exists then Open can still throw if the key disappears between calls; the catch
                // absorbs that.
                using var k = CngKey.Open(keyName, CngProvider.MicrosoftPlatformCryptoProvider);
                k.Delete();
            }
        }
        catch (CryptographicException) { /* provider doesn't know the key: nothing to drop */ }
    }

    private static X509Certificate2 SelfSigned(ECDsa key, string deviceId)
    {
        var req = new CertificateRequest(
            $"CN=BELBEZA Central, OU={deviceId}",
            key,
            HashAlgorithmName.SHA256);
        // Marks the certificate as not a CA, with the extension set as critical.
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
            new OidCollection { new("1.3.6.1.5.5.7.3.1") }, // server auth
            false));
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("belbeza-central.local");
        req.CertificateExtensions.Add(san.Build());
        // Valid from one day back to allow for clock skew; with 20 years and the 30-day renewal
        // window in TryLoad, renewal comes only near the end.
        req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
        var now = DateTimeOffset.UtcNow;
        return req.CreateSelfSigned(now.AddDays(-1), now.AddYears(20));
    }

    /// <summary>
    /// Compares public keys byte for byte in SPKI form; any curve or point difference gives false.
    /// </summary>
    private static bool Matches(X509Certificate2 cert, ECDsa key) =>
        cert.PublicKey.ExportSubjectPublicKeyInfo().AsSpan()
            .SequenceEqual(key.ExportSubjectPublicKeyInfo());

    /// <summary>
    /// Joins the certificate with the software key and re-imports the pair
    /// through PKCS#12 into the user key set, so the returned certificate
    /// carries its own private key independent of <paramref name="key"/>.
    /// </summary>
    private static X509Certificate2 ForSchannel(X509Certificate2 pub, ECDsa key)
    {
        using var joined = pub.CopyWithPrivateKey(key);
        // PKCS#12 round-trip under a throwaway password.
        var secret = Convert.ToBase64String(RandomNumberGenerator.GetBytes(18));
        var pkcs12 = joined.Export(X509ContentType.Pkcs12, secret);
        try
        {
            return X509CertificateLoader.LoadPkcs12(
                pkcs12,
                secret,
                X509KeyStorageFlags.UserKeySet,
                (Pkcs12LoaderLimits?)null);
        }
        finally
        {
            // The PKCS#12 blob holds the private key, so it is wiped even if loading throws.
            CryptographicOperations.ZeroMemory(pkcs12);
        }
    }

    public void Dispose() => Certificate.Dispose();
}
