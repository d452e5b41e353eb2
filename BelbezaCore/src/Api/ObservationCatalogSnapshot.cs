/*
 * Immutable records for an observation catalog, grouping option id and label pairs under each
 * category id.
 */
namespace Belbeza.Core.Api;

public sealed record ObservationOptionRef(string Id, string Label);

public sealed record ObservationCategoryOptions(
    string CategoryId,
    IReadOnlyList<ObservationOptionRef> Options);

/// <summary>
/// Version is a plain string with no format checks in these records.
/// </summary>
public sealed record ObservationCatalog(
    string Version,
    IReadOnlyList<ObservationCategoryOptions> Categories);

/// <summary>Respuesta para polling anónimo idempotente.</summary>
public sealed record ObservationSync(
    bool Active,
    string Version,
    bool NotModified,
    IReadOnlyList<ObservationCategoryOptions> Categories);
