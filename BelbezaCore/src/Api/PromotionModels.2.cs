/*
 * Declares the live promotion list, the promotion page and detail, and the create and update
 * bodies, each mapped to explicit JSON keys.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// AsOf and Phase are plain strings, so no timestamp is parsed on read.
/// </summary>
public sealed record LivePromotions(
    [property: JsonPropertyName("items")] IReadOnlyList<PromotionRow> Items,
    [property: JsonPropertyName("asOf")] string AsOf,
    [property: JsonPropertyName("phase")] string Phase);

public sealed record PromotionPage(
    [property: JsonPropertyName("items")] IReadOnlyList<Promotion> Items,
    [property: JsonPropertyName("total")] int Total,
    [property: JsonPropertyName("nextCursor")] string? NextCursor);

public sealed record Promotion(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("priority")] long Priority,
    [property: JsonPropertyName("active")] bool Active);

/// <summary>
/// Priority, Uses and Combinable are nullable and omitted when null, so only name and kind are
/// certain to be sent.
/// </summary>
public sealed record PromotionInput(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("priority")] long? Priority,
    [property: JsonPropertyName("uses")] long? Uses,
    [property: JsonPropertyName("combinable")] bool? Combinable);

/// <summary>
/// Its keys differ from PromotionInput's. It has "acumulavel" where PromotionInput has
/// "combinable", and it has no kind or uses. The Caixas and Canais lists travel as
/// "caixaSelecionados" and "canaisSelecionados". The date and hour fields stay strings.
/// </summary>
public sealed record PromotionUpdate(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("priority")] long? Priority,
    [property: JsonPropertyName("acumulavel")] bool? Acumulavel,
    [property: JsonPropertyName("expiraUnidade")] string? ExpiraUnidade,
    [property: JsonPropertyName("expiraValor")] int? ExpiraValor,
    [property: JsonPropertyName("expiraDia")] int? ExpiraDia,
    [property: JsonPropertyName("dataInicio")] string? DataInicio,
    [property: JsonPropertyName("dataFim")] string? DataFim,
    [property: JsonPropertyName("horasHabilitadas")] bool? HorasHabilitadas,
    [property: JsonPropertyName("horaInicio")] string? HoraInicio,
    [property: JsonPropertyName("horaFim")] string? HoraFim,
    [property: JsonPropertyName("caixaSelecionados")] IReadOnlyList<string>? Caixas,
    [property: JsonPropertyName("tipoCondicao")] string? TipoCondicao,
    [property: JsonPropertyName("canaisSelecionados")] IReadOnlyList<string>? Canais);
