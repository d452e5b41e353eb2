/*
 * Runs the local hub on the central computer, which serves table devices and kiosks on the LAN and
 * keeps them in step with the cloud. StartAsync opens the hub database and builds the roster,
 * logins, mirror, cash, tables engine, network printers and replay sender over it. It then starts
 * a TLS server on the private LAN addresses, a signed beacon and staggered timers that poll the
 * cloud. Requests reach the engine through the server or InProcessRoutes, and each operation the
 * engine appends kicks the sender to push it to the cloud. The heartbeat keeps the shared epoch
 * and clock offset current, while _gate keeps start, rebind and dispose from overlapping.
 */
using System.Net;
using System.Text;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Security;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Hub;

// API local que atende MESAS e quiosques deste computador central.
public sealed partial class HubRuntime : IAsyncDisposable
{
    /// <summary>
    /// Periods of the background timers started in StartAsync. ConfirmTimeout caps how long
    /// ConfirmAsync spends pushing to the cloud before it settles for whatever result the sender
    /// already holds.
    /// </summary>
    public static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(60);
    public static readonly TimeSpan RosterInterval = TimeSpan.FromMinutes(3);
    public static readonly TimeSpan CashInterval = TimeSpan.FromSeconds(30);
    public static readonly TimeSpan MirrorInterval = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan ChangesInterval = TimeSpan.FromSeconds(20);
    public static readonly TimeSpan KitchenInterval = TimeSpan.FromSeconds(3);
    public static readonly TimeSpan ConfirmTimeout = TimeSpan.FromSeconds(6);
    private readonly SecretStore _store;
    private readonly DeviceIdentity _identity;
    private readonly IHubCloud _cloud;
    private readonly IHubCatalog _catalog;
    private readonly string _deviceId;
    private readonly int _port;
    private readonly int _beaconPort;

    /// <summary>
    /// Null until StartAsync opens the database; every store, the engine and the sender share this
    /// one instance.
    /// </summary>
    private HubDb? _db;
    /// <summary>
    /// Epoch from the last heartbeat reply, persisted under meta "epoch". Timer threads write it,
    /// so the engine, the server and the beacon read it only through Interlocked.Read.
    /// </summary>
    private long _epoch;
    private HubCertificate? _cert;
    private HubServer? _server;
    /// <summary>
    /// Addresses the server is actually listening on. It stays empty when no private LAN address
    /// exists, and RebindIfChangedAsync compares it with the machine's current addresses.
    /// </summary>
    private IReadOnlyList<IPAddress> _bound = Array.Empty<IPAddress>();
    private HubBeaconSender? _beacon;
    private System.Threading.Timer? _heartbeat;
    private System.Threading.Timer? _changesTimer;
    /// <summary>
    /// RebindIfChangedAsync takes it as well, so a server swap never overlaps a start or a dispose.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);          // Start/Dispose
    /// <summary>
    /// Cancelled first in DisposeAsync; every timer callback and cloud call passes its token, so
    /// in-flight work stops before teardown.
    /// </summary>
    private readonly CancellationTokenSource _stop = new();
    /// <summary>
    /// Overlap flag, 0 or 1, claimed with Interlocked.Exchange. If a heartbeat runs longer than its
    /// period, the next tick returns at once instead of running alongside it.
    /// </summary>
    private int _beating;

    /// <summary>
    /// Decides whether a newly seen access version is reason enough to refresh the roster.
    /// </summary>
    private readonly AccessWatch _access = new();
    /// <summary>
    /// Last access version recorded, trimmed; null until AccessVersionSeen first runs.
    /// </summary>
    private string? _rosterAccess;
    private System.Threading.Timer? _rosterTimer;
    private System.Threading.Timer? _cashTimer;
    private System.Threading.Timer? _mirrorTimer;
    private System.Threading.Timer? _kitchenTimer;
    private int _cashRefreshing;

