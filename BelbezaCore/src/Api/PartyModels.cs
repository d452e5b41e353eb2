/*
 * Immutable records for a party's row fields and for a contact's name, role and phone.
 */
namespace Belbeza.Core.Api;

public sealed record PartyRow(
    string Id,
    string Kind,
    string Document,
    string Name,
    string TradeName,
    string Phone,
    string Whatsapp,
    string City,
    string State,
    string Status,
    int Version)
{
    /// <summary>
    /// Exact, case-sensitive match: any other Status, including null or "Active", counts as
    /// inactive.
    /// </summary>
    public bool Active => Status == "active";
}

public sealed record PartyContact(
    string Name,
    string Role,
    string Phone);
