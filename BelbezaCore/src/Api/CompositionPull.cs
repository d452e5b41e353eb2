/*
 * Request to pull composition data for a station since a given long value.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record CompositionPull(string StationId, long Since);
