using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Printing;
using Belbeza.Desktop.Services.Printing;

namespace Belbeza.Desktop.ViewModels;

/// <summary>One row in the list of printers found on the network.</summary>
public sealed partial class NetworkRowViewModel : ObservableObject
{
    /// <summary>
    /// The row starts with the model the scan recognized, if any; the user may change it afterwards
    /// without altering Result.
    /// </summary>
    public NetworkRowViewModel(NetworkPrinters.Result r) { Result = r; Model = r.Model; }

    public NetworkPrinters.Result Result { get; }

    public string Address => Result.Address.ToString();

    public string Description => Result.Office
        ? "Impressora de escritório (não imprime cupom)"
        : Result.Description ?? "Impressora na porta 9100 (modelo não informado)";

    public string? Mac => Result.Mac;

    /// <summary>Hardware address after a separator; empty when unknown.</summary>
    public string MacText => Result.Mac is null ? "" : "   ·   " + Result.Mac;

    public bool Office => Result.Office;

    /// <summary>What we recognize it as — "pick a model" until chosen.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanAdd))]
    private PrinterModel? model;

    /// <summary>Identification feedback, shown under the model picker.</summary>
    [ObservableProperty] private string? status;

    /// <summary>True while we fetch the model's own name, and again while we install it.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanAdd))] private bool busy;

    /// <summary>
    /// Office printers can never be added, and adding is blocked while a fetch or install is in
    /// progress.
    /// </summary>
    public bool CanAdd => Model is not null && !Office && !Busy;

    /// <summary>Identification is for plain network printers when 9100 answered.</summary>
    public bool CanIdentify => !Office && Result.Model is null;
}

/// <summary>A sector row in a station printer’s card, with its on/off switch.</summary>
public sealed record PrinterSectorChip(KitchenSector Sector, bool On, bool CanEdit, StorePrinterCard Card)
{
    public string Name => Sector.Name;
}

/// <summary>One region's printer, ready to display.</summary>
public sealed class StorePrinterCard
{
    public StorePrinterCard(KitchenPrinter printer, string? thisDevice,
        IReadOnlyList<KitchenSector> sectors, bool canEdit, DateTimeOffset now)
    {
        Printer = printer;
        // A null device id on this machine never matches, so no card is marked local then.
        IsLocal = thisDevice is not null && printer.DeviceId == thisDevice;
        _now = now;
        // Inactive sectors still appear while this printer is assigned to them, so an assignment
        // can be seen and switched off; inactive, unassigned ones are hidden.
        Sectors = sectors.Where(s => s.Active || printer.SectorIds.Contains(s.Id))
            .Select(s => new PrinterSectorChip(s, printer.SectorIds.Contains(s.Id), canEdit, this))
            .ToList();
    }

    public KitchenPrinter Printer { get; }

    public string Id => Printer.Id;
    public string Name => Printer.Name;

    /// <summary>This very computer: it can be tested on the spot.</summary>
    public bool IsLocal { get; }

    public string Device =>
        IsLocal ? Printer is { Hub: true, Kind: "network" } ? "Este computador (central) · rede da loja"
                                                            : "Este computador"
        : Printer is { Hub: true, Kind: "network" }
            ? "Ligada ao computador central" + (Printer.DeviceName is { } who ? " (" + who + ")" : "")
            : Printer.DeviceName ?? "Outro aparelho";

    public string Kind => Printer.Kind switch
    {
        "usb" => "USB",
        "network" => "Rede",
        "bluetooth" => "Bluetooth",
        "builtin" => "Embutida",
        "serial" => "Serial",
        _ => "Windows",
    };

    /// <summary>
    /// Blank parts are skipped so no doubled separators appear; paper width is formatted
    /// invariantly so it never gets a culture's separators.
    /// </summary>
    public string Details => string.Join(" · ", new[]
    {
        Kind, Printer.Address, Printer.Model,
        Printer.PaperMm.ToString(System.Globalization.CultureInfo.InvariantCulture) + " mm",
    }.Where(x => !string.IsNullOrWhiteSpace(x)));

