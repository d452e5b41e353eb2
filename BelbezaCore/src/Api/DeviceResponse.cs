/*
 * Holds a device call's HTTP status, ETag and body; the body is null after a 304.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Belbeza.Core.Security;

namespace Belbeza.Core.Api;

public sealed record DeviceResponse(int Status, string? ETag, string? Body);
