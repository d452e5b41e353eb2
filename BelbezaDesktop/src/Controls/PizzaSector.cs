/*
 * Holds one sector's image, start, span in twelfths, key, label and flags.
 */
using System.Windows;
using System.Windows.Media;

namespace Belbeza.Desktop.Controls;

public sealed record PizzaSector(
    ImageSource Image, int Start, int Twelfths,
    string Key, string Label, bool IsPhoto = false,
    bool Active = false);
