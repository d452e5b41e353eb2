using System;
using System.Globalization;
using System.Linq;

namespace Belbeza.Desktop.Controls;

public readonly record struct TextEdit(string Text, int Caret);

/// Caixa e filtro do teclado de toque. Funções puras: nada aqui lembra o
/// pressionamento anterior.
public static class TouchKeyboardEditor
{
    /// <summary>
    /// Casing follows pt-BR rules whatever the machine culture is, so accented keys such as "ã" and
    /// "Ã" convert correctly.
    /// </summary>
    private static readonly CultureInfo PtBr = CultureInfo.GetCultureInfo("pt-BR");

    /// Letras acentuadas oferecidas pelo teclado de toque.
    public const string Accents = "ÁÉÍÓÚÃÕÂÊÔ";

    public static string Case(string key, bool upper) =>
        upper ? key.ToUpper(PtBr) : key.ToLower(PtBr);

    /// Tira os caracteres de controle e os sinais bloqueados.
    public static string Filter(string? input, string? blocked)
    {
        if (string.IsNullOrEmpty(input)) return "";
        string b = blocked ?? "";
        // Control characters (tabs, newlines) are always stripped; blocked characters are compared
        // by exact code unit.
        return new string(input.Where(c => !char.IsControl(c) && b.IndexOf(c, StringComparison.Ordinal) < 0).ToArray());
    }

    /// Insere respeitando a seleção e o tamanho: o que não couber não entra.
    /// Trunca nunca cai no meio de um par substituto.
    public static TextEdit Insert(string? text, int selStart, int selLength,
                                  string? input, int maxLength, string blocked = "<>")
    {
        string t = text ?? "";
        var (start, len) = Clamp(t, selStart, selLength);
        string ins = Filter(input, blocked);

        if (maxLength > 0)
        {
            // Room is the limit minus what remains after the selection is removed: with limit 10,
            // text 8 and 3 selected, 5 characters fit. A limit of 0 or less means no limit.
            int room = Math.Max(0, maxLength - (t.Length - len));
            if (ins.Length > room) ins = ins[..room];
            // If the cut left a lone high surrogate at the end, it is dropped so the text never
            // ends in half a pair.
            if (ins.Length > 0 && char.IsHighSurrogate(ins[^1])) ins = ins[..^1];
        }

        // When nothing fits, the text stays unchanged and the caret moves to the end of the
        // selection.
        if (ins.Length == 0) return new TextEdit(t, start + len);
        return new TextEdit(t[..start] + ins + t[(start + len)..], start + ins.Length);
    }

    /// Com seleção apaga a seleção; sem ela apaga o caractere antes do cursor,
    /// sem separar um par substituto no meio.
    public static TextEdit Backspace(string? text, int selStart, int selLength)
    {
        string t = text ?? "";
        var (start, len) = Clamp(t, selStart, selLength);
        if (len > 0) return new TextEdit(t[..start] + t[(start + len)..], start);
        if (start == 0) return new TextEdit(t, 0);

        // A surrogate pair right before the caret is deleted as a whole, taking two code units.
        int room = start >= 2 && char.IsLowSurrogate(t[start - 1]) && char.IsHighSurrogate(t[start - 2]) ? 2 : 1;
        return new TextEdit(t[..(start - room)] + t[start..], start - room);
    }

    /// <summary>
    /// Out-of-range positions are pulled inside the text, and the length never runs past its end,
    /// so slicing cannot throw.
    /// </summary>
    private static (int Start, int Length) Clamp(string text, int selStart, int selLength)
    {
        int start = Math.Clamp(selStart, 0, text.Length);
        return (start, Math.Clamp(selLength, 0, text.Length - start));
    }
}
