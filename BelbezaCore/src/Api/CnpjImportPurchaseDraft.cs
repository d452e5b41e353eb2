/*
 * Mutable types for importing a purchase document: the party read from it, the draft purchase
 * header, the party input sent back, and a match to an existing purchase.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class CnpjImportParty
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? Cpf { get; set; }
    public string? Cnpj { get; set; }
}

public sealed class CnpjImportPurchaseDraft
{
    public string? AccessKey { get; set; }
    public string? DocModel { get; set; }
    public string? DocNumber { get; set; }
    public string? DocSeries { get; set; }
    public string? IssueDate { get; set; }
    /// <summary>
    /// Both amounts are non-nullable decimals, so absent values read as 0.
    /// </summary>
    public decimal TotalValue { get; set; }
    public decimal DiscountValue { get; set; }
    public string? UfCode { get; set; }
}

public sealed class CnpjImportPartyInput
{
    public string? Name { get; set; }
    public string? TradeName { get; set; }
    public string? Cpf { get; set; }
    public string? Cnpj { get; set; }
}

public sealed class PurchaseExisting
{
    public string? Id { get; set; }
    /// <summary>
    /// DocNumber is a nullable double here but a string in the draft.
    /// </summary>
    public double? DocNumber { get; set; }
}
