using System.Globalization;
using System.Linq;

namespace Belbeza.Core.Sales;

/// <summary>
/// El teclado del modo teléfono, sin estado de pantalla: este objeto es código puro probado sin pantalla.
///
/// Digita el número de una comanda (sólo dígitos) y PIDE crearla o abrirla. El visor dice en todo
/// momento qué va a pasar, en la misma voz del botón: con el número digitado se lee la comanda;
/// vacío, "✓ abre una comanda nueva".
/// </summary>
public sealed class TableKeypad
{
    public const char Comma = ',';
    /// <summary>
    /// Four, the digit count of the largest accepted number 9999; Type refuses a fifth digit before
    /// parsing.
    /// </summary>
    public static readonly int MaxLength = 9999.ToString(System.Globalization.CultureInfo.InvariantCulture).Length;

    /// <summary>Tras cuánto tiempo abierta una comanda recibe el aviso de <see cref="StaleText"/>.</summary>
    public static readonly TimeSpan StaleAfter = TimeSpan.FromHours(12);

    /// <summary>Los dígitos del visor, sin ceros a la izquierda.</summary>
    public string Digits { get; private set; } = "";

    /// <summary>Con el visor vacío, ✓ abre una comanda nueva.</summary>
    public bool IsEmpty => Digits.Length == 0;

    /// <summary>El número digitado, o null si no hay número válido — el visor vacío.</summary>
    public int? Number => Parse(Digits);

    /// <summary>Un dígito al final (0–9). Devuelve false —dígito fuera de rango, un 0 al comienzo o
    /// el visor lleno— en vez de lanzar: ninguna comanda es la 0.</summary>
    public bool Type(int digit)
    {
        // Out-of-range digits return false instead of throwing, so a stray key press cannot break
        // the keypad.
        if (digit is < 0 or > 9) return false;
        // A leading zero is refused, which keeps Digits free of leading zeros and keeps ticket 0
        // untypeable.
        if (IsEmpty && digit == 0) return false;
        if (Digits.Length >= MaxLength) return false;
        // The candidate is built and parsed before it is stored, so Digits only ever holds a
        // number from 1 to 9999.
        var next = string.Concat(Digits.AsSpan(), ((char)('0' + digit)).ToString());
        if (Parse(next) == null) return false;
        Digits = next;
        return true;
    }

    /// <summary>Una tecla por su símbolo: sólo los dígitos escriben; lo demás devuelve false.</summary>
    public bool Type(char c) => c is >= '0' and <= '9' && Type(c - '0');

    /// <summary>El aviso del visor vacío.</summary>
    public const string OpenNextHint = "✓ com o visor vazio abre uma comanda nova";

    /// <summary>El visor en vivo, en la voz del modo — "Comanda" o "Mesa" y, con dígitos, el número.</summary>
    public string Display(TableWords words) => IsEmpty ? words.One : words.One + " " + Digits;

    /// <summary>Borra el último dígito; false con el visor vacío.</summary>
    public bool Back()
    {
        if (IsEmpty) return false;
        // Removing the last digit can leave the display empty, and then Number is null again.
        Digits = Digits[..^1];
        return true;
    }

    public void Clear() => Digits = "";

    /// <summary>
    /// IsEmpty is passed separately because a null Number alone cannot tell an empty display from
    /// an invalid one.
    /// </summary>
    public TableKeypadDecision Confirm(IEnumerable<Api.TableSummary> accounts, bool sequential) => Decide(Number, accounts, sequential, IsEmpty);

    /// <summary>La decisión, pura para el test. Sin número válido (del 1 al 9999): con el visor vacío
    /// en modo secuencial, abrir la siguiente; si no, nada. Con una comanda activa de ese número: se
    /// abre si acepta items, o es <see cref="TableKeypadKind.NotOpen"/> si ya no
    /// (<see cref="NotOpenText"/>). Sin comanda: nueva en modo secuencial, captura si no.</summary>
    public static TableKeypadDecision Decide(int? number, IEnumerable<Api.TableSummary> accounts, bool sequential, bool empty = false)
    {
        // An empty display yields OpenNext only in sequential mode; any other missing or out-of-range
        // number does nothing.
        if (number is not { } n || n < 1 || n > Tables.MaxNumber)
            return new TableKeypadDecision(sequential && empty ? TableKeypadKind.OpenNext : TableKeypadKind.None);
        // Only an active account with this number counts, so a closed ticket with the same number
        // is treated as absent.
        var existing = accounts.FirstOrDefault(a => a.TableNumber == n && Tables.IsActive(a.Status));
        return existing != null
            ? new TableKeypadDecision(TableRequests.AcceptsItems(existing.Status) ? TableKeypadKind.Open : TableKeypadKind.NotOpen, n, existing.Id)
            : new TableKeypadDecision(sequential ? TableKeypadKind.New : TableKeypadKind.Capture, n);
    }

    /// <summary>El aviso de que el número tecleado fue fusionado en otra comanda. Null sin número, sin
    /// la foto de fusionadas, si la comanda tecleada sigue activa o si no figura entre las fusionadas.</summary>
    public static string? MergedText(int? number, IEnumerable<Api.TableSummary> accounts, IEnumerable<Api.TableMergedNumber>? merged, bool tabs)
    {
        ArgumentNullException.ThrowIfNull(accounts);
        // An active account with the typed number wins over the merge record, so a number reused
        // after a merge opens normally.
        if (number is not int n || merged == null || accounts.Any(a => a.TableNumber == n && Tables.IsActive(a.Status)))
            return null;
        var m = merged.FirstOrDefault(x => x.Number == n);
        return m is null ? null : Tables.MergedText(n, m.IntoNumber, tabs);
    }

    /// <summary>El aviso de la comanda que se quedó abierta más de <see cref="StaleAfter"/>. Null si la
    /// fecha de apertura no se lee o la comanda es más reciente.</summary>
    public static string? StaleText(TableWords words, Api.TableSummary account, DateTimeOffset now)
    {
        ArgumentNullException.ThrowIfNull(words);
        ArgumentNullException.ThrowIfNull(account);
        // Timestamps without an offset are read as UTC; an unreadable OpenedAt gives no warning at
        // all.
        if (!DateTimeOffset.TryParse(account.OpenedAt, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var local)
            || now - local < TableKeypad.StaleAfter)
            return null;
        // Shown at a fixed UTC-3 offset, so 02:00Z reads as 23:00 of the previous day.
        var when = local.ToOffset(TimeSpan.FromHours(-3)).ToString("dd/MM HH:mm", CultureInfo.InvariantCulture);
        return $"{words.One} {account.TableNumber.ToString(CultureInfo.InvariantCulture)} está aberta há {Tables.Duration(Tables.MinutesSince(account.OpenedAt, now))} (desde {when}). Toque ✓ de novo para lançar nela.";
    }

    /// <summary>El letrero de una comanda activa que ya no acepta items.</summary>
    public static string NotOpenText(TableWords words, int number) =>
        words.One + " " + number + " não está aberta";

    private static int? Parse(string digits)
    {
        // The length check runs before parsing, and NumberStyles.None rejects signs, spaces and
        // separators, so "+12" or " 5" parse to null.
        return digits.Length > 0 && digits.Length <= MaxLength
            && int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n is >= 1 and <= Tables.MaxNumber
            ? n : null;
    }
}
