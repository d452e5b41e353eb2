/*
 * Result of a sync run: counts, an offline flag and an optional problem message.
 */
namespace Belbeza.Desktop.Services;

public sealed record SyncResult(int Sent, int Products, bool Offline, string? Problem);
