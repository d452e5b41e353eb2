using System.Globalization;

namespace Belbeza.Core.Kitchen;

public static class KitchenTiming
{
    /// <summary>
    /// The kitchen SLA row's color for one pedido — a pure threshold over
    /// `((now - createdAt) / (dueAt - createdAt))*100 ≥ warnPct`.
    /// </summary>
    /// <remarks>
    /// A pedido becomes <see cref="KitchenSla.Late"/> once `now` reaches its
    /// `dueAt`. Printing and routing never look at this.
    /// </remarks>
    /// <param name="warnPct">
    /// The yellow threshold as an integer PERCENT of the window.
    /// <see cref="KitchenSla.Warn"/> uses `>=`.
    /// </param>
    public static KitchenSla Sla(DateTimeOffset createdAt, DateTimeOffset dueAt, DateTimeOffset now, int warnPct)
    {
        var created = createdAt.ToUnixTimeMilliseconds();
        var due = dueAt.ToUnixTimeMilliseconds();
        var ts = now.ToUnixTimeMilliseconds();
        // This check comes first, so a due time at or before the created time is always Late.
        if (ts >= due) return KitchenSla.Late;
        var windowMs = Math.Max(due - created, 1);   // defensive: no /0 on a zero window
        // For example, created at 0, due at 20 min and now at 15 min gives 75%, which is Warn when
        // warnPct is 75.
        var elapsedPct = (double)(ts - created) / windowMs * 100d;
        return elapsedPct >= warnPct ? KitchenSla.Warn : KitchenSla.Ok;
    }

    /// <summary>Elapsed `mm:ss`, or `h:mm:ss` past an hour. Clamps a future createdAt to 0.</summary>
    public static string Elapsed(DateTimeOffset createdAt, DateTimeOffset now)
    {
        // Partial seconds are truncated, so 59.9 s shows as 00:59.
        var seconds = Math.Max(0L, (long)(now - createdAt).TotalSeconds);
        return seconds >= 3600
            ? string.Create(CultureInfo.InvariantCulture, $"{seconds / 3600}:{seconds / 60 % 60:00}:{seconds % 60:00}")
            : string.Create(CultureInfo.InvariantCulture, $"{seconds / 60:00}:{seconds % 60:00}");
    }

    /// <summary>
    /// The row's remaining-time label against `dueAt`: before it, "faltam N
    /// min" (rounded up, so under a minute reads 1); exactly at it, "no
    /// prazo"; after it, "atrasado N min". Late minutes clamp ≥1 so a pedido
    /// past its window never reads "atrasado 0 min".
    /// </summary>
    public static string Remaining(DateTimeOffset dueAt, DateTimeOffset now)
    {
        var minutesLeft = (dueAt - now).TotalMinutes;
        if (minutesLeft >= 0)
        {
            // Any fraction rounds up, so 0.2 min left reads "faltam 1 min". Only exactly zero
            // reads "no prazo".
            var left = (int)Math.Ceiling(minutesLeft);
            return left > 0 ? "faltam " + left.ToString(CultureInfo.InvariantCulture) + " min" : "no prazo";
        }
        // For example, 1.5 min late reads "atrasado 1 min", and 0.3 min late is clamped up to 1.
        var late = Math.Max(1, (int)Math.Floor(-minutesLeft));
        return "atrasado " + late.ToString(CultureInfo.InvariantCulture) + " min";
    }

    /// <summary>
    /// Whether a pedido still belongs on the full board: one not done with an item still not
    /// ready always does; a done pedido while it was done at or after `cutoff`; one whose items
    /// are all ready while the last became ready at or after it. With no done time and no items
    /// there is nothing to tell, and it is not.
    /// </summary>
    public static bool RelevantToBoard(DateTimeOffset? doneAt, IEnumerable<DateTimeOffset?> readyAt, DateTimeOffset cutoff)
    {
        if (doneAt is { } done) return done >= cutoff;
        DateTimeOffset? last = null;
        foreach (var at in readyAt)
        {
            if (at is null) return true;
            if (last is null || at > last) last = at;
        }
        return last >= cutoff;
    }

    /// <summary>São Paulo time — a fixed -3h offset, no time-zone lookup.</summary>
    public static DateTimeOffset Sp(DateTimeOffset at) => at.ToOffset(TimeSpan.FromHours(-3));

    /// <summary>
    /// The date is taken at -3h, so 01:00 UTC counts as the previous day.
    /// </summary>
    public static string SpDate(DateTimeOffset at) => Sp(at).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
}
