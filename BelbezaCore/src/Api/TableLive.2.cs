using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Instantâneo das mesas: versão, indicador de mudança (<c>Changed</c>), contas,
/// configurações, áreas e mesas mescladas.
/// </summary>
public sealed record TableLive(
    long Version,
    bool Changed,
    IReadOnlyList<TableSummary> Accounts,
    TableSettings Settings,
    IReadOnlyList<TableArea>? Areas,
    // Opcional: um payload sem o campo desserializa como null.
    IReadOnlyList<TableMergedNumber>? Merged = null);

/// <summary>
/// Area of the floor, with a flag telling whether it is available.
/// </summary>
public sealed record TableArea(
    long Id,
    string Name,
    bool Available);

/// <summary>
/// Explicit JSON names keep these fields camelCase even if the serializer uses another naming
/// policy. One entry per resulting table number, listing the tables merged into it.
/// </summary>
public sealed record TableMergedNumber(
    [property: JsonPropertyName("tableNumber")] int TableNumber,
    [property: JsonPropertyName("mergedFrom")] IReadOnlyList<TableMergedFrom> MergedFrom);

/// <summary>
/// One source table of a merge, carrying both its text identifier and its numeric table number.
/// </summary>
public sealed record TableMergedFrom(
    [property: JsonPropertyName("table")] string Table,
    [property: JsonPropertyName("tableNumber")] int TableNumber);
