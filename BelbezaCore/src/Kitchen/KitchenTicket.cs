using System.Globalization;
using Belbeza.Core.Printing;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Monta o pedido de produção em bytes ESC/POS.
/// </summary>
public static class KitchenTicket
{
    /// <summary>Os bytes do pedido: o mesmo ticket, <paramref name="copies"/> vezes.</summary>
    public static byte[] Build(KitchenTicketPayload t, PrinterModel model, int copies,
        DateTimeOffset printedAt, int? printColumns = null)
    {
        ArgumentNullException.ThrowIfNull(t);
        ArgumentNullException.ThrowIfNull(model);
        var one = Single(t, model, printedAt, printColumns);
        // Copies are clamped to 1..5, so zero or negative still prints one ticket and anything
        // above five prints five.
        var n = Math.Clamp(copies, 1, 5);
        var bytes = new byte[one.Length * n];
        for (var i = 0; i < n; i++)
        {
            // Each copy is a whole ticket with its own cut, laid end to end: with a 300-byte
            // ticket and 3 copies the buffer is 900 bytes.
            Buffer.BlockCopy(one, 0, bytes, i * one.Length, one.Length);
        }
        return bytes;
    }

    /// <summary>A largura do papel que o EscPos recebe: 57 para o de 58mm, 80 para os demais.</summary>
    public static int Paper(int paperMm) => paperMm == 58 ? 57 : 80;

    private static string Hm(DateTimeOffset at) => KitchenTiming.Sp(at).ToString("HH:mm", CultureInfo.InvariantCulture);

    /// <summary>
    /// Quantities are scaled to thousandths for FormatQuantity, so 1.5 becomes 1500 and a
    /// half-thousandth rounds away from zero.
    /// </summary>
    private static string Qty(decimal q) => Money.FormatQuantity((long)Math.Round(q * 1000m, MidpointRounding.AwayFromZero)) + "x";

    /// <summary>
    /// "Venda", "Balcão"... — o ticket mostra de onde o pedido veio.
    /// </summary>
    public static string SourceWord(string source) => source switch
    {
        "pos" => "Venda",
        "counter" => "Balcão",
        "table" => "Mesa",
        "tab" => "Comanda",
        "pizzeria" => "Pizzaria",
        "acai" => "Açaí",
        "sorvete" => "Sorvete",
        "burger" => "Hambúrguer",
        "comandeira" => "Comandeira",
        _ => source
    };

    private static byte[] Single(KitchenTicketPayload t, PrinterModel model, DateTimeOffset printedAt, int? printColumns)
    {
        var e = new EscPos(model, Paper(t.Printer.PaperMm), printColumns);
        var width = e.Columns;
        // Double-size text takes two columns per character, so the header wraps at half the width
        // and never below 8; 48 columns gives 24.
        var w2 = Math.Max(8, width / 2);

        e.Divider('=');
        if (t.Kind == "cancel")
        {
            // Quem corrige não quer ler, quer bater o olho: tarja invertida no topo.
            e.Align(1).Bold(true).Size(true).Raw(new byte[] { 29, 66, 1 });
            e.Line("*** CANCELAMENTO ***");
            e.Raw(new byte[] { 29, 66, 0 }).Size(false).Bold(false).Align(0);
        }
        else if (t.Kind == "reprint")
        {
            e.Center("REIMPRESSÃO");
        }
        e.Bold(true).Size(true);
        foreach (var l in EscPos.Wrap(t.Sector.Name.ToUpperInvariant(), w2))
        {
            e.Line(l);
        }
        // A zero or negative number shows no "#", and the label then wraps on its own lines.
        var num = t.Number > 0 ? "#" + t.Number.ToString(CultureInfo.InvariantCulture) : "";
        var label = t.Label.ToUpperInvariant();
        if (num.Length == 0)
        {
            foreach (var l in EscPos.Wrap(label, w2))
            {
                e.Line(l);
            }
        }
        else if (num.Length + 1 + label.Length <= w2)
        {
            // Number on the left and label pushed to the right edge of the half-width line; the
            // check above keeps at least one space between them.
            e.Line(num + new string(' ', w2 - num.Length - label.Length) + label);
        }
        else
        {
            // When number and label don't fit together, the number takes its own line and the
            // label wraps below it.
            e.Line(num);
            foreach (var l in EscPos.Wrap(label, w2))
            {
                e.Line(l);
            }
        }
        e.Size(false).Bold(false);
        if (t.WaiterName is { Length: > 0 } w)
        {
            foreach (var l in EscPos.Wrap("Garçom: " + w, width))
            {
                e.Line(l);
            }
        }
        // Do pedido: a que horas saiu do caixa, e (com tempo de preparo) até
        // quando deve estar pronto.
        var when = t.PrepMinutes > 0
            ? $"Pedido {Hm(t.CreatedAt)} · Preparo {t.PrepMinutes.ToString(CultureInfo.InvariantCulture)} min · Até {Hm(t.DueAt)}"
            : $"Pedido {Hm(t.CreatedAt)}";
        foreach (var l in EscPos.Wrap(when, width))
        {
            e.Line(l);
        }

        e.Divider('-');
        foreach (var it in t.Items)
        {
            // GS ! 1 doubles the height only, so item lines keep the full width for wrapping.
            e.Bold(true).Raw(new byte[] { 29, 33, 1 });
            if (t.Kind == "cancel")
            {
                // No caixa já ficou registrado QUANTO saiu do pedido; a cozinha tem
                // que ver isso aqui, senão o item segue sendo preparado.
                foreach (var l in EscPos.Wrap(
                    $"{Qty(it.CanceledQty ?? it.Quantity)} de {Money.FormatQuantity((long)Math.Round(it.Quantity * 1000m, MidpointRounding.AwayFromZero))} CANCELADO - {it.Description}", width))
                {
                    e.Line(l);
                }
            }
            else
            {
                var prefix = Qty(it.Quantity) + "  ";
                var first = true;
                // Continuation lines are indented by the prefix length so the description stays
                // aligned under the first line; the width never drops below 8.
                foreach (var l in EscPos.Wrap(it.Description.ToUpperInvariant(), Math.Max(8, width - prefix.Length)))
                {
                    e.Line((first ? prefix : new string(' ', prefix.Length)) + l);
                    first = false;
                }
            }
            // Height and bold are reset before the details, which print in normal size indented by
            // four spaces.
            e.Raw(new byte[] { 29, 33, 0 }).Bold(false);
            foreach (var d in Details(it))
            {
                foreach (var l in EscPos.Wrap(d, width - 4))
                {
                    e.Line("    " + l);
                }
            }
            if (t.Kind == "cancel" && it.Reason is { Length: > 0 } reason)
            {
                foreach (var l in EscPos.Wrap("Motivo: " + reason, width))
                {
                    e.Line(l);
                }
            }
        }

        e.Divider('-');
        // The footer uses the print time with seconds, unlike the order time above, so reprints
        // can be told apart.
        foreach (var l in EscPos.Wrap($"{SourceWord(t.Source)} · {KitchenTiming.Sp(printedAt).ToString("HH:mm:ss", CultureInfo.InvariantCulture)}", width))
        {
            e.Line(l);
        }
        return e.Cut().ToArray();
    }

