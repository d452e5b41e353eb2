/*
 * Plain data shapes for the API: device pairing, operator login, the device's own identity,
 * product sync pages, scale and sale settings for a company, thumbnails, sales with their pages
 * and cancellation, and fiscal receipt issuing and print data. The types hold no logic, only
 * properties with defaults. Some shapes are shared: Sale appears alone in OperatorLoginResult and
 * as the item type of SalePage. Danfe nests DanfeEmitter, DanfeItem, DanfeTotals and DanfePayment.
 */
using System.Text.Json;

namespace Belbeza.Core.Api;

/// <summary>
/// Strings start as empty rather than null, so an unset value reads as "". UiMode is the only
/// optional value here.
/// </summary>
public sealed class PairRequest
{
	public string Code { get; set; } = "";
	public string Fingerprint { get; set; } = "";
	public string Label { get; set; } = "";
	public string? UiMode { get; set; }
	public string Version { get; set; } = "";
}

public sealed class PairResult
{
	public string CompanyName { get; set; } = "";
	public string DeviceId { get; set; } = "";
	public string DeviceName { get; set; } = "";
	public string Token { get; set; } = "";
}

public sealed class OperatorLoginInput
{
	public string Login { get; set; } = "";
	public string Password { get; set; } = "";
}

/// <summary>
/// Both members are nullable, so either one or both may be absent.
/// </summary>
public sealed class OperatorLoginResult
{
	public string? Event { get; set; }
	public Sale? Sale { get; set; }
}

public sealed class ApiErrorBody
{
	public string? Error { get; set; }
}

public sealed class MeInfo
{
	public bool Authenticated { get; set; }
	/// <summary>
	/// null! only silences the nullable warning. Company stays null until assigned, so reading its
	/// members on a freshly constructed MeInfo throws.
	/// </summary>
	public MeCompany Company { get; set; } = null!;
	public string DeviceId { get; set; } = "";
	public string DeviceName { get; set; } = "";
	public string? UiMode { get; set; }
}

public sealed class MeCompany
{
	public string Id { get; set; } = "";
	public string Name { get; set; } = "";
}

public sealed class ProductSyncPage
{
	public List<ProductCategorySync> Categories { get; set; } = [];

	public long Version { get; set; }
}

public sealed class ScaleCompanySettings
{
	/// <summary>
	/// Both tolerances are decimal, so a value such as 0.05 is held exactly, not as a nearby binary
	/// float.
	/// </summary>
	public decimal RevalidateToleranceFraction { get; set; }

	public decimal WasteToleranceFraction { get; set; }
}

public sealed class SaleSettings
{
	public bool EligibleSalesTax { get; set; }

	public string FiscalKind { get; set; } = "";
}

public sealed class ThumbsRequest
{
	public List<long> ProductIds { get; set; } = [];

	public int Tamanho { get; set; }
}

public sealed class ThumbsResponse
{
	/// <summary>
	/// The empty collection expression creates an empty dictionary. Values are nullable, so a key
	/// can be present while holding no thumbnail.
	/// </summary>
	public Dictionary<string, string?> Thumbs { get; set; } = [];
}

public sealed class SaleInput
{
	public List<SaleItemInput> Items { get; set; } = [];

	public string NumeroComanda { get; set; } = "";

	public string? DeliveryAddress { get; set; }
	/// <summary>
	/// DeliveryFee is a nullable string here and in Sale, while ChargeAmount is decimal. Any
	/// arithmetic combining them needs a parse first.
	/// </summary>
	public string? DeliveryFee { get; set; }
	public string? Notes { get; set; }

	public bool Robbery { get; set; }

	public int BuyerCustomerId { get; set; }
}

public sealed class Sale
{
	public string Status { get; set; } = "";
	public string SaleAt { get; set; } = "";
	public string CompanyId { get; set; } = "";

	public string Id { get; set; } = "";

	public string NumeroComanda { get; set; } = "";
	/// <summary>
	/// Unlike the other lists, Items is nullable with no default, so a Sale may carry no lines and
	/// readers need a null check.
	/// </summary>
	public List<SaleItemLine>? Items { get; set; }
	public decimal ChargeAmount { get; set; }
	public string Provider { get; set; } = "";
	public int ProviderIntegrationId { get; set; }

	public string PaymentRef { get; set; } = "";
	public string? CouponName { get; set; }
	public string? DeliveryAddress { get; set; }
	public string? CancellationReason { get; set; }
	public string? DeliveryFee { get; set; }
	public string? NotaFiscalRemessaId { get; set; }
	public string? Notes { get; set; }
	public string? Method { get; set; }

	public string? MachineStatus { get; set; }

	public string? MachineMessage { get; set; }

	public string? MachinePassword { get; set; }

	/// <summary>
	/// bool? gives three states: true, false, and null when no value was set.
	/// </summary>
	public bool? MachineNeedsSync { get; set; }
}

public sealed class SalePage
{
	public List<Sale> Items { get; set; } = [];
	public bool HasMore { get; set; }
	public string? NextCursor { get; set; }

	/// <summary>
	/// Total is nullable, so a page can leave the count out while HasMore and NextCursor are still
	/// filled.
	/// </summary>
	public int? Total { get; set; }
}

public sealed class SaleCancelInput
{
	public string? Reason { get; set; }
}

public sealed class SaleCancelResult
{
	public string? Status { get; set; }

	public string? MachineStatus { get; set; }

	public string? MachineMessage { get; set; }
}

public sealed class NfceEmitInput
{
	public string SaleId { get; set; } = "";
}

/// <summary>
/// With no members, an instance serializes through System.Text.Json as the empty object {}.
/// </summary>
public sealed class EmptyInput { }

public sealed class NfceSummary
{
	public string Environment { get; set; } = "";
	public string Number { get; set; } = "";
	public string? IssuedAt { get; set; }
	public string Series { get; set; } = "";
	public string AccessKey { get; set; } = "";
	public string? Protocol { get; set; }
	public string ConsultUrl { get; set; } = "";
	public string QrCode { get; set; } = "";
	public string FiscalMessages { get; set; } = "";

	public int NotaFiscalId { get; set; }
}

/// <summary>
/// This positional record has init-only properties and value equality. Its lists are typed
/// IReadOnlyList, which blocks changes through these properties. Amounts and dates are held as
/// strings.
/// </summary>
public sealed record Danfe(
    string Environment,
    bool Contingency,
    DanfeEmitter Emitter,
    IReadOnlyList<DanfeItem> Items,
    DanfeTotals Totals,
    IReadOnlyList<DanfePayment> Payments,
    string? Change,
    string ConsultUrl,
    string AccessKey,
    string QrCode,
    string Consumer,
    string Number,
    string Series,
    string IssuedAt,
    string? Protocol,
    string? AuthorizedAt,
    IReadOnlyList<string> FiscalMessages,
    string? ContributorMessage,
    string? TotalTaxes);

public sealed record DanfeEmitter(
    string Document,
    string Name,
    string Address);

public sealed record DanfeItem(
    string Description,
    string LowQuantity,
    string CompleteCode,
    string LowUnitPrice,
    string LineTotal,
    string TaxHint);

/// <summary>
/// Unlike the positional records, DanfeTotals and DanfePayment are mutable classes. They compare by
/// reference, not by value.
/// </summary>
public sealed class DanfeTotals
{
	public string Items { get; set; } = "";
	public string Discounts { get; set; } = "";
	public string Grand { get; set; } = "";
}

public sealed class DanfePayment
{
	public string Label { get; set; } = "";
	public string Amount { get; set; } = "";
}
