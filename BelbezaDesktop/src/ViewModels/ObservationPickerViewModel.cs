using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Belbeza.Core.Sales;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop.ViewModels;

/// <summary>
/// ViewModel do campo "Observação" da venda: digitar ou tocar frases prontas.
/// </summary>
/// <remarks>
/// A seleção e o texto vivem no <see cref="ObservationPicker" /> do Core. Esta classe só liga a tela a ele,
/// mais as regras de interface: teclado virtual, atalhos, quantidade e fechar a tela.
/// </remarks>
public sealed partial class ObservationPickerViewModel : ObservableObject, IOverlay
{
  private readonly AppServices _s;                    // serviços do app, para fechar a tela
  private readonly Action<string, int> _launch;       // confirmou: recebe a observação e a quantidade já prontas
  private readonly Action? _cancel;                   // cancelou ou fechou pelo X ou por Esc
  private bool _done;                                 // já fechou por uma dessas vias, não confirma nem cancela outra vez

  // Tamanhos da tela, sem e com o teclado virtual aberto.
  public const double RowHeight = 60;
  public const double ListMaxHeight = 390;
  public const double PopupWidth = 560;
  public const double KeyboardPopupWidth = 760;
  public const double KeyboardListMaxHeight = 150;
  public const double FieldHeight = 112;
  public const double KeyboardFieldHeight = 88;

  /// <summary>
  /// Intervalo máximo, em ms, entre teclas para tratá-las como rajada de leitor de código de barras.
  /// </summary>
  public const long ScannerGapMs = 40;

  /// <summary>
  /// Starts far in the past so the first key always has a gap well above ScannerGapMs; halving
  /// keeps nowMs - _lastKeyAt from overflowing.
  /// </summary>
  private long _lastKeyAt = long.MinValue / 2;        // quando chegou a tecla anterior, para medir o intervalo
  private bool _lastDigit;                            // a tecla anterior era dígito, para serem rajada
  private bool _burst;                                // uma rajada está em andamento
  private string _beforeKey = "";                     // texto antes da tecla que pode virar código: desfeito ao virar rajada

  /// <summary>Uma por frase pronta, na mesma ordem dos botões.</summary>
  public ObservableCollection<ObservationRow> Rows { get; } = [];

  public ObservationPickerViewModel(AppServices s, ObservationPicker picker,
    Action<string, int> launch, Action? cancel = null)
  {
    ArgumentNullException.ThrowIfNull(picker);
    _s = s; Picker = picker; _launch = launch; _cancel = cancel;
    for (int i = 0; i < picker.Options.Count; i++) Rows.Add(new ObservationRow(this, i, picker.Options[i].Label));
  }

  /// <summary>Seleção e texto da observação, no Core.</summary>
  public ObservationPicker Picker { get; }
  public string Product => Picker.Product;

  /// <summary>
  /// Teclado virtual aberto: a tela fica mais larga, a lista de frases mais baixa e o campo menor.
  /// </summary>
  [ObservableProperty, NotifyPropertyChangedFor(nameof(Width), nameof(ListLimit), nameof(TextHeight))]
  public partial bool KeyboardOpen { get; private set; }

  public double Width => KeyboardOpen ? KeyboardPopupWidth : PopupWidth;
  public double ListLimit => KeyboardOpen ? KeyboardListMaxHeight : ListMaxHeight;
  public double TextHeight => KeyboardOpen ? KeyboardFieldHeight : FieldHeight;

  /// <summary>O texto da observação, também editado pelo campo.</summary>
  public string Text
  {
    get => Picker.Text;
    set
    {
      // Ignores the echo when the field writes back the same text, and edits after the screen has
      // closed.
      if (_done || value == Picker.Text) return;
      Picker.SetText(value);
      Changed(false);
    }
  }

  /// <summary>
  /// The limit is only shown here; the picker itself keeps it.
  /// </summary>
  public string RemainingText => Full
    ? $"Não cabe mais: limite de {Observations.NoteMax} caracteres"
    : (Picker.Remaining == 1 ? "Resta 1 caractere" : "Restam " + Picker.Remaining.ToString(CultureInfo.InvariantCulture) + " caracteres");

  /// <summary>Faltam 20 caracteres ou menos, ou o limite já foi atingido.</summary>
  public bool NearLimit => Full || Picker.Remaining <= 20;

  /// <summary>O último toque não coube no limite de caracteres.</summary>
  [ObservableProperty, NotifyPropertyChangedFor(nameof(RemainingText), nameof(NearLimit))]
  public partial bool Full { get; private set; }

  public bool HasText => Picker.Text.Length > 0;
  public string Note => Picker.Note;
  public bool HasQuantity => Picker.Quantity is not null;
  /// <summary>
  /// Without a quantity set in the picker, the sale uses 1.
  /// </summary>
  public int Quantity => Picker.Quantity ?? 1;
  public string QuantityText => Quantity.ToString(CultureInfo.InvariantCulture);

  /// <summary>O texto foi trocado fora do campo.</summary>
  public event EventHandler? TextReplaced;
  /// <summary>Pede foco no campo sem trocar o texto.</summary>
  public event EventHandler? FocusTextRequested;

