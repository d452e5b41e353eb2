/*
 * Immutable pairing output returning a device id, a secret, a company name and a user email as
 * strings.
 */
namespace Belbeza.Core.Api;

public sealed record PairResult(string DeviceId, string Secret, string CompanyName, string UserEmail);
