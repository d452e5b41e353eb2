using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;
using Belbeza.Desktop.ViewModels;

namespace Belbeza.Desktop.Controls;

/// <summary>
/// Converters que entregam texto pronto ao XAML.
/// </summary>
public static class Formats
{
    /// <summary>
    /// Wraps a delegate as a one-way converter; the single-argument constructor ignores the binding
    /// parameter.
    /// </summary>
    private sealed class Lambda : IValueConverter
    {
        private readonly Func<object?, object?, object?> _f;
        /// <summary>
        /// Adapts a one-argument delegate by discarding the parameter, so both constructors share
        /// one field.
        /// </summary>
        public Lambda(Func<object?, object?> f) =>
            _f = (v, _) => f(v);
        public Lambda(Func<object?, object?, object?> f) => _f = f;
        public object? Convert(object? value, System.Type t, object p,
            CultureInfo c) => _f(value, p);
        public object ConvertBack(object value, System.Type t,
            object p, CultureInfo c) => Binding.DoNothing;
    }

    /// <summary>
    /// Multi-binding counterpart of Lambda; ConvertBack returns no values, so these bindings are
    /// one-way.
    /// </summary>
    private sealed class MultiLambda : IMultiValueConverter
    {
        private readonly Func<object?[], object?> _f;
        public MultiLambda(Func<object?[], object?> f) => _f = f;
        /// <summary>
        /// The delegate's result is returned as is, with the null-forgiving operator only silencing
        /// the compiler.
        /// </summary>
        public object Convert(object?[] values, System.Type t, object p,
            CultureInfo c) => _f(values)!;
        public object[] ConvertBack(object value, System.Type[] t,
            object p, CultureInfo c) => System.Array.Empty<object>();
    }

    /// <summary>Selected item: the given brush when selected,
    /// transparent otherwise.</summary>
    public static readonly IMultiValueConverter SelectedBrush =
        new MultiLambda(v =>
        {
            // Both bindings must have resolved: v[0] must be the boxed bool true and v[1] a Brush,
            // otherwise the item gets a transparent background.
            if (v.Length == 2 && v[0] is true && v[1] is Brush b)
                return b;
            return Brushes.Transparent;
        });

    /// <summary>Value times the factor given as parameter, never below
    /// zero.</summary>
    public static readonly IValueConverter Share =
        new Lambda((v, p) => v is double value
                             && double.TryParse(p as string,
                                 NumberStyles.Float,
                                 CultureInfo.InvariantCulture,
                                 out var factor)
            ? System.Math.Max(0d, value * factor)
            : DependencyProperty.UnsetValue);

    /// <summary>Customer picker: só o final do documento — é o que
    /// separa os homônimos.</summary>
    public static readonly IValueConverter DocumentTail =
        new Lambda(v => v is CustomerOption c
                        && c.DocumentTail is { Length: > 0 } tail
            ? (c.Kind == "pj" ? "CNPJ" : "CPF") + " final " + tail
            : "");

    /// <summary>Dialog width: full-page screens declare they are
    /// IWideDialog and are unbounded; every other dialog is capped
    /// at 980.</summary>
    public static readonly IValueConverter DialogMaxWidth =
        new Lambda(v => v is IWideDialog
            ? double.PositiveInfinity
            : 980);

    /// <summary>
    /// Only a long counts as cents; an int or a null binding shows a dash instead of an amount.
    /// </summary>
    public static readonly IValueConverter Brl = new Lambda(v =>
        v is long cents ? Money.Brl(cents) : "—");

    /// <summary>Texto com o prefixo dado como parâmetro; vazio quando
    /// não há texto.</summary>
    public static readonly IValueConverter Prefixed =
        new Lambda((v, p) => v is string { Length: > 0 } text
            ? $"{p}{text}"
            : "");

    /// <summary>"Pagamentos: …" da venda, por extenso.</summary>
    public static readonly IValueConverter SalePayments =
        new Lambda(v => v is Sale s ? SaleText.Payments(s) : "");

    /// <summary>Demais detalhes da venda, por extenso.</summary>
    public static readonly IValueConverter SaleExtras =
        new Lambda(v => v is Sale s ? SaleText.Extras(s) : "");

    /// <summary>Cancel action: visible only when the first value is
    /// false and the second is true.</summary>
    public static readonly IMultiValueConverter CanCancelVisible =
        new MultiLambda(v => v.Length == 2
                             && v[0] is false
                             && v[1] is true
            ? Visibility.Visible
            : Visibility.Collapsed);

    /// <summary>"Nome · valor (nº pagamentos)" da linha de totais por
    /// método do caixa. O número de pagamentos explica por que
    /// dinheiro + débito pode não fechar com o total recebido.</summary>
    public static readonly IValueConverter MethodTotal = new Lambda(v =>
        v is CashMethodTotal t
            ? t.Label + " · " + Money.Brl(t.AmountCents)
              + " (" + t.Payments + ")"
            : "");

    /// <summary>Aviso de caixa: visível com o primeiro valor
    /// verdadeiro, o segundo nulo e o terceiro verdadeiro.</summary>
    public static readonly IMultiValueConverter NoCashVisible =
        new MultiLambda(v => v.Length == 3
                             && v[0] is true
                             && v[1] is null
                             && v[2] is true
            ? Visibility.Visible
            : Visibility.Collapsed);
}
