namespace Belbeza.Core.Hub;

/// <summary>
/// Records da REST do hub — snake_case na serialização pra ficar
/// no padrão HTTP REST (espelha packages/contracts/hub-api.ts em vez das
/// colunas SQLite que usam camelCase internacional históricas).
///
/// Diferente do HubSyncContracts (que é JSONL/TCP — wire format estável), estes records são da API REST nova e ficam
/// listados explicitamente em <see cref="HubRowsJson"/> pra AOT source-gen.
///
/// Convenção: tudo com sufixo <c>Row</c> porque são "leituras do snapshot"
/// (semânticamente parecido com an HubSync event mas com shape MySQL real).
/// </summary>

// ---------------------------------------------------------------------------
// Accounts
// ---------------------------------------------------------------------------

public sealed record AccountRow(
    string Id,
    string Label,
    long? TotalCents,
    string Status);

// ---------------------------------------------------------------------------
// Items (catálogo)
// ---------------------------------------------------------------------------

public sealed record ItemRow(
    string Id,
    string Category,
    string SubCategory,
    string Description,
    int PriceCents,
    string Status,
    bool IsBundle);

// ---------------------------------------------------------------------------
// Deposits
// ---------------------------------------------------------------------------

public sealed record DepositRow(
    string Id,
    int AmountCents,
    string Method,
    string? ReceivedBy,
    long CreatedAt);

/// <summary>
/// Serialized through HubRowsJson with SnakeCaseLower, so this goes out as deposit_id, item_id and
/// amount_cents; renaming a parameter renames the JSON key.
/// </summary>
public sealed record AllocationRow(
    string DepositId,
    string ItemId,
    int AmountCents);

// ---------------------------------------------------------------------------
// Orders
// ---------------------------------------------------------------------------

public sealed record OrderRow
{
    /// <summary>
    /// The empty-string defaults keep these non-nullable strings from being null when an object is
    /// made without setting them; with DefaultIgnoreCondition.Never every property is always
    /// written, so a missing field serializes as "" rather than null.
    /// </summary>
    public string Id { get; set; } = "";
    public string ItemId { get; set; } = "";
    /// <summary>
    /// AllowReadingFromString in HubRowsJson lets this read either 1250 or "1250"; a value above
    /// int.MaxValue fails deserialization instead of wrapping.
    /// </summary>
    public int PriceCents { get; set; }
    public string Status { get; set; } = "";
    public string PlacedBy { get; set; } = "";
    public long PlacedAt { get; set; }
}

// ---------------------------------------------------------------------------
// Cash (payments)
// ---------------------------------------------------------------------------

public sealed record PaymentRow(
    string Id,
    string OrderId,
    int AmountCents,
    string Method,
    long PaidAt);

// ---------------------------------------------------------------------------
// Tickets (impressão/térmica enfileirada por outra estação)
// ---------------------------------------------------------------------------

public sealed record TicketRow(
    string Id,
    string OrderId,
    string StationCode,
    string AreaCode,
    string AccountId,
    string Payload,
    string Status);

// ---------------------------------------------------------------------------
// Settings (snapshot key-value)
// ---------------------------------------------------------------------------

public sealed record SettingsRow(
    string Key,
    string Value,
    long UpdatedAt);

// ---------------------------------------------------------------------------
// Counters (item sequence por job)
// ---------------------------------------------------------------------------

public sealed record CountersRow(
    string Name,
    long Value);

// ---------------------------------------------------------------------------
// Estações + áreas + rotas (catálogo de quem recebe ticket de quê).
// ---------------------------------------------------------------------------

public sealed record AreaRow(string Id, string PrinterIp, int PrinterPort);

/// <summary>
/// AreaCode here joins StationRow to AreaRow.Id, which carries the printer address.
/// </summary>
public sealed record StationRow(string Id, string AreaCode, string Kind);

/// <summary>
/// SubKind and AreaCode are the only nullable members of a route; with DefaultIgnoreCondition.Never
/// they serialize as explicit null rather than being dropped.
/// </summary>
public sealed record StationRouteRow(
    string StationCode,
    string CatKind,
    string? SubKind,
    string Action,
    string? AreaCode);
