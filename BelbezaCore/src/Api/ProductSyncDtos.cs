/*
 * Immutable records carrying product ids to fetch thumbnails for, the thumbnails returned, and one
 * page of product sync rows.
 */
namespace Belbeza.Core.Api;

using System.Collections.Generic;

public sealed record ThumbsRequest(IReadOnlyList<string> Ids);

public sealed record ProductThumb(string Id, string PhotoId, string Url);

public sealed record ThumbsResponse(IReadOnlyList<ProductThumb> Thumbs);

public sealed record ProductSyncPage(IReadOnlyList<ProductSyncRow> Rows, string Cursor, bool More);
