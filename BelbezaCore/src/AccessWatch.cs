using System;
using System.Threading;

namespace Belbeza.Core;

/// <summary>
/// Notices when the server's access version for the session changed
/// (<see cref="Belbeza.Core.Api.MeInfo.AccessVersion"/>) and decides when /me
/// must be asked again. The ask is one shared single-flight: every window
/// goes through the same instance, so two windows seeing the same new version
/// ask only once per <see cref="RetryGap"/>. An idle poll
/// (<see cref="IdleGap"/>) is measured from the last /me received.
/// </summary>
public sealed class AccessWatch
{
    /// <summary>
    /// The header the server stamps on responses with the access version.
    /// </summary>
    public const string Header = "x-belbeza-access";

    /// <summary>
    /// Minimum time between two asks for the same version.
    /// </summary>
    public static readonly TimeSpan RetryGap = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Time without any /me after which activating a window polls again.
    /// </summary>
    /// <remarks>
    /// `MeReceived` must be stamped on every received /me, otherwise the idle
    /// poll would start from an answer that never happened.
    /// </remarks>
    public static readonly TimeSpan IdleGap = TimeSpan.FromMinutes(1);

    /// <summary>
    /// The version the server is showing, formatted as it travels in the header.
    /// <c>null</c> when there is nothing to compare.
    /// </summary>
    public static string? Of(Belbeza.Core.Api.MeInfo? me) =>
        me?.AccessVersion is long v
            ? v.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : null;

    /// <summary>
    /// Is the version seen different from the one known? A blank <paramref name="seen"/>
    /// never triggers: without a version to compare there is nothing to ask.
    /// </summary>
    public static bool IsStale(string? known, string? seen)
    {
        if (string.IsNullOrWhiteSpace(seen)) return false;
        return !string.Equals(known, seen.Trim(), StringComparison.Ordinal);
    }

    private readonly Lock _gate = new();
    private DateTimeOffset _askedAt = DateTimeOffset.MinValue;
    private string? _asked;
    private DateTimeOffset _meAt = DateTimeOffset.MinValue;

    /// <summary>
    /// Asks at most once per <see cref="RetryGap"/> for the same version.
    /// Returns true only to the caller that should send the request.
    /// </summary>
    public bool ShouldRefresh(string? known, string? seen, DateTimeOffset now)
    {
        if (!IsStale(known, seen)) return false;
        string v = seen!.Trim();
        lock (_gate)
        {
            // The same gap for two windows in the same flight.
            if (v == _asked && now - _askedAt < RetryGap) return false;
            _asked = v;
            _askedAt = now;
            return true;
        }
    }

    /// <summary>
    /// Every /me received, even with no restriction to show.
    /// </summary>
    public void MeReceived(DateTimeOffset now)
    {
        lock (_gate) _meAt = now;
    }

    /// <summary>
    /// True when there has been no /me for <see cref="IdleGap"/>; the caller
    /// that gets true owns the ask, and the time is stamped at once.
    /// </summary>
    public bool ShouldPollOnActivate(DateTimeOffset now)
    {
        lock (_gate)
        {
            if (now - _meAt < IdleGap) return false;
            _meAt = now;
            return true;
        }
    }
}
