/*
 * A XAML markup extension that turns its Text key into a one-way binding to the target element's
 * own inherited TableText.Words. The converter passes the key to that vocabulary's W method, so
 * the displayed word changes whenever an ancestor changes Words.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.Controls;

[MarkupExtensionReturnType(typeof(object))]
public sealed class WExtension : MarkupExtension
{
    public WExtension()
    {
    }

    public WExtension(string text) => Text = text;

    [ConstructorArgument("text")]
    public string Text { get; set; } = "";

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // É o binding, não um valor: a palavra acompanha as mudanças.
        var binding = new Binding
        {
            Path = new PropertyPath("(0)", TableText.WordsProperty),
            RelativeSource = RelativeSource.Self,
            Converter = WordsConverter.Instance,
            ConverterParameter = Text,
            Mode = BindingMode.OneWay,
        };
        // The binding's own ProvideValue attaches it to the property where the extension is used.
        return binding.ProvideValue(serviceProvider);
    }

    private sealed class WordsConverter : IValueConverter
    {
        public static readonly WordsConverter Instance = new();

        /// <summary>
        /// A value that is not a TableWords falls back to Mesas, and a missing parameter becomes an
        /// empty key.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as TableWords ?? TableWords.Mesas).W(parameter as string ?? "");

        /// <summary>
        /// The binding is one-way, so nothing is written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Binding.DoNothing;
    }
}
