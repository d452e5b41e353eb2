namespace Belbeza.Core.Api;

// Parts of a Party as the server sends them; no caller reads their fields yet, so they hold none
// (like EmptyInput).
public sealed class PartyAddress;

public sealed class CreditScorePeriod;
