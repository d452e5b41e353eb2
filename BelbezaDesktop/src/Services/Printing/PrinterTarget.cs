using Belbeza.Core.Printing;

namespace Belbeza.Desktop.Services.Printing;

/// <summary>
/// A impressora escolhida: como ela está ligada, o endereço por onde é alcançada e, quando existe, uma
/// chave que a identifica mesmo depois de trocar de endereço.
/// </summary>
public sealed record PrinterTarget(
    PrinterLink Link,

    /// <summary>O endereço por onde ela é alcançada: o nome da porta, o nome da fila ou o IP</summary>
    string Address,

    /// <summary>
    /// O nome resistente a troca de porta e de IP, confrontado para dizer se a impressora escolhida ainda
    /// é a mesma ou se outra tomou o endereço.
    /// </summary>
    string? Key = null)
{
    /// <summary>Como se serializa para a guarda em <c>Settings</c>.</summary>
    public string Serialize() => $"{Link.ToString().ToLowerInvariant()}|{Address}|{Key}";

    /// <summary>Lê de volta o que foi gravado, <c>null</c> quando não existe nada utilizável.</summary>
    public static PrinterTarget? Parse(string? s)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return null;
        }
        var parts = s.Split('|');
        // A wrong link name or an empty address makes the whole value unusable rather than
        // half-filled.
        if (parts.Length < 2 || !Enum.TryParse<PrinterLink>(parts[0], ignoreCase: true, out var link) || parts[1].Length == 0)
        {
            return null;
        }
        // Fields beyond the third are ignored.
        return new PrinterTarget(link, parts[1], parts.Length > 2 && parts[2].Length > 0 ? parts[2] : null);
    }

    /// <summary>Nome curto do jeito de ligar, para mostrar na tela.</summary>
    public string LinkLabel => Link switch
    {
        PrinterLink.Usb => "USB",
        PrinterLink.Com => $"USB (porta {Address})",
        PrinterLink.Network => $"Rede {Address}",
        _ => $"Windows: {Address}",
    };

    /// <summary>
    /// Se esta impressora é a outra: com o mesmo jeito de ligar, pela chave quando as duas têm uma, senão
    /// pelo endereço.
    /// </summary>
    public bool SameDevice(PrinterTarget other)
        => other.Link == Link
        && (Key is null || other.Key is null
            ? string.Equals(Address, other.Address, StringComparison.OrdinalIgnoreCase)
            : string.Equals(Key, other.Key, StringComparison.OrdinalIgnoreCase));
}

/// <summary>Uma impressora achada na sondagem, já decidida alvo e com o que cada linha do diálogo desenha.</summary>
public sealed record FoundPrinter(
    PrinterTarget Target,
    PrinterModel? Model,
    string Description,

    /// <summary>Se ela aceitaria a página de cara, na hora em que a sondagem olhou.</summary>
    bool Ready = true,

    /// <summary>Por que não aceitaria, quando <c>Ready</c> é falso.</summary>
    string? Problem = null,

    /// <summary>Se ela se mostrou na hora da sondagem.</summary>
    bool Connected = true)
{
    /// <summary>O nome do modelo casado quando existe, senão a descrição.</summary>
    public string Title => Model?.DisplayName ?? Description;

    /// <summary>Como ela está ligada, ou por que o aplicativo não vai mandar página nenhuma para ela.</summary>
    public string Subtitle => Ready ? Target.LinkLabel : Problem ?? Target.LinkLabel;
}
