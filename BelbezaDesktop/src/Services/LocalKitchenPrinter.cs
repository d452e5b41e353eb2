using Belbeza.Core.Kitchen;
using Belbeza.Desktop.Services.Printing;

namespace Belbeza.Desktop.Services;

/// <summary>Impressora local do computador, com a chave dela e se já está em uso.</summary>
public sealed record LocalKitchenPrinter(
    string LocalKey,
    FoundPrinter Printer,
    bool InUse)
{
    /// <summary>Nome da impressora limpo para a tela, com até 60 caracteres.</summary>
    public string Name
    {
        get
        {
            // Angle brackets and control characters become spaces, so a printer title cannot
            // inject markup or break the line on screen.
            string text = new(Printer.Title.Select(textChar =>
                textChar is '<' or '>' || char.IsControl(textChar) ? ' ' : textChar).ToArray());
            text = text.Trim();
            // A title that is blank after cleaning gets a fixed name, so the screen never shows an
            // empty label.
            if (text.Length == 0) text = "Impressora";
            return text.Length <= KitchenConst.PrinterNameMax ? text : text[..KitchenConst.PrinterNameMax];
        }
    }
}
