using System.Globalization;
using Belbeza.Core.Api;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// Qual ticket de pré-conta a impressora do próprio celular deve imprimir, e com
/// quais lançamentos.
/// </summary>
/// <remarks>
/// Tudo puro, sem I/O.
/// </remarks>
public static class ProductionPreview
{
    /// <summary>
    /// Se este celular deve expedir a prévia: módulo Cozinha ligado, não é quem imprime,
    /// e a impressão está desligada ou nenhuma impressora de produção com setor está alcançada.
    /// </summary>
    /// <param name="here">Alcance local de cada impressora; sem resposta vale <c>Printer.Online</c>.</param>
    public static bool Show(
        bool kitchenModule,
        bool? printEnabled,
        IReadOnlyList<KitchenPrinter>? printers,
        bool printsHere,
        Func<KitchenPrinter, bool?>? here = null) =>
        kitchenModule && !printsHere && (printEnabled == false || printers is not null && !printers.Any(p => (here?.Invoke(p) ?? p.Online) && p.SectorIds.Count > 0));

    /// <summary>
    /// Os lançamentos do ticket: todos os do envio mais recente (mesmo carimbo) quando
    /// são pelo menos <paramref name="count"/>; senão, os <paramref name="count"/> últimos,
    /// na ordem em que entraram.
    /// </summary>
    public static IReadOnlyList<TableLaunch> Launched(TableAccount account, int count)
    {
        // Lançamento zerado não entra.
        var active = account.Launches
            .Select((l, i) => (l, i))
            .Where(x => x.l.Quantity - x.l.CanceledQty > 0.0005).ToList();
        // No active launches or a non-positive count gives an empty list.
        if (active.Count == 0 || count <= 0)
        {
            return [];
        }
        // CreatedAt is compared as an ordinal string, so the order is chronological only if
        // timestamps share one sortable format; ties keep the original position.
        var ordered = active
            .OrderBy(x => x.l.CreatedAt, StringComparer.Ordinal)
            .ThenBy(x => x.i)
            .Select(x => x.l)
            .ToList();
        var newest = ordered[^1].CreatedAt;
        var before = ordered.Where(l => l.CreatedAt == newest).ToList();
        // A batch from the latest timestamp larger than count is returned whole instead of being
        // cut down.
        return before.Count >= count ? before : ordered.TakeLast(count).ToList();
    }

    /// <summary>
    /// O ticket de pré-conta: a mesa/comanda da conta para a produção, os lançamentos
    /// com a quantidade ainda ativa, e o lançamento mais recente (ou agora, sem nenhum)
    /// como hora do pedido. O número sai zerado.
    /// </summary>
    public static KitchenTicketPayload Payload(TableAccount account, IReadOnlyList<TableLaunch> launches, bool tabs, int paperMm, DateTimeOffset now)
    {
        var kind = tabs ? "Comanda" : "Mesa";
        // The first launch with a non-blank waiter wins; otherwise the account's waiter, and blank
        // becomes null.
        var waiter = launches.Select(l => l.WaiterName).FirstOrDefault(n => !string.IsNullOrWhiteSpace(n)) ?? account.WaiterName;
        var opened = launches
            .Select(l => DateTimeOffset.TryParse(l.CreatedAt, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var t) ? (DateTimeOffset?)t : null)
            .Where(t => t is not null).Select(t => t!.Value).DefaultIfEmpty(now).Max();
        var items = launches.Select(l => new KitchenTicketItem(
            l.Id, (decimal)(l.Quantity - l.CanceledQty), l.Description, l.Note, l.Composed?.ComboName, Pizza(l.Composed))).ToList();
        return new KitchenTicketPayload(
            "order", "", 0, tabs ? "tab" : "table", $"{kind} {account.TableNumber.ToString(CultureInfo.InvariantCulture)}",
            account.TableNumber, string.IsNullOrWhiteSpace(waiter) ? null : waiter, opened, opened, 0,
            new KitchenTicketSector("", "Produção", "kitchen"),
            new KitchenTicketPrinter("", "Tela", paperMm == 58 ? 58 : 80), items);
    }

    /// <summary>Lanche composto ou pizza do lançamento; <c>null</c> se era só um item.</summary>
    static KitchenPizzaInfo? Pizza(TablePizza? p)
    {
        if (p is null)
        {
            return null;
        }
        var pizza = new KitchenPizzaInfo(
            p.SizeName,
            p.Flavors?.Where(f => !string.IsNullOrWhiteSpace(f.Name)).Select(f => new KitchenPizzaFlavor(f.Name, f.Fraction)).ToList(),
            p.Crust?.Name,
            p.Dough?.Name,
            p.Extras?.Select(x => new KitchenPizzaChange(x.FractionIndex, x.Name)).ToList(),
            p.Removals?.Select(x => new KitchenPizzaChange(x.FractionIndex, x.Name)).ToList(),
            p.ComboName, p.Note, p.Line);
        // A composed entry with no flavors, extras, removals, crust or dough adds nothing to
        // print, so it is dropped to null; its note and combo are lost with it.
        var cover = pizza.Flavors is null or { Count: <= 0 }
                    && pizza.Extras is null or { Count: <= 0 }
                    && pizza.Removals is null or { Count: <= 0 }
                    && string.IsNullOrWhiteSpace(pizza.Crust) && string.IsNullOrWhiteSpace(pizza.Dough);
        return cover ? null : pizza;
    }
}
