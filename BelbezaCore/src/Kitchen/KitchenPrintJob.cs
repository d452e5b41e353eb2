/*
 * Immutable value records for a kitchen print job, a batch of claimed jobs, a job's status text
 * and a failure's error message.
 */
namespace Belbeza.Core.Kitchen;

/// <summary>
/// Positional record, so equality compares every field, and updates such as new Attempts or
/// LeaseUntil values need a with-expression copy.
/// </summary>
public sealed record KitchenPrintJob(
    string Id,
    string OrderId,
    string? SectorId,
    string PrinterId,
    string DeviceId,
    string LocalKey,
    string Kind,
    int Copies,
    int Attempts,
    DateTimeOffset LeaseUntil,
    DateTimeOffset CreatedAt,
    KitchenTicketPayload Payload);

public sealed record KitchenClaimResult(IReadOnlyList<KitchenPrintJob> Jobs);

public sealed record KitchenJobStatus(string Status);

public sealed record KitchenFailInput(string Error);
