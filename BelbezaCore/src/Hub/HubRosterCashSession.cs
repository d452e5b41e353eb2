namespace Belbeza.Core.Hub;

// an open cash drawer
public sealed record HubRosterCashSession(
    string Id, int Number, string UserId, string UserName, DateTimeOffset OpenedAt,
    bool StoreCash = false, string? HubDeviceId = null, string? ConflictSessionId = null);
