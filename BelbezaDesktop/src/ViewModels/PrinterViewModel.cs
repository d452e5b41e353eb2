/*
 * Holds one store printer row's editable state for a screen: its name, the sectors it prints and
 * its copy count, kept in an immutable StorePrinterDraft that each edit replaces. The constructor
 * works out locality, status and details text once from the StorePrinterRow and the given time,
 * then Rebuild refills the sector lists from the draft. Dirty asks StorePrinters.Change whether
 * draft and copies differ from the row, and Save and Test pass the whole view model to delegates
 * the caller supplies. A _loading flag lets code set Name, Copies and AddSector without those
 * setters counting as user edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;

namespace Belbeza.Desktop.ViewModels;

/// <summary>In a row, one sector this printer prints.</summary>
public sealed record StoreRowSector(
    string Id,
    string Name,
    StorePrinterRowViewModel Row);

/// <summary>
/// One printer, as the store screen edits it: the sectors it
/// prints word for word, and how many copies it strikes. The rule
/// is Core's (`StorePrinters`) and the save is the caller's,
/// so no OS is reached from here.
/// </summary>
public sealed partial class StorePrinterRowViewModel : ObservableObject
{
    /// <summary>
    /// _save is always called by SaveAsync; _test may be null, which turns CanTest off and makes
    /// TestAsync a completed no-op.
    /// </summary>
    private readonly Func<StorePrinterRowViewModel, Task> _save;
    private readonly Func<StorePrinterRowViewModel, Task>? _test;
    private readonly IReadOnlyList<KitchenSector> _sectors;
    private bool _loading;

    public StorePrinterRowViewModel(
        StorePrinterRow row,
        IReadOnlyList<KitchenSector> sectors,
        string? thisDevice,
        bool canEdit,
        DateTimeOffset now,
        Func<StorePrinterRowViewModel, Task> save,
        Func<StorePrinterRowViewModel, Task>? test)
    {
        Row = row;
        _sectors = sectors;
        _save = save;
        _test = test;
        CanEdit = canEdit;
        // A new row counts as local, as does one whose printer device id equals thisDevice; with a
        // null thisDevice only new rows are local.
        IsLocal = row.New
            || (thisDevice is not null && row.Printer?.DeviceId == thisDevice);
        Draft = StorePrinterDraft.Of(row);
        // The flag keeps OnNameChanged from renaming the draft with its own name and clearing
        // Message during setup.
        _loading = true;
        Name = Draft.Name;
        _loading = false;
        // Online wins; with neither a local probe result nor a printer record the row was never
        // checked; otherwise Seen explains why it is off.
        Status = row.Online
            ? "Ligada"
            : row.Local?.Online is null && row.Printer is null ? "Ainda não conferida" : Seen(row, now);
        Details = DetailsOf(row, thisDevice);
        Rebuild();
    }

    public StorePrinterRow Row { get; }
    public string? Key => Row.Key;
    public bool CanEdit { get; }
    public bool IsLocal { get; }
    public bool CanTest => IsLocal && _test is not null;
    public StorePrinterDraft Draft { get; private set; }

    public bool Online => Row.Online;
    public string Status { get; }
    public string? Details { get; }

    /// <summary>What the name worked out from.</summary>
    public string? DetectedHint
    {
        get
        {
            // Shown only when the printer has a custom name and a detected name that differs from
            // the row's current name.
            if (Row.Printer is { CustomName: not null } p && p.DetectedName is { } d && d != Row.Name)
                return "Detectada como " + d;
            return null;
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Dirty))]
    [NotifyPropertyChangedFor(nameof(NameError))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    string _name = "";

    public string? NameError => Draft.NameError;
    public ObservableCollection<StoreRowSector> Sectors { get; } = [];
    public ObservableCollection<KitchenSector> Available { get; } = [];
    public bool HasAvailable => CanEdit && Available.Count > 0;
    public bool NoSectors => Sectors.Count == 0;

    [ObservableProperty]
    KitchenSector? _addSector;

    [RelayCommand]
    void RemoveSector(StoreRowSector? sector)
    {
        // CanEdit is checked here because this command has no CanExecute of its own.
        if (sector is null || !CanEdit) return;
        Draft = Draft.RemoveSector(sector.Id);
        Rebuild();
    }

    public static IReadOnlyList<int> CopyOptions { get; } = [1, 2, 3, 4, 5];

    /// <summary>
    /// Starts at 1; the caller sets the stored value through InitCopies so it is not counted as a
    /// change.
    /// </summary>
    int _copies = 1;
    public int Copies
    {
        get => _copies;
        set
        {
            if (_copies == value) return;
            _copies = value;
            // While loading, the value is stored but CopiesChanged stays false, so Dirty reflects
            // only user edits.
            if (_loading) return;
            CopiesChanged = true;
            OnPropertyChanged(nameof(Dirty));
            SaveCommand.NotifyCanExecuteChanged();
        }
    }

    public void InitCopies(int copies)
    {
        _loading = true;
        Copies = copies;
        _loading = false;
    }

    public bool CopiesChanged { get; private set; }

    /// <summary>
    /// A new row is always dirty so it can be saved at once; otherwise dirty means Change found
    /// something to write.
    /// </summary>
    public bool Dirty =>
        Row.New || StorePrinters.Change(Row, Draft, Copies, CopiesChanged) is not null;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    bool _busy;

    [ObservableProperty]
    string? _message;

    private bool CanSave() => CanEdit && !Busy && Dirty && NameError is null;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private Task SaveAsync() => _save(this);

    [RelayCommand]
    private Task TestAsync() => _test?.Invoke(this) ?? Task.CompletedTask;

    private void Rebuild()
    {
        Sectors.Clear();
        foreach (var id in Draft.SectorIds)
        {
            Sectors.Add(new StoreRowSector(
                id,
                _sectors.FirstOrDefault(s => s.Id == id)?.Name ?? "Setor excluído",
                this));
        }
        Available.Clear();
        foreach (var s in Draft.Available(_sectors)) Available.Add(s);
        // The collections changed, so the properties computed from them are raised by hand.
        OnPropertyChanged(nameof(HasAvailable));
        OnPropertyChanged(nameof(NoSectors));
        OnPropertyChanged(nameof(Dirty));
        SaveCommand.NotifyCanExecuteChanged();
        Message = null;
    }

    /// <summary>Why the printer is not online, or when it was last seen.</summary>
    private static string Seen(StorePrinterRow row, DateTimeOffset now)
    {
        // Order matters: a failed local probe or a disconnection from this computer outranks the
        // printer's last-seen time.
        if (row.Local is { Online: false }) return "Sem resposta na rede";
        if (row.Here == false) return "Desconectada deste computador";
        if (row.Printer is not { } p) return "Sem sinal";
        if (p.Reachable == false) return "Sem resposta na rede";
        // Minutes are floored at 1, so a printer seen 20 seconds ago reads "Sem sinal há 1 min";
        // from 120 minutes on the date and hour are shown instead.
        var minutes = (int)Math.Max(1, (now - p.LastSeenAt).TotalMinutes);
        if (minutes >= 120) return "Sem sinal desde " + KitchenTiming.Sp(p.LastSeenAt).ToString("dd/MM HH:mm", CultureInfo.InvariantCulture);
        return "Sem sinal há " + minutes.ToString(CultureInfo.InvariantCulture) + " min";
    }

    private static string DetailsOf(StorePrinterRow row, string? thisDevice)
    {
        var p = row.Printer;
        var e = row.Local;
        string where;
        // With no printer record the row came only from the store network scan.
        if (p is null)
            where = "Este computador (central) · achada na rede da loja";
        else if (p.DeviceId == thisDevice)
            where = p.Hub && p.Kind == "network" ? "Este computador (central) · rede da loja" : "Este computador";
        else if (p.Hub && p.Kind == "network")
            where = "Ligada ao computador central";
        else
            where = p.DeviceName ?? "Outro aparelho";

        // A row without a printer record is treated as a network printer; unknown kinds fall back
        // to the Windows label.
        string what = (p?.Kind ?? "network") switch
        {
            "usb" => "USB",
            "network" => "Rede",
            "bluetooth" => "Bluetooth",
            "builtin" => "Embutida",
            "serial" => "Serial",
            _ => "Windows",
        };

        // The printer record wins for MAC, hostname, model and paper, but the scan's address wins
        // over the record's.
        string? mac = p?.Mac ?? e?.Mac;
        // A MAC "aa-bb-cc-dd-ee-ff" becomes "MAC AA:BB:CC:DD:EE:FF"; paper defaults to 80 mm when
        // neither source gives a width.
        var parts = new[]
        {
            where, what, p?.Hostname ?? e?.Hostname, e?.Address ?? p?.Address,
            mac is null ? null : "MAC " + mac.Replace('-', ':').ToUpperInvariant(),
            p?.Model ?? e?.Model.DisplayName,
            (p?.PaperMm ?? e?.PaperMm ?? 80).ToString(CultureInfo.InvariantCulture) + " mm",
        };
        // Empty or missing parts are dropped, so separators never double.
        return string.Join(" · ", parts.Where(x => !string.IsNullOrWhiteSpace(x)));
    }

    partial void OnNameChanged(string value)
    {
        if (_loading) return;
        // Each keystroke replaces the draft; NameError and Dirty are then re-read from it through
        // the generated notifications.
        Draft = Draft.Rename(value);
        Message = null;
    }

    partial void OnAddSectorChanged(KitchenSector? value)
    {
        if (value is null || _loading) return;
        Draft = Draft.AddSector(value.Id);
        Rebuild();
        // The picker is cleared so it can add another sector; the null it sends back is ignored by
        // the first check.
        _loading = true;
        AddSector = null;
        _loading = false;
    }
}
