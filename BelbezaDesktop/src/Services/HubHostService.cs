using System.IO;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using Belbeza.Core;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Security;
using Microsoft.Data.Sqlite;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Liga e desliga a central da loja sozinha. Se o servidor diz que este PC é
/// a central, ela sobe; se diz que não, ela desce e os dados dela saem daqui.
/// </summary>
public sealed class HubHostService : IDisposable
{
    private readonly SecretStore _store;
    private readonly DeviceIdentity _identity;
    private readonly HubCloudClient _cloud;
    private readonly BelbezaApi _api;
    private readonly Func<string> _operatorUserId;
    private readonly IHubCatalog? _catalog;
    private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(5);
    private readonly Timer _timer;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly ConcurrentDictionary<string, DateTime> _faults = new(StringComparer.Ordinal);

    public const string HubForKey = "hub_for";

    private HubRuntime? _runtime;

    public HubHostService(SecretStore store, DeviceIdentity identity, BelbezaApi api, Func<string>? operatorUserId = null, IHubCatalog? catalog = null, bool background = true)
    {
        _store = store;
        _identity = identity;
        _cloud = new HubCloudClient(api);
        _api = api;
        _operatorUserId = operatorUserId ?? (() => null!);
        _catalog = catalog;
        _timer = background
            ? new Timer(_ => _ = CheckAsync(), null, TimeSpan.FromSeconds(20), CheckInterval)
            : new Timer(_ => { }, null, Timeout.Infinite, Timeout.Infinite);
        _api.DeviceAccessSeen += OnDeviceAccessSeen;
    }

    /// <summary>Se esta máquina está rodando a central agora.</summary>
    public bool Running => _runtime is not null;

    /// <summary>
    /// O roteador desta máquina antes da central. O zelador desliga e religa
    /// sozinho, e com ele o roteador que servia estes balcões.
    /// </summary>
    public IApiLocalRoutes? RemoteRoutes { get; set; }

    /// <summary>O roteador sem rede desta máquina antes da central, devolvido quando ela desce.</summary>
    public IApiLocalRoutes? RemoteOfflineRoutes { get; set; }

    public HubRuntime? Runtime => _runtime;

    public event EventHandler<string>? Notice;

    /// <summary>
    /// Consulta o servidor e acerta o estado: esta máquina sobe a central ou
    /// desce. Pode ser chamada sem medo de corrida — roda uma vez por vez.
    /// </summary>
    public async Task CheckAsync()
    {
        // WaitAsync(0) does not queue: if a check is already running, this timer tick or caller
        // returns at once instead of stacking a second check behind it.
        if (!await _gate.WaitAsync(0).ConfigureAwait(false)) return;
        try
        {
            // An unpaired device cannot be the hub, so the hub stops but its data stays, since
            // pairing may return.
            if (!_identity.IsPaired || _identity.DeviceId is not { } me)
            {
                await StopAsync(wipe: false).ConfigureAwait(false);
                return;
            }

            HubInfo? info;
            try { info = await _cloud.InfoAsync().ConfigureAwait(false); }
            catch (ApiException)
            {
                // Servidor fora do ar: não é motivo para demitir nem para
                // esquecer quem a licença elegeu. A central, se já rodava,
                // segue de pé.
                if (_runtime is null && WasHub(_store, me)) await StartAsync(me).ConfigureAwait(false);
                return;
            }

            // A null info also falls into the else branch, so a server answer naming no hub wipes
            // this machine's hub.
            if (info?.DeviceId == me)
            {
                if (_runtime is null) await StartAsync(me).ConfigureAwait(false);
                else _ = CheckFirewallAsync();
            }
            else
            {
                // O locador designou outro computador (ou o zerou): este aqui
                // volta a ser só mais um. A chave sai do cofre.
                await StopAsync(wipe: true).ConfigureAwait(false);
            }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException
            or System.Security.Cryptography.CryptographicException or SqliteException) { App.Log(e); }
        finally { _gate.Release(); }
    }

