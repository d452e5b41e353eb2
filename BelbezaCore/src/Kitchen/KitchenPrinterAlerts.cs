using System.Globalization;

namespace Belbeza.Core.Kitchen;

public static class KitchenPrinterAlerts
{
    /// <summary>
    /// Returns null for a null or empty list, meaning no warning is shown.
    /// </summary>
    public static string? Text(IReadOnlyList<KitchenPrinterAlert> alerts)
    {
        if (alerts is not { Count: > 0 }) return null;
        // The count is summed across every printer, including those whose names are merged as
        // duplicates.
        var total = alerts.Sum(a => a.Pending);
        // Distinct names: two printers sharing a display name must not print "X ... X".
        var names = alerts.Select(a => a.Name).Distinct(StringComparer.CurrentCulture).ToList();
        // Several printers are named in one warning; a single printer is named directly.
        string who = names.Count == 1
            ? "Impressora " + names[0] + " sem resposta"
            : $"Impressoras {string.Join(", ", names.Take(names.Count - 1))} e {names[^1]} sem resposta";
        // Uses the singular only for exactly 1. A total of 0 reads "0 pedidos aguardando".
        var queue = total == 1 ? "1 pedido aguardando" : total.ToString(CultureInfo.InvariantCulture) + " pedidos aguardando";
        return who + " — " + queue + ". Confira se está ligada e no cabo de rede; o pedido sai sozinho quando ela voltar.";
    }
}
