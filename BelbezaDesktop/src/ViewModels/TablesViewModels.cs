/*
 * Builds display rows for open linked tabs and merge provenance, and drives the service-fee
 * settings pane. The settings view model chooses the tables service, or failing that the tabs
 * service, from the user's levels and modules. LoadAsync fetches live settings and Show copies
 * them into Enabled and Percent, keeping them in _current, which SaveAsync needs before it can
 * send an updated copy. Failures from either call end up in Message through Fail.
 */
using System;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Core.Services;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>One open linked tab (mesa/comanda) — the living read model.</summary>
public sealed record LinkedTabRow(TableLinkedTab T)
{
    /// <summary>Table UUID.</summary>
    public string Id => T.Id;
    public string Title => $"Comanda {T.Number}";
    /// <summary>
    /// Individual tabs show "individual" instead of a head count, and the status label is
    /// lowercased to read mid-sentence.
    /// </summary>
    public string Detail =>
        $"{T.WaiterName} · {(T.Individual ? "individual" : $"{T.People} pessoas")} · " +
        $"{Tables.StatusLabel(T.Status).ToLowerInvariant()}";
    public string Due => Money.Brl(T.DueCents);
    public string Status => Tables.DisplayStatus(T.Status);
}

/// <summary>Provenance line: "Comanda 12 + Comanda 15 → Mesa 3".</summary>
public sealed record MergedFromRow(TableMergedFrom M, string Text);

/// <summary>
/// Taxa de serviço settings screen — a thin view over the existing API/service. There is no offline
/// cache for this; the screen is online-only by design.
/// </summary>
public sealed partial class TableFeeSettingsViewModel : ObservableObject
{
    private AppServices _s;

    public TableFeeSettingsViewModel(AppServices s) { _s = s; Percent = "10"; }

    /// <summary>
    /// Tables wins when the user has level 1 or more and the module; tabs is tried under the same
    /// test; null hides the pane.
    /// </summary>
    private TableService? Service =>
        _s.Me?.Level("tables") >= 1 && (_s.Me?.HasModule("tables") ?? true) ? _s.Tables :
        _s.Me?.Level("tabs") >= 1 && (_s.Me?.HasModule("tabs") ?? true) ? _s.Tabs : null;

    /// <summary>
    /// Anything other than the tabs service, including null, counts as "tables".
    /// </summary>
    private string Module => ReferenceEquals(Service, _s.Tabs) ? "tabs" : "tables";

    public bool Visible => Service is not null;
    /// <summary>
    /// Editing needs the right role, level 3 on the active module, settings already loaded, and no
    /// save in flight.
    /// </summary>
    public bool CanEdit =>
        Tables.CanEditServiceRate(_s.Me?.Company?.Role) &&
        _s.Me?.Level(Module) >= 3 && _current is not null && !Busy;
    public string Hint => !Tables.CanEditServiceRate(_s.Me?.Company?.Role)
        ? "Só o dono ou o administrador da loja liga, desliga ou muda a taxa de serviço."
        : "Vale para as mesas e comandas abertas daqui em diante (as abertas mantêm a taxa com que " +
          "abriram).";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanEdit)), NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    bool enabled;

    partial void OnEnabledChanged(bool value)
    {
        // Re-enabling with an empty box restores the default 10% rather than leaving a dead box.
        if (value && Tables.ParseFeePercent(Percent) is null or 0) Percent = "10";
    }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    string percent;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanEdit)), NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public partial bool Busy { get; private set; }
    [ObservableProperty] public partial string? Message { get; private set; }
    [ObservableProperty] public partial bool MessageIsError { get; private set; }

    TableSettings? _current;

    /// <summary>Called when the settings pane is activated.</summary>
    public async Task LoadAsync()
    {
        // Visible is computed from the user's access, so it is re-announced on each activation.
        OnPropertyChanged(nameof(Visible));
        var svc = Service;
        if (svc is null) return;
        try
        {
            var live = await svc.LiveAsync();
            Show(live.Settings);
            Message = null;
        }
        catch (ApiException e) { Fail(e); }
    }

    private void Show(TableSettings settings)
    {
        _current = settings;
        Enabled = Tables.FeeEnabled(settings);
        // A stored 1250 basis points becomes 12.5 and shows as "12,5" in pt-BR; 0 falls back to
        // the default rate so the box is never empty.
        Percent = ((settings.ServiceBp > 0 ? settings.ServiceBp : Tables.FeeDefaultBp) / 100m)
            .ToString("0.##", Money.PtBr);
        // CanEdit and Hint depend on _current and the user, which raise no change notifications of
        // their own.
        OnPropertyChanged(nameof(CanEdit));
        OnPropertyChanged(nameof(Hint));
    }

    private void Fail(ApiException e)
    {
        MessageIsError = true;
        // Offline failures get a fixed message because this screen has no offline path.
        Message = e.Offline ? "Sem internet: a taxa de serviço só muda online." : Tables.Error(e, Module == "tabs");
    }

    /// <summary>
    /// A percent that does not parse disables the save command.
    /// </summary>
    private bool CanSave => CanEdit && Tables.ParseFeePercent(Percent) is not null;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveAsync()
    {
        // The guards are checked again because state can change between CanExecute and the run; a
        // failed guard returns silently.
        if (_current is not { } s || Service is not { } svc || Tables.ParseFeePercent(Percent) is not { } p) return;
        // Setting Busy turns off CanEdit and the command, which blocks double submits; finally
        // clears it even when the call fails.
        Busy = true;
        Message = null;
        try
        {
            var saved = await svc.SaveSettingsAsync(Tables.WithFee(s, Enabled, p));
            // The form is refilled from what the server returned, so it shows the stored rate
            // rather than the typed text.
            Show(saved);
            MessageIsError = false;
            Message = Tables.FeeEnabled(saved)
                ? "Taxa de serviço de " + Tables.FeePercent(saved.ServiceBp) + " salva."
                : "Taxa de serviço desligada.";
        }
        catch (ApiException e) { Fail(e); }
        finally { Busy = false; }
    }
}
