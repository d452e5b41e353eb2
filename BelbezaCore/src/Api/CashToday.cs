/*
 * Sales total and count, plus the shift start as text and the shift length in hours.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record CashToday(decimal Sales, int Count, string? ShiftFrom, int ShiftHours);
