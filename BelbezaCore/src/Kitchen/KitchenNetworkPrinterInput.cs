/*
 * Network printer given by local key, name and address; model and paper are optional.
 */
namespace Belbeza.Core.Kitchen;

public sealed record KitchenNetworkPrinterInput(
    string LocalKey,
    string Name,
    string Address,
    string? Model = null,
    int? PaperMm = null);