    private async Task StartAsync(string deviceId)
    {
        // Port 47830 is the hub's own and 47831 is the one next to it; the firewall check and Port
        // assume that pairing.
        var runtime = new HubRuntime(_store, _identity, _cloud, AppInfo.DataDir, deviceId, 47830, 47831, _catalog);
        // Se o servidor avisa que esta máquina deixou de ser a central, ela
        // desce e apaga, na mesma fila do zelador.
        runtime.NotHub += (_, _) => _ = Task.Run(async () =>
        {
            // This handler waits on the gate instead of trying it, so the stop still happens when
            // it fires in the middle of CheckAsync; it runs on Task.Run so it never blocks the
            // runtime that raised it.
            await _gate.WaitAsync().ConfigureAwait(false);
            try { await StopAsync(wipe: true).ConfigureAwait(false); }
            finally { _gate.Release(); }
        });
        runtime.Problem += (_, text) => Notice?.Invoke(this, text);
        runtime.Fault += (_, e) => LogFault(e);
        // If start fails, the half-built runtime is disposed before the exception leaves, so no
        // open database or listener survives a failed start.
        try { await runtime.StartAsync().ConfigureAwait(false); }
        catch { await runtime.DisposeAsync().ConfigureAwait(false); throw; }
        // State is published only after a successful start: Running, hub_for, and the routes all
        // switch together.
        _runtime = runtime;
        _store.Set((HubForKey, deviceId));
        _api.LocalRoutes = runtime.LocalRoutes(_operatorUserId);
        _api.OfflineRoutes = runtime.OfflineRoutes(_operatorUserId);
        StartupTrace.Mark("central da loja ligada");
        Changed?.Invoke(this, EventArgs.Empty);
        _ = CheckFirewallAsync();
    }

    // Uma falha de SQLite bate a cada operação da central enquanto persistir:
    // registra uma vez por minuto do mesmo tipo, ou o log enche de milhares de
    // linhas iguais no exato dia em que o computador mais precisa trabalhar.
    private void LogFault(Exception e)
    {
        // The key combines the type and the message, so two different faults of the same type are
        // throttled separately.
        string key = e.GetType().FullName + ":" + e.Message;
        DateTime now = DateTime.UtcNow;
        if (_faults.TryGetValue(key, out DateTime last) && now - last < TimeSpan.FromMinutes(1)) return;
        _faults[key] = now;
        // Clearing at 200 bounds memory when messages vary; after a clear, each fault logs once
        // more.
        if (_faults.Count > 200) _faults.Clear();
        App.Log(e);
    }

    /// <param name="wipe">true: esta máquina deixou de ser a central. A chave do banco vai embora e o arquivo com ela.</param>
    private async Task StopAsync(bool wipe)
    {
        if (_runtime is { } runtime)
        {
            // _runtime is cleared and the routes handed back before the slow dispose, so new calls
            // stop reaching the hub while it is shutting down.
            _runtime = null;
            _api.LocalRoutes = RemoteRoutes;
            _api.OfflineRoutes = RemoteOfflineRoutes;
            Firewall = null;
            // Esperar aqui mantém a ordem: a central termina antes de o
            // arquivo dela ser apagado.
            await runtime.DisposeAsync().ConfigureAwait(false);
            StartupTrace.Mark("central da loja desligada");
            Changed?.Invoke(this, EventArgs.Empty);
        }
        // The wipe happens even with no runtime, so a machine that was demoted while closed still
        // loses its data on the next check.
        if (wipe) Wipe(_store);
    }

    /// <summary>Disparado quando a central sobe ou desce, para a tela recontar.</summary>
    public event EventHandler? Changed;

    /// <summary>Se o firewall do Windows recebe os balcões nas portas da central. Nulo enquanto não conferido.</summary>
    public HubFirewallCheck? Firewall { get; private set; }

    /// <summary>Se este computador está liberando agora, para a tela não mandar de novo e enfileirar duas liberações.</summary>
    public bool FirewallBusy { get; private set; }

    /// <summary>A porta desta central, para a tela nomear o que está bloqueado.</summary>
    public int Port => _runtime?.Port ?? 47830;

