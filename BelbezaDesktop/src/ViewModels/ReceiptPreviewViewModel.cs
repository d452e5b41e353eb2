using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Printing;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>Uma linha do cupom para a tela: texto (espaço quando vazio) e formatação já resolvidos.</summary>
public sealed record ReceiptPreviewLine(PreviewLine L)
{
    /// <summary>
    /// An empty line becomes a single space so the blank row keeps its height on screen instead of
    /// collapsing.
    /// </summary>
    public string Text => L.Text.Length == 0 ? " " : L.Text;
    public bool Bold => L.Bold;
    public bool Big => L.Big;
    /// <summary>
    /// Alignment codes: 2 is right, 1 is center, and any other value falls back to left.
    /// </summary>
    public TextAlignment Align => L.Align switch
    {
        2 => TextAlignment.Right,
        1 => TextAlignment.Center,
        _ => TextAlignment.Left
    };
}

/// <summary>
/// Cupom para a tela — substituição de conveniência quando não há impressora, ou a
/// confirmação de baixa num continente. Renderiza exatamente o que sairia no papel
/// (a tela é que varia entre desktop e tablet).
/// </summary>
public sealed partial class ReceiptPreviewViewModel(AppServices s, string title, IReadOnlyList<PreviewLine> lines,
                                            Action? closed = null, string? subtitle = null) : IOverlay
{
    public string Title { get; } = title;
    public IReadOnlyList<ReceiptPreviewLine> Lines { get; } = lines.Select(l => new ReceiptPreviewLine(l)).ToList();
    /// <summary>
    /// Without a subtitle the no-printer notice is shown.
    /// </summary>
    public string Subtitle { get; } = subtitle ?? "Sem impressora: confira o cupom na tela.";

    [RelayCommand]
    private void Close() => s.CloseOverlay();

    /// <summary>
    /// The callback runs when the overlay closes by any path, not only through the Close command.
    /// </summary>
    void IOverlay.Closed() => closed?.Invoke();
}
