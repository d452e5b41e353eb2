using System.Globalization;
using System.Linq;
using Belbeza.Core.Api;

namespace Belbeza.Core.Sales;

/// <summary>Una línea del rail ("3×&#x20;MENU VEGANO") con su sello (garçom y hora), la nota del pedido,
/// el estado del pago y la comanda de origen del traslado.</summary>
public sealed record TableLaunchLine(string Id, string Quantity, string Description, string Stamp, string? Note = null, string? State = null, string? Origin = null)
{
    /// <summary>La cantidad vigente, "3×", aparte del nombre.</summary>
    public string Quantity { get; init; } = Quantity;
    public string Description { get; init; } = Description;
    /// <summary>El sello de la línea: garçom y hora (<see cref="TableLaunchRows.Stamp"/>).</summary>
    public string Stamp { get; init; } = Stamp;
    /// <summary>La observación que el garçom digitó en el pedido, o null.</summary>
    public string? Note { get; init; } = Note;
    /// <summary>El pago de la línea — "pago 1,5 · falta 3" o "pago" —, o null sin pago.</summary>
    public string? State { get; init; } = State;
    /// <summary>La comanda de origen del traslado, sólo en la comanda destino.</summary>
    public string? Origin { get; init; } = Origin;

    /// <summary>El texto de la línea: cantidad y nombre.</summary>
    public string Text => Quantity + " " + Description;

    /// <summary>El sello y, si la línea vino de otra comanda, su origen.</summary>
    public string Detail => Origin == null ? Stamp : Stamp + " · " + Origin;
}

/// <summary>Las líneas del rail de una comanda, armadas de sus pedidos.</summary>
public static class TableLaunchRows
{
    /// <summary>
    /// Tolerance for comparing double quantities, so rounding remainders do not leave ghost lines
    /// or a false paid state.
    /// </summary>
    private const double Eps = 1e-9;

    /// <summary>El sello de una línea: "garçom Maria 20:34" (o lo que falte), la hora en São Paulo.</summary>
    public static string Stamp(string? waiterName, string createdAt)
    {
        var name = waiterName?.Trim() is { Length: > 0 } w ? "garçom " + w : null;
        var time = DateTimeOffset.TryParse(createdAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at)
            ? TimeZoneInfo.ConvertTime(at, Payments.SaoPaulo).ToString("HH:mm", CultureInfo.InvariantCulture)
            : null;
        return string.Join(" ", new[] { name, time }.OfType<string>());
    }

    /// <summary>
    /// Quantities are passed to Money.FormatQuantity in thousandths; 1.5 becomes 1500.
    /// </summary>
    private static string Q(double v) => Money.FormatQuantity((long)Math.Round(v * 1000d));

    public static IReadOnlyList<TableLaunchLine> Of(IEnumerable<TableLaunch> launches, bool tabs = false)
    {
        ArgumentNullException.ThrowIfNull(launches);
        return launches
            .Select((l, n) => new { l, n, Open = l.Quantity - l.CanceledQty - l.MovedQty })
            .Where(x => x.Open > Eps)
            .OrderBy(x => DateTimeOffset.TryParse(x.l.CreatedAt, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at) ? at : DateTimeOffset.MaxValue)
            .ThenBy(x => x.n) // entre iguales, el orden original
            .Select(x => new TableLaunchLine(x.l.Id, Q(x.Open) + "×", x.l.Description, Stamp(x.l.WaiterName, x.l.CreatedAt), x.l.Note is { Length: > 0 } n ? n : null,
                x.l.PaidQty > Eps
                    ? x.l.OpenQty > Eps ? $"pago {Q(x.l.PaidQty)} · falta {Q(x.l.OpenQty)}" : "pago"
                    : null,
                TableRequests.OriginLabel(x.l.OriginNumber, x.l.OriginModule, tabs))).ToList();
    }
}
