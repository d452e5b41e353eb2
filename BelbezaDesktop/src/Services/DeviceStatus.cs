using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.ComponentModel;

using Belbeza.Core;
using Belbeza.Core.Printing;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services.Printing;

namespace Belbeza.Desktop.Services;

/// <summary>Estado de um aparelho para o indicador da tela.</summary>
public sealed partial class DeviceIndicator : ObservableObject
{
    [ObservableProperty] private bool _ok;

    [ObservableProperty] private string _tip = "Verificando…";

    // Visível por padrão; a conferência esconde a balança quando o módulo
    // está desligado.
    [ObservableProperty] private bool _visible = true;
}

/// <summary>
/// Confere de tempos em tempos se a impressora e a balança respondem, para a
/// falha aparecer no canto o tempo todo e não só na hora de fechar a venda.
///
/// Usa <see cref="DispatcherTimer"/> (prioridade <see cref="DispatcherPriority.Background"/>),
/// nunca <c>Timer</c>+<c>Dispatcher.Invoke</c>.
/// </summary>
public sealed class DeviceStatus
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(20);

    private readonly PrinterService _printer;
    private readonly ScaleService _scale;
    private readonly Func<bool> _scalesModule;
    private readonly Func<Route, bool> _canConfigure;
    private readonly DispatcherTimer _timer;
    private int _users;
    private bool _running;
    private bool _again;

    public DeviceIndicator Printer { get; } = new();

    // Escondido até a conferência confirmar que o módulo de balanças está ligado.
    public DeviceIndicator Scale { get; } = new() { Visible = false };

    public DeviceStatus(PrinterService printer, ScaleService scale, Func<bool> scalesModule,
        Func<Route, bool>? canConfigure = null)
    {
        _canConfigure = canConfigure ?? (_ => true);
        _printer = printer;
        _scale = scale;
        _scalesModule = scalesModule;
        _timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = Interval };
        _timer.Tick += (_, _) => Refresh();

        _printer.PropertyChanged += (_, e) =>
        {
            // A impressora pode ser configurada depois de o indicador já estar
            // ativo: o indicador tem de acordar quando ela aparece.
            if (e.PropertyName == nameof(PrinterService.Configured)) Ui.Post(Refresh);
        };
        _scale.PropertyChanged += OnScaleChanged;
    }

    /// <summary>
    /// Conta os usuários: quem usa o indicador sobe e desce em qualquer ordem,
    /// e o segundo saindo não pode apagar a conferência do primeiro.
    /// </summary>
    public void Start()
    {
        // Only the first user starts the timer and runs a check at once; later ones only add to
        // the count.
        if (++_users == 1)
        {
            _timer.Start();
            Refresh();
        }
    }

    public void Stop()
    {
        // A Stop with no matching Start leaves the count at zero instead of going negative.
        if (_users > 0 && --_users == 0) _timer.Stop();
    }

    public void Refresh()
    {
        // Change events from the printer or scale can arrive with nobody watching; then nothing is
        // checked.
        if (_users == 0) return;

        // Janela minimizada: não confere em segundo plano.
        if (Application.Current?.MainWindow is { WindowState: WindowState.Minimized }) return;

        // Uma conferência por vez; o pedido que chegou enquanto ela rodava
        // faz mais uma rodada no fim.
        if (_running) { _again = true; return; }
        // The flag is set before the first await, and everything runs on the UI thread, so a
        // second Refresh always sees it.
        _running = true;
        _ = RunAsync();
    }

    private async Task RunAsync()
    {
        try
        {
            do
            {
                // The flag is cleared before the checks, so a request during this round causes
                // exactly one more round.
                _again = false;
                await CheckPrinterAsync();
                await CheckScaleAsync();
            } while (_again);
        }
        finally { _running = false; }
    }

    private async Task CheckPrinterAsync()
    {
        PrinterModel? model = _printer.Model;
        PrinterTarget? target = _printer.Target;
        if (model is null || target is null)
        {
            Set(Printer, false, _canConfigure(Route.Printers)
                ? "Impressora não configurada — clique para configurar em Impressoras"
                : "Impressora não configurada. Peça ao administrador para configurar.");
            return;
        }

        var name = model.DisplayName + " (" + target.LinkLabel + ")";

        // ConfigureAwait(true) returns to the UI thread, where the indicator properties are set.
        var online = await PrinterReach.Shared.OnlineAsync(target, false, default).ConfigureAwait(true);
        Set(Printer, online, online
            ? "Impressora: " + name + " — conectada"
            : "Impressora desconectada: " + name + ". Confira o cabo e se ela está ligada.");
    }

    private void OnScaleChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Ligar a balança ou trocar a configuração: confere de novo.
        if (e.PropertyName is nameof(ScaleService.Configured) or nameof(ScaleService.Settings))
        {
            Ui.Post(Refresh);
            return;
        }
        // Readings only update the indicator while the service is already listening; otherwise the
        // periodic check covers it.
        if (e.PropertyName != nameof(ScaleService.Last) || !_scale.Listening) return;

        var settings = _scale.Settings;
        ScaleLive? live = _scale.Last;
        // Values are read now and captured, so the posted update uses this reading even if the
        // service changes before it runs.
        if (settings is null || live is null || !_scalesModule()) return;
        Ui.Post(() => SetScale(settings, Answered(live.Weight.State)));
    }

    private async Task CheckScaleAsync()
    {
        var module = _scalesModule();
        // The scale indicator only becomes visible once the module is confirmed on, and hides
        // again if it is turned off.
        Scale.Visible = module;
        if (!module) return;

        ScaleSettings? settings = _scale.Settings;
        if (settings is null)
        {
            Set(Scale, false, _canConfigure(Route.Scales)
                ? "Nenhuma balança configurada — clique para configurar em Balanças"
                : "Nenhuma balança configurada. Peça ao administrador para configurar.");
            return;
        }

        if (_scale.Listening)
        {
            // While listening, the last reading is the answer; no reading yet counts as no answer,
            // without opening the port.
            SetScale(settings, _scale.Last is { } live && Answered(live.Weight.State));
            return;
        }

        // Porta ocupada: não disputa a balança com quem a está usando.
        if (_scale.Busy) return;

        bool answers;
        try { answers = await _scale.RespondsAsync().ConfigureAwait(true); }
        catch (Exception ex) when (ex is TimeoutException or OperationCanceledException or IOException or InvalidOperationException)
        {
            // Queda da porta ou porta ocupada por outra aplicação: conta como
            // sem resposta.
            answers = false;
        }
        SetScale(settings, answers);
    }

    private void SetScale(ScaleSettings s, bool ok)
    {
        // Without a known model the protocol id is shown instead.
        var label = (s.Model?.DisplayName ?? s.ProtocolId) + " na " + s.Port;
        Set(Scale, ok, ok
            ? "Balança: " + label + " — respondendo"
            : "Balança sem resposta (desligada ou sem cabo): " + label);
    }

    private static bool Answered(ScaleState state) =>
        state is not (ScaleState.NoResponse or ScaleState.Invalid);

    private static void Set(DeviceIndicator i, bool ok, string tip)
    {
        i.Ok = ok;
        i.Tip = tip;
    }
}
