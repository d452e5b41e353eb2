using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Belbeza.Core.Printing;

namespace Belbeza.Core.Kitchen.Network;

/// <summary>Registo das impressoras de rede deste local, guardado em disco com chaves <c>net:</c>.</summary>
public sealed partial class NetPrinterRegistry : IDisposable
{
	public static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(30);
	public static readonly TimeSpan ProbeTimeout = TimeSpan.FromMilliseconds(1500);

	private readonly INetPrinterStore _store;
	private readonly INetPrinterTransport _transport;
	private readonly IArpLookup _arp;
	private readonly Func<IReadOnlyList<IPAddress>> _rescanHosts;
	private readonly Func<DateTimeOffset> _now;
	private readonly object _lock = new();
	private readonly SemaphoreSlim _resolving = new (1, 1);
	private List<NetPrinterEntry> _list;
	private DateTimeOffset _lastRescan = DateTimeOffset.MinValue;

	public NetPrinterRegistry(
		INetPrinterStore store,
		INetPrinterTransport? transport = null,
		IArpLookup? arp = null,
		Func<IReadOnlyList<IPAddress>>? rescanHosts = null,
		Func<DateTimeOffset>? now = null,
		TimeSpan? rescanEvery = null)
	{
		_store = store ?? throw new ArgumentNullException(nameof(store));
		_transport = transport ?? TcpNetPrinterTransport.Instance;
		_arp = arp ?? ArpTable.Windows;
		_rescanHosts = rescanHosts ?? (() => NetPrinterAddress.ScanHosts(NetPrinterAddress.LocalInterfaces(), 24));
		_now = now ?? (() => DateTimeOffset.UtcNow);
		RescanEvery = rescanEvery ?? TimeSpan.FromMinutes(5);
		_list = Load(store.Load());
	}

	public TimeSpan RescanEvery { get; }

	public void Dispose() => _resolving.Dispose();

	/// <summary>Disparado quando a lista muda de forma significativa.</summary>
	public event EventHandler? Changed;

	// --- Persistência ---

	static List<NetPrinterEntry> Load(string? json)
	{
		if (string.IsNullOrWhiteSpace(json)) return new List<NetPrinterEntry>();
		try
		{
			// A JSON null literal deserializes to null and becomes an empty list; malformed JSON
			// is also treated as an empty registry, and the next save overwrites the file.
			var list = JsonSerializer.Deserialize<List<NetPrinterEntry>>(json, NetPrinterJson.Default.ListNetPrinterEntry) ?? new();
			// Só entradas net: com host IP válido.
			return list.Where(e => e.LocalKey.StartsWith("net:", StringComparison.Ordinal)
				&& IPAddress.TryParse(e.Host, out _)).ToList();
		}
		catch (JsonException) { return new List<NetPrinterEntry>(); }
	}

	public IReadOnlyList<NetPrinterEntry> List()
	{
		lock (_lock) return _list.Where(e => !e.Dismissed).OrderBy(e => e.Name, StringComparer.CurrentCulture).ThenBy(e => e.LocalKey, StringComparer.Ordinal).ToList();
	}

	public NetPrinterEntry? Find(string? key)
	{
		if (key is null) return null;
		lock (_lock) return _list.FirstOrDefault(e => e.LocalKey == key && !e.Dismissed);
	}

	/// <summary>Indica se o operador removeu a impressora com essa chave.</summary>
	public bool IsDismissed(string key)
	{
		lock (_lock) return _list.Any(e => e.LocalKey == key && e.Dismissed);
	}

	/// <summary>Nome sugerido quando só se ouviu da impressora na rede: modelo, se reconhecido, e o endereço.</summary>
	public static string DefaultName(NetPrinterFound found)
	{
		var model = PrinterModels.Match(description: found.Description)?.DisplayName;
		return !string.IsNullOrEmpty(model)
			? $"{model} {found.Endpoint.Address}"
			: $"Impressora {found.Endpoint.Address}";
	}

