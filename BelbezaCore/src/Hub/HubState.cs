using System.Buffers.Binary;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Belbeza.Core.Hub;

/// <summary>
/// A control-plane request as the handlers see it: the actor, the
/// method, the target, the raw body bytes, and whether it came in-process.
/// </summary>
public sealed record HubTablesRequest(
    HubActor Actor, string Method, string Target,
    ReadOnlyMemory<byte> Body, bool InProcess = false);

/// <summary>The control-plane reply: a status and the JSON document the wire carries.</summary>
public sealed record HubTablesResponse(int Status, string Json);

/// <summary>
/// A table-route error: the reply status, a stable code, and any extra
/// body fields. Thrown by the writes and caught at the edge.
/// </summary>
public sealed class HubTablesException : Exception
{
    public HubTablesException(int status, string code, JsonObject? extra = null) : base(code)
    {
        Status = status;
        Code = code;
        Extra = extra;
    }

    /// <summary>A 500 with no extra fields.</summary>
    public HubTablesException() : this(500, "internal") { }

    public HubTablesException(string message) : this(500, message) { }

    public HubTablesException(string message, Exception innerException)
        : base(message, innerException)
    {
        Status = 500;
        Code = "internal";
    }

    public int Status { get; }
    public string Code { get; }
    public JsonObject? Extra { get; }

    public JsonObject Body()
    {
        var body = new JsonObject { ["error"] = Code };
        if (Extra is not null)
            foreach (var (k, v) in Extra)
                body[k] = v?.DeepClone();
        return body;
    }
}

/// <summary>
/// Body parsing for the table routes. Strict: an unknown member is
/// <c>invalid_body</c>, field <c>""</c>.
/// </summary>
internal sealed partial class Input
{
    private readonly JsonElement _root;
    public const int CustomerNameMax = 60;
    private readonly HashSet<string> _known = new(StringComparer.Ordinal);

    private Input(JsonElement root) => _root = root;

    public static Input Parse(ReadOnlyMemory<byte> body)
    {
        if (body.Length == 0)
            return new Input(JsonDocument.Parse("{}").RootElement);
        JsonElement root;
        try
        {
            using var doc = JsonDocument.Parse(body);
            root = doc.RootElement.Clone();
        }
        catch (JsonException) { throw Invalid(""); }          // "": wire-level, field empty
        if (root.ValueKind != JsonValueKind.Object) throw Invalid("");
        return new Input(root);
    }

    public static HubTablesException Invalid(string field, string code = "invalid_body")
        => new(400, code, new JsonObject { ["field"] = field });

    private bool TryGet(string name, out JsonElement value)
    {
        _known.Add(name);
        return _root.TryGetProperty(name, out value);
    }

    public void Strict()
    {
        foreach (var p in _root.EnumerateObject())
            if (!_known.Contains(p.Name)) throw Invalid("");  // unknown member: field ""
    }

    public JsonElement Root => _root;

    /// <summary>
    /// A uuid member. A non-null value that does not match the uuid
    /// pattern throws; a missing member answers null when optional.
    /// </summary>
    public string? Uuid(string name, bool optional = false, bool nullable = false)
    {
        if (!TryGet(name, out var v)) { if (!optional) throw Invalid(name); return null; }
        if (v.ValueKind == JsonValueKind.Null) { if (!nullable) throw Invalid(name); return null; }
        return ParseUuid(v) ?? throw Invalid(name);
    }

    public static string? ParseUuid(JsonElement v) =>
        v.ValueKind == JsonValueKind.String && v.GetString() is { } s &&
        HubTablesEngine.UuidPattern().IsMatch(s) ? s : null;

    /// <summary>
    /// A JSON integer in [min, max]; a fraction, a string or a bool
    /// throws. A missing member is null when optional.
    /// </summary>
    public int? Int(string name, int min, int max, bool optional = false)
    {
        if (!TryGet(name, out var v)) { if (!optional) throw Invalid(name); return null; }
        return ParseInt(v, min, max) ?? throw Invalid(name);
    }

    public static int? ParseInt(JsonElement v, int min, int max)
    {
        if (v.ValueKind != JsonValueKind.Number || !v.TryGetDecimal(out var d) ||
            d != decimal.Truncate(d) || d < min || d > max) return null;
        return (int)d;
    }