  private void Changed(bool full, bool replaced = false)
  {
    Full = full;
    OnPropertyChanged(nameof(Text));
    OnPropertyChanged(nameof(RemainingText));
    OnPropertyChanged(nameof(NearLimit));
    OnPropertyChanged(nameof(HasText));
    OnPropertyChanged(nameof(Note));
    // Only raised for changes made outside the field, so the view can move the caret without
    // reacting to its own typing.
    if (replaced) TextReplaced?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>Um toque numa frase pronta: junta-a ao texto.</summary>
  internal void Append(int index)
  {
    if (_done) return;
    // Picker.Append returns false when the phrase did not fit, which sets Full.
    Changed(!Picker.Append(index), replaced: true);
  }

  [RelayCommand]
  private void With() => Prefix(true);

  [RelayCommand]
  private void Without() => Prefix(false);

  private void Prefix(bool with)
  {
    if (_done) return;
    Changed(!Picker.Prefix(with), replaced: true);
  }

  /// <summary>Limpa o texto e devolve o foco ao campo.</summary>
  [RelayCommand]
  private void ClearText()
  {
    if (_done) return;
    Picker.Clear();
    Changed(false, replaced: true);
    FocusTextRequested?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>Foco no campo sem limpar nem trocar o texto.</summary>
  [RelayCommand]
  private void FocusText() => FocusTextRequested?.Invoke(this, EventArgs.Empty);

  /// <summary>Abre ou fecha o teclado virtual e devolve o foco ao campo.</summary>
  [RelayCommand]
  private void ToggleKeyboard()
  {
    if (_done) return;
    KeyboardOpen = !KeyboardOpen;
    FocusTextRequested?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>Fecha o teclado virtual, se aberto, e devolve o foco ao campo.</summary>
  [RelayCommand]
  private void HideKeyboard()
  {
    // No focus request when already closed, so a repeated hide does not steal focus.
    if (!KeyboardOpen) return;
    KeyboardOpen = false;
    FocusTextRequested?.Invoke(this, EventArgs.Empty);
  }

  [RelayCommand]
  private void More()
  {
    if (_done || !Picker.More()) return;
    QuantityChanged();
  }

  [RelayCommand]
  private void Less()
  {
    if (_done || !Picker.Less()) return;
    QuantityChanged();
  }

  private void QuantityChanged()
  {
    OnPropertyChanged(nameof(Quantity));
    OnPropertyChanged(nameof(QuantityText));
  }

  /// <summary>Trata uma tecla da tela; true quando a tecla foi consumida.</summary>
  public bool HandleKey(Key key) => HandleKey(key, Environment.TickCount64);

  /// <param name="nowMs">Relógio em ms, como <c>Environment.TickCount64</c>, injetável para testes.</param>
  public bool HandleKey(Key key, long nowMs)
  {
    bool digit = key is >= Key.D0 and <= Key.D9 or >= Key.NumPad0 and <= Key.NumPad9;
    long gap = nowMs - _lastKeyAt;
    _lastKeyAt = nowMs;
    // A key counts as burst only when it follows a digit within 40 ms and is itself a digit or
    // Enter, so a scanner's closing Enter is swallowed instead of confirming.
    bool burst = gap < ScannerGapMs && _lastDigit && (digit || key == Key.Enter);
    // Updated even for burst keys, so a long run of fast digits keeps counting as one burst.
    _lastDigit = digit;
    if (burst)
    {
      // Rajada de leitor de código de barras: desfaz o que a primeira tecla escreveu e ignora o resto.
      if (!_burst && !_done) { Picker.SetText(_beforeKey); Changed(false, replaced: true); }
      _burst = true;
      return true;                                    // ignorada: ainda é o mesmo código de barras
    }

    _burst = false;
    // Saved on every key not in a burst, so it holds the text before the digit that may turn out
    // to start a barcode.
    _beforeKey = Picker.Text;
    switch (key)
    {
      // Tab is consumed so focus stays in the field.
      case Key.Tab: return true;
      case Key.Enter or Key.F2: Confirm(); return true;
      case Key.Escape: Cancel(); return true;
      default: return false;
    }
  }

  [RelayCommand]
  private void Confirm() => Finish(Picker.Note);

  [RelayCommand]
  private void Cancel()
  {
    if (_done) return;
    _done = true;
    _s?.CloseOverlay();
    _cancel?.Invoke();
  }

  private void Finish(string note)
  {
    // Enter repeated plus the Confirm button would otherwise launch twice; _done makes Finish,
    // Cancel and Closed mutually exclusive.
    if (_done) return;                                // Enter repetido mais o botão Confirmar, uma observação só
    _done = true;
    _s?.CloseOverlay();
    // CloseOverlay runs before the callback, so the callback may open another overlay without it
    // being closed here.
    _launch(note, Quantity);
  }

  /// <summary>A tela foi fechada por fora: cancela, se ainda não tinha fechado.</summary>
  public void Closed()
  {
    if (_done) return;
    _done = true;
    // Closed from outside does not call CloseOverlay, since the screen is already gone.
    _cancel?.Invoke();
  }
}
