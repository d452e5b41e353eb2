namespace Belbeza.Core.Hub;

/// <summary>
/// Serialized through HubRowsJson with SnakeCaseLower, so this goes out as deposit_id, item_id and
/// amount_cents; renaming a parameter renames the JSON key.
/// </summary>
public sealed record AllocationRow(
    string DepositId,
    string ItemId,
    int AmountCents);
