/*
 * Immutable pairing input: a code, a name, a public key and attestation strings, plus three
 * nullable model, OS and app version strings.
 */
namespace Belbeza.Core.Api;

public sealed record PairRequest(
    string Code,
    string Name,
    string PublicKey,
    IReadOnlyList<string> Attestation,
    string? Model,
    string? OsVersion,
    string? AppVersion);
