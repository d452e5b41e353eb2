/*
 * Maps a bound value to Visible or Collapsed so that empty labels and blocks take no space, and
 * the string parameter "not" inverts the result.
 */
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Belbeza.Desktop.Controls;

/// <summary>Visible quando há algo para mostrar — garante que
/// rótulos e blocos vazios não apareçam com espaçamento morto.</summary>
public sealed class HasValueVisible : IValueConverter
{
    public object Convert(object value, System.Type targetType,
        object parameter, CultureInfo culture)
    {
        // Null, empty strings, zero int or long, and empty ICollection count as nothing, while
        // anything else, including a zero double, counts as something.
        var has = value switch
        {
            null => false,
            string s => s.Length > 0,
            int i => i != 0,
            long l => l != 0,
            ICollection c => c.Count > 0,
            _ => true,
        };

        if (parameter is string p && p == "not") has = !has;
        return has ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, System.Type targetType,
        object parameter, CultureInfo culture) =>
        Binding.DoNothing;
}
