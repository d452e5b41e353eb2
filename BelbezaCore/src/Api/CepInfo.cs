/*
 * Address for one postal code; street and district may be absent.
 */
namespace Belbeza.Core.Api;

public sealed record CepInfo(
    string PostalCode,
    string? Street,
    string? District,
    string City,
    string State);
