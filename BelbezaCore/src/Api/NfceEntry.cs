using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>NFC-e do período para preencher Vendas como fonte secundária, sem substituir vendas do banco local.</summary>
/// <param name="Modelo">Tipo de documento fiscal: <c>"65"</c> = NFC-e, <c>"55"</c> = NF-e. Ausente em integrações antigas = null = tratado como NFC-e.</param>
public sealed record NfceEntry(
    long IdSangria,
    string ControleId,
    string? PdvId,
    string Data,
    decimal Total,
    string Formas,
    string? ClienteChave,
    string? Cnpj,
    string? Nome,
    string? Email,
    string? Telefone,
    bool Cancelado,
    string CanceladoObs,
    string? Retorno,
    string? Protocolo,
    string? Chave,
    decimal? Prd,
    string? Modelo);
