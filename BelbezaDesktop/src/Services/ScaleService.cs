using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Threading;
using Belbeza.Core.Scales;
using Belbeza.Core.Security;
using Belbeza.Desktop.Services.Printing;
using Belbeza.Desktop.Services.Scales;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Balança de pesagem: escuta uma COM, mantém o último peso e o publica às telas que ouvem.
/// Um único monitor por máquina: várias telas ouvindo compartilham a mesma conexão.
/// </summary>
public sealed partial class ScaleService : ObservableObject, IDisposable
{
    private const string Key = "scale";
    private const string LabelKey = "scale_label_mask";
    private readonly SecretStore _store;
    private CancellationTokenSource? _monitor;
    private int _listeners;
    private int _paused;
    private readonly object _gate = new();

    /// <summary>
    /// Impede duas pesquisas automáticas de balança ao mesmo tempo.
    /// </summary>
    private readonly SemaphoreSlim _auto = new(1, 1);

    public ScaleService(SecretStore store) => _store = store;

    /// <summary>Configuração da balança — guardada cifrada.</summary>
    public ScaleSettings? Settings
    {
        get => ScaleSettingsJson.Read(_store.Get(Key));
        set
        {
            _store.Set((Key, value is null ? null : ScaleSettingsJson.Write(value)));
            OnPropertyChanged();
            OnPropertyChanged(nameof(Configured));
            // Changing settings restarts a running monitor so it reads with the new port and
            // protocol.
            Restart();
        }
    }

    public bool Configured => Settings is not null;

    /// <summary>Máscara da etiqueta de código de barras; inválida ou ausente, vale a padrão.</summary>
    public string LabelMask
    {
        get
        {
            var mask = _store.Get(LabelKey);
            // A stored mask is used only if it has 13 characters and passes validation; anything
            // else falls back to the default.
            return mask is not null && mask.Length == 13
                && ScaleLabel.ValidateMask(mask) is null
                    ? mask
                    : "2CCCCCTTTTTTD";
        }
        // An invalid mask is stored as null, so the getter returns the default.
        set => _store.Set((LabelKey, ScaleLabel.ValidateMask(value) is null ? value : null));
    }

    /// <summary>
    /// Última leitura — tela nenhuma interroga a porta por isso: lê do que o monitor já mediu.
    /// </summary>
    [ObservableProperty]
    public partial ScaleLive? Last { get; private set; }

    /// <summary>
    /// Cada leitura publicada pelo monitor (na thread dele).
    /// </summary>
    public event EventHandler<ScaleLive>? Live;

    /// <summary>
    /// Já houve uma tentativa de reconhecimento automático da balança.
    /// </summary>
    public bool Searched { get; private set; }

    /// <summary>
    /// Portas COM presentes, com o VID/PID do chip quando houver; as de aparelho e chip
    /// conhecidos vêm primeiro.
    /// </summary>
    public static IReadOnlyList<ScalePort> Ports() => PrinterNative.Interfaces(PrinterNative.ComPortInterface, true)
        .Where(d => !string.IsNullOrEmpty(d.PortName))
        .Select(d =>
        {
            var (vendor, product) = d.HardwareIds.Append(d.InstanceId).Select(PrinterNative.VidPid)
                .FirstOrDefault(v => v.Item1 is not null && v.Item2 is not null);
            return vendor is ushort v && product is ushort p
                ? new ScalePort(d.PortName, d.InstanceId, d.FriendlyName, v, p,
                    ScaleCatalog.ChipName(v, p), ScaleCatalog.UsbDevice(v, p))
                : new ScalePort(d.PortName, d.InstanceId, d.FriendlyName, null, null);
        })
        .OrderByDescending(p => p.Device is not null).ThenByDescending(p => p.Chip is not null)
        .ThenBy(p => p.Port.Length).ThenBy(p => p.Port, StringComparer.OrdinalIgnoreCase).ToList();

    /// <summary>
    /// Procura a balança em todas as portas livres, nos parâmetros seriais que cada modelo
    /// traz; o aparelho resolve pela própria resposta.
    /// </summary>
    public async Task<IReadOnlyList<DetectedScale>> DetectAsync(IProgress<string>? progress, CancellationToken ct)
    {
        Pause();
        try
        {
            return await Task.Run(() =>
            {
                var found = new List<DetectedScale>();
                // Ports that another device already holds are never opened, so the search cannot
                // grab them. With no callback set, every port is tried.
                var busy = BusyPorts?.Invoke().ToHashSet(StringComparer.OrdinalIgnoreCase)
                    ?? [];
                foreach (var port in Ports().Where(p => !busy.Contains(p.Port)))
                {
                    foreach (var serial in ScaleCatalog.DetectionFor(port.ModelHint))
                    {
                        ct.ThrowIfCancellationRequested();
                        progress?.Report($"Procurando em {port.Port} ({serial})…");
                        byte[] response;
                        try
                        {
                            using var link = SerialPortLink.Open(port.Port, serial);
                            // Gives the device a moment after opening before the probe is sent;
                            // the read in ReadOnceAsync and the monitor waits 100 ms for the same
                            // reason.
                            Thread.Sleep(150);
                            response = ScaleReader.Probe(link, 900);
                        }
                        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                        {
                            progress?.Report(e.Message);
                            // An I/O failure means the port itself cannot be used, so the
                            // remaining serial settings for it are skipped and the search moves to
                            // the next port.
                            break;
                        }
                        if (ScaleProtocols.Detect(response) is not { } id)
                            continue;
                        var model = ScaleCatalog.ModelFor(id, port.ModelHint);
                        var settings = ScaleSettings.FromModel(model, port.Port, port.InstanceId) with
                        {
                            Serial = ScaleCatalog.DetectedSerial(model, serial),
                        };
                        var measured = ScaleProtocols.Parse(model.Protocol, response);
                        found.Add(new DetectedScale(port, settings, measured));
                        // The first serial setting that gets a recognised response wins for this
                        // port; the others are not tried.
                        break;
                    }
                }
                return found;
            }, ct).ConfigureAwait(false);
        }
        finally { Resume(); }
    }