    /// <summary>
    /// As linhas de observação de um item do pedido, na ordem em que saem no ticket:
    /// a observação livre, os sabores, borda/massa/adicionais/retiradas e o combo.
    /// Pura (sem I/O).
    /// </summary>
    public static IReadOnlyList<string> Details(KitchenTicketItem item)
    {
        ArgumentNullException.ThrowIfNull(item);
        var details = new List<string>();
        // The item's own note wins; the pizza note is used only when the item note is null or
        // empty.
        var note = item.Note is { Length: > 0 } n ? n : item.Pizza?.Note;
        if (note is { Length: > 0 })
        {
            details.Add("> " + note);
        }
        if (item.Pizza is { } pz)
        {
            var flavors = pz.Flavors ?? Array.Empty<KitchenPizzaFlavor>();
            // A single flavor is not listed, since the description already names it.
            if (flavors.Count > 1)
            {
                details.Add(string.Join(" / ", flavors.Select(f => $"{f.Fraction} {f.Name}".Trim())));
            }
            // A fração (1º, 2º...) só aparece quando há mais de um sabor.
            string Where(int? idx) => idx is { } i && flavors.Count > 1
                ? " (" + (i + 1).ToString(CultureInfo.InvariantCulture) + "º)"
                : "";
            var bits = new List<string>();
            // Borda e massa, cada uma com o nome da pergunta na frente.
            var parts = ComposedLine.OfLine(pz.Line);
            if (pz.Crust is { Length: > 0 } crust)
            {
                bits.Add(parts.Crust + " " + crust);
            }
            if (pz.Dough is { Length: > 0 } dough)
            {
                bits.Add(parts.Dough + " " + dough);
            }
            foreach (var p in pz.Extras ?? Array.Empty<KitchenPizzaChange>())
            {
                bits.Add("+ " + p.Name + Where(p.FractionIndex));
            }
            foreach (var p in pz.Removals ?? Array.Empty<KitchenPizzaChange>())
            {
                bits.Add("sem " + p.Name + Where(p.FractionIndex));
            }
            if (bits.Count > 0)
            {
                details.Add(string.Join(" · ", bits));
            }
        }
        // The item's combo name wins over the pizza's; an empty string on the item falls through
        // to the pizza's one only if it is null.
        if ((item.ComboName ?? item.Pizza?.ComboName) is { Length: > 0 } combo)
        {
            details.Add(combo);
        }
        return details;
    }
}
