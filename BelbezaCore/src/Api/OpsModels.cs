/*
 * Declares the wire shapes for cash sessions, release info, dashboard figures, parties and address
 * lookups, stock, purchases, finance entries and sales reports. Each positional record binds its
 * C# members to explicit JSON keys. In several places the C# name adds a Cents suffix that the key
 * lacks, so renaming a property leaves the JSON unchanged, but editing the attribute string
 * changes it. When written through BelbezaJson, null members are omitted and value-type members
 * are always present.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// ---- Caixa / Turno ----

public sealed record CashOpenInput(
    [property: JsonPropertyName("openingBalance")] long OpeningBalanceCents,
    [property: JsonPropertyName("operatorName")] string? OperatorName);

/// <summary>
/// AmountCents travels under "amount". Because it is a long, a JSON value of 12.5 fails to
/// deserialize, while 1250 or the string "1250" reads. Kind is a free string that this record does
/// not check.
/// </summary>
public sealed record CashMovementInput(
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("amount")] long AmountCents,
    [property: JsonPropertyName("reason")] string? Reason,
    [property: JsonPropertyName("operatorName")] string? OperatorName);

/// <summary>
/// CountedCashCents is written as "countedCash", and a null OperatorName is dropped, leaving just
/// {"countedCash":N}.
/// </summary>
public sealed record CashCloseInput(
    [property: JsonPropertyName("countedCash")] long CountedCashCents,
    [property: JsonPropertyName("operatorName")] string? OperatorName);

// ---- Versões / Pastas de Execução (contrato do site) ----

public sealed record ReleaseInfo(
    [property: JsonPropertyName("releaseVersion")] string ReleaseVersion,
    [property: JsonPropertyName("channel")] string? Channel,
    [property: JsonPropertyName("serviceVersion")] string? ServiceVersion,
    [property: JsonPropertyName("syncProtocol")] string? SyncProtocol);

// ---- Dashboard Cliente ----

public sealed record DashboardData(
    [property: JsonPropertyName("empresaStatus")] string? EmpresaStatus,
    [property: JsonPropertyName("caixaStatus")] string CaixaStatus,
    [property: JsonPropertyName("ultimaSincronizacao")] string? UltimaSincronizacao,
    [property: JsonPropertyName("ultimaVenda")] GSale? UltimaVenda,
    [property: JsonPropertyName("vendasHoje")] GSalesToday VendasHoje,
    [property: JsonPropertyName("centralSyncPendentes")] int CentralSyncPendentes,
    [property: JsonPropertyName("produtosPendentesRevisao")] int ProdutosPendentesRevisao,
    [property: JsonPropertyName("nfce24hOk")] int Nfce24hOk,
    [property: JsonPropertyName("nfce24hWaiting")] int Nfce24hWaiting,
    [property: JsonPropertyName("nfce24hError")] int Nfce24hError,
    [property: JsonPropertyName("openFinanceHoje")] int OpenFinanceHoje,
    [property: JsonPropertyName("openFinanceMes")] int OpenFinanceMes,
    [property: JsonPropertyName("openFinanceInadimplencia")] int OpenFinanceInadimplencia,
    [property: JsonPropertyName("seriesVendas")] IReadOnlyList<long> SeriesVendas,
    [property: JsonPropertyName("seriesFinanceiro")] IReadOnlyList<long> SeriesFinanceiro,
    [property: JsonPropertyName("seriesStatus")] IReadOnlyList<string> SeriesStatus);

// ---- Cadastro de Clientes (contrato do site) ----

public sealed record PartyPage(
    [property: JsonPropertyName("items")] IReadOnlyList<Party> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor);

/// <summary>
/// Only Id, Name and PersonType are non-nullable. CreditLimit, Customer and Supplier are nullable
/// value types, so a missing key reads as null and stays distinct from 0 or false.
/// </summary>
public sealed record Party(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("fantasyName")] string? FantasyName,
    [property: JsonPropertyName("document")] string? Document,
    [property: JsonPropertyName("personType")] string PersonType,
    [property: JsonPropertyName("ie")] string? Ie,
    [property: JsonPropertyName("email")] string? Email,
    [property: JsonPropertyName("phone")] string? Phone,
    [property: JsonPropertyName("street")] string? Street,
    [property: JsonPropertyName("number")] string? Number,
    [property: JsonPropertyName("complement")] string? Complement,
    [property: JsonPropertyName("district")] string? District,
    [property: JsonPropertyName("city")] string? City,
    [property: JsonPropertyName("state")] string? State,
    [property: JsonPropertyName("zip")] string? Zip,
    [property: JsonPropertyName("creditLimit")] long? CreditLimit,
    [property: JsonPropertyName("customer")] bool? Customer,
    [property: JsonPropertyName("supplier")] bool? Supplier,
    [property: JsonPropertyName("price")] string? Price,
    [property: JsonPropertyName("birthDate")] string? BirthDate,
    [property: JsonPropertyName("notes")] string? Notes);

/// <summary>
/// Uses the same keys as Party except "id", and PersonType is nullable here, so Name is the only
/// non-nullable member. A PartyInput with only Name set serializes through BelbezaJson as
/// {"name":"..."}.
/// </summary>
public sealed record PartyInput(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("fantasyName")] string? FantasyName,
    [property: JsonPropertyName("document")] string? Document,
    [property: JsonPropertyName("personType")] string? PersonType,
    [property: JsonPropertyName("ie")] string? Ie,
    [property: JsonPropertyName("email")] string? Email,
    [property: JsonPropertyName("phone")] string? Phone,
    [property: JsonPropertyName("street")] string? Street,
    [property: JsonPropertyName("number")] string? Number,
    [property: JsonPropertyName("complement")] string? Complement,
    [property: JsonPropertyName("district")] string? District,
    [property: JsonPropertyName("city")] string? City,
    [property: JsonPropertyName("state")] string? State,
    [property: JsonPropertyName("zip")] string? Zip,
    [property: JsonPropertyName("creditLimit")] long? CreditLimit,
    [property: JsonPropertyName("customer")] bool? Customer,
    [property: JsonPropertyName("supplier")] bool? Supplier,
    [property: JsonPropertyName("price")] string? Price,
    [property: JsonPropertyName("birthDate")] string? BirthDate,
    [property: JsonPropertyName("notes")] string? Notes);

/// <summary>
/// Its eleven keys are a subset of PartyInput's. It lacks document, personType, ie, creditLimit,
/// customer, supplier, price, birthDate and notes, so each value maps onto the PartyInput member of
/// the same name.
/// </summary>
public sealed record CnpjImportResult(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("fantasyName")] string? FantasyName,
    [property: JsonPropertyName("email")] string? Email,
    [property: JsonPropertyName("phone")] string? Phone,
    [property: JsonPropertyName("street")] string? Street,
    [property: JsonPropertyName("number")] string? Number,
    [property: JsonPropertyName("complement")] string? Complement,
    [property: JsonPropertyName("district")] string? District,
    [property: JsonPropertyName("city")] string? City,
    [property: JsonPropertyName("state")] string? State,
    [property: JsonPropertyName("zip")] string? Zip);

public sealed record CnpjImportInput(
    [property: JsonPropertyName("cnpj")] string Cnpj);

/// <summary>
/// Its four keys match Party's street, district, city and state. It carries no zip, number or
/// complement.
/// </summary>
public sealed record CepInfo(
    [property: JsonPropertyName("street")] string? Street,
    [property: JsonPropertyName("district")] string? District,
    [property: JsonPropertyName("city")] string? City,
    [property: JsonPropertyName("state")] string? State);

/// <summary>
/// CreditLimitInput(null) is written as {}, while CreditLimitInput(5000) is written as
/// {"creditLimit":5000}.
/// </summary>
public sealed record CreditLimitInput(
    [property: JsonPropertyName("creditLimit")] long? CreditLimit);

/// <summary>
/// A response without "ok" reads as false.
/// </summary>
public sealed record OkResult(
    [property: JsonPropertyName("ok")] bool Ok);

// ---- Mesas (leitura; a gestão fica no site) ----

public sealed record TableSettings(
    [property: JsonPropertyName("enabled")] bool Enabled,
    [property: JsonPropertyName("priceMode")] string PriceMode);

// ---- Estoque (contrato do site; leitura/ajuste pelo PDV) ----

public sealed record StockPage(
    [property: JsonPropertyName("items")] IReadOnlyList<StockRow> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("total")] int? Total);

/// <summary>
/// Min is nullable, so a row without a minimum reads as null and not as 0. Status is an unchecked
/// string.
/// </summary>
public sealed record StockRow(
    [property: JsonPropertyName("productId")] string ProductId,
    [property: JsonPropertyName("code")] string? Code,
    [property: JsonPropertyName("description")] string? Description,
    [property: JsonPropertyName("gtin")] string? Gtin,
    [property: JsonPropertyName("min")] long? Min,
    [property: JsonPropertyName("status")] string Status);

/// <summary>
/// Shares StockPage's shape of items, nextCursor and an optional total, but its rows are
/// StockMovementItem.
/// </summary>
public sealed record StockMovementPage(
    [property: JsonPropertyName("items")] IReadOnlyList<StockMovementItem> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("total")] int? Total);

/// <summary>
/// Qty is a long, so fractional quantities cannot be expressed. Direction is a free string that is
/// not checked here.
/// </summary>
public sealed record StockMovementInput(
    [property: JsonPropertyName("direction")] string Direction,
    [property: JsonPropertyName("qty")] long Qty,
    [property: JsonPropertyName("reason")] string? Reason);

/// <summary>
/// Balance is nullable, so a response without "balance" reads as null, which is distinct from a
/// balance of 0.
/// </summary>
public sealed record StockMovementResult(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("productId")] string ProductId,
    [property: JsonPropertyName("direction")] string Direction,
    [property: JsonPropertyName("qty")] long Qty,
    [property: JsonPropertyName("balance")] long? Balance);

/// <summary>
/// With its only member null, StockMinInput(null) goes out as {} through BelbezaJson.
/// </summary>
public sealed record StockMinInput(
    [property: JsonPropertyName("min")] long? Min);

// ---- Compras / XML NF-e (contrato do site) ----

public sealed record PurchasePage(
    [property: JsonPropertyName("items")] IReadOnlyList<PurchaseRow> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("total")] int? Total);

/// <summary>
/// If the JSON lacks "findings", Findings is null despite its non-nullable type, because a missing
/// constructor argument takes its default.
/// </summary>
public sealed record Purchase(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("nNF")] string? NNF,
    [property: JsonPropertyName("supplier")] string? Supplier,
    [property: JsonPropertyName("totalCents")] long? TotalCents,
    [property: JsonPropertyName("findings")] IReadOnlyList<string> Findings,
    [property: JsonPropertyName("settlementEntryId")] string? SettlementEntryId);

public sealed record PurchaseInput(
    [property: JsonPropertyName("xml")] string Xml,
    [property: JsonPropertyName("entryMode")] string? EntryMode,
    [property: JsonPropertyName("entryPercent")] long? EntryPercent,
    [property: JsonPropertyName("dueDate")] string? DueDate);

// ---- Financeiro (Contas a Pagar/Receber+Baixa, contrato do site) ----

public sealed record FinanceEntryPage(
    [property: JsonPropertyName("items")] IReadOnlyList<FinanceEntryRow> Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor);

/// <summary>
/// TotalCents is non-nullable while PaidCents is nullable, so an absent "paidCents" reads as null
/// and not as 0.
/// </summary>
public sealed record FinanceEntry(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("type")] string Type,
    [property: JsonPropertyName("category")] string? Category,
    [property: JsonPropertyName("clientId")] string ClientId,
    [property: JsonPropertyName("dueDate")] string DueDate,
    [property: JsonPropertyName("totalCents")] long TotalCents,
    [property: JsonPropertyName("paidCents")] long? PaidCents);

/// <summary>
/// TotalAmountCents goes out as "totalAmount". Reference and Installments are dropped from the body
/// when null.
/// </summary>
public sealed record FinanceEntryInput(
    [property: JsonPropertyName("partyName")] string PartyName,
    [property: JsonPropertyName("dueDate")] string DueDate,
    [property: JsonPropertyName("totalAmount")] long TotalAmountCents,
    [property: JsonPropertyName("reference")] string? Reference,
    [property: JsonPropertyName("installments")] long? Installments);

/// <summary>
/// PaidCents is a non-nullable long, so it is written even when it is 0. PaymentMethod and Notes
/// are omitted when null.
/// </summary>
public sealed record SettlementInput(
    [property: JsonPropertyName("paidCents")] long PaidCents,
    [property: JsonPropertyName("paymentMethod")] string? PaymentMethod,
    [property: JsonPropertyName("notes")] string? Notes);

/// <summary>
/// An empty justification is written as "justification":"", whereas a null one is omitted by the
/// context.
/// </summary>
public sealed record EntryCancelInput(
    [property: JsonPropertyName("justification")] string Justification);

// ---- Relatórios (Vendas/Caixa, contrato do site) ----

public sealed record SalesReport(
    [property: JsonPropertyName("count")] int Count,
    [property: JsonPropertyName("totalCents")] long TotalCents,
    [property: JsonPropertyName("avgTicketCents")] long? AvgTicketCents,
    [property: JsonPropertyName("paymentMix")] IReadOnlyList<PaymentMixItem> PaymentMix);
