/*
 * Declares an inherited attached property that carries the table vocabulary down the element tree,
 * so a value set on a container reaches every descendant, and elements with no value set get
 * TableWords.Mesas.
 */
using System;
using System.Windows;
using Belbeza.Core.Sales;

namespace Belbeza.Desktop.Controls;

/// Vocabulário de mesas herdado pela árvore visual.
public static class TableText
{
    public static readonly DependencyProperty WordsProperty =
        DependencyProperty.RegisterAttached(
            "Words",
            typeof(TableWords),
            typeof(TableText),
            // Herda dos elementos pais.
            new FrameworkPropertyMetadata(
                TableWords.Mesas,
                FrameworkPropertyMetadataOptions.Inherits));

    public static TableWords GetWords(DependencyObject d)
    {
        // Both accessors throw ArgumentNullException when given a null element.
        ArgumentNullException.ThrowIfNull(d);
        return (TableWords)d.GetValue(WordsProperty);
    }

    public static void SetWords(DependencyObject d, TableWords value)
    {
        ArgumentNullException.ThrowIfNull(d);
        d.SetValue(WordsProperty, value);
    }
}
