using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.ViewModels;

// Uma linha do armado: produto + tipo + valor.
public sealed partial class PromotionItemViewModel : ObservableObject
{
    private readonly PromotionEditorViewModel _owner;

    public PromotionItemViewModel(
        PromotionEditorViewModel owner, string productId, string code, string description,
        long? priceCents, bool active, string kind, string value)
    {
        _owner = owner;
        ProductId = productId;
        Code = code;
        Description = description;
        PriceCents = priceCents;
        Active = active;
        Kind = kind;
        Value = value;
    }

    public string ProductId { get; }
    public string Code { get; }
    public string Description { get; }
    public long? PriceCents { get; }
    public bool Active { get; }
    public string Caption => Code + " · " + (PriceCents is { } p ? Money.Brl(p) : "sem preço") + (Active ? "" : " · inativo");
    // Canal de tráfego de origem (instagram/facebook/site/chat/other), quando a lista veio do dashboard.
    public string? ViaCategory { get; init; }

    /// <summary>
    /// Every property derived from Kind must be listed here, or the view keeps showing stale text
    /// after a type change.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsPercent), nameof(IsAmount),
        nameof(Units), nameof(PriceText), nameof(Warning), nameof(Valid), nameof(Placeholder))] private string kind;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Units), nameof(PriceText), nameof(Warning),
        nameof(Valid))] private string value;

    /// <summary>
    /// Setting false is ignored, so a radio button being unchecked never clears Kind; only the
    /// newly checked option writes it.
    /// </summary>
    public bool IsPercent { get => Kind == "percent"; set { if (value) Kind = "percent"; } }
    public bool IsAmount { get => Kind == "amount"; set { if (value) Kind = "amount"; } }
    // Mesmo campo, duas leituras: percentual ou valor em reais.
    // O armazenamento continua Kind + Value; só a interpretação muda.
    public string Placeholder => IsPercent ? "10" : "0,00";

    /// <summary>
    /// The amount is accepted only when it is between 1 cent and 99_999_999_999 cents; zero,
    /// negative or unparseable input gives null, which clears the price preview and the warning.
    /// </summary>
    public long? Units => IsPercent ? PromoText.ParsePercentBp(Value) : Money.MaskToCents(Value) is { } v && v is > 0 and <= 99_999_999_999 ? v : null;

    public string? PriceText => PriceCents is { } price && Units is { } units
        ? "de " + Money.Brl(price) + " por " + Money.Brl(Math.Max(0, Promotions.PromotionalPriceCents(Kind, units, price)))
        : null;

    // Aviso no próprio armado (orientação, não bloqueio): desconto igual ou maior que o preço zera o item.
    public string? Warning => IsAmount && PriceCents is { } price && Units is { } units && units >= price
        ? "Desconto igual ou maior que o preço: o produto sai de graça." : null;

    public bool Valid => Units is not null;

    [RelayCommand] private void Remove() => _owner.RemoveItem(this);

    // Trocar o tipo zera o valor: reais e percentuais não são a mesma grandeza.
    partial void OnKindChanged(string value) { Value = ""; _owner.ItemChanged(); }
    partial void OnValueChanged(string value)
    {
        var masked = IsPercent ? PromoText.MaskPercent(value) : Money.MaskMoney(value);
        // Writing the masked text back re-enters this handler with an already-masked value, which
        // then notifies the owner; the first pass skips the notification so the owner hears of
        // each edit once.
        if (masked != value) Value = masked; else _owner.ItemChanged();
    }
}