    public bool Online => Printer.Online;

    /// <summary>How long it's been since the device last passed by — what an owner asks when a region goes dark.</summary>
    public string Seen
    {
        get
        {
            if (Printer.Online) return "Ligada";
            // Floored at one minute so a printer that just dropped never reads "0 min"; a
            // LastSeenAt in the future also lands on 1.
            var minutes = (int)Math.Max(1, (_now - Printer.LastSeenAt).TotalMinutes);
            // Under two hours a minute count is clearer; beyond that the São Paulo clock time of
            // the last signal is shown instead.
            return minutes < 120
                ? $"Sem sinal há {minutes} min"
                : "Sem sinal desde " + KitchenTiming.Sp(Printer.LastSeenAt).ToString("dd/MM HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Every active sector, with which ones this printer serves.</summary>
    public IReadOnlyList<PrinterSectorChip> Sectors { get; }

    public bool NoSectors => Printer.SectorIds.Count == 0;

    private readonly DateTimeOffset _now;

    public int Copies { get; set; } = 1;

    public static IReadOnlyList<int> CopyOptions { get; } = [1, 2, 3, 4, 5];
}

/// <summary>One printer in the main choice list — station queues and plain Windows printers.</summary>
public sealed record PrinterChoiceRow(FoundPrinter Printer, bool InUse, bool Connected)
{
    public string Title => Printer.Title;

    /// <summary>Where it's connected: "Cozinha · USB" or "Recibos · não encontrada agora".</summary>
    public string Subtitle => Printer.Target.Link == PrinterLink.Network
        ? "Rede · " + Printer.Target.Address
        : Connected ? Printer.Subtitle : Printer.Problem ?? Printer.Target.LinkLabel + " · não encontrada agora (desligada ou fora do cabo)";

    /// <summary>
    /// Network printers stay usable even when not currently found, since they are reached by
    /// address rather than by a local connection.
    /// </summary>
    public bool CanUse => !InUse && (Connected || Printer.Target.Link == PrinterLink.Network);

    /// <summary>Only gone printers can leave the list; one that's plugged in will simply come back.</summary>
    public bool CanForget => !InUse && !Connected;
}

/// <summary>How a promotion reads on screen.</summary>
public static partial class PromoText
{
    /// <summary>Places a stored UTC instant in São Paulo wall-clock time.</summary>
    public static DateTimeOffset ToSp(DateTimeOffset at) => TimeZoneInfo.ConvertTime(at, Belbeza.Core.Sales.Payments.SaoPaulo);

    /// <summary>The date and time of an instant, in São Paulo wall-clock time.
    /// Empty when the instant can't be read — an absent date is nothing to show.</summary>
    public static string Stamp(string? iso) => Belbeza.Core.Sales.Promotions.ParseInstant(iso) is { } at
        ? ToSp(at).ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture)
        : "";

    /// <summary>Two typed parts as one instant. A time is a local time — on the 19th of October
    /// 19:00 is whatever São Paulo turns out to be on that day — so the offset is resolved on the
    /// date itself.</summary>
    public static DateTimeOffset? Compose(string? date, string? time)
    {
        if (Belbeza.Core.Sales.Docs.ParseDateBr(date) is not { } d) return null;
        if (ParseTime(time) is not { } t) return null;
        // Compose returns null unless both parts parse; a half-typed time never yields an instant.
        var local = d.ToDateTime(t);
        // The offset comes from the zone's rule for that local date, not from today's offset, so
        // dates on either side of a São Paulo offset change each get their own.
        return new DateTimeOffset(local, Belbeza.Core.Sales.Payments.SaoPaulo.GetUtcOffset(local));
    }

    /// <summary>A strict wall-clock time: exactly HH:mm, or nothing.</summary>
    public static TimeOnly? ParseTime(string? text) =>
        TimeOnly.TryParseExact((text ?? "").Trim(), "HH:mm",
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var t)
            ? t : null;

    /// <summary>Hour and minutes: digits only, a colon placed once two are typed.</summary>
    public static string MaskTime(string? v)
    {
        var d = Belbeza.Core.Sales.Docs.OnlyDigits(v);
        // Extra digits past four are dropped: "12345" -> "12:34"; "123" -> "12:3", which ParseTime
        // then rejects until complete.
        if (d.Length > 4) d = d[..4];
        return d.Length > 2 ? $"{d[..2]}:{d[2..]}" : d;
    }

    /// <summary>A percentage typed by the user, in basis points. Up to two decimals. Empty, over 100
    /// and more than two decimals are rejected.</summary>
    public static long? ParsePercentBp(string? text)
    {
        // A typed dot is treated as the decimal comma, so "7.5" and "7,5" both parse under the
        // pt-BR culture.
        var normalized = (text ?? "").Trim().Replace('.', ',');
        if (!PercentRegex().IsMatch(normalized)) return null;
        var value = decimal.Parse(normalized, System.Globalization.NumberStyles.AllowDecimalPoint, Belbeza.Core.Sales.Money.PtBr);
        // Truncates rather than rounds, but the regex has already capped input at two decimals, so
        // value * 100 is always whole: "7,5" -> 7.5 -> 750, "0,01" -> 1.
        var bp = (long)(value * 100);
        // Zero ("0" or "0,00") is rejected as well as anything over 100 ("100,01" -> 10001); the
        // regex alone allows up to "999,99".
        return bp is >= 1 and <= 10000 ? bp : null;
    }

    /// <summary>Keeps a typed percentage to digits and one decimal comma, at most two decimals.</summary>
    public static string MaskPercent(string? text)
    {
        var src = (text ?? "").Replace('.', ',');
        var sb = new System.Text.StringBuilder();
        var decimals = -1;
        foreach (var ch in src)
        {
            // Before a comma at most three whole digits are kept; after it, at most two decimals,
            // since sb.Length - decimals counts the comma plus the decimals already kept.
            if (char.IsAsciiDigit(ch)) { if ((decimals >= 0 || sb.Length < 3) && (decimals < 0 || sb.Length - decimals <= 2)) sb.Append(ch); }
            else if (ch == ',' && decimals < 0 && sb.Length > 0) { decimals = sb.Length; sb.Append(ch); }
        }
        return sb.ToString();
    }

    /// <summary>Basis points back to what the user sees: 750 -> "7,5".</summary>
    public static string PercentInput(long bp) => ((decimal)bp / 100).ToString("0.##", Belbeza.Core.Sales.Money.PtBr);

    /// <summary>Time left or since, in words the lojista reads at a glance.</summary>
    public static string Relative(string verb, TimeSpan span) =>
        span.TotalMinutes < 60 ? $"{verb} em {Math.Max(1, (int)Math.Ceiling(span.TotalMinutes))} min"
        : span.TotalHours < 24 ? $"{verb} em {(int)Math.Ceiling(span.TotalHours)} h"
        : (int)Math.Ceiling(span.TotalDays) is var d && d != 1 ? $"{verb} em {d} dias" : $"{verb} amanhã";

    /// <summary>What a promotion did, the way the page reports it.</summary>
    public static string Result(int sales, long discount) =>
        $"{(sales == 0 ? "Nenhuma venda ainda" : sales == 1 ? "1 venda" : $"{sales} vendas")} · {Belbeza.Core.Sales.Money.Brl(discount)} de desconto";

    public static string Error(ApiException e)
    {
        // Unknown codes fall back to the server's own message.
        ArgumentNullException.ThrowIfNull(e);
        return e.Code switch
        {
            "version_conflict" => "Esta promoção foi alterada por outra pessoa. Abra de novo.",
            "not_found" => "Promoção não encontrada (pode ter sido excluída).",
            "module_inactive" => "Adicione o módulo Promoções na Loja APP.",
            _ => e.Message,
        };
    }

    [System.Text.RegularExpressions.GeneratedRegex(@"^[0-9]{1,3}(,[0-9]{1,2})?$")]
    private static partial System.Text.RegularExpressions.Regex PercentRegex();
}
