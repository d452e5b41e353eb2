using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Belbeza.Core.Hub;

/// <summary>Mapa id → linha duma tabela + as regras mínimas que o motor precisa: chave, JSON wire, clear e
/// carga.</summary>
internal sealed class RowTable<T>(string name, Func<T, string> key, JsonTypeInfo<T> info) : IRowTable where T : class
{
    public string Name { get; } = name;
    private readonly Func<T, string> _key = key;
    public Dictionary<string, T> Rows { get; } = new(StringComparer.Ordinal);
    public T? this[string id] => Rows.GetValueOrDefault(id);

    public void Clear() => Rows.Clear();
    public void Load(string id, string json)
    {
        var row = System.Text.Json.JsonSerializer.Deserialize(json, info)
            ?? throw new JsonException("linha vazia");
        Rows[id] = row;
    }
    /// <summary>Hidratação hot path: desserializa a linha DIRETO do JsonElement
    /// e guarda-a na Rows pela sua chave, que devolve.</summary>
    public string LoadElement(JsonElement row)
    {
        var obj = System.Text.Json.JsonSerializer.Deserialize(row, info)
            ?? throw new JsonException("linha vazia");
        // The id comes from the row's own key, unlike Load, which trusts the id stored beside the
        // JSON.
        var id = _key(obj);
        Rows[id] = obj;
        return id;
    }
    public string Key(T row) => _key(row);
    public string? Json(string id) => Rows.TryGetValue(id, out var row)
        ? System.Text.Json.JsonSerializer.Serialize(row, info) : null;
    public IEnumerable<(string Id, string Json)> All() => Rows.Select(r => (r.Key, System.Text.Json.JsonSerializer.Serialize(r.Value, info)));
    /// <summary>Percorre linhas vivas (sem serializar)</summary>
    public IEnumerable<T> Values => Rows.Values;
}

/// <summary>Base dos módulos de estado cloud: as tabelas de linhas do módulo, as versões e um
/// conjunto dirty para persistir só o que mexeu. Subclasse (<see cref="ModuleState"/> para mesas/comanda) declara as tabelas.</summary>
internal abstract class RowStore(string module)
{
    /// <summary>Chave da linha única das tabelas de um só registo (settings/counters).</summary>
    public const string Single = "1";
    public string Module { get; } = module;
    /// <summary>As tabelas do módulo, declaradas pela subclasse.</summary>
    public IReadOnlyList<IRowTable> Tables { get; protected init; } = [];
    /// <summary>O que mudou desde a última persistência <c>(tabela, id)</c>. Conjunto único: a mesma linha escrita N vezes
    /// antes da persistência dá UM registo.</summary>
    public HashSet<(string Table, string Id)> Dirty { get; } = [];
    public bool Loaded { get; set; }
    /// <summary>Versão do módulo.</summary>
    public long Version { get; set; }
    /// <summary>A última versão CONFIRMADA pela nuvem.</summary>
    public long CloudVersion { get; set; }

    public void Touch<T>(RowTable<T> table, T row) where T : class
    {
        // Re-touching a row with the same key replaces it and keeps a single Dirty entry; a row
        // whose key changed leaves the old id in Rows.
        var id = table.Key(row);
        table.Rows[id] = row;
        Dirty.Add((table.Name, id));
    }
    public void Remove<T>(RowTable<T> table, string id) where T : class
    {
        // Removing an absent id marks nothing dirty, so repeated removals are harmless.
        if (table.Rows.Remove(id)) Dirty.Add((table.Name, id));   // dirty sem linha ⇒ a persistência apaga-a
    }

    public virtual void Clear()
    {
        foreach (var t in Tables) t.Clear();
        Dirty.Clear();
        Loaded = false;
    }

