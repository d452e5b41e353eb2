/*
 * Immutable record pairing an integer item count with money totals kept as strings.
 */
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Belbeza;
using Belbeza.Core.Api;

namespace Belbeza.Core.Api;

public sealed record DanfeTotals(int ItemsCount, string Products, string Surcharge, string Discount, string ToPay);
