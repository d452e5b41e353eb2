namespace Belbeza.Core.Hub;

/// <summary>
/// SubKind and AreaCode are the only nullable members of a route; with DefaultIgnoreCondition.Never
/// they serialize as explicit null rather than being dropped.
/// </summary>
public sealed record StationRouteRow(
    string StationCode,
    string CatKind,
    string? SubKind,
    string Action,
    string? AreaCode);
