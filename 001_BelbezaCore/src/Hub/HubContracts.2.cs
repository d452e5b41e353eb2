namespace Belbeza.Core.Hub;

/// <summary>
/// Records da REST do hub Fase 14 — snake_case na serialização pra ficar
/// no padrão HTTP REST (espelha packages/contracts/hub-api.ts em vez das
/// colunas SQLite que usam camelCase internacional históricas).
///
/// Diferente do HubSyncContracts (que é JSONL/TCP — wire format estável
/// desde a Fase 13.x), estes records são da API REST nova e ficam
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
// Counters (item sequence por job — ver passo 11.6 O.1)
// ---------------------------------------------------------------------------

public sealed record CountersRow(
    string Name,
    long Value);
/// <summary>
/// AreaCode here joins StationRow to AreaRow.Id, which carries the printer address.
/// </summary>
public sealed record StationRow(string Id, string AreaCode, string Kind);