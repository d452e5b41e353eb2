/*
 * Outcome of a cash operation: a success flag, an optional Caixa amount and optional Erro text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record CashResult(bool Ok, decimal? Caixa, string? Erro);
