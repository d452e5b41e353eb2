using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed class RequestContext
{
    /// <summary>
    /// May be null even when PiId below is set, so check it before dereferencing.
    /// </summary>
    public PiAccount? Pi { get; set; }
    public string PiId { get; set; } = null!;
    public string PosId { get; set; } = null!;
    public string AreaCode { get; set; } = null!;
    public HubSession? Session { get; set; }
    /// <summary>
    /// Tells whether the caller authenticated with an API key. When it is set, Session may be null.
    /// </summary>
    public bool UsedApiKey { get; set; }
}

public sealed class HubCategory
{
    public int? Number { get; set; }
    public string? Name { get; set; }
}

public sealed class HubItem
{
    public long Id { get; set; }
    public string Code { get; set; } = null!;
    public string Name { get; set; } = null!;
    public int? CategoryNumber { get; set; }
}

public sealed class HubCatalog
{
    /// <summary>
    /// Null means the catalog carries no cloud timestamp.
    /// </summary>
    public long? CloudUpdatedAt { get; set; }
    public List<HubCategory> Categories { get; set; } = new();
    public List<HubItem> Items { get; set; } = new();
}

public sealed class HubPagination
{
    public int Page { get; set; }
    public int PerPage { get; set; }
}

public sealed class PullRequest
{
    /// <summary>
    /// A value sent as text, such as "0", is accepted by the shared number handling.
    /// </summary>
    public long Since { get; set; }
    /// <summary>
    /// An omitted "tables" reads as an empty array, not null, so callers can enumerate it without a
    /// null check.
    /// </summary>
    public string[] Tables { get; set; } = Array.Empty<string>();
    /// <summary>
    /// Applies only when the request omits "limit". An explicit 0 or a negative number is taken as
    /// given.
    /// </summary>
    public int Limit { get; set; } = 500;
}