    /// <summary>Carga do módulo a partir da BD: linhas por tabela + estado (<c>version</c>,
    /// <c>cloud_version</c>).</summary>
    public void LoadFrom(HubDb db, Action<Exception>? bad = null)
    {
        // Clear also empties Dirty and resets Loaded, so unsaved changes are dropped before
        // reloading.
        Clear();
        var byName = Tables.ToDictionary(t => t.Name, StringComparer.Ordinal);
        foreach (var (table, key, json) in db.TablesRows(Module))
        {
            // Rows for tables this module does not declare are ignored rather than failing the
            // load.
            if (!byName.TryGetValue(table, out var t)) continue;
            try { t.Load(key, json); }
            // Linha corrompida: pula (carregar o resto é melhor que derrubar o hub).
            catch (Exception ex) when (ex is JsonException or InvalidOperationException or NotSupportedException or FormatException)
            { bad?.Invoke(ex); }
        }
        // Loaded becomes true only when a state record exists; rows may be loaded while Loaded
        // stays false.
        if (db.TablesState(Module) is (var version, var cloudVersion, _))
        { Version = version; CloudVersion = cloudVersion; Loaded = true; }
    }

    /// <summary>Extrai as mudanças pendentes (dirty) serializadas para persistir e limpa o conjunto; uma linha
    /// removida vem com JSON nulo.</summary>
    public List<(string Table, string Id, string Json)> TakeChanges()
    {
        // A Dirty entry whose table name is not in Tables would throw KeyNotFoundException here.
        var byName = Tables.ToDictionary(t => t.Name, StringComparer.Ordinal);
        // Json returns null for an id no longer in Rows, which is how a removed row reaches
        // persistence; the null-forgiving operator hides that the Json element can be null.
        var changes = Dirty.Select(d => (d.Table, d.Id, Json: byName[d.Table].Json(d.Id)!)).ToList();
        // Cleared only after the list is built, so if serialization throws the pending set
        // survives for a retry.
        Dirty.Clear();
        return changes;
    }

    /// <summary>Todas as linhas do universo (hydrate/backup): <c>(tabela, id, json)</c>.</summary>
    public IEnumerable<(string Table, string Id, string Json)> AllRows() =>
        Tables.SelectMany(t => t.All().Select(r => (t.Name, r.Id, r.Json)));
}

/// <summary>Estado — mesas/comanda: as tabelas tipadas do módulo.</summary>
internal sealed class ModuleState : RowStore
{
    public RowTable<SettingsRow> Settings { get; } = new("settings", _ => Single, HubRowsJson.Default.SettingsRow);
    public RowTable<CountersRow> Counters { get; } = new("counters", _ => Single, HubRowsJson.Default.CountersRow);
    public RowTable<AreaRow> Areas { get; } = new("areas", r => r.Id, HubRowsJson.Default.AreaRow);
    public RowTable<StationRow> Stations { get; } = new("stations", r => r.Id, HubRowsJson.Default.StationRow);
    /// <summary>
    /// Composite keys join fields with "|"; a field containing "|" could make two rows share one
    /// key.
    /// </summary>
    public RowTable<StationRouteRow> Routes { get; } = new("stationRoutes", r => r.TargetKind + "|" + r.TargetId, HubRowsJson.Default.StationRouteRow);
    public RowTable<AccountRow> Accounts { get; } = new("accounts", r => r.Id, HubRowsJson.Default.AccountRow);
    public RowTable<ItemRow> Items { get; } = new("items", r => r.Id, HubRowsJson.Default.ItemRow);
    public RowTable<ItemEventRow> Events { get; } = new("itemEvents", r => r.Id, HubRowsJson.Default.ItemEventRow);
    public RowTable<DepositRow> Deposits { get; } = new("deposits", r => r.Id, HubRowsJson.Default.DepositRow);
    public RowTable<AllocationRow> Allocations { get; } = new("allocations", r => r.OrderId + "|" + r.ItemId, HubRowsJson.Default.AllocationRow);
    public RowTable<OrderRow> Orders { get; } = new("orders", r => r.Id, HubRowsJson.Default.OrderRow);
    /// <summary>
    /// Invariant culture keeps the line number's text the same on every machine, so the key is
    /// stable.
    /// </summary>
    public RowTable<PaymentRow> Payments { get; } = new("payments", r => r.OrderId + "|" + r.Line.ToString(CultureInfo.InvariantCulture), HubRowsJson.Default.PaymentRow);
    public RowTable<TicketRow> Tickets { get; } = new("tickets", r => r.Id, HubRowsJson.Default.TicketRow);
    public RowTable<LinkedTableRow> LinkedTables { get; } = new("linkedTables", r => r.Id, HubRowsJson.Default.LinkedTableRow);
    public RowTable<ComandeiraRow> Comandeira { get; } = new("comandeira", _ => Single, HubRowsJson.Default.ComandeiraRow);
    public RowTable<ComandeiraTicketRow> ComandeiraTickets { get; } = new("comandeiraTickets", r => r.Id, HubRowsJson.Default.ComandeiraTicketRow);

