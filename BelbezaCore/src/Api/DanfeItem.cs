/*
 * Immutable record for one sale line whose quantity, prices and total are strings, not numbers.
 */
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Belbeza;
using Belbeza.Core.Api;

namespace Belbeza.Core.Api;

public sealed record DanfeItem(
    string Code,
    string Description,
    string Quantity,
    string Unit,
    string UnitPrice,
    string Total);
