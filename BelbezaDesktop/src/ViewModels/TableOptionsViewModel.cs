/*
 * Backs a table settings panel and the rows of a table's receive screen.
 * TableOptionsSettingsViewModel loads praça and comanda-numbering settings from two table
 * services, copies them into toggles, and sends each user toggle back through SaveAsync, then
 * redraws from whatever settings it holds afterwards. ReceiveGroupRow keeps a per-item quantity in
 * thousandths, capped at the open quantity, and reports every change to a callback. SplitPersonRow
 * and TablePayRow report a changed payment method, or a removal by key, to their owning
 * TableReceiveViewModel.
 */
using System.ComponentModel;
using Belbeza.Core.Api;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Settings for the two table variants (praça, comanda numbering).</summary>
public sealed partial class TableOptionsSettingsViewModel : ObservableObject
{
    readonly AppServices _services;

    /// <summary>
    /// Stay null until LoadAsync fetches them, and each is fetched only when its section is shown;
    /// while null, editing is off and toggle changes are not saved.
    /// </summary>
    TableSettings? _tables;
    TableSettings? _tabs;
    // Toggle changes while hydrating from the server must not bounce back as a PUT.
    bool _showing;

    public TableOptionsSettingsViewModel(AppServices s)
    {
        _services = s;
        _praca = true;
    }

    /// <summary>
    /// Level 1 is enough to see a section; CanEditPraca and CanEditNumbering need level 3.
    /// </summary>
    public bool ShowPraca => _services.Me?.HasModule("tables") == true && (_services.Me?.Level("tables") ?? 0) >= 1;

    public bool ShowNumbering =>
        _services.Me?.HasModule("tabs") == true && _services.Me?.HasModule("comandeira") == true && (_services.Me?.Level("tabs") ?? 0) >= 1;

    public bool Visible => ShowPraca || ShowNumbering;
    public bool CanEditPraca => _tables is not null && (_services.Me?.Level("tables") ?? 0) >= 3 && !Busy;
    public bool CanEditNumbering => _tabs is not null && (_services.Me?.Level("tabs") ?? 0) >= 3 && !Busy;

    [ObservableProperty]
    bool _praca;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Sequential))]
    bool _manual;

    // The toggle reads “Sequencial”, so its two values are Manual's mirror image.
    public bool Sequential
    {
        get => !Manual;
        set => Manual = !value;
    }
    public string PracaHint => Praca
        ? "Sim: cada garçom tem a sua praça e a grade de Mesas mostra o filtro “Minhas”."
        : "Não: sem praça, o filtro “Minhas” não aparece na grade de Mesas.";

    public string NumberingHint => Manual
        ? "Escolhida na hora: ao abrir a comanda (aqui e na Comandeira) o número é digitado."
        : "Sequencial: a loja dá o próximo número (1, 2, 3…).";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanEditPraca), nameof(CanEditNumbering))]
    public partial bool Busy { get; private set; }

    [ObservableProperty]
    public partial string? Message { get; private set; }

    [ObservableProperty]
    public partial bool MessageIsError { get; private set; }

    public async Task LoadAsync()
    {
        // Raised on each load because these values come from the current user, which may have
        // changed since the previous load.
        OnPropertyChanged(nameof(ShowPraca));
        OnPropertyChanged(nameof(ShowNumbering));
        OnPropertyChanged(nameof(Visible));
        try
        {
            if (ShowPraca)
                _tables = (await _services.Tables.LiveAsync().ConfigureAwait(true)).Settings;
            if (ShowNumbering)
                _tabs = (await _services.Tabs.LiveAsync().ConfigureAwait(true)).Settings;
            // Runs only after both fetches succeed; if the first fetch throws, the second is
            // skipped and the toggles keep their previous values.
            Show();
            Message = null;
        }
        catch (ApiException exception)
        {
            Fail(exception);
        }
    }

    // null reads as on: older backends didn't have the flag, and a loja with praças is a loja with praça.
    void Show()
    {
        _showing = true;
        // Also reads true when _tables is null, so a hidden praça section shows as on.
        Praca = _tables?.PracaEnabled != false;
        Manual = TableRequests.ManualNumbering(_tabs);
        _showing = false;
        OnPropertyChanged(nameof(CanEditPraca));
        OnPropertyChanged(nameof(CanEditNumbering));
        OnPropertyChanged(nameof(PracaHint));
        OnPropertyChanged(nameof(NumberingHint));
    }
    partial void OnPracaChanged(bool value)
    {
        OnPropertyChanged(nameof(PracaHint));
        // Saves only when the toggle now differs from the stored settings, so the reset done by
        // Show after a save or a failure does not trigger another PUT.
        if (_showing || _tables is null || (_tables.PracaEnabled != false) == value)
            return;
        _ = SaveAsync(_services.Tables, _tables with { PracaEnabled = value }, saved => _tables = saved,
            value ? "Praça ligada." : "Praça desligada: o filtro “Minhas” sai da grade.");
    }

    partial void OnManualChanged(bool value)
    {
        OnPropertyChanged(nameof(NumberingHint));
        if (_showing || _tabs is null || TableRequests.ManualNumbering(_tabs) == value)
            return;
        _ = SaveAsync(_services.Tabs, _tabs with { Numbering = value ? "manual" : "sequential" },
            saved => _tabs = saved, value ? "Comandas com o número escolhido na hora." : "Comandas com numeração sequencial.");
    }

    /// <summary>
    /// keep stores the server's reply. On failure the stored settings stay as they were, and Show
    /// in the finally block moves the toggle back to the stored value, undoing the user's change.
    /// </summary>
    async Task SaveAsync(TableService svc, TableSettings next, Action<TableSettings> keep, string done)
    {
        // Busy turns off both CanEdit flags while the request is in flight.
        Busy = true;
        Message = null;
        try
        {
            keep(await svc.SaveSettingsAsync(next).ConfigureAwait(true));
            MessageIsError = false;
            Message = done;
        }
        catch (ApiException exception)
        {
            Fail(exception);
        }
        finally
        {
            Busy = false;
            Show();
        }
    }

    void Fail(ApiException exception)
    {
        MessageIsError = true;
        // An offline failure gets a fixed message; every other failure uses the formatted API
        // error.
        Message = exception.Offline ? "Sem internet: estes ajustes só mudam online." : Tables.Error(exception, false);
    }
}

