/*
 * Drives the scales window: live readings from the scale service become weight text, a status, a
 * 60-point graph, an exchange log and running counts, alongside the port list and automatic
 * detection. Activated subscribes to the service's Live event and starts listening unless paused.
 * Deactivated unsubscribes, disposes the listening handle and cancels any running detection. Live
 * events are posted to the UI thread before Show updates the counters, the log and the graph. When
 * a detection finds exactly one scale and none is configured, DetectAsync applies it through Use,
 * which stores the settings and reloads the form.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

// A janela da balança: modelo de
// uma LISTA de modelos conhecidos (não de marcas), porta com rótulo amigável, e
// a TELA que ensina — o que foi enviado ao lado do que chegou, o gráfico
// das leituras e o registro da conversa para copiar na dúvida.
public sealed partial class ScalesViewModel : ObservableObject, IActivatable
{
    /// <summary>
    /// Caps both the graph history and the log rows at 60.
    /// </summary>
    private const int GraphPoints = 60;

    private readonly AppServices _s;
    /// <summary>
    /// The handle returned by Scale.Listen; null means not listening. It is disposed on pause and
    /// on deactivation.
    /// </summary>
    private IDisposable _listening;
    /// <summary>
    /// Non-null only while DetectAsync runs; a second Detect click or Deactivated cancels it.
    /// </summary>
    private CancellationTokenSource _detecting;
    private readonly List<double> _history = new();
    /// <summary>
    /// Running counts since the last ClearLog; _totalMs divided by _reads gives the average shown
    /// in Stats.
    /// </summary>
    private int _reads;
    private int _fails;
    private long _totalMs;

    public ScalesViewModel(AppServices s)
    {
        _s = s;
        // Runs before RefreshPorts, so RefreshPorts keeps the loaded port and picks the first
        // listed port only when none was loaded.
        LoadDraft(_s.Scale.Settings);
        RefreshPorts();
    }

    /// <summary>
    /// Without a signed-in user, nothing can be managed.
    /// </summary>
    public bool CanManage => _s.Me?.CanConfigureScale ?? false;

    public bool Configured => _s.Scale.Configured;

    // ----- a leitura na tela --------------------------------------------------

    [ObservableProperty] private string _weightText = "—";
    [ObservableProperty] private string _statusText = "Balança não configurada";
    [ObservableProperty] private string _statusKind = "off";
    [ObservableProperty] private string _liveDetail = "";
    [ObservableProperty] private PointCollection _graph = new();
    [ObservableProperty] private bool _paused;
    [ObservableProperty] private string _stats = "";

    public ObservableCollection<ScaleLogRow> Log { get; } = new();

    public string Summary
    {
        get
        {
            var settings = _s.Scale.Settings;
            if (settings is null) return "Nenhuma balança configurada neste computador";
            // Falls back to the protocol id when the settings have no resolved model.
            return $"{settings.Model?.DisplayName ?? settings.ProtocolId} · {settings.Port} · {settings.Serial}";
        }
    }

    // ----- detecção e portas --------------------------------------------------

    [ObservableProperty] private bool detecting;
    [ObservableProperty] private string _detectText;
    [ObservableProperty] private string _message;

    public ObservableCollection<ScalePort> Ports { get; } = new();
    public ObservableCollection<DetectedRow> Detected { get; } = new();

    // ----- a janela -----------------------------------------------------------

    public void Activated()
    {
        RefreshPorts();
        // Removing the handler before adding it keeps repeated activations from subscribing OnLive
        // twice.
        _s.Scale.Live -= OnLive;
        _s.Scale.Live += OnLive;
        if (!Paused) Listen();
    }

    public void Deactivated()
    {
        _s.Scale.Live -= OnLive;
        _listening?.Dispose();
        _listening = null;
        _detecting?.Cancel();
    }

    private void Listen()
    {
        // The existing handle is reused, so at most one listening handle is held. When a scale is
        // configured, the display is left for live events to fill.
        _listening ??= _s.Scale.Listen();
        if (_s.Scale.Configured) return;
        WeightText = "—";
        StatusText = "Balança não configurada";
        StatusKind = "off";
        LiveDetail = "Use Detectar automaticamente ou configure abaixo.";
    }

    [RelayCommand]
    private void TogglePause()
    {
        Paused = !Paused;
        // Pausing drops the listening handle; resuming goes through Listen again.
        if (Paused)
        {
            _listening?.Dispose();
            _listening = null;
            StatusText = "Leitura pausada";
            StatusKind = "off";
            return;
        }
        Listen();
    }

    /// <summary>
    /// Pelo despachador do app: a leitura chega de outra thread e é mostrada
    /// na thread da interface.
    /// </summary>
    private void OnLive(object sender, ScaleLive live)
    {
        Ui.Post(() => Show(live));
    }

    private void Show(ScaleLive live)
    {
        var w = live.Weight;
        // Grams are shown only for Weight, Unstable and Zero readings. An Unstable reading with no
        // grams falls through to "instável", and other states get a text label.
        WeightText = w.Grams is { } g && w.State is ScaleState.Weight or ScaleState.Unstable or ScaleState.Zero
            ? ScaleFormat.Kg(g)
            : w.State switch { ScaleState.Negative => "— negativo", ScaleState.Overload => "— sobrecarga", ScaleState.Unstable => "instável", _ => "—" };
        StatusText = w.Message;
        // A Weight reading that is not Usable is still shown as unstable.
        StatusKind = w.State switch
        {
            ScaleState.Weight => w.Usable ? "stable" : "unstable",
            ScaleState.Unstable => "unstable",
            ScaleState.Zero => "empty",
            _ => "error"
        };

        // Each exchange counts as a read, and Invalid or NoResponse readings also count as
        // failures. An event with no exchange counts a failure without a read, so three such
        // events give "0 leituras · 3 falhas · média 0 ms".
        if (live.Exchange is { } x)
        {
            _reads++;
            _totalMs += x.ElapsedMs;
            if (x.Reading.State is ScaleState.Invalid or ScaleState.NoResponse) _fails++;
            LiveDetail = $"{Summary} · resposta em {x.ElapsedMs} ms";
            AddLog(x, w);
        }
        else
        {
            _fails++;
            LiveDetail = live.Error ?? "";
        }
        Stats = $"{_reads} leituras · {_fails} falhas · média {(_reads == 0 ? 0 : _totalMs / _reads)} ms";

        // A missing weight is plotted as 0; past 60 points the oldest one is dropped.
        _history.Add(w.Grams ?? 0);
        if (_history.Count > GraphPoints) _history.RemoveAt(0);
        RebuildGraph();
    }

    /// <summary>O gráfico é o que o olho pega antes do número — 60 pontos, escala que acompanha.</summary>
    private void RebuildGraph()
    {
        // The top of the scale is at least 100 g, otherwise 25% above the highest point. A peak of
        // 2000 g gives a max of 2500, so the peak is drawn at y = 62 − 60·2000/2500 = 14.
        var max = Math.Max(100, _history.Count == 0 ? 0 : _history.Max() * 1.25);
        var points = new PointCollection(_history.Count);
        for (var i = 0; i < _history.Count; i++)
        {
            // Indices are spread over 0–300 in 59 steps, so only a full history reaches x = 300.
            // The y value runs from 62 at zero up to 2 at the max.
            var x = 300.0 * i / (GraphPoints - 1);
            var y = 62 - 60 * _history[i] / max;
            points.Add(new Point(x, y));
        }
        points.Freeze();
        Graph = points;
    }

    private void AddLog(ScaleExchange x, ScaleWeight w)
    {
        var raw = x.Reading.Raw;
        var ascii = ScaleBytes.Readable(raw);
        // The newest row is inserted at the top. Received text longer than 90 characters is cut
        // with an ellipsis, an empty reply shows "(nada)", and the full hex is kept for copying.
        Log.Insert(0, new ScaleLogRow(
            DateTime.Now.ToString("HH:mm:ss.f", CultureInfo.InvariantCulture),
            x.Sent.Length == 0 ? "—" : ScaleBytes.Readable(x.Sent),
            raw.Length == 0 ? "(nada)" : (ascii.Length > 90 ? ascii[..90] + "…" : ascii),
            w.Message + (w.Grams is { } g ? " · " + ScaleFormat.Kg(g) : "") + " · " + x.ElapsedMs + " ms",
            x.Reading.State is not (ScaleState.Invalid or ScaleState.NoResponse),
            ScaleBytes.Hex(raw)));
        while (Log.Count > GraphPoints) Log.RemoveAt(Log.Count - 1);
    }

    /// <summary>Copia o registro da conversa para o suporte colar na dúvida.</summary>
    [RelayCommand]
    private void CopyLog()
    {
        // Reversed, so the copied text reads from oldest to newest.
        var lines = string.Join(Environment.NewLine,
            Log.Reverse().Select(r => $"{r.Time}  TX {r.Sent}  RX {r.Hex}  →  {r.Result}"));
        try
        {
            Clipboard.SetText("BELBEZA · Balança: " + Summary + Environment.NewLine + lines);
            Message = "Registro copiado: cole na conversa com o suporte.";
        }
        catch (COMException)
        {
            Message = "Não foi possível copiar agora (área de transferência ocupada). Tente de novo.";
        }
    }

    [RelayCommand]
    private void ClearLog()
    {
        Log.Clear();
        // Resets the counters and the graph together with the log, so Stats starts fresh.
        _reads = _fails = 0;
        _totalMs = 0;
        _history.Clear();
        RebuildGraph();
        Stats = "";
    }

    // ----- portas e detecção --------------------------------------------------

    public string PortsText => Ports.Count == 0
        ? "Nenhuma porta serial no computador. Ligue o cabo da balança na USB."
        : "Portas: " + string.Join(" · ", Ports.Select(p => p.Title));

    [RelayCommand]
    private void RefreshPorts()
    {
        // The chosen port is kept even if it is no longer listed; the first port is taken only
        // when none was chosen.
        var current = Port;
        Ports.Clear();
        foreach (var p in ScaleService.Ports()) Ports.Add(p);
        OnPropertyChanged(nameof(PortsText));
        OnPropertyChanged(nameof(PortNames));
        Port = current ?? Ports.FirstOrDefault()?.Port;
    }

    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task DetectAsync()
    {
        // Concurrent executions are allowed so that a second click while detecting acts as cancel.
        if (Detecting) { _detecting?.Cancel(); return; }
        Detecting = true;
        Detected.Clear();
        Message = null;
        RefreshPorts();
        _detecting = new CancellationTokenSource();
        try
        {
            var found = await _s.Scale.DetectAsync(new Progress<string>(t => DetectText = t), _detecting.Token);
            foreach (var f in found) Detected.Add(new DetectedRow(f));
            DetectText = found.Count switch
            {
                0 => "Nenhuma balança respondeu. Confira se está ligada, o cabo e o protocolo de comunicação da balança (veja o guia do modelo).",
                1 => "Balança encontrada: confira e toque em Usar esta.",
                _ => $"{found.Count} balanças encontradas."
            };
            // Applies the result on its own only when exactly one scale answered, none is
            // configured yet and the user may manage.
            if (found.Count == 1 && !_s.Scale.Configured && CanManage) Use(Detected[0]);
        }
        catch (OperationCanceledException)
        {
            DetectText = "Procura cancelada.";
        }
        finally
        {
            // Clearing both values here lets the next click start a new search.
            Detecting = false;
            _detecting = null;
        }
    }

    [RelayCommand]
    private void Use(DetectedRow row)
    {
        // A null row, or a user without permission, is ignored.
        if (row is null || !CanManage) return;
        _s.Scale.Settings = row.Found.Settings;
        LoadDraft(row.Found.Settings);
        ClearLog();
        Message = "Balança " + row.Title + " em uso neste computador.";
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(Configured));
    }
}
