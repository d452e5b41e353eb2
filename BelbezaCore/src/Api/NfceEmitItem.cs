/*
 * NFC-e line item with product codes, fiscal codes, quantity and per-line amounts. Only Cest is
 * nullable.
 */
using System.Text.Json;

namespace Belbeza.Core.Api;

public record NfceEmitItem(string Gtin, string Codigo, string Nome, string Ncm, string Cfop,
    string Unidade, decimal Qtd, decimal ValorUnitario, decimal ValorDesconto, decimal ValorAcessorias,
    string? Cest, decimal PisCofins);
