using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Sales;

/// Documento, telefone, data e CEP do cadastro — máscara ao digitar e validação
/// na gravação. Núcleo puro: dígitos verificadores de CPF/CNPJ e datas sem horário.
public static partial class Docs
{
    /// As vinte e sete UFs da federação, em ordem alfabética.
    public static readonly IReadOnlyList<string> Ufs = [ "AC", "AL", "AM", "AP", "BA", "CE",
        "DF", "ES", "GO", "MA", "MG", "MS", "MT", "PA", "PB", "PE", "PI", "PR", "RJ", "RN", "RO",
        "RR", "RS", "SC", "SE", "SP", "TO" ];

    /// <summary>
    /// Only ASCII 0–9 are kept, so CheckDigit's d[i] - '0' is always 0..9.
    /// </summary>
    public static string OnlyDigits(string? v) => new(v?.Where(char.IsAsciiDigit).ToArray() ?? []);

    /// Verificador de CPF/CNPJ — um dígito pelos pesos dados, pesos só nos dígitos
    /// anteriores; menos de 2 → 0, senão 11 menos o resto. Único definidor deste
    /// algoritmo para os dois documentos.
    static int CheckDigit(string d, int[] weights)
    {
        var s = 0;
        // Weights cover only the digits before the one being checked: 9 then 10 for CPF, 12 then
        // 13 for CNPJ.
        for (var i = 0; i < weights.Length; i++) s += weights[i] * (d[i] - '0');
        var r = s % 11;
        // Remainder 0 or 1 gives 0; otherwise 11 - r, always in 2..9, so it never yields 10.
        return r >= 2 ? 11 - r : 0;
    }

    public static bool IsValidCpf(string? input)
    {
        var d = OnlyDigits(input);
        // Repeated-digit strings like 11111111111 pass the check-digit sums, so they are refused
        // first.
        if (d.Length != 11 || d.All(c => c == d[0])) return false;
        return CheckDigit(d, [10, 9, 8, 7, 6, 5, 4, 3, 2]) == d[9] - '0'
            && CheckDigit(d, [11, 10, 9, 8, 7, 6, 5, 4, 3, 2]) == d[10] - '0';
    }

    public static bool IsValidCnpj(string? input)
    {
        var d = OnlyDigits(input);
        if (d.Length != 14 || d.All(c => c == d[0])) return false;
        return CheckDigit(d, [5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2]) == d[12] - '0'
            && CheckDigit(d, [6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2]) == d[13] - '0';
    }

    /// O tipo do documento ("pf" pelo comprimento e verificadores válidos, "pj" idem,
    /// nulo se não for nenhum dos dois).
    public static string? DocumentKind(string? input)
    {
        var d = OnlyDigits(input);
        // Length decides which check runs, so a 14-digit CNPJ is never tried as a CPF.
        return d.Length == 11 ? IsValidCpf(d) ? "pf" : null
             : d.Length == 14 ? IsValidCnpj(d) ? "pj" : null
             : null;
    }

    /// Máscara enquanto digita — até 11 dígitos viram CPF, acima disso CNPJ.
    public static string MaskDocument(string? v)
    {
        var d = OnlyDigits(v);
        if (d.Length > 14) d = d[..14];
        // CPF dots go before digits 3 and 6, CNPJ before 2 and 5; -1 means no slash for a CPF.
        var masks = d.Length <= 11 ? new[] { 3, 6 } : new[] { 2, 5 };
        var slash = d.Length > 11 ? 8 : -1;
        var dash = d.Length > 11 ? 12 : 9;
        var sb = new StringBuilder();
        for (var i = 0; i < d.Length; i++)
        {
            // Separators are added before the digit at that index, so none trails: "123" stays
            // "123", "1234" becomes "123.4".
            if (masks.Contains(i)) sb.Append('.');
            if (i == slash) sb.Append('/');
            if (i == dash) sb.Append('-');
            sb.Append(d[i]);
        }
        return sb.ToString();
    }

    /// Máscara enquanto digita — até 10 dígitos no formato do fixo (DDD + 8), 11 no
    /// do celular (DDD + 9).
    public static string MaskPhone(string? v)
    {
        var d = OnlyDigits(v);
        if (d.Length > 11) d = d[..11];
        // Ten digits use a 4+4 split and eleven 5+4: "11987654321" → "(11) 98765-4321".
        return d.Length <= 2 ? (d.Length == 0 ? "" : "(" + d)
            : d.Length <= 6 ? "(" + d[..2] + ") " + d[2..]
            : d.Length <= 10 ? $"({d[..2]}) {d[2..6]}-{d[6..]}"
            : $"({d[..2]}) {d[2..7]}-{d[7..]}";
    }

    public static string MaskCep(string? v)
    {
        var d = OnlyDigits(v);
        if (d.Length > 8) d = d[..8];
        // "12345678" → "12345-678"; five or fewer digits get no dash.
        return d.Length > 5 ? d[..5] + "-" + d[5..] : d;
    }

    /// DDD sem zero + fixo iniciado em 2–5 ou celular iniciado em 9.
    public static bool IsValidPhone(string? v) => PhoneRegex().IsMatch(OnlyDigits(v));
    /// <summary>
    /// Only the eleven-digit mobile form with a 9 after the DDD passes; landlines never do.
    /// </summary>
    public static bool IsValidWhatsapp(string? v) => WhatsappRegex().IsMatch(OnlyDigits(v));

    /// E-mail sem o RFC inteiro: aceitar demais é o aceitável.
    public static bool IsValidEmail(string? v)
    {
        var s = (v ?? "").Trim();
        // 254 is the overall limit applied before the regex; the regex itself wants one "@" and a
        // final label of two or more characters.
        return s.Length <= 254 && EmailRegex().IsMatch(s);
    }

    /// A data do cadastro em dd/MM/aaaa, com calendário real.
    public static DateOnly? ParseDateBr(string? text)
        => DateOnly.TryParseExact((text ?? "").Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    /// <summary>
    /// Invariant culture keeps "/" as the separator whatever the thread culture is.
    /// </summary>
    public static string FormatDateBr(DateOnly d) => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    /// ISO aaaa-MM-dd → brasileiro; o que não parece data passa como veio.
    public static string IsoToBr(string? iso)
        => DateOnly.TryParseExact(iso ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? FormatDateBr(d) : iso ?? "";

    public static string ToIso(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// Máscara de data enquanto digita — dd/MM/aaaa.
    public static string MaskDate(string? v)
    {
        var d = OnlyDigits(v);
        if (d.Length > 8) d = d[..8];
        // "01022024" → "01/02/2024"; only shape, no calendar check, which ParseDateBr does.
        return d.Length <= 2 ? d : d.Length <= 4 ? d[..2] + "/" + d[2..] : $"{d[..2]}/{d[2..4]}/{d[4..]}";
    }

    [GeneratedRegex(@"^[1-9][1-9]([2-5]\d{7}|9\d{8})$")]
    private static partial Regex PhoneRegex();
    [GeneratedRegex(@"^[1-9][1-9]9\d{8}$")]
    private static partial Regex WhatsappRegex();
    [GeneratedRegex(@"^[^@\s]+@[^@\s]+\.[^@\s]{2,}$")]
    private static partial Regex EmailRegex();
}
