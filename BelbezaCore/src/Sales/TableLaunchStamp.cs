using System.Globalization;
using System.Linq;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>El sello de quién metió un pedido y cuándo — puro, sin pantalla.</summary>
public static class TableLaunchStamp
{
    /// <summary>El sello de un pedido: "Maria · 20:34" (o lo que falte), la hora en São Paulo.</summary>
    public static string Line(string? waiterName, string createdAt)
    {
        // A blank or whitespace-only name is dropped rather than shown as an empty part.
        var name = waiterName?.Trim() is { Length: > 0 } w ? w : null;
        var time = DateTimeOffset.TryParse(createdAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at)
            ? TimeZoneInfo.ConvertTime(at, Payments.SaoPaulo).ToString("HH:mm", CultureInfo.InvariantCulture)
            : null;
        // Missing parts are left out, so the result can be just the name, just the time, or an
        // empty string.
        return string.Join(" · ", new[] { name, time }.OfType<string>());
    }

    /// <summary>Cuántos sellos entran en la línea antes de resumir — <see cref="Group"/>.</summary>
    public const int MaxShown = 3;

    /// <summary>Los sellos de una comanda en una línea — <see cref="Line"/> de los pedidos vigentes, del
    /// más viejo al más nuevo, sin repetidos y sin vacíos; los <see cref="MaxShown"/> primeros y lo que
    /// sobre en "+N". Null si no queda ninguno.</summary>
    public static string? Group(IEnumerable<TableLaunch> launches)
    {
        ArgumentNullException.ThrowIfNull(launches);
        // Only launches with an open quantity above 1e-9 count, which absorbs floating-point
        // leftovers such as 3 - 2 - 1.
        var lines = launches
            .Where(l => l.Quantity - l.CanceledQty - l.MovedQty > 1e-9)
            .OrderBy(l => DateTimeOffset.TryParse(l.CreatedAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at) ? at : DateTimeOffset.MaxValue)
            .Select(l => Line(l.WaiterName, l.CreatedAt))
            .Where(s => s.Length > 0)
            .Distinct(StringComparer.Ordinal)
            .ToList();
        if (lines.Count == 0) return null;
        var head = string.Join(", ", lines.Take(MaxShown));
        // With five distinct stamps this gives the first three and "+2".
        return lines.Count <= MaxShown ? head : $"{head} +{lines.Count - MaxShown}";
    }
}
