/*
 * Carries an optional credit limit, counted in cents, as JSON input.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// JsonIgnoreCondition.Never keeps LimitCents in serialized JSON even when it is null.
/// </summary>
public sealed record CreditLimitInput([property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] long? LimitCents);