	/// <summary>
	/// O que o descobridor ouviu na rede ganha lugar na lista das de rede, com modelo e endereço. O nome que a impressora diz de si vai guardado em <c>Hostname</c>.
	/// O que já está na lista só tem endereço e estado atualizados; achado novo entra no fim.
	/// </summary>
	public IReadOnlyList<NetPrinterEntry> Discover(IEnumerable<NetPrinterFound> found, IReadOnlyDictionary<string, string>? hostnames = null)
	{
		ArgumentNullException.ThrowIfNull(found);
		var now = _now();
		var added = new List<NetPrinterEntry>();
		Save(list =>
		{
			var anyChanged = false;
			foreach (var f in found)
			{
				// Impressora de escritório e endereço fora da rede local ficam de fora.
				if (f.Office || !(NetPrinterAddress.IsPrivate(f.Endpoint.Address) || IPAddress.IsLoopback(f.Endpoint.Address))) continue;
				var key = f.Key;
				// Nome que a própria impressora deu de si, limpo de caracteres de controle.
				var hostname = hostnames != null && hostnames.TryGetValue(f.Endpoint.Address.ToString(), out var hn)
					? Clean(hn, 120) : null;
				// Lookup includes dismissed entries on purpose, so a key the operator removed is
				// skipped rather than added again.
				var i = list.FindIndex(e => e.LocalKey == key);
				if (i >= 0)
				{
					var e = list[i];
					if (e.Dismissed) continue;
					var next = e with
					{
						// Impressora troca de endereço por DHCP, a chave não.
						Host = f.Endpoint.Address.ToString(), Port = f.Endpoint.Port,
						Online = true, LastSeenAt = now, LastProbeAt = now, LastError = null,
						Hostname = hostname ?? e.Hostname,
					};
					// Record equality decides whether anything changed; since timestamps are
					// always refreshed here, a seen printer normally counts as changed.
					if (next != e) { list[i] = next; anyChanged = true; }
					continue;
				}
				var entry = new NetPrinterEntry
				{
					LocalKey = key,
					Name = Clean(DefaultName(f), 60) ?? "Impressora",
					Mac = NetPrinterAddress.NormalizeMac(f.Mac),
					Host = f.Endpoint.Address.ToString(), Port = f.Endpoint.Port,
					ModelId = PrinterModels.Match(description: f.Description)?.Id,
					AddedAt = now, Online = true, LastSeenAt = now, LastProbeAt = now,
					Hostname = hostname,
					// Origem, não histórico.
					Discovered = true,
				};
				list.Add(entry);
				added.Add(entry);
				anyChanged = true;
			}
			return anyChanged;
		});
		// Returns only the newly added entries, not those whose address was updated.
		return added;
	}

	/// <summary>
	/// Limpa um nome vindo de fora: caracteres de controle e os sinais &lt; e &gt; viram espaço, espaços repetidos colapsam e o resultado cabe em <paramref name="max"/> caracteres. Vazio vira null.
	/// </summary>
	private static string? Clean(string? text, int max)
	{
		var value = new string((text ?? "")
			.Select(c => char.IsControl(c) || c is '<' or '>' ? ' ' : c)
			.ToArray()).Trim();
		while (value.Contains("  ", StringComparison.Ordinal)) value = value.Replace("  ", " ", StringComparison.Ordinal);
		if (value.Length == 0) return null;
		// Trims after cutting, so a name cut at a space does not end with one.
		return value.Length <= max ? value : value[..max].TrimEnd();
	}

	void Save(Func<List<NetPrinterEntry>, bool> change, Func<bool>? notify = null)
	{
		bool persisted;
		lock (_lock)
		{
			// O acesso ao disco fica dentro do lock: descoberta e sondagem concorrem aqui.
			var next = _list.ToList();
			persisted = change(next);
			if (persisted)
			{
				_list = next;
				_store.Save(JsonSerializer.Serialize(_list, NetPrinterJson.Default.ListNetPrinterEntry));
			}
		}
		// Changed fires outside the lock, only after a real save, and only when notify (if given)
		// says the change matters; handlers can call back into the registry without deadlocking on
		// _lock.
		if (persisted && (notify?.Invoke() ?? true)) Changed?.Invoke(this, EventArgs.Empty);
	}

