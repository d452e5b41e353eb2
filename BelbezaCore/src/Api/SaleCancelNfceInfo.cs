using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>NFC-e emitida descoberta no Legado durante o cancelamento da venda.</summary>
public sealed record SaleCancelNfceInfo(string NfceId, string? Chave, string? Status, int? Codigo);
