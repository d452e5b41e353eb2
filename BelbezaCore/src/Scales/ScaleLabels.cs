namespace Belbeza.Core.Scales;

/// <summary>
/// O decodificador de etiqueta GTIN-13 de balança por máscara — prefixo fixo,
/// código do produto, total ou peso, e dígito verificador mod-10.
/// </summary>
public static class ScaleLabel
{
    /// <summary>
    /// Sugestões de máscara para oferecer na tela.
    /// </summary>
    public static readonly IReadOnlyList<(string Mask, string Label)> Presets =
    [
        ("2CCCCCTTTTTTD", "Código de 5 dígitos + total (Toledo e Urano de fábrica)"),
        ("2CCCCCCTTTTTD", "Código de 6 dígitos + total"),
        ("2CCCCCPPPPPPD", "Código de 5 dígitos + peso"),
        ("2CCCCCCPPPPPD", "Código de 6 dígitos + peso"),
        ("2CCCC0TTTTTTD", "Código de 4 dígitos + total"),
    ];

    /// <summary>Mensagem com o motivo se a máscara não é uma etiqueta GTIN-13; <c>null</c> se é válida.</summary>
    public static string? ValidateMask(string mask)
    {
        // Exactly one mask character per barcode digit, with the check digit in the last position.
        if (mask.Length != 13)
            return "A máscara tem 13 caracteres (um por dígito do código de barras).";
        if (mask[12] != 'D')
            return "O último caractere é o dígito verificador (D).";
        if (!mask[..12].All(c => char.IsAsciiDigit(c) || c is 'C' or 'P' or 'T'))
            return "Use só dígitos fixos, C (código), T (total) ou P (peso).";
        if (!mask.Contains('C', StringComparison.Ordinal))
            return "Informe onde está o código do produto (C).";
        // Equal results mean both or neither are present, and both cases are rejected, so exactly
        // one kind of value block exists.
        if (mask.Contains('T', StringComparison.Ordinal) == mask.Contains('P', StringComparison.Ordinal))
            return "Use T (total) ou P (peso), não os dois.";
        // A leading letter would let the code and value blocks start the barcode with no fixed
        // prefix to tell scale labels apart.
        if (!char.IsAsciiDigit(mask[0]))
            return "O código começa com um prefixo fixo (normalmente 2).";
        return null;
    }

    /// <summary>
    /// Divide a etiqueta de acordo com a máscara — <c>null</c> se o comprimento ou o
    /// dígito verificador estão errados, os campos fixos não batem, ou a máscara não é válida.
    /// </summary>
    public static ScaleLabelValue? Parse(string mask, string code)
    {
        if (ValidateMask(mask) is not null)
            return null;
        // Surrounding whitespace from a scanner is dropped before the length check; inner spaces
        // still fail.
        code = code.Trim();
        if (code.Length != 13 || !code.All(char.IsAsciiDigit) || !CheckDigitOk(code))
            return null;

        string product = "", value = "";
        ScaleLabelKind? kind = null;
        // Index 12 is the check digit, already verified, so it is not copied into any field.
        for (int i = 0; i < 12; i++)
        {
            switch (mask[i])
            {
                case 'C': product += code[i]; break;
                case 'T': value += code[i]; break;
                // Kind is set only on P; T leaves it null, which becomes Total after the loop.
                case 'P': value += code[i]; kind = ScaleLabelKind.Weight; break;
                // Fixed digits in the mask must match the code exactly, so a label with another
                // prefix is not decoded.
                default:
                    if (mask[i] != code[i])
                        return null;
                    break;
            }
        }
        // Value is never empty here because the mask was validated to hold T or P; leading zeros
        // are dropped, for example "001250" gives 1250.
        return new ScaleLabelValue(product, kind ?? ScaleLabelKind.Total,
            long.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>Dígito verificador mod-10, pesos alternando 1/3.</summary>
    public static bool CheckDigitOk(string code)
    {
        // Weights are 1 on even indices and 3 on odd ones; for "789100031550" the sum is 81, so
        // the check digit is (10 − 1) % 10 = 9.
        int sum = 0;
        for (int i = 0; i < 12; i++)
            sum += (code[i] - '0') * (i % 2 == 0 ? 1 : 3);
        // The outer % 10 turns a sum ending in 0 into check digit 0 instead of 10.
        return (10 - (sum % 10)) % 10 == code[12] - '0';
    }
}