	void Update(string key, Func<NetPrinterEntry, NetPrinterEntry> f)
	{
		var significant = true;
		Save(list =>
		{
			var i = list.FindIndex(e => e.LocalKey == key && !e.Dismissed);
			if (i < 0) return false;
			var next = f(list[i]);
			// An unchanged entry saves nothing and raises no event; the assignment returns false
			// to Save as well as clearing the flag.
			if (next == list[i]) return significant = false;
			// Timestamps não contam: o ciclo de sondagem roda o tempo todo e, contando-os, giraria o hash do painel sem mexer no conteúdo.
			significant = next != list[i] with { LastProbeAt = next.LastProbeAt, LastSeenAt = next.LastSeenAt };
			list[i] = next;
			return true;
		}, () => significant);
	}

	// --- CRUD ---

	/// <summary>UPSERT pela chave: a mesma impressora achada de novo atualiza a mesma impressora, nunca duplica.</summary>
	public NetPrinterEntry Upsert(string name, string? mac, IPEndPoint endpoint, string? modelId = null, int paperMm = 80, bool? online = null)
	{
		ArgumentNullException.ThrowIfNull(endpoint);
		// Loopback também entra: a impressora pode morar no próprio localhost.
		if (!NetPrinterAddress.IsPrivate(endpoint.Address) && !IPAddress.IsLoopback(endpoint.Address))
			throw new ArgumentException("Endereço fora da rede local.", nameof(endpoint));
		var key = NetPrinterAddress.Key(mac, endpoint.Address, endpoint.Port);
		// Same character filtering as Clean, but repeated spaces are not collapsed and an empty
		// name falls back to the address instead of null.
		var clean = new string((name ?? "").Select(c => char.IsControl(c) || c is '<' or '>' ? ' ' : c).ToArray()).Trim();
		if (clean.Length == 0) clean = $"Impressora {endpoint.Address}";
		if (clean.Length > 60) clean = clean[..60];
		var now = _now();
		NetPrinterEntry? result = null;
		Save(list =>
		{
			var i = list.FindIndex(e => e.LocalKey == key);
			var old = i >= 0 ? list[i] : null;
			var entry = new NetPrinterEntry
			{
				LocalKey = key, Name = clean, Mac = NetPrinterAddress.NormalizeMac(mac),
				Host = endpoint.Address.ToString(), Port = endpoint.Port,
				ModelId = modelId ?? old?.ModelId,
				PaperMm = paperMm == 58 ? 58 : 80,
				FallbackKey = old?.FallbackKey,
				AddedAt = old?.AddedAt ?? now,
				Online = online ?? old?.Online,
				LastSeenAt = online == true ? now : old?.LastSeenAt,
				LastProbeAt = online == null ? old?.LastProbeAt : now,
				LastError = online == false ? old?.LastError : null,
				// O nome que a impressora deu de si é preservado ao recadastrar.
				Hostname = old?.Hostname,
			};
			result = entry;
			// Re-saving identical data writes nothing and fires no event, but result still holds
			// the entry for the caller.
			if (old == entry) return false;
			if (i >= 0) list[i] = entry; else list.Add(entry);
			return true;
		});
		return result!;
	}

	public bool Remove(string key)
	{
		var removed = false;
		Save(list =>
		{
			var i = list.FindIndex(e => e.LocalKey == key && !e.Dismissed);
			if (i >= 0)
			{
				var gone = list[i];
				// Lápide, não remoção: uma nova descoberta devolveria a linha e a impressora voltaria sozinha.
				list[i] = gone with { Dismissed = true, Online = null, FallbackKey = null, LastError = null, Discovered = false };
				removed = true;
			}
			// Any printer that fell back to the removed key loses its fallback, even when the key
			// itself was already dismissed, so removed is true in that case too.
			for (var j = 0; j < list.Count; j++)
				if (list[j].FallbackKey == key)
				{
					list[j] = list[j] with { FallbackKey = null };
					removed = true;
				}
			return removed;
		});
		return removed;
	}