    /// <summary>
    /// Order of this list sets the order of AllRows output and of clearing.
    /// </summary>
    public ModuleState(string module) : base(module) => Tables =
    [
        Settings, Counters, Areas, Stations, Routes, Accounts, Items, Events, Deposits, Allocations,
        Orders, Payments, Tickets, LinkedTables, Comandeira, ComandeiraTickets,
    ];

    /// <summary>É o módulo mesas/comanda?</summary>
    public bool IsTabs => Module == "tabs";
    /// <summary>A policy do módulo: "tabs"→"tabs_v5", "comandeira_cloud"→"comandeira_cloud_v5".</summary>
    public string Policy(string suffix) => Module + "_" + suffix;

    // ── acesso tipado às linhas únicas ──

    public SettingsRow SettingsRow => Settings[Single]!;
    /// <summary>
    /// Lazily creates and stores an empty counters row when none was loaded; this write skips
    /// Dirty, so it is not persisted until something touches it.
    /// </summary>
    public CountersRow CountersRow => Counters[Single] ?? (Counters.Rows[Single] = new CountersRow());

    /// <summary>Carga unificada: cada chave do snapshot tem que casar com uma tabela; os envelopes antigos
    /// (<c>account</c>/<c>rota</c> com um só registo) entram como um registo só.
    /// Objeto único em vez de array de um só elemento.</summary>
    public void LoadSnapshot(JsonElement root, Action<Exception>? bad = null)
    {
        // Read before Clear so a snapshot without a numeric version throws and leaves the current
        // state intact.
        var version = root.GetProperty("version").GetInt64();
        Clear();
        var byName = Tables.ToDictionary(t => t.Name, StringComparer.Ordinal);
        foreach (var arr in root.EnumerateObject())
        {
            if (!byName.TryGetValue(arr.Name, out var t)) continue;
            // A single object is treated as a one-row array; any other kind (null, string)
            // contributes no rows.
            List<JsonElement> rows = arr.Value.ValueKind == JsonValueKind.Array ? arr.Value.EnumerateArray().ToList()
                     : arr.Value.ValueKind == JsonValueKind.Object ? [arr.Value] : [];
            // Uma linha que não cabe no tipo (campo fora do enum, JSON mal formado) é PULADA.
            foreach (var row in rows)
                try { t.LoadElement(row); }
                catch (Exception ex) when (ex is JsonException or InvalidOperationException or NotSupportedException or FormatException)
                { bad?.Invoke(ex); }
        }
        // Example: local version 10 and snapshot version 7 gives 11; snapshot 15 gives 15. The
        // local version always moves forward.
        Version = Math.Max(version, Version + 1);   // nunca volta atrás
        // CloudVersion takes the snapshot value as is, so it can be lower than Version afterwards.
        CloudVersion = version;
        Loaded = true;
    }
}
