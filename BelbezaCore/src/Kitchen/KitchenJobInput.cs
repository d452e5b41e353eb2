/*
 * Input shapes for the kitchen: a print job with its ticket, sector, copy number and payload or
 * rendered text and HTML, and a printer's report of its name, width, address and identifying
 * fields.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

public sealed class KitchenJobInput
{
    public long? SequenceId { get; init; }
    /// <summary>
    /// TicketId is required and init-only, while BoardId, SectorId and Payload keep setters and can
    /// change after creation.
    /// </summary>
    public required string TicketId { get; init; }
    public string? BoardId { get; set; }
    public required string SectorId { get; set; }
    public int PrintCopy { get; init; }
    public int? CopiesTarget { get; init; }
    public KitchenTicketPayload? Payload { get; set; }
    public string? RenderedText { get; init; }
    public string? RenderedHtml { get; init; }
    /// <summary>Pedido 7.1 may late: unique per print even for retries after restart/cooldown.</summary>
    public string? CopyToken { get; init; }
}

/// <summary>
/// Only Name is required; unset numeric fields stay zero.
/// </summary>
public sealed class KitchenPrinterReportInput
{
    public required string Name { get; init; }
    public int WidthMm { get; init; }
    public string? Model { get; init; }
    public string? Kind { get; init; }
    public string? Address { get; init; }
    public int Port { get; init; }
    public string? Backend { get; init; }
    public int MaxCopies { get; init; }
    public bool Hub { get; init; }
    public string? DetectedName { get; init; }
    public string? DeviceId { get; init; }
    public string? LocalKey { get; init; }
    /// <summary>LAN-DISCOVERY — MAC normalizado, permite reconciliação 100% automática.</summary>
    public string? Mac { get; init; }
    /// <summary>LAN-DISCOVERY — hostname do dispositivo, auxilia reconciliação.</summary>
    public string? Hostname { get; init; }
}
