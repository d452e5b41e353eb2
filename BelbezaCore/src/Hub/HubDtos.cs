/*
 * Immutable records for a cash baseline: per-method payment counts and amounts, plus individual
 * drawer movements, each built by System.Text.Json through its marked constructor.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

/// <summary>One baseline cash payment method: its payment count and amount.</summary>
public sealed class HubCashBaselineMethod
{
    public string Method { get; init; }
    public string? Name { get; init; }
    public int Payments { get; init; }
    public long AmountCents { get; init; }

    /// <summary>
    /// System.Text.Json matches each constructor parameter to a property by name, ignoring case, so
    /// renaming one without the other makes deserialization throw.
    /// </summary>
    [JsonConstructor]
    public HubCashBaselineMethod(string Method, string? Name, int Payments, long AmountCents)
    {
        this.Method = Method;
        this.Name = Name;
        this.Payments = Payments;
        this.AmountCents = AmountCents;
    }
}

/// <summary>One cash drawer movement: its kind, amount, note, time and author.</summary>
public sealed class HubCashBaselineMovement
{
    public string Id { get; init; }
    public string Kind { get; init; }
    public long AmountCents { get; init; }
    public string? Note { get; init; }
    /// <summary>
    /// DateTimeOffset keeps the UTC offset carried in the JSON timestamp.
    /// </summary>
    public DateTimeOffset CreatedAt { get; init; }
    public string? CreatedByName { get; init; }

    /// <summary>
    /// The same name-matching rule applies here for all six parameters.
    /// </summary>
    [JsonConstructor]
    public HubCashBaselineMovement(string Id, string Kind, long AmountCents, string? Note,
        DateTimeOffset CreatedAt, string? CreatedByName)
    {
        this.Id = Id;
        this.Kind = Kind;
        this.AmountCents = AmountCents;
        this.Note = Note;
        this.CreatedAt = CreatedAt;
        this.CreatedByName = CreatedByName;
    }
}
