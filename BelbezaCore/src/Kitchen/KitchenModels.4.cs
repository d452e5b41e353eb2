using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Device-reported printer shape. Null properties are left out of the JSON, so Reachable null is
/// omitted rather than sent as null.
/// </summary>
public sealed record KitchenPrinter
{
    public required string Id { get; init; }
    /// <summary>
    /// These are non-nullable but not required, so deserialization can leave them null when the
    /// JSON omits them.
    /// </summary>
    public string DeviceId { get; init; }
    public string? DeviceName { get; init; }
    public string LocalKey { get; init; }
    public required string Name { get; init; }
    public required string Kind { get; init; }
    public string? Address { get; init; }
    public string? Model { get; init; }
    public int PaperMm { get; init; }
    public DateTimeOffset LastSeenAt { get; init; }
    public bool Online { get; init; }
    public required IReadOnlyList<string> SectorIds { get; init; }
    public bool Hub { get; init; }
    public string? DetectedName { get; init; }
    public string? CustomName { get; init; }
    public string? Mac { get; init; }          // LAN-DISCOVERY — MAC normalizado do dispositivo
    public string? Hostname { get; init; }     // LAN-DISCOVERY — hostname do dispositivo
    /// <summary>
    /// This is three-valued on purpose. Collapsing it to bool would make "unknown" read as offline.
    /// </summary>
    public bool? Reachable { get; init; }      // INFINITE-POLL-2 — null=desconhecido, true=alcançável, false=offline
}

/// <summary>Input flexível do POST /kitchen/setup/sectors: aceita Value/ProductLabel e CategoryId/CategoryName.</summary>
public sealed class KitchenPrinterSectorsInput
{
    /// <summary>
    /// Both a list and a single id are accepted. Either may be null, so readers must merge the two.
    /// </summary>
    public List<string>? PrinterIds { get; set; }
    public string? PrinterId { get; set; }
    public List<KitchenPrinterSectorDef>? Sectors { get; set; }
}

public sealed class KitchenPrinterUpdateInput
{
    public string? DeviceName { get; set; }
    public string? Name { get; set; }
    public string? Address { get; set; }
    public string? Model { get; set; }
    /// <summary>
    /// Null means the field was not sent, as opposed to a zero width. The same holds for Port
    /// below.
    /// </summary>
    public int? PaperMm { get; set; }
    // LAN-DISCOVERY — dados do dispositivo para reconciliação
    public string? DeviceId { get; set; }
    public string? LocalKey { get; set; }
    public string? Mac { get; set; }
    public string? Hostname { get; set; }
    public int? Port { get; set; }
    public string? DetectedModel { get; set; }
}

public sealed class KitchenNetworkPrinterInput
{
    public string? Address { get; set; }
    public int? Port { get; set; }
    public string? Name { get; set; }
    /// <summary>Nome corrigido pelo usuário. Persiste entre rediscoveries.</summary>
    public string? CustomName { get; set; }
    /// <summary>P3: Modelo conhecido (ex: "YHK-80M-L"). Nulo = usa caminho antigo.</summary>
    public string? Model { get; set; }
    /// <summary>P3: Se true, marca como hub (dispositivo do POS funciona como impressora).</summary>
    public bool? Hub { get; set; }
}

public sealed record KitchenDevicePrintersInput
{
    public required string DeviceId { get; init; }
    public string? RequestId { get; init; }
    public List<KitchenJobInput>? Jobs { get; init; }
    public List<KitchenPrinterReportInput>? Printers { get; init; }
}

/// <summary>
/// Each list is required, so producers must send an empty list rather than null, and the shape
/// always carries every key.
/// </summary>
public sealed record KitchenDevicePrintersResult
{
    public required IReadOnlyList<KitchenPrinter> Printers { get; init; }
    public required IReadOnlyList<string> RedirectedTo { get; init; }
    public required IReadOnlyList<string> MergedFrom { get; init; }
    public required IReadOnlyList<string> DemotedHubs { get; init; }
    public required IReadOnlyList<string> HubKept { get; init; }
    /// <summary>LAN-DISCOVERY — impressoras recebidas mas ignoradas (sem MAC e sem match).</summary>
    public required IReadOnlyList<string> Skipped { get; init; }
}

// KDS-PRINT ------------------------------------------------------------------

/// <summary>Input do claim de job (POST /api/printing/claim).</summary>
public sealed record KitchenClaimInput
{
    public required string DeviceId { get; init; }
    public string? PrinterId { get; init; }
}

/// <summary>Resultado do claim — job + payload serializado.</summary>
public sealed record KitchenClaimResult
{
    /// <summary>
    /// The job is still returned when PayloadCorrupt is true. Callers must check the flag before
    /// trusting the payload.
    /// </summary>
    public required KitchenJobStatus Job { get; init; }
    /// <summary>KDS-CORRUPT-PAYLOAD — true if the payload JSON was corrupt and cannot be parsed.</summary>
    public bool PayloadCorrupt { get; init; }
}

/// <summary>Status de job retornado pela API.</summary>
public sealed record KitchenJobStatus
{
    public required string Id { get; init; }
    public required string TicketId { get; init; }
    public string? BoardId { get; init; }
    public string? SectorId { get; init; }
    public required string Status { get; init; }
    public int? PrintCopy { get; init; }
    public int? CopiesTarget { get; init; }
    public int RetryCount { get; init; }
    public string? ErrorMessage { get; init; }
    public string? LeasedBy { get; init; }
    public string? PrinterId { get; init; }
    // KDS-LEASE-EXPIRE — when lease_expires_at is in the past and status='printing',
    // the job is considered stale and can be re-claimed by any device.
    public string? LeaseExpiresAt { get; init; }
    /// <summary>
    /// This is epoch milliseconds and stays null until completion, so it is omitted from the JSON
    /// while pending.
    /// </summary>
    public long? CompletedAtMs { get; init; }
}

/// <summary>Input de falha (POST /api/printing/jobs/{id}/fail).</summary>
public sealed record KitchenFailInput
{
    public string? Reason { get; init; }
}

/// <summary>Payload do job (pedido 7.1).</summary>
public sealed record KitchenTicketPayload
{
    public string? TicketNumber { get; init; }
    public KitchenPizzaInfo? Pizza { get; init; }
    /// <summary>
    /// The flavor data is stored as nested JSON text and is not parsed by this context. Consumers
    /// deserialize it separately.
    /// </summary>
    public string? FlavorSequencesJson { get; init; }
    public string? SectorFlavorSequencesJson { get; init; }
    public string? FlavorAssignmentMetaJson { get; init; }
    public string? FlavorRuleSignature { get; init; }
    public string? RenderedText { get; init; }
    public string? CustomerName { get; init; }
    public string? ProductName { get; init; }
    public int? Quantity { get; init; }
    /// <summary>
    /// These snapshot types belong to another contracts namespace. The source generator pulls their
    /// metadata in through this property.
    /// </summary>
    public LightPizzOrdersContracts.OrderOptionsSnapshot? Choices { get; init; }
    public string? Note { get; init; }
    public string? OrderType { get; init; }
    /// <summary>Rich per-item snapshots for paid full ticket / web card receipt.</summary>
    public List<LightPizzOrdersContracts.OrderItemSnapshot>? OrderItems { get; init; }
    public string? SectorId { get; init; }
}

/// <summary>Dados da pizza para renderização no payload.</summary>
public sealed record KitchenPizzaInfo
{
    public int? PizzaNumber { get; init; }
    public string? FlavorCode { get; init; }
    public string? BoardLabel { get; init; }
}
