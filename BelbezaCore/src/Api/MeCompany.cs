/*
 * Immutable positional record grouping company identity, contact, address and logo data.
 */
namespace Belbeza.Core.Api;

/// <summary>
/// Value equality compares all nineteen members; LogoUpdatedAt is kept as a string.
/// </summary>
public sealed record MeCompany(
    string Id,
    string Name,
    string TradeName,
    string Plan,
    string Role,
    string Document,
    string Cnpj,
    string StateRegistration,
    string Phone,
    string Whatsapp,
    string PostalCode,
    string Street,
    string Number,
    string Complement,
    string District,
    string City,
    string State,
    bool HasLogo,
    string LogoUpdatedAt);
