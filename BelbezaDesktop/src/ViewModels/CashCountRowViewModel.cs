using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Um campo de valor do fechamento ou do troco: modalidade, o que o sistema esperava (quando a
/// tela já o conhece) e a máscara de BRL. As propriedades de apresentação saem do <see cref="CashClose"/>.
/// </summary>
public sealed partial class CashCountRowViewModel : ObservableObject
{
    private readonly CashActionViewModel _owner;

    public CashCountRowViewModel(CashActionViewModel owner, string method, long? systemCents)
    {
        _owner = owner;
        Method = method;
        SystemCents = systemCents;
    }

    public string Method { get; }
    public string Label => CashClose.Label(Method);
    public string Hint => CashClose.Hint(Method) + (Method == "cash" ? " (obrigatório)" : " · em branco = 0");

    /// <summary>O que o sistema esperava; <c>null</c> no fechamento offline, que não o conhece.</summary>
    public long? SystemCents { get; }
    public string SystemText => SystemCents is { } c ? Money.Brl(c) : "após fechar";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Counted), nameof(DifferenceText), nameof(Tone))]
    private string _amount = "";

    /// <summary>O que é contado nesta modalidade; sem valor vale 0, exceto no dinheiro, que fica <c>null</c>.</summary>
    public long? Counted => Money.MaskToCents(Amount)
        ?? (Method == "cash" ? null : (long?)0);

    /// <summary>
    /// A difference exists only when both the expected and the counted values are known. In the
    /// offline close SystemCents is null, so DifferenceText is null and Tone is empty.
    /// </summary>
    private long? Difference => SystemCents is { } s && Counted is { } c ? c - s : null;
    public string? DifferenceText => Difference is { } d ? CashClose.DifferenceText(d) : null;
    public string Tone => Difference is { } d ? CashClose.Tone(d) : "";

    private string _shown = "";

    /// <summary>
    /// The mask receives the last accepted text. If it rewrites the input, setting Amount raises
    /// this handler again with the masked text, which then passes unchanged. So _shown and the
    /// owner are updated once, with the final value.
    /// </summary>
    partial void OnAmountChanged(string value)
    {
        var masked = CashClose.MaskCount(value, _shown);
        if (masked != value) { Amount = masked; return; }
        _shown = masked;
        _owner.CountsChanged();
    }
}
