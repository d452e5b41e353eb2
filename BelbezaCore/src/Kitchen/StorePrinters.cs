using Belbeza.Core.Hub;
using Belbeza.Core.Kitchen.Network;

namespace Belbeza.Core.Kitchen;

/// <summary>
/// As impressoras da loja como a tela de Impressoras as mostra: as da loja, casadas com as de rede
/// que este computador central conhece, mais as achadas na rede que a loja ainda não tem; e o que um
/// cartão editado muda nelas.
/// </summary>
public static class StorePrinters
{
    /// <summary>
    /// Uma linha por impressora da loja (as deste computador primeiro, depois por computador e por
    /// nome) e, no computador central (<paramref name="hubId"/>), uma linha nova para cada
    /// impressora de rede daqui que a loja ainda não tem. <paramref name="here"/> diz, pela chave
    /// local, se as impressoras deste computador (<paramref name="me"/>) respondem agora.
    /// </summary>
    public static IReadOnlyList<StorePrinterRow> Rows(IReadOnlyList<KitchenPrinter> store,
        IReadOnlyList<NetPrinterEntry>? net, string? hubId, string? me, IReadOnlyDictionary<string, bool>? here)
    {
        ArgumentNullException.ThrowIfNull(store);
        var local = hubId is null ? [] : net ?? [];
        var rows = new List<StorePrinterRow>();
        foreach (var p in store.OrderByDescending(p => me is not null && p.DeviceId == me)
                     .ThenBy(p => p.DeviceName ?? "", StringComparer.CurrentCulture)
                     .ThenBy(p => p.Name, StringComparer.CurrentCulture))
        {
            var entry = p.DeviceId == hubId ? local.FirstOrDefault(e => e.LocalKey == p.LocalKey) : null;
            bool? on = me is not null && p.DeviceId == me && here is not null && here.TryGetValue(p.LocalKey, out var v) ? v : null;
            rows.Add(new StorePrinterRow(p, entry, on));
        }
        foreach (var e in local.Where(e => !store.Any(p => p.DeviceId == hubId && p.LocalKey == e.LocalKey)))
            rows.Add(new StorePrinterRow(null, e));
        return rows;
    }

    /// <summary>Os setores ativos que nenhuma linha imprime.</summary>
    public static IReadOnlyList<KitchenSector> Orphans(IReadOnlyList<KitchenSector> sectors, IReadOnlyList<StorePrinterRow> rows)
    {
        ArgumentNullException.ThrowIfNull(sectors);
        ArgumentNullException.ThrowIfNull(rows);
        return [.. sectors.Where(s => s.Active && !rows.Any(r => r.SectorIds.Contains(s.Id)))];
    }

    /// <summary>
    /// O que salvar do cartão: o nome, quando limpo ele difere do atual; os setores com as vias,
    /// quando os setores mudaram ou as vias foram mexidas (a loja só aceita as vias junto com os
    /// setores). Null quando nada mudou.
    /// </summary>
    public static KitchenPrinterUpdateInput? Change(StorePrinterRow row, StorePrinterDraft draft, int copies, bool copiesChanged)
    {
        ArgumentNullException.ThrowIfNull(row);
        ArgumentNullException.ThrowIfNull(draft);
        var name = Clean(draft.Name);
        var renamed = name != row.Name;
        var sectors = copiesChanged || !draft.SectorIds.ToHashSet(StringComparer.Ordinal).SetEquals(row.SectorIds);
        if (!renamed && !sectors) return null;
        return new KitchenPrinterUpdateInput(renamed ? name : null,
            sectors ? draft.SectorIds : null,
            sectors ? Math.Clamp(copies, 1, 5) : null);
    }

    /// <summary>O nome como a loja o guarda: sem espaço nas pontas e com os espaços seguidos num só.</summary>
    public static string Clean(string? name) => Input.Collapse(name ?? "");

    /// <summary>Por que a loja recusaria esse nome (a regra de nome de impressora do computador
    /// central), ou null quando ele serve.</summary>
    internal static string? NameError(string? name)
    {
        var clean = Clean(name);
        if (clean.Length == 0) return "Digite o nome da impressora.";
        if (clean.Length > 60) return "Use no máximo 60 letras no nome.";
        return HubTablesEngine.SafeName().IsMatch(clean) ? null : "O nome não pode ter < nem >.";
    }
}