    public bool? Bool(string name, bool optional = false)
    {
        if (!TryGet(name, out var v)) { if (!optional) throw Invalid(name); return null; }
        return v.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => throw Invalid(name),
        };
    }

    public decimal Quantity(string name)
    {
        if (!TryGet(name, out var v)) throw Invalid(name);
        return ParseQuantity(v) ?? throw Invalid(name);
    }

    /// <summary>A number in (0, 9999], at most three decimal places.</summary>
    public static decimal? ParseQuantity(JsonElement v)
    {
        if (v.ValueKind != JsonValueKind.Number || !v.TryGetDecimal(out var d) ||
            d <= 0m || d > 9999m) return null;
        return d * 1000 == decimal.Truncate(d * 1000) ? d : null;
    }

    public string Reason(string name)
    {
        if (!TryGet(name, out var v) || v.ValueKind != JsonValueKind.String)
            throw Invalid(name);
        var s = Collapse(v.GetString()!);
        if (s.Length is < 3 or > 200 || !SafeText().IsMatch(s)) throw Invalid(name);
        return s;
    }

    /// <summary>
    /// A free-text note: null answers null; any other non-string, or a
    /// text over 140 characters after collapsing or holding control
    /// characters or angle brackets, sets <paramref name="ok"/> to false.
    /// An empty text answers null.
    /// </summary>
    public static string? ParseNote(JsonElement v, out bool ok)
    {
        ok = true;
        if (v.ValueKind == JsonValueKind.Null) return null;
        if (v.ValueKind != JsonValueKind.String) { ok = false; return null; }
        var s = Collapse(v.GetString()!);
        if (s.Length > 140 || !SafeText().IsMatch(s)) { ok = false; return null; }
        return s.Length == 0 ? null : s;
    }

    public string TrimmedText(string name, int min, int max)
    {
        if (!TryGet(name, out var v) || v.ValueKind != JsonValueKind.String)
            throw Invalid(name);
        var s = v.GetString()!.Trim();
        return s.Length < min || s.Length > max ? throw Invalid(name) : s;
    }

    /// <summary>The open-tab customer name: format and cap.</summary>
    public string? CustomerName(string name)
    {
        if (!TryGet(name, out var v)) throw Invalid(name);
        return ParseCustomerName(v, out var ok) ?? (ok ? null : throw Invalid(name));
    }

    public static string? ParseCustomerName(JsonElement v, out bool ok)
    {
        ok = true;
        if (v.ValueKind == JsonValueKind.Null) return null;
        if (v.ValueKind != JsonValueKind.String || v.GetString() is not { } raw ||
            raw.Length > 1000) { ok = false; return null; }
        var s = Collapse(raw);
        if (s.Length == 0) return null;
        if (s.Length > CustomerNameMax || NameControl().IsMatch(s))
        { ok = false; return null; }
        return s;
    }

    [System.Text.RegularExpressions.GeneratedRegex(@"[\x00-\x1F\x7F]", System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial System.Text.RegularExpressions.Regex NameControl();

    public IReadOnlyList<string> UuidList(string name, int min, int max)
    {
        if (!TryGet(name, out var v) || v.ValueKind != JsonValueKind.Array)
            throw Invalid(name);
        var list = new List<string>();
        foreach (var item in v.EnumerateArray())
            list.Add(ParseUuid(item) ?? throw Invalid(name));
        return list.Count < min || list.Count > max ? throw Invalid(name) : list;
    }

    /// <summary>Mark a member as known so a strict walk accepts it; true when present.</summary>
    public bool Has(string name)
    {
        _known.Add(name);
        return _root.TryGetProperty(name, out _);
    }

    /// <summary>The raw member, whatever its kind; null when missing.</summary>
    public JsonElement? Element(string name) =>
        TryGet(name, out var v) ? v : null;

    internal static string Collapse(string s) => Spaces().Replace(s.Trim(), " ");

    [System.Text.RegularExpressions.GeneratedRegex(@"\s+", System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial System.Text.RegularExpressions.Regex Spaces();

    [System.Text.RegularExpressions.GeneratedRegex(@"^[^<>\x00-\x1F\x7F]*$", System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial System.Text.RegularExpressions.Regex SafeText();
}

/// <summary>
/// The open-tab write's body. <c>requestId</c> is a required uuid;
/// <c>tableNumber</c> (1 to 9999), <c>people</c> (1 to 99),
/// <c>coverCharged</c>, <c>individual</c>, <c>linkedTableId</c>,
/// <c>linkedTableNumber</c>, <c>waiterId</c>, <c>id</c> and
/// <c>customerName</c> are optional. A bad value is <c>invalid_body</c>
/// with its field; an unknown member or a body that is not a JSON
/// object is <c>invalid_body</c> with field "".
/// </summary>
internal sealed record OpenInput(
    string RequestId,
    int? TableNumber,
    int? People,
    bool? CoverCharged,
    bool? Individual,
    string? LinkedTableId,
    string? WaiterId,
    string? Id,
    string? CustomerName = null,
    int? LinkedTableNumber = null)
{
    /// <summary>
    /// Parse the body. <c>customerName</c> is at most 60 characters after
    /// trimming and single-space collapse and refuses control characters;
    /// <c>null</c> and whitespace omit it. Giving both
    /// <c>linkedTableId</c> and <c>linkedTableNumber</c> is
    /// <c>invalid_body</c> on <c>linkedTableNumber</c>.
    /// </summary>
    public static OpenInput Parse(ReadOnlyMemory<byte> body)
    {
        var i = Input.Parse(body);
        var requestId = i.Uuid("requestId")!;
        var tableNumber = i.Int("tableNumber", 1, HubTablesEngine.MaxNumber, optional: true);
        var people = i.Int("people", 1, HubTablesEngine.MaxPeople, optional: true);
        var coverCharged = i.Bool("coverCharged", optional: true);
        var individual = i.Bool("individual", optional: true);
        var linkedTableId = i.Uuid("linkedTableId", optional: true, nullable: true);
        var linkedNumber = i.Int("linkedTableNumber", 1, HubTablesEngine.MaxNumber, optional: true);
        var waiterId = i.Uuid("waiterId", optional: true, nullable: true);
        var id = i.Uuid("id", optional: true);
        string? customerName = i.Has("customerName") ? i.CustomerName("customerName") : null;
        i.Strict();
        if (linkedTableId is not null && linkedNumber is not null)
            throw Input.Invalid("linkedTableNumber");
        return new OpenInput(requestId, tableNumber, people, coverCharged,
                             individual, linkedTableId, waiterId, id,
                             customerName, linkedNumber);
    }
}