/// <summary>One line of the per-item receive: how many of the open pot to settle now.</summary>
public sealed partial class ReceiveGroupRow : ObservableObject
{
    readonly Action _changed;

    public ReceiveGroupRow(TableGroup g, Action changed)
    {
        _changed = changed;
        G = g;
    }

    public TableGroup G { get; }
    public string Description => G.Description;
    public string Unit => Money.Brl(G.UnitPriceCents);
    public string Available => "falta " + Money.FormatQuantity(OpenMilli);
    /// <summary>
    /// Example: an OpenQty of 2.5 gives 2500.
    /// </summary>
    public long OpenMilli => (long)Math.Round(G.OpenQty * 1000);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(QuantityText), nameof(Chosen))]
    public partial long Milli { get; private set; }

    public string QuantityText => Money.FormatQuantity(Milli);
    public bool Chosen => Milli > 0;

    [RelayCommand]
    void More() => Milli = Math.Min(OpenMilli, Milli + 1000 > OpenMilli && Milli < OpenMilli ? OpenMilli : Milli + 1000);

    [RelayCommand]
    void Less() => Milli = Math.Max(0, Milli - 1000);

    // Toggles: the whole open pot, or none of it.
    [RelayCommand]
    void All() => Milli = Milli == OpenMilli ? 0 : OpenMilli;

    /// <summary>
    /// Clamps a quantity set from outside. With OpenMilli 2500, 4000 becomes 2500 and -1000 becomes
    /// 0.
    /// </summary>
    internal void Keep(long milli) => Milli = Math.Clamp(milli, 0, OpenMilli);

    /// <summary>
    /// Fires for every change, including those made through Keep, so the owner can recompute its
    /// totals.
    /// </summary>
    partial void OnMilliChanged(long value) => _changed();
}

/// <summary>One of the several people paying: kept apart, each with their own way to pay.</summary>
public sealed partial class SplitPersonRow : ObservableObject
{
    readonly TableReceiveViewModel _owner;

    public SplitPersonRow(TableReceiveViewModel owner, int index, long cents, string method)
    {
        _owner = owner;
        Index = index;
        Cents = cents;
        Method = method;
        // Each chip reads and writes this row's Method through closures, so selecting a chip
        // changes this person's method.
        Methods = owner.MethodIds
            .Select(m => new ChipOption(m, owner.MethodLabel(m), () => Method, v => Method = v))
            .ToList();
    }

    public int Index { get; }
    public long Cents { get; }
    public string Label => $"Pessoa {Index}";
    public string Amount => Money.Brl(Cents);

    [ObservableProperty]
    string? _method;

    public IReadOnlyList<ChipOption> Methods { get; }

    partial void OnMethodChanged(string? value)
    {
        // The constructor sets Method before it assigns Methods, so this handler can run with
        // Methods null. It still calls SplitChanged during construction.
        foreach (var c in Methods ?? [])
            c.Refresh();
        _owner.SplitChanged();
    }
}

/// <summary>One receipt already taken, with its own way to undo it.</summary>
public sealed partial class TablePayRow : ObservableObject
{
    TableReceiveViewModel _owner;

    public TablePayRow(TableReceiveViewModel owner, int index, PayLine line)
    {
        _owner = owner;
        Key = line.Key;
        Label = $"{index}. {line.Label}";
        Amount = Money.Brl(line.AmountCents);
        // Shows change only when the amount received exceeds the amount due. For example, 5000
        // received against 3200 due shows change of 1800 cents.
        Detail = line.ReceivedCents is { } r && r > line.AmountCents ? "Troco " + Money.Brl(r - line.AmountCents) : "";
    }

    public long Key { get; }
    public string Label { get; }
    public string Amount { get; }
    public string Detail { get; }

    [RelayCommand]
    void Remove() => _owner.RemovePayment(Key);
}
