using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Grupo and Sub are optional hints next to the barcode.
/// </summary>
public sealed record ThumbItem(string Barras, string? Grupo, string? Sub);
