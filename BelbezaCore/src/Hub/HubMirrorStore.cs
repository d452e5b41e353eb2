using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>Snapshot por modulo no cliente: sem nuvem, serve o que ja tinha puxado.</summary>
public sealed class HubMirrorStore
{
	/// <summary>"tables" e "tabs".</summary>
	public static readonly string[] Modules = ["tables", "tabs"];

	/// <summary>
	/// Top-level keys that are not table data; every other key of the snapshot is stored as a
	/// table.
	/// </summary>
	private static readonly HashSet<string> Header = ["module", "version", "generatedAt"];

	public HubMirrorStore(HubDb db, IHubCloud cloud, Func<DateTimeOffset>? now = null)
	{
		_db = db;
		_cloud = cloud;
		_now = now;
	}

	/// <summary>Engine local. Sem engine, o espelho ainda enche.</summary>
	public HubTablesEngine? Engine { get; set; }

	/// <summary>Se o cloud oferece changes do modulo; null enquanto nao se sabe.</summary>
	public bool? ChangesAvailable { get; private set; }

	/// <summary>Puxa o snapshot inteiro do modulo e troca o espelho. False = modulo inativo, espelho limpo.</summary>
	public async Task<bool> RefreshAsync(string module, CancellationToken ct = default)
	{
		// Only the names in Modules are mirrored; anything else is a caller error.
		if (!Modules.Contains(module))
		{
			throw new ArgumentOutOfRangeException(nameof(module));
		}
		string raw;
		try
		{
			raw = await _cloud.TablesSnapshotAsync(module, ct).ConfigureAwait(false);
		}
		catch (Belbeza.Core.Api.ApiException e) when (e.Code == "module_inactive")
		{
			// Modulo inativo: tira do espelho e do engine.
			_db.ClearMirror(module);
			Engine?.ClearModule(module);
			return false;
		}
		using var doc = JsonDocument.Parse(raw);
		var root = doc.RootElement;
		// Checked before the mirror is touched, so a bad reply throws and leaves the old snapshot
		// in place.
		if (root.ValueKind != JsonValueKind.Object
			|| !root.TryGetProperty("version", out var ver) || !ver.TryGetInt64(out var v)
			|| !root.TryGetProperty("module", out var mod) || mod.GetString() != module)
		{
			throw new Api.ApiException("invalid_response", "Resposta inesperada do servidor.", 0);
		}
		var generatedAt = root.TryGetProperty("generatedAt", out var genAt) && genAt.ValueKind == JsonValueKind.String
			? genAt.GetString()! : "";
		var tables = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (var p in root.EnumerateObject())
		{
			if (!Header.Contains(p.Name))
			{
				// Each table is kept as raw JSON text, parsed again only when read.
				tables[p.Name] = p.Value.GetRawText();
			}
		}
		// The mirror is replaced before the engine is fed; if ApplySnapshot throws, the mirror
		// already holds the new version.
		_db.ReplaceMirror(module, v, generatedAt, tables, (_now?.Invoke() ?? DateTimeOffset.UtcNow).ToUnixTimeMilliseconds());
		Engine?.ApplySnapshot(module, raw);
		return true;
	}

	/// <summary>Se a cozinha esta disponivel no cloud; null enquanto nao se sabe.</summary>
	public bool? KitchenAvailable { get; private set; }

