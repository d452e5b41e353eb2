/*
 * Holds a roster fetch outcome: a not-modified flag, version and JSON text.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

public sealed record HubRosterFetch(bool NotModified, string? Version, string? Json);

