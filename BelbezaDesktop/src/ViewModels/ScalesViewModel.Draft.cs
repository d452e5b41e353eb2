/*
 * Holds the scale configuration form: it turns saved ScaleSettings into editable text and choice
 * fields, and turns those fields back into a ScaleSettings or a single error message. LoadDraft
 * fills the form with the _loading flag set, so OnModelChanged does not overwrite the loaded
 * serial values with the model's defaults; a model the user picks does replace them. Draft checks
 * the fields in a fixed order and stops at the first failure, setting FormError and returning
 * null. Save and TryDraftAsync both build their settings through Draft, so a test read uses
 * exactly what Save would store. ResetToModel restores the model's serial values and the default
 * rules but keeps the model and the port.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Belbeza.Core.Scales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// Configuração da balança: modelo pela LISTA de modelos
/// conhecidos com o nome e a NOTA DE CONFIANÇA de cada um, porta com
/// rótulo amigável, e o GUIA do aparelho. Os ajustes editáveis ao lado são
/// a cópia local do modelo — o guia explica o que cada um faz.
/// </summary>
public sealed partial class ScalesViewModel
{
    // ----- configuração -------------------------------------------------------

    /// <summary>Os modelos que o BELBEZA sabe falar — a fonte da lista da janela.</summary>
    public IReadOnlyList<ScaleModel> Models => ScaleCatalog.Models;

    /// <summary>
    /// Builds a new list from Ports on every read, which is why RefreshPorts raises a change for
    /// PortNames after refilling Ports.
    /// </summary>
    public IReadOnlyList<string> PortNames
    {
        get
        {
            var names = new List<string>();
            names.AddRange(Ports.Select(p => p.Port));
            return names;
        }
    }

    public IReadOnlyList<int> Bauds => SerialSettings.Bauds;
    /// <summary>
    /// ApplySerial looks parities up here with First, which throws if a serial setting carries a
    /// parity that is not in this list.
    /// </summary>
    public IReadOnlyList<Choice<SerialParity>> Parities { get; } = new[]
    {
        new Choice<SerialParity>(SerialParity.None, "Nenhuma (N)"),
        new Choice<SerialParity>(SerialParity.Even, "Par (E)"),
        new Choice<SerialParity>(SerialParity.Odd, "Ímpar (O)"),
        new Choice<SerialParity>(SerialParity.Mark, "Marca (M)"),
        new Choice<SerialParity>(SerialParity.Space, "Espaço (S)")
    };

    /// <summary>
    /// Looked up with First in ApplySerial, which throws for a handshake that is not in this list.
    /// </summary>
    public IReadOnlyList<Choice<SerialHandshake>> Handshakes { get; } = new[]
    {
        new Choice<SerialHandshake>(SerialHandshake.None, "Nenhum"),
        new Choice<SerialHandshake>(SerialHandshake.RtsCts, "RTS/CTS (hardware)"),
        new Choice<SerialHandshake>(SerialHandshake.XonXoff, "XON/XOFF (software)")
    };

    /// <summary>"Do protocolo" é o padrão: a casa vem do cabeçalho da leitura.</summary>
    public IReadOnlyList<Choice<int?>> DecimalChoices { get; } = new[]
    {
        new Choice<int?>(null, "Do protocolo"),
        new Choice<int?>(3, "3 (gramas: 1,250 kg)"),
        new Choice<int?>(2, "2 (10 g: 1,25 kg)"),
        new Choice<int?>(1, "1 (100 g)"),
        new Choice<int?>(0, "0 (kg inteiro)")
    };

    // ----- o guia na tela -------------------------------------------------------

    /// <summary>
    /// Ao trocar o modelo, a serial do formulário vem do modelo: quem
    /// configura não começa sem sinal por serial errada.
    /// </summary>
    partial void OnModelChanged(ScaleModel value)
    {
        // While LoadDraft runs, the saved serial values are applied explicitly and must not be
        // replaced by the model's defaults. A null model leaves the form unchanged.
        if (value is null || _loading) return;
        ApplySerial(value.Serial);
    }

    /// <summary>
    /// The guide properties below have no setters and read through Model, so a model change has to
    /// raise their notifications here.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ModelHint), nameof(ModelGuide), nameof(ModelSource), nameof(Homologated),
        nameof(ProtocolName), nameof(IsGeneric), nameof(IsSoftwareStability), nameof(ProtocolNote))]
    private ScaleModel _model;
    [ObservableProperty] private string _port;
    [ObservableProperty] private int _baud = 9600;
    [ObservableProperty] private int _dataBits = 8;
    [ObservableProperty] private Choice<SerialParity> _parity;
    [ObservableProperty] private int _stopBits = 1;
    [ObservableProperty] private Choice<SerialHandshake> _handshake;
    /// <summary>
    /// Holds one of the DecimalChoices entries; Draft passes its Value, and null means the protocol
    /// decides.
    /// </summary>
    [ObservableProperty] private Choice<int?> _decimals;

    /// <summary>
    /// Empty text means no override: Draft then passes a null timeout.
    /// </summary>
    [ObservableProperty] private string _timeoutText = "";
    [ObservableProperty] private string _pollText = "250";
    [ObservableProperty] private string _stableReadingsText = "3";
    [ObservableProperty] private string _toleranceText = "0";
    [ObservableProperty] private string _minGramsText = "0";

    // posição do peso (formato genérico)
    [ObservableProperty] private string _positionStartText = "1";
    [ObservableProperty] private string _positionLengthText = "5";
    /// <summary>
    /// Two hex digits for the terminator byte, parsed with HexNumber in Draft; "03" is also what
    /// LoadDraft writes when there are no saved settings.
    /// </summary>
    [ObservableProperty] private string _terminatorText = "03";

    [ObservableProperty] private string _formError;
    [ObservableProperty] private bool _guideOpen;

    public string ModelHint => Model?.Hint;
    public IReadOnlyList<string> ModelGuide
    {
        get
        {
            var g = Model?.Guide;
            // An empty guide list yields null, the same as having no model.
            return g is { Count: > 0 } ? g : null;
        }
    }
    public string ModelSource => Model is null ? null : "Fonte: " + Model.Source;
    public bool Homologated => Model?.Homologated ?? false;
    public string ProtocolName => Model?.Protocol.Name;
    public string ProtocolNote => Model?.Protocol.Note;
    public bool IsGeneric => Model?.Protocol.Frame == ScaleFrame.Position;
    public bool IsSoftwareStability => Model?.Protocol.Stability == ScaleStabilitySource.Software;

    public string DataBitsText
    {
        get => DataBits.ToString(CultureInfo.InvariantCulture);
        set
        {
            // Any text other than "7" becomes 8 data bits. The generated DataBits setter notifies
            // only DataBits, so the change for DataBitsText is raised by hand.
            DataBits = value == "7" ? 7 : 8;
            OnPropertyChanged();
        }
    }

    public string StopBitsText
    {
        get => StopBits.ToString(CultureInfo.InvariantCulture);
        set
        {
            // Any text other than "2" becomes 1 stop bit; the notification for StopBitsText is
            // raised by hand, as with DataBitsText.
            StopBits = value == "2" ? 2 : 1;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// True only while LoadDraft runs; it is reset in a finally block, so an exception during
    /// loading cannot leave it set.
    /// </summary>
    private bool _loading;

    private void LoadDraft(ScaleSettings s)
    {
        _loading = true;
        try
        {
            // With no saved settings, the form starts on a fixed catalog entry looked up by its
            // id.
            Model = s?.Model ?? ScaleCatalog.ById("urano-pop-cb2");
            // With no saved port, the current Port is kept as it is; RefreshPorts may fill it in
            // later.
            Port = s?.Port ?? Port;
            ApplySerial(s?.Serial ?? Model.Serial);
            // A saved null matches "Do protocolo"; a saved value outside 0–3 has no match, and
            // First throws.
            Decimals = DecimalChoices.First(d => d.Value == s?.Decimals);
            TimeoutText = (s?.TimeoutMs)?.ToString(CultureInfo.InvariantCulture) ?? "";
            PollText = (s?.PollMs ?? 250).ToString(CultureInfo.InvariantCulture);

            var r = s?.EffectiveRules ?? ScaleRules.Default;
            StableReadingsText = r.StableReadings.ToString(CultureInfo.InvariantCulture);
            ToleranceText = r.ToleranceGrams.ToString(CultureInfo.InvariantCulture);
            MinGramsText = r.MinGrams.ToString(CultureInfo.InvariantCulture);

            // The position is stored zero-based and shown one-based: Start 0 is displayed as "1".
            // The terminator is shown as two hex digits, so 0x03 becomes "03" and 0x0D becomes
            // "0D".
            var p = s?.Position ?? new ScalePosition(1, 5, 0x03);
            PositionStartText = (p.Start + 1).ToString(CultureInfo.InvariantCulture);
            PositionLengthText = p.Length.ToString(CultureInfo.InvariantCulture);
            TerminatorText = p.Terminator.ToString("X2", CultureInfo.InvariantCulture);
            FormError = null;
        }
        finally
        {
            _loading = false;
        }
    }

    private void ApplySerial(SerialSettings serial)
    {
        // Data bits and stop bits go through the text properties, so values other than 7 or 2
        // collapse to 8 or 1.
        Baud = serial.Baud;
        DataBitsText = serial.DataBits.ToString(CultureInfo.InvariantCulture);
        Parity = Parities.First(p => p.Value == serial.Parity);
        StopBitsText = serial.StopBits.ToString(CultureInfo.InvariantCulture);
        Handshake = Handshakes.First(h => h.Value == serial.Handshake);
    }

    /// <summary>
    /// O que a tela pede vira configuração (ou uma mensagem). "Testar agora"
    /// e "Salvar" usam o mesmo caminho — o que o operador vê funcionar é o que grava.
    /// </summary>
    private ScaleSettings Draft()
    {
        // The old error is cleared first. Each check returns through Bad at the first failure, so
        // only one message shows at a time.
        FormError = null;
        if (Model is null) return Bad("Escolha o modelo da balança.");
        if (string.IsNullOrWhiteSpace(Port)) return Bad("Escolha a porta da balança.");

        int? timeout = null;
        // Blank or whitespace-only text leaves the timeout null. The ranges below are inclusive:
        // 200 and 10000 pass, 199 fails.
        if (TimeoutText.Trim().Length > 0)
        {
            if (!int.TryParse(TimeoutText, out var value) || value is < 200 or > 10000)
                return Bad("Tempo de resposta: de 200 a 10000 ms (vazio = do protocolo).");
            timeout = value;
        }
        if (!int.TryParse(PollText, out var poll) || poll is < 100 or > 5000)
            return Bad("Intervalo entre leituras: de 100 a 5000 ms.");
        if (!int.TryParse(StableReadingsText, out var stable) || stable is < 1 or > 10)
            return Bad("Leituras iguais para estabilizar: de 1 a 10.");
        if (!int.TryParse(ToleranceText, out var tolerance) || tolerance is < 0 or > 50)
            return Bad("Tolerância entre leituras: de 0 a 50 g.");
        if (!int.TryParse(MinGramsText, out var min) || min is < 0 or > 5000)
            return Bad("Peso mínimo: de 0 a 5000 g.");

        ScalePosition position = null;
        // The position fields are validated only for the generic position frame. For other
        // protocols the position stays null, and invalid text in those fields is ignored.
        if (IsGeneric)
        {
            if (!int.TryParse(PositionStartText, out var start) || start is < 1 or > 200)
                return Bad("Início do peso: posição de 1 a 200 no quadro.");
            if (!int.TryParse(PositionLengthText, out var length) || length is < 1 or > 12)
                return Bad("Tamanho do peso: de 1 a 12 caracteres.");
            // Parsed as a single byte, so "0D" gives 13, and anything above FF fails.
            if (!byte.TryParse(TerminatorText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var terminator))
                return Bad("Terminador em hexadecimal (ex.: 03 para ETX, 0D para CR).");
            // Converts back to zero-based: an entered "1" is stored as 0.
            position = new ScalePosition(start - 1, length, terminator);
        }

        // The instance id of the listed port with the chosen name, or null when the chosen port is
        // not in the current Ports list.
        var lockId = Ports.FirstOrDefault(p => p.Port == Port)?.InstanceId;
        return new ScaleSettings(
            Model.Id, Model.ProtocolId, Port,
            new SerialSettings(
                Baud, DataBits, Parity?.Value ?? SerialParity.None,
                StopBits, Handshake?.Value ?? SerialHandshake.None),
            Decimals?.Value, timeout, poll,
            new ScaleRules(stable, tolerance, min),
            position,
            lockId);
    }

    [RelayCommand]
    private void Save()
    {
        // Settings are stored only for users allowed to configure the scale, and only when Draft
        // accepts the form.
        if (!CanManage) return;
        var settings = Draft();
        if (settings is null) return;
        _s.Scale.Settings = settings;
        // ClearLog drops the log, counters and graph from before the change. Summary and
        // Configured are plain getters over the service, so their changes are raised by hand.
        ClearLog();
        Message = "Configuração da balança salva neste computador.";
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(Configured));
    }

    [RelayCommand]
    private async Task TryDraftAsync()
    {
        var settings = Draft();
        if (settings is null) return;
        Message = "Lendo com estes ajustes…";
        try
        {
            // Reads once with the unsaved draft; the stored settings are not touched.
            var x = await _s.Scale.ReadOnceAsync(settings, CancellationToken.None);
            // A new stabilizer with the Flag source judges this single reading against the draft's
            // rules, producing the weight that goes into the log.
            var w = new ScaleStabilizer(ScaleStabilitySource.Flag, settings.EffectiveRules).Push(x.Reading);
            AddLog(x, w);
            // Only the Weight and Zero states count as working; any other state shows the
            // stabilizer's description of it.
            Message = x.Reading.State is ScaleState.Weight or ScaleState.Zero
                ? "Funcionou: " + ScaleFormat.Kg(x.Reading.Grams ?? 0) + ". Toque em Salvar para usar estes ajustes."
                : ScaleStabilizer.Describe(x.Reading.State);
        }
        catch (IOException e)
        {
            // Only IOException is caught here, and its message is shown as is.
            Message = e.Message;
        }
    }

    /// <summary>
    /// Restaura para o recomendado das configurações de fábrica os
    /// ajustes de serial e as regras desse modelo, exceto os campos que definem
    /// onde está a máquina (modelo e porta).
    /// </summary>
    [RelayCommand]
    private void ResetToModel()
    {
        if (Model is null) return;
        // The values below match LoadDraft's defaults when there are no settings: protocol
        // decimals, no timeout, 250 ms poll, 3 stable readings, 0 tolerance and 0 minimum. The
        // position fields are left as they are.
        ApplySerial(Model.Serial);
        Decimals = DecimalChoices[0];
        TimeoutText = "";
        PollText = "250";
        StableReadingsText = "3";
        ToleranceText = "0";
        MinGramsText = "0";
        FormError = null;
    }

    [RelayCommand]
    private void Remove()
    {
        if (!CanManage) return;
        // Clears the stored settings and sets the live display back to the same "not configured"
        // state that Listen shows.
        _s.Scale.Settings = null;
        ClearLog();
        WeightText = "—";
        StatusText = "Balança não configurada";
        StatusKind = "off";
        LiveDetail = "";
        Message = "Balança removida deste computador.";
        OnPropertyChanged(nameof(Summary));
        OnPropertyChanged(nameof(Configured));
    }

    [RelayCommand]
    private void ToggleGuide() => GuideOpen = !GuideOpen;

    private ScaleSettings Bad(string text)
    {
        // Returns null so a caller can write return Bad(...), with FormError carrying the reason.
        FormError = text;
        return null;
    }
}
