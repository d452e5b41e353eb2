/*
 * Record holding an error code and a message, either of which may be null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record ApiErrorDetail(string? Code, string? Message);