	public void SetFallback(string key, string? fallbackKey)
	{
		// A printer cannot be its own fallback, and an unknown or dismissed fallback key is stored
		// as null rather than rejected.
		if (fallbackKey == key || (fallbackKey != null && Find(fallbackKey) is null)) fallbackKey = null;
		Update(key, e => e with { FallbackKey = fallbackKey });
	}

	// --- Sondagem e resolução ---

	/// <summary>
	/// Confere as impressoras uma a uma.
	/// Falha de rede é falso, nunca exceção: vira <c>Online=false</c> e o fallback cobre.
	/// </summary>
	public async Task ProbeAsync(CancellationToken ct = default)
	{
		// Iterates a snapshot from List(), so entries added or dismissed during the await are not
		// probed in this pass, and Mark on a dismissed key does nothing.
		foreach (var e in List())
		{
			ct.ThrowIfCancellationRequested();
			// DHCP pode ter mudado o endereço: com MAC conhecido, tenta reencontrá-la.
			var ok = await _transport.IsOpenAsync(e.Endpoint, ProbeTimeout, ct).ConfigureAwait(false);
			// ResolveAsync updates Host and Online itself when it succeeds; Mark then records the
			// same key as online with fresh timestamps.
			if (!ok && e.Mac != null) ok = await ResolveAsync(e.LocalKey, ct).ConfigureAwait(false);
			Mark(e.LocalKey, ok, ok ? null : "Sem resposta na rede");
		}
	}

	/// <summary>
	/// Manda os bytes para a impressora com essa chave. Devolve null quando ela recebeu tudo, senão
	/// o motivo em texto; a falha de rede marca a impressora fora do ar, nunca vira exceção.
	/// </summary>
	public async Task<string?> SendAsync(string localKey, byte[] data, CancellationToken ct = default)
	{
		if (Find(localKey) is not { } entry) return "Impressora não encontrada.";
		try
		{
			await _transport.SendAsync(entry.Endpoint, data, ct).ConfigureAwait(false);
		}
		catch (Exception e) when (e is System.Net.Sockets.SocketException or IOException
			|| (e is OperationCanceledException && !ct.IsCancellationRequested))
		{
			Mark(localKey, false, "Não recebeu o pedido");
			return $"A impressora \"{entry.Name}\" ({entry.Address}) não recebeu o pedido: {e.Message}";
		}
		Mark(localKey, true, null);
		return null;
	}

	void Mark(string key, bool ok, string? error)
	{
		var now = _now();
		Update(key, e => e with
		{
			Online = ok, LastProbeAt = now, LastSeenAt = ok ? now : e.LastSeenAt,
			LastError = ok ? null : error ?? e.LastError,
		});
	}

