using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Printing;

namespace Belbeza.Core.Kitchen.Network;

/// <summary>Persisted network printer. Value in/out: dismissed entries stay hidden and can be re‑enabled. <see cref="Discovered"/> = learned from a scan.</summary>
public sealed record NetPrinterEntry
{
    public required string LocalKey { get; init; }

    public required string Name { get; init; }

    /// <summary>MAC used at adopt; identity when the address changes. Optional: manual printers lack it.</summary>
    public string? Mac { get; init; }

    public required string Host { get; init; }

    /// <summary>
    /// Applies when the JSON omits Port.
    /// </summary>
    public int Port { get; init; } = NetPrinterAddress.DefaultPort;

    public string? ModelId { get; init; }

    /// <summary>
    /// Applies when the JSON omits PaperMm.
    /// </summary>
    public int PaperMm { get; init; } = PrinterModel.Default80.PaperMm;

    /// <summary>Destination when the printing path or the unit itself fails.</summary>
    public string? FallbackKey { get; init; }

    public DateTimeOffset AddedAt { get; init; }

    /// <summary>Last alive verdict: null = never observed.</summary>
    public bool? Online { get; init; }

    public DateTimeOffset? LastSeenAt { get; init; }

    /// <summary>Every probe attempt, alive or not. <see cref="Online"/>+<see cref="LastSeenAt"/> still mean "last alive".</summary>
    public DateTimeOffset? LastProbeAt { get; init; }

    public string? LastError { get; init; }

    /// <summary>Device display name reported by the printer.</summary>
    public string? Hostname { get; init; }

    /// <summary>True = removed: hidden, not deleted, can be re‑enabled.</summary>
    public bool Dismissed { get; init; }

    /// <summary>True = learned from a network scan rather than added by hand.</summary>
    public bool Discovered { get; init; }

    /// <summary>
    /// Derived values are not persisted. IPAddress.Parse throws when Host is not an IP literal,
    /// such as a hostname.
    /// </summary>
    [JsonIgnore]
    public IPEndPoint Endpoint => new(IPAddress.Parse(Host), Port);

    [JsonIgnore]
    public string Address => NetPrinterAddress.Format(Endpoint);

    /// <summary>
    /// Falls back to ElginI9 whenever ById gives null, including a null ModelId.
    /// </summary>
    [JsonIgnore]
    public PrinterModel Model => PrinterModels.ById(ModelId) ?? PrinterModels.ElginI9;
}

/// <summary>Process‑memory store.</summary>
public sealed class MemoryNetPrinterStore : INetPrinterStore
{
    /// <summary>
    /// Null until the first Save; nothing survives a process restart.
    /// </summary>
    public string? Json { get; private set; }

    public string? Load() => Json;

    public void Save(string json) => Json = json;
}