    /// <summary>
    /// Confere o firewall e acerta o estado. Rápida e sem janela: a
    /// conferência só lê.
    /// </summary>
    public async Task CheckFirewallAsync()
    {
        if (_runtime is null || Environment.ProcessPath is not { } exe) return;
        int port = Port;
        HubFirewallCheck check = await Task.Run(() => HubFirewall.Check(exe, port, port + 1)).ConfigureAwait(false);
        // The check runs off-thread and can take a while; if the hub went down meanwhile, the
        // result is discarded so Firewall stays null after a stop.
        if (_runtime is null) return; // a central caiu esperando o Windows
        // Changed only fires when the state flips, so the five-minute recheck does not redraw the
        // screen every time.
        bool changed = Firewall?.State != check.State;
        Firewall = check;
        if (changed) { StartupTrace.Mark($"firewall da central: {check.State}"); Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Libera a central no firewall do Windows. Sobe este executável de novo
    /// como administrador, com <c>--hub-firewall</c> e a porta. Devolve a
    /// mensagem da tela para quem chamou.
    /// </summary>
    public async Task<string> AllowFirewallAsync()
    {
        if (_runtime is null) return "Este computador não é a central da loja.";
        if (Environment.ProcessPath is not { } exe) return "Não foi possível achar o BELBEZA neste computador.";
        if (FirewallBusy) return "Aguarde: a liberação já está em andamento.";
        FirewallBusy = true;
        Changed?.Invoke(this, EventArgs.Empty);
        try
        {
            int code;
            try
            {
                using Process? process = Process.Start(new ProcessStartInfo(exe, "--hub-firewall " + Port.ToString(CultureInfo.InvariantCulture))
                {
                    UseShellExecute = true,
                    Verb = "runas",
                });
                if (process is null) return "O Windows não abriu a liberação. Tente de novo.";
                // After two minutes the wait is abandoned, but the elevated process is not killed.
                using var cancel = new CancellationTokenSource(TimeSpan.FromMinutes(2));
                await process.WaitForExitAsync(cancel.Token).ConfigureAwait(false);
                code = process.ExitCode;
            }
            catch (System.ComponentModel.Win32Exception e) when (e.NativeErrorCode == 1223)
            {
                return "Liberação cancelada no aviso do Windows. Sem ela, os celulares podem não achar este computador.";
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                App.Log(e);
                return "O Windows não abriu a liberação. Peça a quem administra este computador.";
            }
            catch (OperationCanceledException)
            {
                return "A liberação demorou demais. Confira de novo em instantes.";
            }

            // The exit code alone does not settle the result: the firewall is read again, and the
            // code only matters when that reading is inconclusive.
            await CheckFirewallAsync().ConfigureAwait(false);
            return Firewall?.State switch
            {
                HubFirewallState.Ok or HubFirewallState.Off => "Pronto: o BELBEZA está liberado no firewall do Windows.",
                HubFirewallState.PublicNetwork => "Regras criadas. Falta marcar a rede deste computador como Privada no Windows.",
                _ => code == 0
                    ? "As regras foram criadas, mas a conferência não confirmou. Se os celulares não acharem a central, avise o suporte."
                    : "Não foi possível liberar (código " + code.ToString(CultureInfo.InvariantCulture) + "). Avise o suporte.",
            };
        }
        finally
        {
            FirewallBusy = false;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Os números que a tela do caixa mostra; nulo se esta máquina não é central agora.</summary>
    public async Task<HubCentralStatus?> StatusAsync()
    {
        // The runtime is copied once, so a concurrent stop can leave it disposed but never null
        // here; that is why disposal exceptions are caught.
        var runtime = _runtime;
        if (runtime is null) return null;
        try { return await Task.Run(() => runtime.Status(TimeSpan.FromMinutes(30))).ConfigureAwait(false); }
        catch (Exception e) when (e is ObjectDisposedException or InvalidOperationException or SqliteException) { return null; }
    }

    public (int Pending, bool CloudOffline) Outbox()
    {
        var runtime = _runtime;
        if (runtime is null) return (0, false);
        try { return (runtime.PendingOps(), runtime.CloudOffline); }
        catch (Exception e) when (e is ObjectDisposedException or InvalidOperationException or SqliteException) { return (0, false); }
    }

    public async Task AcknowledgeAsync(string opId)
    {
        var runtime = _runtime;
        if (runtime is null) return;
        try { await Task.Run(() => runtime.Acknowledge(opId)).ConfigureAwait(false); }
        catch (Exception e) when (e is ObjectDisposedException or InvalidOperationException or SqliteException) { }
    }

    private static bool WasHub(SecretStore store, string deviceId) =>
        (store.Get(HubForKey) ?? deviceId) == deviceId
        && store.Get("hub_db_key") is not null
        && File.Exists(Path.Combine(AppInfo.DataDir, "hub.db"));

    /// <summary>
    /// Garante a central no ar sem esperar o ciclo e sem consultar o servidor:
    /// vale o que o cofre lembra. Devolve a central, ou nulo se esta máquina
    /// não era a central.
    /// </summary>
    public async Task<HubRuntime?> EnsureStartedAsync()
    {
        if (_runtime is { } runtime) return runtime;
        var me = _identity.DeviceId;
        // The first check runs without the gate to keep the common path cheap, and it repeats
        // under the gate because another start may have won in between.
        if (me is null || !WasHub(_store, me)) return null;
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            if (_runtime is null && WasHub(_store, me)) await StartAsync(me).ConfigureAwait(false);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException
            or System.Security.Cryptography.CryptographicException or SqliteException) { App.Log(e); }
        finally { _gate.Release(); }
        return _runtime;
    }

    /// <summary>
    /// Apaga deste computador o banco da central, a chave dele e o certificado.
    /// </summary>
    public static void Wipe(SecretStore store)
    {
        if (store.Get(HubForKey) is not null) store.Set((HubForKey, null));
        string[] files = Directory.Exists(AppInfo.DataDir)
            ? Directory.GetFiles(AppInfo.DataDir, "hub.db*") : [];
        // Sem banco, sem chave e sem certificado não há nada a apagar: sai
        // sem tocar o cofre.
        if (files.Length == 0 && store.Get("hub_db_key") is null && store.Get("hub_tls_storage") is null) return;
        // Pooled connections keep the database files open; clearing the pools first lets
        // File.Delete succeed.
        SqliteConnection.ClearAllPools();
        // The hub.db* pattern also catches SQLite's -wal and -shm side files.
        foreach (var f in files) File.Delete(f);
        // O certificado sai junto.
        store.Set(("hub_db_key", null));
        HubCertificate.Delete(store, "BELBEZA.Hub.Tls");
    }

    /// <summary>Desliga sem prazo: espera o desligamento terminar.</summary>
    public void Shutdown(bool wipe) => Shutdown(wipe, Timeout.InfiniteTimeSpan);

    /// <summary>Desliga respeitando o prazo; devolve false se o prazo passou.</summary>
    public bool Shutdown(bool wipe, TimeSpan timeout)
    {
        // Wait on Task.Run avoids deadlocking a UI thread with a synchronization context, since
        // the awaits inside never need to resume on it.
        return Task.Run(async () =>
        {
            // O mesmo portão do zelador: o desligamento não atravessa uma
            // verificação que já está em curso.
            await _gate.WaitAsync().ConfigureAwait(false);
            try { await StopAsync(wipe).ConfigureAwait(false); }
            finally { _gate.Release(); }
        }).Wait(timeout);
    }

    // Repassa à central a versão vista num acesso de dispositivo.
    private void OnDeviceAccessSeen(object? sender, string version)
        => _runtime?.AccessVersionSeen(version);

    public void Dispose()
    {
        _timer.Dispose();
        _api.DeviceAccessSeen -= OnDeviceAccessSeen;
        try
        {
            // On timeout the gate is deliberately left undisposed, because the stop still running
            // will release it later.
            if (!Shutdown(wipe: false, TimeSpan.FromSeconds(5)))
            {
                // O desligamento segue em curso: o portão fica sem descartar.
                StartupTrace.Mark("central da loja: desligamento passou do prazo ao fechar");
                // Returning here skips _gate.Dispose, so the pending Release does not throw
                // ObjectDisposedException.
                return;
            }
        }
        catch (AggregateException ae) when (ae.InnerException is IOException or InvalidOperationException) { }
        _gate.Dispose();
    }
}
