namespace Belbeza.Core.Api;

/// <summary>Body of a table claim: the station ids and the claiming device.</summary>
public sealed record TableClaimInput(IReadOnlyList<string> StationIds, string Device);
