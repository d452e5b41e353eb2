/*
 * Plain row models for the hub's kitchen data: settings, orders, items, print jobs, counters,
 * events, sectors, printers and routing links, all mapped with System.Text.Json. Most rows carry a
 * ChangeVersion and an Extra dictionary marked JsonExtensionData. Extra collects every JSON
 * property with no matching member and writes it back on serialization, so fields the model does
 * not know survive a read and write. Members marked JsonIgnore are computed from other fields and
 * are never written to or read from JSON. Property initializers act as defaults when a property is
 * absent from the incoming JSON.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

// === Modelos de Cocina. ===

/// <summary>kitchenSettings. Campos del negocio + extras del cliente (passthrough).</summary>
public sealed class KSettingsRow
{
    public string DefaultSectorId { get; set; }
    /// <summary>
    /// A warning percentage of 75, a recall of 30 minutes and a preparation time of 15 minutes
    /// apply when the stored settings omit them.
    /// </summary>
    public int WarnPct { get; set; } = 75;
    public int RecallMinutes { get; set; } = 30;
    public int DefaultPrepMinutes { get; set; } = 15;
    public bool PrintEnabled { get; set; } = true;
    public DateTimeOffset? SeededAt { get; set; }
    public DateTimeOffset? MigratedAt { get; set; }
    public long ChangeVersion { get; set; }
    /// <summary>
    /// Holds unmatched properties as raw JsonElement values. It is null when the JSON had none.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}

/// <summary>cocina_order. Pedido de cocina.</summary>
public sealed class KOrderRow
{
    public string Id { get; set; } = "";
    public string BusinessDate { get; set; } = "";
    /// <summary>
    /// A new order counts as coming from a table unless the JSON says otherwise.
    /// </summary>
    public string Source { get; set; } = "table";
    public string LaunchKey { get; set; } = "";
    public int Number { get; set; }
    public string Label { get; set; } = "";
    public string SaleId { get; set; }
    public string TableAccountId { get; set; }
    public string TabAccountId { get; set; }
    /// <summary>
    /// Nullable, so an order with no account number keeps null instead of 0.
    /// </summary>
    public int? AccountNumber { get; set; }
    public string WaiterName { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public int PrepMinutes { get; set; }
    public DateTimeOffset DueAt { get; set; }
    public DateTimeOffset? DoneAt { get; set; }
    public DateTimeOffset? ClosedAt { get; set; }
    /// <summary>
    /// Orders start as "open". Canceled is a separate flag and does not change this string.
    /// </summary>
    public string Status { get; set; } = "open";
    public bool Canceled { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}

/// <summary>cocina_item. Status derivado: ready si ReadyAt, canceled si está cancelado entero, si no pending.</summary>
public sealed class KItemRow
{
    public string Id { get; set; } = "";
    public string OrderId { get; set; } = "";
    public int Line { get; set; }
    public string SectorId { get; set; } = "";
    public string ProductId { get; set; } = "";
    public int? SaleLine { get; set; }
    public string TableItemId { get; set; }
    public string TabItemId { get; set; }
    public string ComboProductId { get; set; }
    public string Description { get; set; } = "";
    public decimal Quantity { get; set; }
    /// <summary>
    /// Compared against Quantity to decide whether the whole item is canceled.
    /// </summary>
    public decimal CanceledQty { get; set; }
    public string Note { get; set; }
    public JsonObject Pizza { get; set; }
    public string ComboName { get; set; }
    public int PrepMinutes { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset? ReadyAt { get; set; }
    public string ReadyBy { get; set; }
    public string ReadyByName { get; set; }
    public DateTimeOffset? CanceledAt { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
    /// <summary>
    /// True once the canceled quantity reaches the ordered quantity. With Quantity 3, CanceledQty 2
    /// gives false and 3 gives true. A zero-quantity item counts as fully canceled.
    /// </summary>
    [JsonIgnore] public bool FullyCanceled => CanceledQty >= Quantity;
    /// <summary>
    /// ReadyAt is checked first, so an item marked ready stays "ready" even if it is later fully
    /// canceled.
    /// </summary>
    [JsonIgnore] public string Status => ReadyAt != null ? "ready" : FullyCanceled ? "canceled" : "pending";
}

/// <summary>cocina_print_job.</summary>
public sealed class KJobRow
{
    public string Id { get; set; } = "";
    public string OrderId { get; set; } = "";
    public string SectorId { get; set; } = "";
    public string PrinterId { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string Kind { get; set; } = "order";
    /// <summary>
    /// Starts as an empty object, so a new job has a payload unless JSON explicitly sets it to
    /// null.
    /// </summary>
    public JsonObject Payload { get; set; } = new JsonObject();
    /// <summary>
    /// One copy is printed unless set otherwise.
    /// </summary>
    public int Copies { get; set; } = 1;
    public string Status { get; set; } = "pending";
    public int Attempts { get; set; }
    public DateTimeOffset? ClaimedAt { get; set; }
    public string ClaimedBy { get; set; }
    /// <summary>
    /// Set together with ClaimedAt and ClaimedBy when a job is claimed for a limited time.
    /// </summary>
    public DateTimeOffset? LeaseUntil { get; set; }
    public DateTimeOffset? PrintedAt { get; set; }
    public string Error { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public long ChangeVersion { get; set; }
    public bool HubLocal { get; set; }
    public string HubAck { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
    /// <summary>
    /// Only "printed" and "canceled" are final. "pending" and any other status, such as a failure,
    /// still count as open.
    /// </summary>
    [JsonIgnore] public bool Final => Status is "printed" or "canceled";
}

/// <summary>cocina_counters. Último número por businessDate.</summary>
public sealed class KCountersRow
{
    public string BusinessDate { get; set; } = "";
    /// <summary>
    /// Paired with BusinessDate, it holds the last order number handed out for that date.
    /// </summary>
    public int LastNumber { get; set; }
}

/// <summary>Evento de un pedido de cocina.</summary>
public sealed class KEventRow
{
    public string Id { get; set; } = "";
    public string OrderId { get; set; } = "";
    public string Kind { get; set; } = "";
    public DateTimeOffset CreatedAt { get; set; }
}

/// <summary>Setor de cozinha (vem da nuvem). Só um setor ativo e não excluído recebe itens.</summary>
public sealed class KSectorRow
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Kind { get; set; } = "";
    public int Position { get; set; }
    public bool Active { get; set; } = true;
    public DateTimeOffset? DeletedAt { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }

    /// <summary>
    /// Looks only at the deletion time.
    /// </summary>
    [JsonIgnore] public bool Removed => DeletedAt != null;
    /// <summary>
    /// Also requires Active. An inactive, undeleted sector is neither Removed nor Live.
    /// </summary>
    [JsonIgnore] public bool Live => Active && DeletedAt == null;
}

/// <summary>Tempo de preparo de um produto (vem da nuvem).</summary>
public sealed class KProductSettingRow
{
    public string ProductId { get; set; } = "";
    /// <summary>
    /// Null when the JSON gives no preparation time for the product.
    /// </summary>
    public int? PrepMinutes { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}

/// <summary>Rota produto → setor.</summary>
public sealed class KProductSectorRow
{
    public string ProductId { get; set; } = "";
    public string SectorId { get; set; } = "";
    /// <summary>
    /// Links are flagged as removed rather than dropped, so a removal can still carry a
    /// ChangeVersion.
    /// </summary>
    public bool Removed { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}

/// <summary>Rota categoria → setor.</summary>
public sealed class KCategorySectorRow
{
    public string CategoryId { get; set; } = "";
    public string SectorId { get; set; } = "";
    public bool Removed { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}

/// <summary>Impressora de cozinha de um dispositivo (relatada por ele, ou de rede na central).</summary>
public sealed class KPrinterRow
{
    public string Id { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string LocalKey { get; set; } = "";
    public string Name { get; set; } = "";
    public string CustomName { get; set; }
    public string DetectedName { get; set; }
    public DateTimeOffset? NameAt { get; set; }
    public string Hostname { get; set; }
    /// <summary>
    /// Null when reachability has not been reported, as distinct from false.
    /// </summary>
    public bool? Reachable { get; set; }
    public DateTimeOffset? LastSeenAt { get; set; }
    public string Kind { get; set; }
    public string Address { get; set; }
    public string Model { get; set; }
    /// <summary>
    /// Nullable paper width in millimetres. Null when unknown.
    /// </summary>
    public int? PaperMm { get; set; }
    public bool Removed { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}

/// <summary>Ligação setor → impressora, com o número de vias.</summary>
public sealed class KSectorPrinterRow
{
    public string SectorId { get; set; } = "";
    public string PrinterId { get; set; } = "";
    /// <summary>
    /// A sector sends one copy to this printer unless the link sets another count.
    /// </summary>
    public int Copies { get; set; } = 1;
    public bool Removed { get; set; }
    public long ChangeVersion { get; set; }
    [JsonExtensionData] public Dictionary<string, JsonElement> Extra { get; set; }
}
