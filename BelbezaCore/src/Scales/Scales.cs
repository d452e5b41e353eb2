namespace Belbeza.Core.Scales;

/// <summary>
///When a run of readings counts as settled, how far apart its readings may be, and the least
///weight worth selling.
/// </summary>
public sealed record ScaleRules(int StableReadings = 3, int ToleranceGrams = 0, int MinGrams = 0)
{
    public static readonly ScaleRules Default = new(3, 0, 0);
}

/// <summary>What a reading means at the till: its state, its weight, whether it settled and whether it can be sold.</summary>
public sealed record ScaleWeight(ScaleState State, int? Grams, bool Stable, bool Usable, string Message);

/// <summary>
///The opinionated part of scale use, and the only part with logic a kiosk could get wrong:
///which readings count as a weigh-in, and when one has settled.
///
///It takes readings rather than bytes because everything before it is frames and the comma/kg
///unit rule, and everything after it is a PLU label. Pure and deterministic, so the same weight
///means the same thing whether the scale keeps its zero or reports relative to a tare.
/// </summary>
public sealed class ScaleStabilizer
{
    /// <summary>
    /// Fixed for the stabilizer's life; a change of source means a new instance, since the window
    /// assumes one source.
    /// </summary>
    private ScaleStabilitySource source;
    private readonly List<int> _recent = [];

    public ScaleStabilizer(ScaleStabilitySource source, ScaleRules rules)
    {
        this.source = source;
        Rules = rules;
    }

    public ScaleRules Rules { get; }

    /// <summary>Forget any weight in progress. Call when the plate is loaded or cleared.</summary>
    public void Reset() => _recent.Clear();

    /// <summary>
    ///Judges one reading. With software stability a run of readings within the tolerance has to
    ///build up before a weight counts as settled; otherwise every weighed reading is taken as settled.
    /// </summary>
    public ScaleWeight Push(ScaleReading reading)
    {
        if (!reading.HasWeight)
        {
            // An empty, negative or unanswered reading breaks any run in progress, so the next
            // weight starts counting from one.
            _recent.Clear();
            return new ScaleWeight(reading.State, reading.Grams, false, false, Describe(reading.State));
        }

        var grams = reading.Grams.Value;
        bool stable;
        if (source is ScaleStabilitySource.Software)
        {
            // Weight means something else once it moves, so stale readings must not average
            // into the next one.
            if (_recent.Count > 0 && Math.Abs(_recent[^1] - grams) > Rules.ToleranceGrams)
            {
                _recent.Clear();
            }
            _recent.Add(grams);
            // The window keeps at most StableReadings values. With 3 readings and tolerance 0,
            // 500, 500, 500 settles on the third push.
            if (_recent.Count > Rules.StableReadings)
            {
                _recent.RemoveAt(0);
            }
            stable = _recent.Count >= Rules.StableReadings
                && _recent.Max() - _recent.Min() <= Rules.ToleranceGrams;
        }
        else
        {
            // The scale's own flag is trusted, so every weighed reading counts as settled at once.
            stable = true;
        }

        // Zero still runs through the window above, so an empty plate followed by the same zero
        // stays in one run; it is never usable.
        if (reading.State == ScaleState.Zero)
        {
            return new ScaleWeight(ScaleState.Zero, 0, Stable: stable, Usable: false, "Prato vazio");
        }
        if (!stable)
        {
            return new ScaleWeight(ScaleState.Unstable, grams, false, false, "Aguardando o peso estabilizar");
        }
        // Checked only after settling, so a light weight shows as unstable until it settles and
        // only then as below the minimum.
        if (grams < Rules.MinGrams)
        {
            return new ScaleWeight(
                ScaleState.Weight, grams, true, false,
                $"Abaixo do peso mínimo ({ScaleFormat.Kg(Rules.MinGrams)})");
        }
        return new ScaleWeight(ScaleState.Weight, grams, true, true, "Peso estável");
    }

    public static string Describe(ScaleState state) =>
        state switch
        {
            ScaleState.Unstable => "Peso instável",
            ScaleState.Negative => "Peso negativo: retire a tara ou zere a balança",
            ScaleState.Overload => "Sobrecarga: peso acima da capacidade",
            ScaleState.Invalid => "Resposta não reconhecida: confira modelo, velocidade e paridade",
            ScaleState.NoResponse => "A balança não respondeu: confira o cabo, a porta e se ela está ligada",
            ScaleState.Zero => "Prato vazio",
            _ => "Peso lido",
        };
}

public static class ScaleFormat
{
    /// <summary>
    ///A weight for a person: kilograms, three decimals, brazilian comma. Grams are what the
    ///scale reports; everything a label shows is kilograms, because that is what gets bought
    ///and paid.
    /// </summary>
    public static string Kg(int grams) =>
        (grams / 1000m).ToString("0.000", Sales.Money.PtBr) + " kg";
}