    /// <summary>
    /// Overlap flags of the same kind for the change poll, the kitchen poll and the printer probe.
    /// </summary>
    private int _polling;
    private int _kitchenPolling;
    private System.Threading.Timer? _probeTimer;
    private int _probing;
    /// <summary>
    /// Written only by CloudContact after a successful call, in the corrected hub clock.
    /// </summary>
    private long _lastCloudMs;       // 0 = nenhuma chamada à nuvem feita
    private int _cloudOffline;       // 1 = o último chamado falhou por falta de conexão

    public string DataDir { get; }

    /// <summary>
    /// Only stores its arguments; nothing is opened, bound or scheduled until StartAsync.
    /// </summary>
    public HubRuntime(SecretStore store, DeviceIdentity identity, IHubCloud cloud, string dataDir,
        string deviceId, int port = HubConstants.DefaultPort, int beaconPort = HubConstants.DefaultBeaconPort,
        IHubCatalog? catalog = null)
    {
        _store = store;
        _identity = identity;
        _cloud = cloud;
        // Without a catalog, an in-memory one is used.
        _catalog = catalog ?? new MemoryHubCatalog();
        DataDir = dataDir;
        _deviceId = deviceId;
        _port = port;
        _beaconPort = beaconPort;
    }

    /// <summary>
    /// These stay null until StartAsync, which sets each of them once; callers must treat null as
    /// "hub not started".
    /// </summary>
    public HubRosterStore? Roster { get; private set; }
    public HubLoginService? Logins { get; private set; }
    public HubMirrorStore? Mirror { get; private set; }
    public HubCashStore? Cash { get; private set; }
    public HubTablesEngine? Engine { get; private set; }
    /// <summary>
    /// Created eagerly because the server options take it and Status reads it before or without a
    /// server.
    /// </summary>
    public HubPeerTracker Peers { get; } = new();
    public HubReplaySender? Sender { get; private set; }
    // As impressoras de REDE daqui (as que ligam pelo próprio IP).
    public NetPrinterRegistry? NetPrinters { get; private set; }

    // Fila das impressões da MESA, que saem DESTE computador.
    public NetPrinterSink? NetPrinterSink { get; private set; }

    /// <summary>
    /// Null until StartAsync has loaded or created the certificate.
    /// </summary>
    public string? SpkiSha256 => _cert?.SpkiSha256;
    public IReadOnlyList<IPAddress> BoundAddresses => _bound;

    /// <summary>
    /// Raised from timer threads: NotHub when the cloud answers not_hub to a heartbeat or a roster
    /// refresh, Problem with user-facing text, Fault with engine exceptions and large clock
    /// corrections.
    /// </summary>
    public event EventHandler? NotHub;
    public event EventHandler<string>? Problem;
    public event EventHandler<Exception>? Fault;

    /// <summary>
    /// Wall clock plus the offset learned from the heartbeat. If the local clock runs 1.5 s ahead
    /// of the cloud, the offset is -1500 and NowMs subtracts it.
    /// </summary>
    private long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + _identity.ClockOffsetMs;

