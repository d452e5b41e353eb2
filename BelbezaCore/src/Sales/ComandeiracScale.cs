namespace Belbeza.Core.Sales;
using System.Threading;
using Belbeza.Core.Scales;

/// Comanda scale interaction shared by the comanda page and the local counter:
/// the store scale UI labels the action "Colocar" and sends the net weight it
/// captures. This decides which weight that is, and when not to send one at all.
public sealed record ComandeiraScaleLight(bool Green, string Label, string WeightText, bool Down);

/// <summary>
/// Action is what the caller does; NetGrams is set only for Issue, and Error is set only for Error.
/// </summary>
public sealed record ComandeiraTap(ComandeiraTapAction Action, int NetGrams = 0, string? Error = null);

public static class ComandeiraScale
{
    /// How long after listening starts a missing or older reading still counts as
    /// warming up rather than as an unresponsive scale.
    public static readonly TimeSpan Warmup = TimeSpan.FromSeconds(3);

    /// The only places these sentences are written, so every caller speaks alike.
    public const string UnstableError =
        "Peso não estabilizou. Espere a luz ficar verde e toque de novo.";
    public const string TareError =
        "Peso igual ou menor que a tara do prato. Coloque o prato com a comida na balança.";
    public const string EmptyError =
        "Balança sem peso. Coloque o prato com a comida na balança e toque de novo.";
    /// <summary>
    /// This is returned only while warming up, so the caller shows "wait" rather than "place the
    /// plate".
    /// </summary>
    public const string WarmupError = "Lendo a balança… Toque de novo em instantes.";
    public const string LimitError = "Peso acima do limite do item.";
    public const string ClearError = "Retire o prato anterior da balança antes da próxima comanda.";

    /// "Cleared" is positive evidence of an empty pan: a zero or negative state, or a
    /// parsed reading of zero grams or less. A missing reading is not evidence.
    public static bool Cleared(ScaleWeight? w) =>
        w?.State is ScaleState.Zero or ScaleState.Negative
        || w?.Grams is <= 0;

    /// Three poll periods plus the host timeout.
    public static TimeSpan FreshFor(int pollMs, int timeoutMs) =>
        TimeSpan.FromMilliseconds((3.0 * Math.Max(0, pollMs)) + Math.Max(0, timeoutMs));

    /// A null reading is NEVER fresh — absence is not proof of being recent.
    public static bool Fresh(DateTime? at, DateTime now, TimeSpan freshFor) =>
        at is { } t && now - t <= freshFor;

    /// A missing reading, or one that predates this page's listening, counts as
    /// warming up only within the warm-up window.
    public static bool WarmingUp(DateTime? at, DateTime listeningSince, DateTime now) =>
        (at is not { } t || t < listeningSince) && now - listeningSince < Warmup;

    /// "Green" means the reading is usable for a sale. The weight text is shown only
    /// for a parsed reading in a zero, stable or tare state.
    public static ComandeiraScaleLight Light(ScaleWeight? w, bool fresh, bool warmingUp)
    {
        // A stale reading is handled like a missing one. Inside the warm-up window it shows
        // "reading", not down, so a page that has just opened does not flash "unresponsive".
        if (w is null || !fresh)
            return warmingUp
                ? new(false, "Lendo a balança…", "—", false)
                : new(false, "Balança sem resposta", "—", true);

        // A failed or timed-out read is the same unreachable sentence.
        if (IsDown(w))
            return new(false, "Balança sem resposta", "—", true);

        // A parsed reading in an unstable, negative or overload state shows "—" rather than a
        // weight that is still moving or out of range.
        bool taps = w.Grams is not null
            && w.State is ScaleState.Zero or ScaleState.Weight or ScaleState.Tare;

        // Usable is tested first, so any usable reading reads "Estável" whatever its state. The
        // later arms only name why a reading cannot be sold.
        var label = w switch {
            _ when w.Usable => "Estável",
            { State: ScaleState.Zero }         => "Sem peso",
            { State: ScaleState.Unstable }     => "Instável",
            { State: ScaleState.Negative }     => "Peso negativo",
            { State: ScaleState.Overload }     => "Sobrecarga",
            { Stable: false }                  => "Instável",
            // Stable but not usable: below the minimum weight.
            _                                  => "Abaixo do mínimo",
        };
        var weight = taps && w.Grams is { } grams ? ScaleFormat.Kg(grams) : "—";
        // Green follows Usable alone. A zero reading can show its weight text and still be red.
        return new(w.Usable, label, weight, false);
    }

    /// The scale-driven product action. WarmingUp maps to WarmupError, not
    /// UnstableError, so the caller can tell "please wait" from "put it on the scale".
    public static ComandeiraTap Tap(
        ScaleWeight? w, bool fresh, bool warmingUp, int tareGrams, bool awaitingClear = false)
    {
        // Checked in the same order as Light, so the light and the tap never disagree about a
        // missing or stale scale.
        if (w is null || !fresh)
            return warmingUp
                ? new(ComandeiraTapAction.Error, 0, WarmupError)
                : new(ComandeiraTapAction.Manual);

        // Same failure boundary as Light: an unreachable scale falls back to manual entry.
        if (IsDown(w))
            return new(ComandeiraTapAction.Manual);

        // A previous pan still on the scale would sum into the next weighing.
        if (awaitingClear && !Cleared(w))
            return new(ComandeiraTapAction.Error, 0, ClearError);

        // NET is the reading minus the plate's tare.
        if (w.Usable && w.Grams is { } raw)
        {
            // Tare is subtracted only from a usable reading. For example, a 650 g reading with a
            // 250 g plate tare issues 400.
            var net = ScaleSale.NetGrams(raw, tareGrams);
            // A reading that holds only the empty plate, or less, gives zero or below and is
            // refused rather than issued as a zero-gram item.
            if (net <= 0) return new(ComandeiraTapAction.Error, 0, TareError);
            // Any net above 99999000 grams is refused with LimitError instead of being issued.
            if (net > 99999000)
                return new(ComandeiraTapAction.Error, 0, LimitError);
            return new(ComandeiraTapAction.Issue, net);
        }

        // This is reached only when the reading is not usable. The arm order matters: Unstable and
        // Zero are tested before the general Stable arm.
        var error = w switch
        {
            { State: ScaleState.Unstable }             => UnstableError,
            { State: ScaleState.Zero }                 => EmptyError,
            { State: ScaleState.Negative or ScaleState.Overload }
                                                       => $"{w.Message}.",
            // Stable but not usable: below the minimum weight.
            { Stable: true }                           =>
                $"{w.Message}. Coloque o prato com a comida na balança e toque de novo.",
            _                                          => UnstableError,
        };
        return new(ComandeiraTapAction.Error, 0, error);
    }

    /// <summary>
    /// Only Invalid and NoResponse count as down. Overload and Negative are readings, so they get an
    /// error message instead of manual entry.
    /// </summary>
    private static bool IsDown(ScaleWeight w) =>
        w.State is ScaleState.Invalid or ScaleState.NoResponse;
}
