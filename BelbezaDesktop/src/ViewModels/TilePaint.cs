using System.Windows.Media;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// As cores de um ladrilho num tom: fundo, tinta, anel, borda e a cor sobre a tinta.
/// </summary>
public sealed record TileColors(
    Brush Bg, Brush Ink, Brush Ring, Brush Edge, Brush OnInk);

/// <summary>
/// O par de cores do ladrilho, claro e escuro; as propriedades respondem no tom atual.
/// </summary>
public sealed class TilePaint(TileColors light, TileColors dark)
{
    public TileColors Light { get; } = light;
    public TileColors Dark { get; } = dark;

    /// <summary>
    /// Theme.IsDark is read on every access, and nothing here raises change notifications. Bound
    /// brushes switch theme only when they are read again.
    /// </summary>
    private TileColors Now => Theme.IsDark ? Dark : Light;
    public Brush Bg => Now.Bg;
    public Brush Ink => Now.Ink;
    public Brush Ring => Now.Ring;
    public Brush Edge => Now.Edge;
    public Brush OnInk => Now.OnInk;
}