    public async Task StartAsync(CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            _db = HubDb.Open(Path.Combine(DataDir, "hub.db"), HubDb.KeyFrom(_store));
            // The saved epoch is restored so the engine, beacon and server have one before the
            // first heartbeat; a missing or unparsable value becomes 0.
            _epoch = long.TryParse(_db.Meta("epoch"), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out long saved) ? saved : 0;

            // One corrected clock is shared by every store and service built below.
            DateTimeOffset UtcNow() => DateTimeOffset.FromUnixTimeMilliseconds(NowMs());
            Roster = new HubRosterStore(_db, _cloud, UtcNow);
            Logins = new HubLoginService(_db, Roster, UtcNow);
            Mirror = new HubMirrorStore(_db, _cloud, UtcNow);
            // Every roster change makes the login service reconcile itself with the new roster.
            Roster.Changed += (_, _) => Logins.Reconcile();

            // The engine gets the roster and the epoch through lambdas, so it always reads the
            // current values instead of copies taken at start.
            Engine = new HubTablesEngine(_db, () => Roster.Current, _catalog, UtcNow, () => Interlocked.Read(ref _epoch))
            {
                HubDeviceId = _deviceId,
            };
            Engine.Fault += (_, e) => Fault?.Invoke(this, e);
            // Two-way wiring: the mirror can reach the engine, and the engine can ask for a module
            // refresh, wait on a cloud confirmation through ConfirmAsync and ask whether the cloud
            // is offline.
            Mirror.Engine = Engine;
            Engine.RefreshModule = (module, token) => Mirror.RefreshAsync(module, token);
            Engine.Confirm = ConfirmAsync;
            Engine.CloudOffline = () => CloudOffline;

            NetPrinters = new NetPrinterRegistry(new HubDbNetPrinterStore(_db), null, null, null, UtcNow);
            NetPrinterSink = new NetPrinterSink(NetPrinters, UtcNow);
            // The lambda below captures this local, not the property.
            var netPrinters = NetPrinters;
            // Yields the Online state of the printer found under the key, or null when no printer
            // is registered under it.
            Engine.NetPrinterReachable = key => netPrinters.Find(key)?.Online;
            Sender = new HubReplaySender(_db, _cloud, UtcNow);
            // Each operation the engine appends wakes the sender so it pushes without waiting.
            Engine.OpAppended += (_, _) => Sender.Kick();
            // Three Rejected handlers run in subscription order: a message for the user, a refresh
            // of the module the operation touched, and the cash rejection handed to the engine on
            // the thread pool. The last two run unawaited.
            Sender.Rejected += (_, op) =>
                Problem?.Invoke(this, "A nuvem recusou uma operação das mesas (" + (op.Code ?? "erro") + "). Confira em Ajustes › Computador central.");
            Sender.Rejected += (_, op) => _ = RefreshAfterRejectAsync(op.Module);
            var engineForCash = Engine;
            Sender.Rejected += (_, op) => _ = Task.Run(() => engineForCash.CashOpRejected(op));
            // op_mismatch gets its own message; any other stuck code is shown as it stands.
            Sender.Stuck += (_, code) =>
                Problem?.Invoke(this, code == "op_mismatch"
                    ? "A nuvem recusou a sequência do registro da central (op_mismatch). Avise o suporte."
                    : "O envio da central à nuvem parou (" + code + ").");
            // Cash state is loaded from the database before the sender starts, and every
            // successful send triggers a cash refresh.
            Cash = new HubCashStore(_db, _cloud, Engine);
            Cash.Load();
            Sender.Sent += (_, _) => _ = RefreshCashAsync();
            // Started only after all of its event handlers are attached.
            Sender.Start();

            // Certificado e servidor antes do timer: o primeiro heartbeat já anuncia o endereço final.
            _cert = HubCertificate.LoadOrCreate(_store, _deviceId, true, "BELBEZA.Hub.Tls");
            // With no private LAN address this returns without a server, and the heartbeat's
            // rebind check retries on each tick.
            await StartServerAsync(ct).ConfigureAwait(false);

            // The beacon calls BuildBeacon each time it sends, so the epoch and time in it are
            // current.
            _beacon = new HubBeaconSender(BuildBeacon, _beaconPort);
            // First runs are staggered: heartbeat and roster at once, cash after 3 s, kitchen
            // after 5 s, printer probe after 8 s, mirror after 10 s and changes after 20 s. Each
            // callback discards its task, so every method it calls handles its own exceptions.
            _heartbeat = new System.Threading.Timer(_ => _ = HeartbeatAsync(), null,
                TimeSpan.Zero, HeartbeatInterval);
            _rosterTimer = new System.Threading.Timer(_ => _ = RefreshRosterAsync(), null,
                TimeSpan.Zero, RosterInterval);
            _cashTimer = new System.Threading.Timer(_ => _ = RefreshCashAsync(), null,
                TimeSpan.FromSeconds(3), CashInterval);
            _mirrorTimer = new System.Threading.Timer(_ => _ = RefreshMirrorAsync(), null,
                TimeSpan.FromSeconds(10), MirrorInterval);
            _changesTimer = new System.Threading.Timer(_ => _ = PollChangesAsync(), null,
                ChangesInterval, ChangesInterval);
            _kitchenTimer = new System.Threading.Timer(_ => _ = PollKitchenAsync(), null,
                TimeSpan.FromSeconds(5), KitchenInterval);
            _probeTimer = new System.Threading.Timer(_ => _ = ProbePrintersAsync(), null,
                TimeSpan.FromSeconds(8), NetPrinterRegistry.ProbeInterval);
        }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// The engine uses this to learn the cloud's verdict on an operation. It pushes pending
    /// operations for up to ConfirmTimeout, then looks the result up by epoch and sequence. It
    /// returns null when there is no sender or when the last attempt failed for lack of connection.
    /// </summary>
    private async Task<HubReplayItem?> ConfirmAsync(HubOp op, CancellationToken ct)
    {
        var sender = Sender;
        if (sender == null) return null;
        // Sem tentar o que a mesa já sabe conseguir.
        if (sender.LastFailureOffline && sender.Failures > 0) return null;
        // Cancelled by the caller, by shutdown, or after 6 s, whichever comes first.
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, _stop.Token);
        linked.CancelAfter(ConfirmTimeout);
        try { await sender.SendPendingAsync(linked.Token).ConfigureAwait(false); }
        catch (Exception ex) when (ex is ApiException or HttpRequestException or OperationCanceledException
            or System.Text.Json.JsonException or InvalidOperationException or SqliteException)
        {
            // An ApiException carries its own Offline flag, and HTTP failures and cancellations,
            // the 6 s timeout included, count as offline. Other caught errors leave the offline
            // state untouched.
            bool off = ex is ApiException a ? a.Offline : ex is HttpRequestException or OperationCanceledException;
            if (off) CloudContact(true);
            // The result is still read after a failure, because an earlier send may already have
            // settled this operation.
            return sender.Result(op.Epoch, op.Seq);
        }
        CloudContact(false);
        return sender.Result(op.Epoch, op.Seq);
    }

    private async Task StartServerAsync(CancellationToken ct)
    {
        // Binds only to private LAN addresses; when there are none it reports the problem, empties
        // _bound and leaves no server running.
        var addrs = LanAddresses.Local();
        if (addrs.Count == 0)
        {
            Problem?.Invoke(this, "Este computador não está numa rede local (sem IP privado). A central espera a rede.");
            _bound = Array.Empty<IPAddress>();
            return;
        }
        // The authenticator looks devices up in the live roster, and the server shares the epoch,
        // the corrected clock and the peer tracker with the runtime.
        var server = await HubServer.StartAsync(new HubServerOptions
        {
            BindAddresses = addrs,
            Port = _port,
            Certificate = _cert!.Certificate,
            DeviceId = _deviceId,
            Epoch = () => Interlocked.Read(ref _epoch),
            NowMs = NowMs,
            Peers = Peers,
        }, new HubDeviceAuthenticator(id => Roster!.Device(id), NowMs),
           Logins!, Roster!, Engine!, ct).ConfigureAwait(false);
        // _bound is updated only after the server has started, so heartbeats never announce
        // addresses nobody listens on.
        _server = server;
        _bound = addrs;
    }

    // Sem isto, sair da rede e voltar deixaria o servidor atendendo no IP antigo
    // enquanto os anúncios já carregam o novo.
    private async Task RebindIfChangedAsync()
    {
        // A cheap check outside the gate. Addresses are compared in canonical form and in order,
        // so a mere reordering also triggers a rebind.
        if (LanAddresses.Local().Select(LanAddresses.Canonical).SequenceEqual(_bound.Select(LanAddresses.Canonical)))
            return;
        await _gate.WaitAsync(_stop.Token).ConfigureAwait(false);
        try
        {
            // The old server is disposed before the new one starts on the same port.
            if (_server != null) await _server.DisposeAsync().ConfigureAwait(false);
            _server = null;
            await StartServerAsync(_stop.Token).ConfigureAwait(false);
        }
        finally { _gate.Release(); }
    }

    /// <summary>
    /// Signed with the device identity; it carries the id, the port, the certificate's SPKI hash,
    /// the epoch and the corrected time.
    /// </summary>
    private byte[] BuildBeacon() => HubBeacon.Create(_deviceId, _port, _cert!.SpkiSha256,
        Interlocked.Read(ref _epoch), NowMs(), _identity.Sign);

    private async Task HeartbeatAsync()
    {
        // Returns at once if the previous heartbeat is still running.
        if (Interlocked.Exchange(ref _beating, 1) == 1) return;
        try
        {
            // Rebinding first means the heartbeat announces the addresses the server is on right
            // now.
            await RebindIfChangedAsync().ConfigureAwait(false);
            var hb = new HubHeartbeat(_cert!.SpkiSha256, _bound.Select(LanAddresses.Canonical).ToList(),
                _port, AppVersion());
            // The raw clock, not NowMs, so the new offset replaces the old one instead of adding
            // to it.
            long sentWall = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var reply = await _cloud.HeartbeatAsync(hb, _stop.Token).ConfigureAwait(false);
            Interlocked.Exchange(ref _epoch, reply.Epoch);
            CloudContact(false);
            _db?.SetMeta("epoch", reply.Epoch.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The round-trip midpoint estimates when the server stamped its time. Sent at 1000 and
            // answered at 1400 gives a midpoint of 1200; a ServerTime of 4200 makes the offset
            // 3000.
            long mid = (sentWall + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 2;
            long newOffset = reply.ServerTime - mid;
            long oldOffset = _identity.ClockOffsetMs;
            // Drift under 2 s is ignored; beyond 60 s the correction is also reported as a Fault.
            if (Math.Abs(newOffset - oldOffset) > 2_000)
            {
                _identity.ClockOffsetMs = newOffset;
                if (Math.Abs(newOffset - oldOffset) > 60_000)
                    Fault?.Invoke(this, new InvalidOperationException(
                        $"Relógio da central corrigido pela nuvem: {(newOffset - oldOffset) / 1000} s (correção antes {oldOffset / 1000} s, agora {newOffset / 1000} s)."));
            }
        }
        catch (ApiException ex) when (ex.Code == "not_hub")
        {
            NotHub?.Invoke(this, EventArgs.Empty);           // o handler decide o que fazer
        }
        catch (ApiException ex)
        {
            // An offline failure only marks the cloud offline; any other API error is shown to the
            // user.
            if (ex.Offline) CloudContact(true);
            else Problem?.Invoke(this, ex.Message);          // device_mismatch, rate_limited, ...
        }
        catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or IOException)
        {
            // Desligamento ou suspensão — a próxima rodada pega.
        }
        finally { Volatile.Write(ref _beating, 0); }
    }

    /// <summary>
    /// Called with the access version each client reports. The first version is only recorded. A
    /// later one refreshes the roster when _access judges the change worth it, and it is stored
    /// before the refresh so concurrent calls compare against it.
    /// </summary>
    public void AccessVersionSeen(string version)
    {
        if (Roster == null || _stop.IsCancellationRequested) return;
        // Stores the trimmed version only when nothing was recorded yet; previous is what was
        // there before.
        var previous = Interlocked.CompareExchange(ref _rosterAccess, version.Trim(), null);
        if (previous == null || !_access.ShouldRefresh(previous, version, DateTimeOffset.UtcNow)) return;
        Volatile.Write(ref _rosterAccess, version.Trim());
        _ = RefreshRosterAsync();                            // falha fica local; o próximo acesso tenta de novo
    }

    /// <summary>
    /// Runs on the timer and from AccessVersionSeen, with no overlap flag. not_hub is reported, and
    /// the listed errors are swallowed until the next round.
    /// </summary>
    private async Task RefreshRosterAsync()
    {
        try { await Roster!.RefreshAsync(_stop.Token).ConfigureAwait(false); }
        catch (ApiException ex) when (ex.Code == "not_hub") { NotHub?.Invoke(this, EventArgs.Empty); }
        catch (Exception ex) when (ex is ApiException or OperationCanceledException or ObjectDisposedException
            or System.Text.Json.JsonException or SqliteException or HubTablesException)
        {
            // Falha temporária: a próxima rodada tenta de novo.
        }
    }

    // ---- espelho das caixas (módulo `cash`) ----
    private async Task RefreshCashAsync()
    {
        // Runs only when the company has the "cash" module, compared ordinally. It is triggered by
        // its timer, by every successful send and by rejected cash operations.
        var cash = Cash;
        if (cash == null || Roster?.Current is not { } roster
            || !roster.Company.Modules.Contains("cash", StringComparer.Ordinal))
            return;
        if (Interlocked.Exchange(ref _cashRefreshing, 1) == 1) return;
        try { await cash.RefreshAsync(_stop.Token).ConfigureAwait(false); }
        catch (Exception ex) when (ex is ApiException or OperationCanceledException or ObjectDisposedException
            or System.Text.Json.JsonException or SqliteException)
        {
            // A próxima rodada tenta de novo.
        }
        finally { Volatile.Write(ref _cashRefreshing, 0); }
    }

    /// <summary>
    /// Modules are refreshed one after another, each only if the company has it. A failure in one
    /// module does not stop the rest.
    /// </summary>
    private async Task RefreshMirrorAsync()
    {
        var roster = Roster?.Current;
        if (roster == null) return;
        foreach (var module in HubMirrorStore.Modules)
        {
            if (roster.Company.Modules.Contains(module, StringComparer.Ordinal) is false) continue;
            try { await Mirror!.RefreshAsync(module, _stop.Token).ConfigureAwait(false); }
            catch (Exception ex) when (ex is ApiException or OperationCanceledException or ObjectDisposedException
                or System.Text.Json.JsonException or SqliteException or HubTablesException)
            {
                // A próxima rodada tenta de novo.
            }
        }
    }

    /// <summary>Asks the cloud what changed in each module this store has; a module that changed is
    /// fetched again whole.</summary>
    private async Task PollChangesAsync()
    {
        var roster = Roster?.Current;
        if (roster == null || Mirror is not { } mirror) return;
        // The flag covers the whole loop, so a slow round of modules is never polled twice at the
        // same time.
        if (Interlocked.Exchange(ref _polling, 1) == 1) return;
        try
        {
            foreach (var module in HubMirrorStore.Modules)
            {
                if (!roster.Company.Modules.Contains(module, StringComparer.Ordinal)) continue;
                try { await mirror.PollChangesAsync(module, _stop.Token).ConfigureAwait(false); }
                catch (Exception ex) when (ex is ApiException or OperationCanceledException or ObjectDisposedException
                    or System.Text.Json.JsonException or SqliteException or HubTablesException)
                {
                    // A próxima rodada tenta de novo.
                }
            }
        }
        finally { Volatile.Write(ref _polling, 0); }
    }

    /// <summary>The kitchen queue from the cloud, then the acks of what this store printed.</summary>
    private async Task PollKitchenAsync()
    {
        // Skipped unless the mirror exists and the company has the "kitchen" module.
        if (Mirror is not { } mirror || Roster?.Current is not { } roster
            || !roster.Company.Modules.Contains("kitchen", StringComparer.Ordinal))
            return;
        if (Interlocked.Exchange(ref _kitchenPolling, 1) == 1) return;
        try { await mirror.PollKitchenAsync(_stop.Token).ConfigureAwait(false); }
        catch (Exception ex) when (ex is ApiException or OperationCanceledException or ObjectDisposedException
            or System.Text.Json.JsonException or SqliteException or HubTablesException)
        {
            // A próxima rodada tenta de novo.
        }
        finally { Volatile.Write(ref _kitchenPolling, 0); }
    }

    /// <summary>After the cloud refused an operation, the module it touched is taken again from the
    /// cloud, so the store drops what was refused.</summary>
    private async Task RefreshAfterRejectAsync(string module)
    {
        // Cash and kitchen go through their own refresh paths with their own guards. Any other
        // module is refreshed only if the mirror handles it.
        if (module == "cash") { await RefreshCashAsync().ConfigureAwait(false); return; }
        if (module == "kitchen") { await PollKitchenAsync().ConfigureAwait(false); return; }
        if (!HubMirrorStore.Modules.Contains(module) || Mirror is not { } mirror) return;
        try { await mirror.RefreshAsync(module, _stop.Token).ConfigureAwait(false); }
        catch (Exception ex) when (ex is ApiException or OperationCanceledException or ObjectDisposedException
            or System.Text.Json.JsonException or SqliteException or HubTablesException)
        {
            // A próxima rodada do espelho tenta de novo.
        }
    }

    private async Task ProbePrintersAsync()
    {
        var registry = NetPrinters;
        // The registry is captured before the flag is taken, so a missing registry leaves the flag
        // untouched.
        if (registry == null || Interlocked.Exchange(ref _probing, 1) == 1) return;
        // Probe failures are swallowed; printer state is whatever the last successful probe
        // recorded.
        try { await registry.ProbeAsync(_stop.Token).ConfigureAwait(false); }
        catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException
            or System.Net.Sockets.SocketException or IOException or SqliteException) { }
        finally { Volatile.Write(ref _probing, 0); }
    }

    /// <summary>
    /// Null until the engine has loaded its kitchen data.
    /// </summary>
    public IKitchenJobSource? KitchenJobs()
    {
        var engine = Engine;
        return engine != null && engine.KitchenLoaded ? new HubKitchenJobSource(engine, _deviceId) : null;
    }

    /// <summary>
    /// LocalRoutes serves the modules that are not offline-only, and OfflineRoutes only the
    /// offline-only ones, so no path is answered by both.
    /// </summary>
    public IApiLocalRoutes LocalRoutes(Func<string> userId) => new InProcessRoutes(this, userId, cashOnly: false);

    public IApiLocalRoutes OfflineRoutes(Func<string> userId) => new InProcessRoutes(this, userId, cashOnly: true);

    /// <summary>
    /// Handles API calls inside this process. Returning null means "not handled here", and the
    /// caller then routes the request elsewhere.
    /// </summary>
    private sealed class InProcessRoutes(HubRuntime runtime, Func<string> userId, bool cashOnly) : IApiLocalRoutes
    {
        public async Task<LocalApiResponse?> TryHandleAsync(string method, string path, string? body,
            CancellationToken ct = default)
        {
            var engine = runtime.Engine;
            // Paths that belong to no module fall through.
            if (engine == null || HubTablesEngine.ModuleOf(path) is not { } module) return null;
            if (HubTablesEngine.OfflineOnly(module) != cashOnly) return null;
            // For sales, only the sale and sale-read routes are served here; kitchen is limited to
            // the routes the engine says it serves.
            if (module == "sales"
                && !HubTablesEngine.IsSaleRoute(method, path)
                && !HubTablesEngine.IsSaleReadRoute(method, path)) return null;
            if (module == "kitchen" && !HubTablesEngine.KitchenServes(method, path)) return null;
            // The module must be loaded and served for the current roster, and the user must be an
            // active member; otherwise the request is left to the caller.
            if (!engine.IsLoaded(module) || !HubTablesEngine.Serves(module, runtime.Roster?.Current)
                || userId() is not { } uid || runtime.Roster?.Member(uid) is not { Status: "active" } member)
                return null;
            // The body goes to the engine as UTF-8 bytes, or as an empty array when there is none.
            byte[] payload = body == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(body);
            var response = await engine.HandleAsync(
                new HubTablesRequest(new HubActor(member, runtime._deviceId), method, path, payload, InProcess: true),
                ct).ConfigureAwait(false);
            // As on the other PCs, an offline-only action outside the accounts goes to the cloud.
            if (response.Status == 503 && Client.HubClient.ErrorOf(response.Json)?.Error == "not_supported_offline"
                && Client.HubRemoteRoutes.CloudFallbackAllowed(path)) return null;
            return new LocalApiResponse(response.Status, response.Json);
        }
    }

    public int Port => _port;

    /// <summary>
    /// A success clears the offline flag and stamps the time; an offline failure only sets the flag
    /// and keeps the last success time.
    /// </summary>
    private void CloudContact(bool offline)
    {
        Volatile.Write(ref _cloudOffline, offline ? 1 : 0);
        if (!offline) Interlocked.Exchange(ref _lastCloudMs, NowMs());
    }

    /// <summary>
    /// The later of this runtime's own last successful contact and the sender's last successful
    /// send; null when neither has happened.
    /// </summary>
    public DateTimeOffset? LastCloudSync
    {
        get
        {
            long ms = Interlocked.Read(ref _lastCloudMs);
            DateTimeOffset? last = ms != 0 ? DateTimeOffset.FromUnixTimeMilliseconds(ms) : null;
            if (Sender?.LastSuccessAt is { } sent && (last is null || sent > last.Value)) last = sent;
            return last;
        }
    }

    /// <summary>
    /// Offline if either the runtime's own calls or the sender's last attempt failed for lack of
    /// connection.
    /// </summary>
    public bool CloudOffline => Volatile.Read(ref _cloudOffline) == 1 || (Sender?.LastFailureOffline ?? false);

    /// <summary>
    /// 0 before StartAsync has opened the database.
    /// </summary>
    public int PendingOps() => _db?.PendingOps(null) ?? 0;

    /// <summary>
    /// Lists peers seen within the window, named from the roster or "Aparelho". Rejected operations
    /// are attached only when the database and engine exist, with the user's acknowledgements and
    /// the account numbers they touched.
    /// </summary>
    public HubCentralStatus Status(TimeSpan peersWindow)
    {
        var db = _db;
        long now = NowMs();
        var roster = Roster;
        var peers = Peers.Recent(now, peersWindow).Select(p =>
        {
            string? name = roster?.Device(p.DeviceId)?.Name;
            return new HubPeerView(string.IsNullOrEmpty(name) ? "Aparelho" : name, p.Ip,
                DateTimeOffset.FromUnixTimeMilliseconds(p.LastSeenMs));
        }).ToList();
        IReadOnlyList<HubRejectedView> rejected = Array.Empty<HubRejectedView>();
        int pending = 0;
        if (db != null && Engine is { } engine)
        {
            pending = db.PendingOps(null);
            var ops = db.RejectedOps();
            if (ops.Count > 0)
            {
                var numbers = engine.AccountNumbers();
                rejected = HubCentralReport.Rejected(ops, HubCentralReport.ParseAck(db.Meta("rejected.ack")),
                    id => HubCentralReport.MemberName(roster?.Member(id)),
                    (module, id) => numbers.TryGetValue((module, id), out int number) ? number : default(int?));
            }
        }
        return new HubCentralStatus(_port, _bound.Select(LanAddresses.Canonical).ToList(), peers,
            LastCloudSync, CloudOffline, pending, rejected, Sender?.StuckCode);
    }

    /// <summary>
    /// Records opId in the "rejected.ack" meta, built from the ids currently rejected. Before
    /// StartAsync it does nothing.
    /// </summary>
    public void Acknowledge(string opId)
    {
        var db = _db;
        if (db == null) return;
        var rejectedIds = db.RejectedOps().Select(o => o.OpId);
        db.SetMeta("rejected.ack", HubCentralReport.AddAck(db.Meta("rejected.ack"), opId, rejectedIds));
    }

    private static string AppVersion()
    {
        // Truncated to 20 characters, prefix included, for the heartbeat.
        string version = "win-" + AppInfo.Version;
        return version.Length <= 20 ? version : version.Substring(0, 20);
    }

    /// <summary>
    /// Cancels _stop first so running work ends, then stops the timers, the sender and the beacon.
    /// Under the gate it disposes the server and then the components that use the database, closing
    /// the database last.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await _stop.CancelAsync().ConfigureAwait(false);
        _heartbeat?.Dispose();
        _rosterTimer?.Dispose();
        _cashTimer?.Dispose();
        _mirrorTimer?.Dispose();
        _changesTimer?.Dispose();
        _kitchenTimer?.Dispose();
        _probeTimer?.Dispose();
        Sender?.Dispose();
        _beacon?.Dispose();
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_server != null) await _server.DisposeAsync().ConfigureAwait(false);
            _server = null;
            _cert?.Dispose();
            Roster?.Dispose();
            Engine?.Dispose();
            NetPrinters?.Dispose();
            _db?.Dispose();
        }
        finally { _gate.Release(); }
        // Disposed only after the gate is released, since every earlier step used its token.
        _stop.Dispose();
    }
}
