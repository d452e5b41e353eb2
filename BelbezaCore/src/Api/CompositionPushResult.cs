/*
 * Push outcome: a success flag, the Next long value and optional error text.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record CompositionPushResult(bool Ok, long Next, string? Error);
