/*
 * Mutable party record as the server returns it. It holds identity, documents, contact channels, a
 * flat address, nested address and contact lists, credit score periods, status and version.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class Party
{
    public string? ClientCode { get; set; }
    public string? CpfCnpj { get; set; }
    /// <summary>
    /// PartyAddress and CreditScorePeriod declare no members, so these deserialize as empty
    /// objects.
    /// </summary>
    public IReadOnlyList<PartyAddress>? Addresses { get; set; }
    public CreditScorePeriod? CreditScore { get; set; }
    public CreditScorePeriod? CreditScorePrev { get; set; }
    public string? Email { get; set; }
    public string? FantasyName { get; set; }
    public string? FinanceName { get; set; }
    public string? Id { get; set; }
    public string? InscEstadual { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Phones is a list of plain strings, unlike the Contacts list.
    /// </summary>
    public IReadOnlyList<string>? Phones { get; set; }
    public string? Type { get; set; }
    // What the party editor reads back and sends again in PartyInput.
    public string? Document { get; set; }
    public string? TradeName { get; set; }
    public string? Whatsapp { get; set; }
    public string? PostalCode { get; set; }
    public string? Street { get; set; }
    public string? Number { get; set; }
    public string? Complement { get; set; }
    public string? District { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Reference { get; set; }
    public IReadOnlyList<PartyContact>? Contacts { get; set; }
    public string? Status { get; set; }
    public string? RegistryImportedAt { get; set; }
    /// <summary>
    /// Version is a plain int, so a missing value reads as 0. PartyInput takes it as nullable.
    /// </summary>
    public int Version { get; set; }
}
