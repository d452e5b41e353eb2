using System.Collections.Generic;

namespace Belbeza.Core.Api;

// ---------------------------------------------------------------------------
// TableApiInputs — records yang di-bind dari JSON body endpoint /table/*.
// ---------------------------------------------------------------------------

/// <summary>
/// Body untuk POST /table/newAccount/{account}.
/// Semua field optional.
/// </summary>
public sealed record TableNewAccountInput(
    string? Id = null,
    int? TableNumber = null,
    int? People = null
);

/// <summary>
/// Body untuk POST /table/patchAccount/{account}.
/// Semua field optional (partial patch).
/// </summary>
public sealed record TablePatchInput(
    int? People = null,
    int? CoverPeople = null,
    bool? ServiceEnabled = null,
    string? CustomerName = null
);

/// <summary>
/// Satu item pembayaran manual.
/// </summary>
public sealed record TablePayItem(
    string Key,
    double Quantity
);

/// <summary>
/// Body untuk POST /table/cancelItem/{account}.
/// </summary>
public sealed record TableCancelItemInput(
    double Quantity,
    string Reason
);

/// <summary>
/// Body untuk POST /table/mergeAccount/{account} (single mode).
/// </summary>
public sealed record TableMergeInput(string FromAccountId);

/// <summary>
/// Satu item yang dipindah ke account lain.
/// </summary>
public sealed record TableMoveItem(string ItemId, double Quantity);

/// <summary>
/// Body untuk POST /table/moveItems/{account} dan /table/moveItemsPayment/{account}.
/// </summary>
public sealed record TableMoveItemsInput(
    string ToAccountId,
    IReadOnlyList<TableMoveItem> Items,
    // Kalau target account belum ada, boleh create dulu inline:
    TableNewAccountInput? NewAccount = null
);

/// <summary>
/// Body untuk POST /table/mergeManyAccount/{account}.
/// </summary>
public sealed record TableMergeManyInput(IReadOnlyList<string> FromAccountIds);

/// <summary>
/// Body untuk POST /table/cancelAccount/{account}.
/// </summary>
public sealed record TableCancelInput(string Reason);
