/*
 * View model for the dialog that weighs a product sold by the kilogram. If the scale is
 * configured, the constructor subscribes to its live readings and starts listening. Each reading
 * is subtracted by the container tare and shown as gross, net and total price. Without a scale,
 * the typed `ManualKg` text goes through the same display path instead. Confirm passes the net
 * grams to the weighed or typed callback and closes the dialog. Dispose detaches from the scale
 * and disposes the listening handle.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Data;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

public sealed partial class WeighViewModel : ObservableObject, IDisposable
{
    private readonly AppServices _s;
    private readonly LocalProduct _product;
    private readonly Action<long> _onWeighed;
    private readonly Action<long> _onTyped;
    private readonly IDisposable? _listening;
    /// <summary>
    /// Latest scale reading; Confirm checks it again so a reading that is missing or unusable is
    /// never posted.
    /// </summary>
    private ScaleWeight? _last;
    /// <summary>
    /// Kept as given, possibly null, so TypeInstead passes the caller's own text rather than the
    /// default label.
    /// </summary>
    private readonly string? _confirmText;

    public WeighViewModel(AppServices s, LocalProduct product, Action<long> onWeighed, Action<long> onTyped, string? confirmText = null)
    {
        _confirmText = confirmText;
        ConfirmText = confirmText ?? "Lançar (Enter)";
        _s = s;
        _product = product;
        _onWeighed = onWeighed;
        _onTyped = onTyped;
        HasScale = s.Scale.Configured;
        if (HasScale)
        {
            s.Scale.Live += OnLive;
            _listening = s.Scale.Listen();
            Status = "Coloque o produto na balança";
        }
    }

    public string ConfirmText { get; }
    public string Description => _product.Description;
    /// <summary>
    /// A product without a price is shown, and totalled, at zero cents.
    /// </summary>
    public string PriceText => Money.Brl(_product.PriceCents ?? 0) + "/kg";
    public int TareGrams => _product.TareGrams;
    public string TareText => _product.TareGrams <= 0 ? "Sem tara" : "Tara do recipiente: " + ScaleFormat.Kg(_product.TareGrams);
    public bool HasScale { get; }
    public bool Manual => !HasScale;

    [ObservableProperty] public partial string GrossText { get; private set; } = "—";
    [ObservableProperty] public partial string NetText { get; private set; } = "—";
    [ObservableProperty] public partial string TotalText { get; private set; } = "—";
    [ObservableProperty] public partial string Status { get; private set; } = "Digite o peso mostrado na balança (kg)";
    [ObservableProperty] public partial string StatusKind { get; private set; } = "unstable";
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))] public partial long NetGrams { get; private set; }
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))] public partial bool Ready { get; private set; }
    [ObservableProperty] public partial bool ScaleDown { get; private set; }
    [ObservableProperty] public partial string ManualKg { get; set; } = "";

    /// <summary>
    /// All property updates for a reading run inside the `Ui.Post` callback.
    /// </summary>
    private void OnLive(object? sender, ScaleLive live) => Ui.Post(() =>
    {
        _last = live.Weight;
        int? gross = live.Weight.Grams;
        // A reading without grams gives a net of 0, so it is never ready.
        var net = gross is { } grams ? ScaleSale.NetGrams(grams, TareGrams) : 0;
        Show(gross, net, live.Weight.Usable && net > 0);
        Status = live.Weight.Usable && net <= 0 ? "Peso igual ou menor que a tara" : live.Weight.Message;
        // Only a usable reading with a positive net is "stable"; zero, weight and unstable states
        // show as "unstable"; every other state is "error".
        StatusKind = live.Weight.Usable && net > 0 ? "stable" : live.Weight.State is ScaleState.Zero or ScaleState.Weight or ScaleState.Unstable ? "unstable" : "error";
        ScaleDown = live.Weight.State is ScaleState.NoResponse;
    });

    [RelayCommand]
    private void TypeInstead() => _s.ShowDialog(new WeighValueViewModel(_s, _product, _onTyped, "A balança não respondeu (desligada ou sem cabo). Digite o peso ou o valor.", null, _confirmText));

    private void Show(int? gross, long net, bool ready)
    {
        GrossText = gross is { } value ? ScaleFormat.Kg(value) : "—";
        NetGrams = net;
        NetText = net > 0 ? ScaleFormat.Kg((int)net) : "—";
        TotalText = net > 0 ? Money.Brl(Money.LineGrossCents(net, _product.PriceCents ?? 0)) : "—";
        // A net above `Money.SaleMaxQuantityMilli` still displays but leaves `Ready` false, so it
        // cannot be confirmed.
        Ready = ready && net <= Money.SaleMaxQuantityMilli;
    }

    partial void OnManualKgChanged(string value)
    {
        var grams = Money.ParseQuantity(value);
        // The parsed value is clamped to `int.MaxValue` before the cast so a huge entry cannot
        // wrap to a negative weight.
        var net = grams is { } typed ? ScaleSale.NetGrams((int)Math.Min(typed, int.MaxValue), TareGrams) : 0;
        Show(grams is { } value2 ? (int?)value2 : null, net, grams > 0 && net > 0);
        // Blank input keeps the prompt; only non-blank text that fails to parse shows the error.
        Status = grams == null && value.Trim().Length > 0 ? "Peso inválido" : "Digite o peso mostrado na balança (kg)";
    }

    /// <summary>
    /// Re-evaluated whenever `NetGrams` or `Ready` change, through their
    /// `NotifyCanExecuteChangedFor` attributes.
    /// </summary>
    private bool CanConfirm() => Ready && NetGrams > 0;

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // In scale mode, nothing happens unless the last reading is usable.
        if (HasScale && _last is not { Usable: true }) return;
        (HasScale ? _onWeighed : _onTyped)(NetGrams);
        _s.CloseDialog();
    }

    [RelayCommand]
    private void Cancel() => _s.CloseDialog();

    /// <summary>
    /// Without this call the `Live` handler stays attached to the scale after the dialog closes.
    /// </summary>
    public void Dispose()
    {
        _s.Scale.Live -= OnLive;
        _listening?.Dispose();
    }
}
