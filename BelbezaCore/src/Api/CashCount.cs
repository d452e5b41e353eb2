namespace Belbeza.Core.Api;

/// <summary>Obliczenia operatora przy zamknięciu kasy.</summary>
public sealed record CashCount(string Method, long CountedCents, long SystemCents, long DifferenceCents);
