using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Termômetro de cálculos (distância de suplicação).</summary>
public sealed record CalcDistance(string? Product, string? Ip, decimal? Distance);

/// <summary>Entrega 8 — status de impressão das etiquetas (fora do PDV; T-081).
/// POST /print/completed (marca tag 1/2 concluída; idempotente) e
/// POST /print/incomplete (failed -> IncompletePrinting=true; nunca muda venda).
/// Payload espelhado do Core.Pdv.</summary>
public sealed record PrintMarkInput(string CompanyId, string AccessKey, string EstabId,
    int TagNumber = 0, string? Label = null);
/// <summary>
/// Message defaults to null, so a failure can be reported with only the three identifiers.
/// </summary>
public sealed record PrintFailInput(string CompanyId, string AccessKey, string EstabId,
    string? Message = null);
