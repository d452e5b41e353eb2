using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Belbeza.Core.Hub;

/// <summary>
/// Query-string helpers: splits a query into decoded key/value pairs and
/// coerces the batch <c>version</c> query param (blank → 0; negative,
/// fractional or non-numeric → null).
/// </summary>
internal static class QueryString
{
    public static Dictionary<string, string> Parse(string query)
    {
        var d = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            // Only the first '=' splits the pair, so "a=b=c" gives key "a" and value "b=c". A pair
            // without '=' maps to an empty value.
            int eq = pair.IndexOf('=', StringComparison.Ordinal);
            // '+' becomes a space before percent-decoding, so a literal plus survives only when
            // encoded as %2B.
            string key = Uri.UnescapeDataString((eq < 0 ? pair : pair[..eq]).Replace('+', ' '));
            string val = eq < 0 ? "" : Uri.UnescapeDataString(pair[(eq + 1)..].Replace('+', ' '));
            // When a key repeats, the last value wins.
            d[key] = val;
        }

        return d;
    }

    public static long? CoerceVersion(string v)
    {
        // Blank is 0; otherwise only finite, whole, non-negative numbers pass.
        if (v.Trim().Length == 0) return 0;
        // Exponent forms parse, so "1e3" gives 1000. NaN and infinity fail the floor or range
        // checks, and the upper bound keeps the cast to long in range.
        if (!double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ||
            d < 0 || d != Math.Floor(d) || d > 9223372036854775808.0 - 1) return null;
        return (long)d;
    }
}
