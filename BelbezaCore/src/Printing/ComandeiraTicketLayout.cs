using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Printing;

/// The draw-ready run of a ticket — what both sinks paint.
public sealed record TicketDrawing(int Width, int Height, IReadOnlyList<TicketOp> Ops);

/// The comandeira ticket, measured and laid out once, in top-left pixel coordinates.
///
/// Every dimension is 80 mm nominal, scaled to the head (576 dots).
public static class ComandeiraTicketLayout
{
    /// The boxes each printed item gets, to be marked with an X.
    public const int Boxes = 5;

    /// 576 dots — the width the layout's dimensions are given for.
    public const int Width80 = 576;

    /// Printable dots across the head for a nominal paper width.
    public static int DotsFor(int paperMm, int columns) => paperMm == 57
        ? 384
        : columns > 42
            ? Width80
            : 512;

    /// Builds the print run.
    ///
    /// `logo` is the logo's size, W×H already in dots, or null to leave the header as
    /// it is. This only reserves the slot.
    public static TicketDrawing Build(ComandeiraTicket t, int width, TextMeasure measure, (int W, int H)? logo = null)
    {
        ArgumentNullException.ThrowIfNull(t);
        ArgumentNullException.ThrowIfNull(measure);
        // Every dimension below is given for the 576-dot head and scaled by k; at 384 dots k is
        // 2/3, so P(6) is 4.
        double k = width / (double)Width80;
        // Never below 1, so a scaled gap or stroke cannot vanish on a narrow head; at 384 dots
        // P(34) is 23.
        int P(double v) => Math.Max(1, (int)Math.Round(v * k));

        var ops = new List<TicketOp>();
        // Rules are at least 2 dots thick at any width, so they still print on the narrow head.
        int m = P(6), x = m, w = width - m * 2, thick = Math.Max(2, P(2));
        int y = P(4);

        if (logo is { W: > 0, H: > 0 })
        {
            y += P(4);
            // Centred, clamped to the left edge and to the head's width when the logo is wider
            // than the paper.
            ops.Add(new TicketLogo(Math.Max(0, (width - logo.Value.W) / 2), y, Math.Min(logo.Value.W, width), logo.Value.H));
            y += logo.Value.H + P(8);
        }

        string name = t.HeaderName;
        IReadOnlyList<string> lines = t.HeaderLines;

        // The header prints only when there is one.
        if (name.Length > 0 || lines.Count > 0)
        {
            if (name.Length > 0)
                foreach (var s in Wrap(name, w, P(34), true, measure, 2))
                    Text(s, P(34), true, TicketAlign.Center);

            foreach (var s in lines)
                foreach (var l in Wrap(s, w, P(21), false, measure, 2))
                    Text(l, P(21), false, TicketAlign.Center);
            y += P(4);
        }

        string num = $"COMANDA Nº {t.Number}";
        // The number shrinks to fit, down to half of P(66), before it is ellipsized.
        Text(num, FitSize(num, w, P(66), true, measure), true, TicketAlign.Center);

        string who = string.IsNullOrWhiteSpace(t.OperatorName) ? "" : " · " + t.OperatorName.Trim();
        Text(Comandeira.Stamp(t.CreatedAt) + who, P(22), false, TicketAlign.Center);
        y += P(10);

        // The weighing block, three equal columns under one rule.
        int rule = y;
        int h = P(12);
        // The remainder of w / 3 goes to the last column, so the three still fill w exactly.
        int col = w / 3;
        y += P(6);
        int top = y;
        string[] title = ["Tara", "Peso líq.", "R$/kg"];
        string[] val = [Comandeira.Kg(t.TareGrams), Comandeira.Kg(t.NetGrams), Comandeira.Amount(t.PricePerKgCents)];

        // One size for the three values.
        int VS(string v) => FitSize(v, col - P(8), P(32), true, measure);
        // All three values take the smallest fitting size, so they line up in one size across the
        // columns.
        int vs = Enumerable.Min(val.Select(VS));

        for (int i = 0; i < 3; i++)
        {
            // Each column restarts at the same top; y ends where the last column ends, which
            // equals the others since all use the same sizes.
            y = top;
            int cx = x + i * col, cw = i == 2 ? w - 2 * col : col;
            Text(title[i], P(22), false, TicketAlign.Center, cx + P(4), cw - P(8));
            Text(val[i], vs, true, TicketAlign.Center, cx + P(4), cw - P(8));
        }
        y += P(6);

        for (int i = 1; i < 3; i++)
            ops.Add(new TicketFill(x + i * col - thick / 2, rule, thick, y - rule));

        ops.Add(new TicketFill(x, y, w, thick));
        y += thick + P(6);

        // The description wraps rather than ellipsizes; the total fills its line.
        foreach (var s in Wrap(t.ProductDescription, w - 2 * h, P(30), true, measure, 2))
            Text(s, P(30), true, TicketAlign.Left, x + h, w - 2 * h);
        string tot = "TOTAL R$ " + Comandeira.Amount(t.TotalCents);
        Text(tot, FitSize(tot, w - 2 * h, P(48), true, measure), true, TicketAlign.Right, x + h, w - 2 * h);
        y += P(6);

        // The frame spans from the rule above the weighing block down past the total line.
        ops.Add(new TicketBox(x, rule, w, y - rule, Math.Max(2, P(3))));
        y += P(14);

        // One row per printed item, with its boxes to mark with an X.
        var printed = Comandeira.PrintedItems(t.Items);
        if (printed.Count > 0)
        {
            int pad = P(32);
            // Width of the box area: five boxes, four gaps and an inset each side; at 576 dots
            // that is 5·32 + 4·6 + 2·10 = 204.
            int gap = P(6), insetC = P(10), cells = Boxes * pad + (Boxes - 1) * gap + 2 * insetC;
            // Whatever is left of the width after the box area goes to the item labels.
            int gw = w - cells;                         // descrição à esquerda; as caixas à direita
            int gx = x + gw;                            // onde começam os currais das caixas
            int ghead = y, left = P(38), rightRow = P(48);
            ops.Add(new TicketText(x + insetC, y, gw - 2 * insetC, left, "Descrição", P(22), true, TicketAlign.Left));
            ops.Add(new TicketText(gx, y, cells, left, "Quantidade", P(22), true, TicketAlign.Center));
            y += left;
            ops.Add(new TicketFill(x, y, w, thick));

            foreach (var it in printed)
            {
                int colw = gw - 2 * insetC;
                ops.Add(new TicketText(x + insetC, y, colw, rightRow,
                    Ellipsize(it.Label, colw, P(26), true, measure), P(26), true, TicketAlign.Left));
                // The boxes are centred vertically within the row.
                int boxTop = y + (rightRow - pad) / 2;
                for (int b = 0; b < Boxes; b++)
                    ops.Add(new TicketBox(gx + insetC + b * (pad + gap), boxTop, pad, pad, thick));
                y += rightRow;
                ops.Add(new TicketFill(x, y, w, thick));
            }

            // The vertical divider between labels and boxes runs from the header row to the last
            // item row, before the note.
            ops.Add(new TicketFill(gx - thick / 2, ghead, thick, y - ghead));

            // One line of instruction under the boxes.
            int noteH = P(36);
            ops.Add(new TicketText(x + insetC, y, w - 2 * insetC, noteH,
                "Marque com X o que consumir", P(22), false, TicketAlign.Center));
            y += noteH;
            ops.Add(new TicketFill(x, y, w, thick));

            // The total row: one box across the whole box area.
            int rowTop = y;
            ops.Add(new TicketText(x + insetC, y, gw - 2 * insetC, rightRow, "TOTAL", P(30), true, TicketAlign.Left));
            // The total box is inset by P(6) top and bottom inside its row.
            ops.Add(new TicketBox(gx + insetC, y + P(6), cells - 2 * insetC, rightRow - 2 * P(6), thick));
            y += rightRow;
            ops.Add(new TicketFill(gx - thick / 2, rowTop, thick, y - rowTop));
            // The outer frame goes on last, once the table's full height is known.
            ops.Add(new TicketBox(x, ghead, w, y - ghead, thick));
            y += P(18);
        }

        if (!string.IsNullOrEmpty(t.Barcode))
        {
            bool[] mods = new ZXing.OneD.Code128Writer().encode(t.Barcode);
            // With the 10-module quiet zone on each side, at 576 dots a 100-module code gives 576
            // / 120 = 4, clamped to 3.
            int mw = ModuleWidth(mods.Length, width);
            int codeW = (mods.Length + 20) * mw;                 // 10-module quiet zone each side
            // The bars start after the left quiet zone within the centred code.
            int cx = Math.Max(0, (width - codeW) / 2) + 10 * mw;
            // The bar height never drops below 90 dots, even on narrow heads.
            int bh = Math.Max(90, P(100));
            for (int i = 0; i < mods.Length; i++)
            {
                if (!mods[i])
                    continue;
                int start = i;
                // Adjacent dark modules merge into one fill, so each bar is a single rectangle.
                while (i + 1 < mods.Length && mods[i + 1])
                    i++;
                ops.Add(new TicketFill(cx + start * mw, y, (i - start + 1) * mw, bh));
            }
            y += bh + P(4);
            Text(t.Barcode, P(30), true, TicketAlign.Center);
        }

        y += P(24);          // bottom margin

        // Draws at the current y, ellipsized to its block, and moves y down by one line height.
        void Text(string text, int size, bool bold, TicketAlign align, int? tx = null, int? tw = null)
        {
            int lx = tx ?? x, lw = tw ?? w;
            int lh = LineHeight(size);
            ops.Add(new TicketText(lx, y, lw, lh, Ellipsize(text, lw, size, bold, measure), size, bold, align));
            y += lh;
        }

        // The height is the final y, so the drawing is exactly as tall as its content.
        return new TicketDrawing(width, y, ops);
    }