	/// <summary>
	/// Procura a impressora pelo MAC na tabela ARP; se achar noutro endereço que responda, o endereço no disco é atualizado.
	/// Sem resposta, varre a rede local, no máximo uma vez por <see cref="RescanEvery"/> e uma resolução por vez, e consulta a tabela ARP de novo.
	/// </summary>
	public async Task<bool> ResolveAsync(string key, CancellationToken ct = default)
	{
		// Only entries with a known MAC can be found again through ARP; the MAC read here is kept
		// for the whole resolution.
		if (Find(key) is not { Mac: { } mac }) return false;
		await _resolving.WaitAsync(ct).ConfigureAwait(false);
		try
		{
			// Enquanto esperava, outra resolução pode ter mexido na entrada.
			if (Find(key) is not { } entry) return false;
			if (await TryArpAsync(entry, mac, ct).ConfigureAwait(false)) return true;
			var now = _now();
			// Rescans are rate-limited across all keys: with the default five minutes, a rescan at
			// 10:00 blocks any other until 10:05, and the timestamp is set before scanning so a
			// failed or cancelled scan still counts.
			if (now - _lastRescan < RescanEvery) return false;
			_lastRescan = now;
			var targets = _rescanHosts().Select(h => new IPEndPoint(h, entry.Port)).ToList();
			if (targets.Count == 0) return false;
			// The scan is run to fill the ARP table; its results are not used directly, only the
			// ARP lookup that follows.
			await NetPrinterScanner.ScanAsync(targets, _transport, _arp, new NetScanOptions(48, 350, 150, false, 800), null, null, ct).ConfigureAwait(false);
			return await TryArpAsync(entry, mac, ct).ConfigureAwait(false);
		}
		finally
		{
			_resolving.Release();
		}
	}

	async Task<bool> TryArpAsync(NetPrinterEntry entry, string mac, CancellationToken ct)
	{
		// The current host is skipped because it already failed to answer in ProbeAsync.
		foreach (var ip in ArpTable.IpsOf(_arp, mac).Where(ip => ip.ToString() != entry.Host))
		{
			var endpoint = new IPEndPoint(ip, entry.Port);
			if (!await _transport.IsOpenAsync(endpoint, ProbeTimeout, ct).ConfigureAwait(false)) continue;
			var now = _now();
			Update(entry.LocalKey, e => e with { Host = ip.ToString(), Online = true, LastSeenAt = now, LastProbeAt = now, LastError = null });
			return true;
		}
		return false;
	}
}

/// <summary>Impressão nas impressoras de rede cadastradas neste local.</summary>
public sealed class NetPrinterSink(NetPrinterRegistry registry, Func<DateTimeOffset>? now = null) : IKitchenPrinterSink
{
	public bool Handles(string localKey) => registry.Find(localKey) is not null;

	public async Task<string?> PrintAsync(KitchenPrintJob job, CancellationToken ct = default)
	{
		ArgumentNullException.ThrowIfNull(job);
		if (registry.Find(job.LocalKey) is not { } entry)
			return $"A impressora \"{job.Payload.Printer.Name}\" não está cadastrada no computador central.";
		var at = now?.Invoke() ?? DateTimeOffset.UtcNow;
		// O ticket é montado com o modelo da impressora cadastrada neste nó.
		var error = await registry.SendAsync(entry.LocalKey, KitchenTicket.Build(job.Payload, entry.Model, job.Copies, at), ct).ConfigureAwait(false);
		// The primary's error is returned when there is no usable fallback, and also when the
		// fallback fails too, so the caller sees why the intended printer failed.
		if (error == null || entry.FallbackKey is null || registry.Find(entry.FallbackKey) is not { } fallback) return error;
		// No fallback o ticket é refeito na largura do papel dessa impressora.
		var narrow = job.Payload with { Printer = job.Payload.Printer with { PaperMm = fallback.PaperMm } };
		return await registry.SendAsync(fallback.LocalKey, KitchenTicket.Build(narrow, fallback.Model, job.Copies, at), ct).ConfigureAwait(false) == null ? null : error;
	}

	/// <summary>Imprime um ticket de teste na impressora com essa <c>localKey</c>.</summary>
	public Task<string?> TestAsync(string localKey, string? sectorName, CancellationToken ct = default)
	{
		if (registry.Find(localKey) is not { } entry) return Task.FromResult<string?>("Impressora não encontrada.");
		var at = now?.Invoke() ?? DateTimeOffset.UtcNow;
		var payload = KitchenTicketPayload.Test(sectorName, entry.Name, entry.PaperMm, "Impressora de rede " + entry.Address + " pronta para o setor.", at);
		return registry.SendAsync(localKey, KitchenTicket.Build(payload, entry.Model, 1, at), ct);
	}
}