	/// <summary>Pergunta ao cloud o que mudou no modulo desde a versao do engine; havendo
	/// mudanca, troca o snapshot inteiro. False = nada mudou, ou o cloud nao envia mudancas.</summary>
	public async Task<bool> PollChangesAsync(string module, CancellationToken ct = default)
	{
		if (Engine is not { } engine || ChangesAvailable == false || !engine.IsLoaded(module))
		{
			return false;
		}
		string raw;
		try
		{
			raw = await _cloud.TablesChangesAsync(module, engine.CloudVersion(module), ct).ConfigureAwait(false);
		}
		catch (Belbeza.Core.Api.ApiException e) when (e.Code == "not_available")
		{
			ChangesAvailable = false;
			return false;
		}
		ChangesAvailable = true;
		using var doc = JsonDocument.Parse(raw);
		var root = doc.RootElement;
		var changed = root.ValueKind == JsonValueKind.Object
			&& (root.TryGetProperty("resync", out var resync) && resync.ValueKind == JsonValueKind.True
				|| root.TryGetProperty("version", out var ver) && ver.TryGetInt64(out var v) && v > engine.CloudVersion(module));
		return changed && await RefreshAsync(module, ct).ConfigureAwait(false);
	}

	/// <summary>Puxa a fila da cozinha desde a versao do engine (desde 0 quando o cloud pede
	/// resync) e depois manda os acks pendentes. True = chegou dado da cozinha.</summary>
	public async Task<bool> PollKitchenAsync(CancellationToken ct = default)
	{
		if (Engine is not { } engine || KitchenAvailable == false)
		{
			return false;
		}
		string raw;
		try
		{
			raw = await _cloud.KitchenChangesAsync(engine.KitchenCloudVersion, ct).ConfigureAwait(false);
			if (engine.KitchenLoaded && IsResync(raw))
			{
				raw = await _cloud.KitchenChangesAsync(0, ct).ConfigureAwait(false);
			}
		}
		catch (Belbeza.Core.Api.ApiException e) when (e.Code == "not_available")
		{
			KitchenAvailable = false;
			return false;
		}
		KitchenAvailable = true;
		var any = engine.ApplyKitchenChanges(raw);
		await SendKitchenAcksAsync(ct).ConfigureAwait(false);
		return any;

		static bool IsResync(string json)
		{
			using var doc = JsonDocument.Parse(json);
			return doc.RootElement.ValueKind == JsonValueKind.Object
				&& doc.RootElement.TryGetProperty("resync", out var r) && r.ValueKind == JsonValueKind.True;
		}
	}

	/// <summary>Manda os acks pendentes da cozinha. Saem da fila os entregues e os que
	/// dao 404 mais de 24h depois de criados; 404 recente e 409 ficam para a proxima.</summary>
	public async Task<int> SendKitchenAcksAsync(CancellationToken ct = default)
	{
		var engine = Engine;
		if (engine == null)
		{
			return 0;
		}
		var done = new List<string>();
		// Read once, so every ack in this pass is aged against the same instant.
		var at = Clock();
		try
		{
			foreach (var (id, createdAt) in engine.KitchenAcksDue())
			{
				try
				{
					await _cloud.KitchenAckAsync(id, ct).ConfigureAwait(false);
					done.Add(id);
				}
				catch (Api.ApiException e) when (e.Status == 404 && at - createdAt > TimeSpan.FromHours(24))
				{
					done.Add(id);
				}
				catch (Api.ApiException e) when (e.Status is 404 or 409)
				{
				}
			}
		}
		finally
		{
			// Runs even when the loop throws, so acks already delivered are not sent again.
			if (done.Count > 0)
			{
				engine.KitchenAcksDone(done);
			}
		}
		return done.Count;
	}

	private DateTimeOffset Clock() => _now?.Invoke() ?? DateTimeOffset.UtcNow;

	/// <summary>Versão em cache, null se nunca houve snapshot.</summary>
	public long? Version(string module) => _db.MirrorState(module)?.Item1;

	/// <summary>Tabela do cache como JSON, dona do chamador (null se ausente).</summary>
	public JsonDocument? Table(string module, string name)
		=> _db.MirrorTable(module, name) is { } json ? JsonDocument.Parse(json) : null;

	public override string ToString() => string.Join(", ", Modules.Select(m => $"{m}={Version(m)?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "-"}"));

	private readonly HubDb _db;
	private readonly IHubCloud _cloud;
	private readonly Func<DateTimeOffset>? _now;
}