    /// Largest integer module, from 1 to 3 dots, at which a code's run of modules and
    /// its quiet zones fit the head.
    public static int ModuleWidth(int modules, int width) => Math.Clamp(width / (modules + 20), 1, 3);

    /// A line's height: its size and a quarter more, rounded up.
    public static int LineHeight(int size) => (int)Math.Ceiling(size * 1.25);

    /// Largest size the text fits its block at, down to half the nominal — a line that
    /// does not fit at all is accepted as is.
    public static int FitSize(string text, int width, int size, bool bold, TextMeasure measure)
    {
        ArgumentNullException.ThrowIfNull(measure);
        int fit = size;
        while (fit > size / 2 && measure(text, fit, bold) > width) fit--;
        return fit;
    }

    /// Cuts a run that does not fit and ends it with an ellipsis.
    public static string Ellipsize(string text, int width, int size, bool bold, TextMeasure measure)
    {
        ArgumentNullException.ThrowIfNull(measure);
        // A null text is treated as empty.
        text = (text ?? "").Trim();
        if (measure(text, size, bold) <= width)
            return text;
        int n = text.Length;
        while (n > 0 && measure(text[..n].TrimEnd() + "…", size, bold) > width) n--;
        // When not even one character fits with the ellipsis, the ellipsis alone is returned.
        return n == 0 ? "…" : text[..n].TrimEnd() + "…";
    }

    /// A text wrapped to at most maxLines lines: whatever does not fit goes onto the
    /// last line, which is ellipsized.
    public static IReadOnlyList<string> Wrap(string text, int width, int size, bool bold, TextMeasure measure, int maxLines)
    {
        ArgumentNullException.ThrowIfNull(measure);
        string[] words = (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var lines = new List<string>();
        string line = "";
        int i = 0;
        for (; i < words.Length; i++)
        {
            string next = line.Length == 0 ? words[i] : line + " " + words[i];
            // A single word wider than the line is never split; it goes on its own line,
            // ellipsized.
            if (line.Length > 0 && measure(next, size, bold) > width)
            {
                // Once at the last allowed line, the remaining words are all appended to it and it
                // is cut by the ellipsis.
                if (lines.Count == maxLines - 1)
                    break;                               // the rest goes on the last line
                lines.Add(Ellipsize(line, width, size, bold, measure));
                line = words[i];
            }
            else
                line = next;
        }
        if (i < words.Length)
            line += " " + string.Join(' ', words[i..]);
        if (line.Length > 0)
            lines.Add(Ellipsize(line, width, size, bold, measure));
        // An empty or all-space text gives no lines.
        return lines;
    }
}
