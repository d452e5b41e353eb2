using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Sales;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

// The keypad for weigh-priced products when the scale cannot be read: type the
// weight or the line value, either side converts, and they stay in step.
//
// Integers all the way: the weight in grams, the value in cents (de/DE
// separators). The division only ever backs the other side's display.
public sealed partial class WeighValueViewModel : ObservableObject
{
    private readonly AppServices _s;
    private readonly Belbeza.Core.Data.LocalProduct _product;
    private readonly Action<long> _onWeighed;
    private readonly Action _back;
    private bool _syncing;

    public const string ScaleOffNotice = "A balança não respondeu (desligada ou sem cabo). Digite o peso ou o valor.";
    public const string DefaultConfirmText = "Lançar (Enter)";

    public WeighValueViewModel(AppServices s, Belbeza.Core.Data.LocalProduct product, Action<long> onWeighed,
        string? notice = null, Action? back = null, string? confirmText = null)
    {
        ConfirmText = confirmText ?? DefaultConfirmText;
        _s = s;
        _product = product;
        _onWeighed = onWeighed;
        Notice = notice;
        _back = back;
    }

    // The text of the confirm button, as the host asks for it; plain "Lançar"
    // when it asks for nothing. The weighing itself is identical either way.
    public string ConfirmText { get; }

    // Why this pad is showing when the scale was not consulted — absent when
    // the nudge or a rule application reads the keypad directly.
    public string? Notice { get; }

    /// <summary>
    /// A product without a price counts as zero per kg, which keeps Confirm disabled.
    /// </summary>
    private long PricePerKg => _product.PriceCents ?? 0;

    public string Description => _product.Description;
    public string PriceText => Money.Brl(PricePerKg) + "/kg";

    // The pack (plastic bowl, towel) excluded by labeling the special code —
    // leaving its weight in would charge for plastic.
    public string? TareText => _product.TareGrams > 0
        ? "Digite o peso sem o recipiente (tara " + ScaleFormat.Kg(_product.TareGrams) + ")."
        : null;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalText), nameof(KgText), nameof(Error))]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string grams = "";

    [ObservableProperty]
    private string value = "";

    /// <summary>
    /// NumberStyles.None accepts digits only; empty or overflowing text reads as 0 grams.
    /// </summary>
    private long GramsValue => long.TryParse(Grams, NumberStyles.None, CultureInfo.InvariantCulture, out var v) ? v : 0;

    public string KgText => GramsValue <= 0
        ? ""
        : (GramsValue / 1000m).ToString("0.000", Money.PtBr) + " kg × " + PriceText;

    public string TotalText => GramsValue <= 0 ? "—" : Money.Brl(Money.LineGrossCents(GramsValue, PricePerKg));

    // The app's cap (WeighViewModel.MaxGrams → KgError): the same message and
    // limit, so the keypad and the codes read the same.
    public string? Error => GramsValue > MaxGrams ? "Peso acima do limite da venda." : null;

    // 99.999 kg — the software's ceiling (WeighViewModel.MaxAmount).
    private const long MaxGrams = 99_999_000;

    partial void OnGramsChanged(string value)
    {
        // Non-digits and leading zeros are stripped, and at most 8 digits are kept; reassigning
        // re-enters this handler with the clean text, which then does the sync.
        var digits = new string(value.Where(char.IsAsciiDigit).ToArray()).TrimStart('0');
        if (digits.Length > 8) digits = digits[..8];
        if (digits != value)
        {
            Grams = digits;
            return;
        }
        // _syncing stops the Value update from writing Grams back, which would loop between the
        // two fields.
        if (_syncing) return;
        _syncing = true;
        // Back to the mask's canonical cents, so decimals the division cannot
        // reach (a value masked past what the weight backs) are not invented.
        var grams = GramsValue;
        // With grams known the value follows, e.g. 1500 g converted at the kg price into cents and
        // then masked.
        Value = grams > 0 ? Money.CentsToMask(ScaleSale.CentsForGrams(grams, PricePerKg)) : "";
        _syncing = false;
    }

    partial void OnValueChanged(string value)
    {
        // The raw entry is normalised to the money mask first; reassigning re-enters with the
        // masked text.
        var masked = Money.MaskMoney(value);
        if (masked != value)
        {
            Value = masked;
            return;
        }
        if (_syncing) return;
        _syncing = true;
        // A value that converts to zero grams or less leaves the weight empty rather than showing
        // 0.
        Grams = ScaleSale.GramsForCents(Money.MaskToCents(masked) ?? 0, PricePerKg) is var g and > 0
            ? g.ToString(CultureInfo.InvariantCulture)
            : "";
        _syncing = false;
    }

    /// <summary>
    /// Confirm needs a weight within 1 g to 99,999,000 g and a positive price per kg.
    /// </summary>
    private bool CanConfirm() { var g = GramsValue; return g is > 0 and <= MaxGrams && PricePerKg > 0; }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // The weight is handed over before closing, so the host sees it before the keypad goes.
        _onWeighed(GramsValue);
        Close();
    }

    // Back to whoever asked (venda's nudge, or the code being read) — or out of
    // the overlay when there is nowhere to go back to.
    [RelayCommand]
    private void Cancel() => Close();

    private void Close()
    {
        if (_back is not null)
            _back();
        else
            _s.CloseDialog();
    }
}
