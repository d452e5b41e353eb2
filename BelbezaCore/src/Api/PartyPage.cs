using System.Collections.Generic;

namespace Belbeza.Core.Api;

/// <summary>Página de parceiros.</summary>
public sealed record PartyPage(IReadOnlyList<PartyRow> Rows, string? Next, int Total);