    /// <summary>
    /// Portas já ocupadas por outro uso fora da balança — a pesquisa as pula.
    /// </summary>
    public Func<IEnumerable<string>>? BusyPorts { get; set; }

    /// <summary>
    /// Aviso repassado à tela (toast), como o de balança reconhecida.
    /// </summary>
    public event EventHandler<string>? Notice;

    /// <summary>
    /// Reconhecimento da balança sozinha, para quem chega e pesa sem abrir o Config.
    /// </summary>
    public async Task<bool> AutoDetectAsync()
    {
        if (Configured)
            return true;
        // Uma pesquisa já está em andamento: não abre outra.
        if (!await _auto.WaitAsync(0).ConfigureAwait(false))
            return Configured;
        try
        {
            Searched = true;
            // Sem porta COM nenhuma, não há o que procurar.
            if (Ports().Count == 0)
                return false;
            var matches = await DetectAsync(null, CancellationToken.None).ConfigureAwait(false);
            // The scale is adopted only when exactly one was found; with zero or several the
            // choice is left to the Config screen. Settings may also have been set by hand during
            // the search, and then that value is kept.
            if (matches.Count != 1 || Configured)
                return Configured;
            Settings = matches[0].Settings;
            Notice?.Invoke(this,
                $"Balança {matches[0].Settings.Model?.DisplayName} reconhecida na {matches[0].Port.Port}.");
            return true;
        }
        catch (Exception e) when (e is IOException or OperationCanceledException) { return Configured; }
        finally { _auto.Release(); }
    }

    /// <summary>
    /// Busca o modelo pelo protocolo detectado, com a dica de modelo quando houver.
    /// </summary>
    public static ScaleModel ModelFor(string protocolId, string? hintModelId = null)
        => ScaleCatalog.ModelFor(protocolId, hintModelId);

    /// <summary>Uma leitura avulsa, fora do monitor — a do "testar leitura".</summary>
    public async Task<ScaleExchange> ReadOnceAsync(ScaleSettings s, CancellationToken ct = default)
    {
        Pause();
        try
        {
            return await Task.Run(() =>
            {
                using var link = SerialPortLink.Open(s.Port, s.Serial);
                Thread.Sleep(100);
                return ScaleReader.Read(link, s.Protocol, s.Decimals, s.EffectiveTimeoutMs, s.Position);
            }, ct).ConfigureAwait(false);
        }
        finally { Resume(); }
    }

    /// <summary>Testa se a balança responde agora, sem disparar a tela.</summary>
    public async Task<bool> RespondsAsync()
    {
        if (Settings is not { } settings)
            return false;
        var last = Last;
        // A live reading under 3 seconds old is trusted, so the port is not reopened while the
        // monitor is running.
        if (last is not null && DateTime.Now - last.At < TimeSpan.FromSeconds(3))
            return Alive(last.Weight.State);
        try
        {
            return Alive((await ReadOnceAsync(settings with { Port = ResolvePort(settings) }).ConfigureAwait(false))
                .Reading.State);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException
                                      or System.ComponentModel.Win32Exception)
        {
            return false;
        }

        static bool Alive(ScaleState state) => state is not ScaleState.NoResponse;
    }

    /// <summary>Há tela ouvindo o peso agora.</summary>
    public bool Listening { get { lock (_gate) return _listeners > 0; } }

    /// <summary>
    /// Outro uso está com a porta aberta (leitura avulsa, reconhecimento) e o monitor está parado.
    /// </summary>
    public bool Busy { get { lock (_gate) return _paused > 0; } }

    /// <summary>
    /// Uma tela quer o peso. A primeira acende o monitor (silencioso quando não há balança
    /// configurada). O retorno faz o descarte.
    /// </summary>
    public IDisposable Listen()
    {
        lock (_gate)
        {
            _listeners++;
            if (_listeners == 1)
                StartMonitor();
        }
        return new Listener(this);
    }

