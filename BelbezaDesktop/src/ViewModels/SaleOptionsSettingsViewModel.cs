using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core.Api;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// The sales switch that lives in Settings → Operação: whether the POS may finish a R$ 0,00
/// sale. It is a per-tenant flag, on the server, that every POS reads. Editable by `sales` 3,
/// and it shows only to whoever may sell at all. One switch (allow/deny).
///
/// The setting lives on the server rather than in this machine, so it has to be asked for.
/// It is read when Settings opens and the last answer is written to AppServices, which is what
/// gates finishing a sale.
/// </summary>
public sealed partial class SaleOptionsSettingsViewModel : ObservableObject
{
    private readonly AppServices _s;
    private SaleSettings? _settings;

    public SaleOptionsSettingsViewModel(AppServices s)
    {
        _s = s;
        // Starts on allow so the card shows the permissive default before the server answers;
        // Show() replaces it once LoadAsync runs.
        _allow = true;
    }

    public bool Visible
    {
        get
        {
            var me = _s.Me;
            // Either the sell flag or any `sales` level of 1 or more shows the card; a missing
            // user shows nothing.
            return me is { CanSell: true } || (me?.Level("sales") ?? 0) >= 1;
        }
    }

    /// <summary>`sales` 3 — only a manager picks what the shop stops accepting.</summary>
    public bool CanEdit
    {
        // Stays locked until the server has answered once, so a switch flipped before then has no
        // saved value to change.
        get => _settings is not null && (_s.Me?.Level("sales") ?? 0) >= 3 && !Busy;
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Deny))]
    private bool _allow;

    /// <summary>
    /// Inverse view of Allow for the deny switch; setting it writes Allow, so both paths reach
    /// OnAllowChanged.
    /// </summary>
    public bool Deny
    {
        get => !Allow;
        set => Allow = !value;
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanEdit))]
    public partial bool Busy { get; private set; }

    [ObservableProperty]
    public partial string? Message { get; private set; }

    [ObservableProperty]
    public partial bool MessageIsError { get; private set; }

    // Set while the card fills in from the server, so switching it then is not a save.
    private bool _showing;

    /// <summary>Reads the setting from the server, after re-checking who may see the card.</summary>
    public async Task LoadAsync()
    {
        // Re-raised first because the signed-in user may have changed since the card was built.
        OnPropertyChanged(nameof(Visible));
        if (!Visible) return;
        try
        {
            var saved = await _s.Sales.SettingsAsync();
            Keep(saved);
            Message = null;
        }
        catch (ApiException e)
        {
            Fail(e);
        }
        // Runs on failure too, so the switch falls back to the last value AppServices holds.
        Show();
    }

    /// <summary>Keeps what the server said, locally and where the POS reads it.</summary>
    private void Keep(SaleSettings saved)
    {
        _settings = saved;
        _s.AllowZeroTotal = saved.AllowZeroTotal;
    }

    private void Show()
    {
        // Raises _showing around the assignment so OnAllowChanged does not treat the refill as a
        // user edit.
        _showing = true;
        Allow = _settings?.AllowZeroTotal ?? _s.AllowZeroTotal;
        _showing = false;
        OnPropertyChanged(nameof(CanEdit));
    }

    private async Task SaveAsync(SaleSettings next)
    {
        Busy = true;
        Message = null;
        try
        {
            var saved = await _s.Sales.SaveSettingsAsync(next);
            Keep(saved);
            MessageIsError = false;
            Message = next.AllowZeroTotal
                ? "O PDV conclui vendas de R$ 0,00."
                : "O PDV não conclui mais vendas de R$ 0,00.";
        }
        catch (ApiException e)
        {
            Fail(e);
        }
        finally
        {
            Busy = false;
            Show(); // unlocks the switch, or snaps it back to what the server kept
        }
    }

    private void Fail(ApiException e)
    {
        MessageIsError = true;
        Message = e.Offline
            ? "Sem internet: este ajuste só muda online."
            : e.Message;
    }

    partial void OnAllowChanged(bool value)
    {
        // Skips refills, edits before any load, and values equal to what the server already holds,
        // so an unchanged value sends nothing.
        if (_showing || _settings is not { } s || s.AllowZeroTotal == value) return;
        // Fire-and-forget; errors surface through Fail rather than the discarded task.
        _ = SaveAsync(s with { AllowZeroTotal = value });
    }
}