    /// <summary>
    /// O monitor solta a porta para outro uso (leitura avulsa, reconhecimento) — de volta no fim.
    /// </summary>
    private void Pause()
    {
        lock (_gate)
        {
            _paused++;
            StopMonitor();
        }
    }

    private void Resume()
    {
        lock (_gate)
        {
            _paused--;
            // Restarts only when no one else holds the port and some screen still listens.
            if (_paused == 0 && _listeners > 0)
                StartMonitor();
        }
    }

    private void Restart()
    {
        lock (_gate)
        {
            StopMonitor();
            if (_listeners > 0 && _paused == 0)
                StartMonitor();
        }
    }

    /// <summary>
    /// Callers hold _gate. Does nothing while a pause is active or a monitor already runs, so
    /// repeated starts never open two loops on one port. Without settings it stays silent and a
    /// later Settings assignment restarts it.
    /// </summary>
    private void StartMonitor()
    {
        if (_paused > 0 || _monitor is not null)
            return;
        if (Settings is not { } s)
            return;
        var cts = new CancellationTokenSource();
        _monitor = cts;
        // The loop gets its own token rather than reading _monitor, so a stop followed by a quick
        // start cancels the old loop without touching the new one.
        _ = Task.Run(() => MonitorLoop(s, cts.Token));
    }

    /// <summary>
    /// Callers hold _gate. Cancelling only signals the running loop; it may still finish one read
    /// and publish after this returns, and it closes its own port in its finally block.
    /// </summary>
    private void StopMonitor()
    {
        _monitor?.Cancel();
        _monitor = null;
    }

    private void MonitorLoop(ScaleSettings s, CancellationToken ct)
    {
        // The stabilizer lives for the whole loop so stability carries across reads; it is cleared
        // only when the port fails, so a reading from before an unplug is never mixed with one
        // after it.
        var stabilizer = new ScaleStabilizer(s.Protocol.Stability, s.EffectiveRules);
        while (!ct.IsCancellationRequested)
        {
            SerialPortLink? link = null;
            try
            {
                // The port is resolved again on every reconnect, so a device that comes back on a
                // different COM number is picked up after the 2-second wait.
                link = SerialPortLink.Open(ResolvePort(s), s.Serial);
                Thread.Sleep(100);
                while (!ct.IsCancellationRequested)
                {
                    var exchange = ScaleReader.Read(link, s.Protocol, s.Decimals, s.EffectiveTimeoutMs, s.Position);
                    var weight = stabilizer.Push(exchange.Reading);
                    Publish(new ScaleLive(weight, exchange, null, DateTime.Now));
                    // Waiting on the token's handle instead of sleeping lets a cancel end the wait
                    // at once instead of after PollMs.
                    ct.WaitHandle.WaitOne(s.PollMs);
                }
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException
                                          or System.ComponentModel.Win32Exception)
            {
                // Porta some/trava no meio: zera a estabilização e tenta de novo.
                stabilizer.Reset();
                Publish(new ScaleLive(new ScaleWeight(ScaleState.NoResponse, null, false, false, e.Message),
                    null, e.Message, DateTime.Now));
                // Two seconds between reconnect attempts keeps a missing port from being reopened
                // in a tight loop.
                ct.WaitHandle.WaitOne(2000);
            }
            finally { link?.Dispose(); }
        }
    }

    /// <summary>
    /// Acha a porta atual do aparelho pela chave do dispositivo (ou por um único par VID/PID
    /// igual) — a COM pode mudar; sem achar, fica a porta guardada.
    /// </summary>
    private static string ResolvePort(ScaleSettings s)
    {
        if (s.DeviceKey is null)
            return s.Port;
        var ports = Ports();
        if (ports.FirstOrDefault(p => string.Equals(p.InstanceId, s.DeviceKey, StringComparison.OrdinalIgnoreCase))
            is { } exact)
            return exact.Port;
        // If the key carries no VID/PID, the stored port is the only choice.
        if (PrinterNative.VidPid(s.DeviceKey) is not ({ } vendor, var product))
            return s.Port;
        // Take(2) is enough to tell one match from several; with two identical devices the stored
        // port is kept, not a guess.
        var peers = ports.Where(p => p.Vendor == vendor && p.Product == product).Take(2).ToList();
        return peers.Count == 1 ? peers[0].Port : s.Port;
    }

    private void Publish(ScaleLive live)
    {
        // Last is bound to screens, so it is set on the UI thread; the Live event is raised on the
        // monitor thread, and handlers must marshal themselves.
        Ui.Post(() => Last = live);
        Live?.Invoke(this, live);
    }

    public void Dispose()
    {
        lock (_gate)
            StopMonitor();
    }

    private sealed class Listener(ScaleService owner) : IDisposable
    {
        private int _done;
        public void Dispose()
        {
            // Makes a double Dispose on the same handle count as one, so the listener count never
            // drops below the real number of screens.
            if (Interlocked.Exchange(ref _done, 1) == 1)
                return;
            lock (owner._gate)
            {
                owner._listeners--;
                if (owner._listeners == 0)
                    owner.StopMonitor();
            }
        }
    }
}
