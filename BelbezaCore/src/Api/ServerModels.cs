/*
 * Defines the JSON shapes of the requests sent to the server and the responses read back, as
 * immutable positional records that System.Text.Json binds through their constructors. Keys set by
 * JsonPropertyName are fixed. Every other key comes from the serializer's naming policy, so
 * renaming an unattributed parameter changes what goes over the wire. Nullable parameters let a
 * partly filled body still bind. Non-nullable value types quietly read as 0 or false when their
 * key is missing. Success and failure bodies share one record and are told apart by the error_code
 * and error fields, which ApiErrorBody can also read on its own.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Code, Device, Auth and Password carry no explicit name and rely on the camelCase policy ("code",
/// "device", "auth", "password"). A null optional field is left out of the request entirely.
/// </summary>
public sealed record PairRequest(
    string Code,
    string Device,
    [property: JsonPropertyName("print_agent_base_url")] string? PrintAgentBaseUrl,
    [property: JsonPropertyName("network_host")] string? NetworkHost,
    [property: JsonPropertyName("network_port")] int? NetworkPort,
    string? Auth,
    string? Password);

/// <summary>
/// The pairing fields and error_code/error share one record. Both error parameters default to null,
/// so a success body that omits them still binds, and a failure body leaves the pairing fields
/// null.
/// </summary>
public sealed record PairResult(
    [property: JsonPropertyName("company_id")] string? CompanyId,
    [property: JsonPropertyName("company_slug")] string? CompanySlug,
    [property: JsonPropertyName("order_prefix")] string? OrderPrefix,
    [property: JsonPropertyName("api_token")] string? ApiToken,
    [property: JsonPropertyName("server_url")] string? ServerUrl,
    [property: JsonPropertyName("cardapio_url")] string? CardapioUrl,
    [property: JsonPropertyName("error_code")] string? ErrorCode = null,
    [property: JsonPropertyName("error")] string? Error = null);

/// <summary>
/// Neither Login nor Password carries a JsonPropertyName, so both keys come from the naming policy.
/// Renaming either parameter changes the request body the server receives.
/// </summary>
public sealed record OperatorLoginInput(string Login, string Password);

/// <summary>
/// OperatorId and Name are nullable and the two error fields default to null. A failure body
/// therefore binds with the identity fields empty, and a success body binds without any error keys.
/// Both cases deserialize without throwing, so the caller has to inspect the fields to tell them
/// apart.
/// </summary>
public sealed record OperatorLoginResult(
    [property: JsonPropertyName("operator_id")] string? OperatorId,
    [property: JsonPropertyName("name")] string? Name,
    [property: JsonPropertyName("error_code")] string? ErrorCode = null,
    [property: JsonPropertyName("error")] string? Error = null);

/// <summary>
/// Shaped like the error fields of PairResult and OperatorLoginResult, so an error response can be
/// read without knowing which endpoint produced it.
/// </summary>
public sealed record ApiErrorBody(
    [property: JsonPropertyName("error_code")] string? ErrorCode = null,
    [property: JsonPropertyName("error")] string? Error = null);

/// <summary>
/// Carries a subset of MeCompany's fields under the same keys (company_id, slug, trade_name,
/// environment). The same response body could bind to either record. Every field is nullable, so
/// each missing key reads as null.
/// </summary>
public sealed record MeInfo(
    [property: JsonPropertyName("company_id")] string? CompanyId,
    [property: JsonPropertyName("slug")] string? Slug,
    [property: JsonPropertyName("trade_name")] string? TradeName,
    [property: JsonPropertyName("environment")] string? Environment);

/// <summary>
/// Every text field is nullable, but StaffCanCancel is a plain bool, so a body without
/// staff_can_cancel reads as false. Callers cannot tell a denied permission from an omitted one.
/// The company's slug key here is "slug", while PairResult reads it from "company_slug".
/// company_prefix uses the same key as in ScaleCompanySettings.
/// </summary>
public sealed record MeCompany(
    [property: JsonPropertyName("company_id")] string? CompanyId,
    [property: JsonPropertyName("slug")] string? Slug,
    [property: JsonPropertyName("trade_name")] string? TradeName,
    [property: JsonPropertyName("legal_name")] string? LegalName,
    [property: JsonPropertyName("cnpj")] string? Cnpj,
    [property: JsonPropertyName("ie")] string? Ie,
    [property: JsonPropertyName("codigo_uf")] string? CodigoUf,
    [property: JsonPropertyName("address_street")] string? AddressStreet,
    [property: JsonPropertyName("address_number")] string? AddressNumber,
    [property: JsonPropertyName("address_district")] string? AddressDistrict,
    [property: JsonPropertyName("address_city")] string? AddressCity,
    [property: JsonPropertyName("address_state")] string? AddressState,
    [property: JsonPropertyName("address_zip_code")] string? AddressZipCode,
    [property: JsonPropertyName("phone")] string? Phone,
    [property: JsonPropertyName("contact_email")] string? ContactEmail,
    [property: JsonPropertyName("company_prefix")] string? CompanyPrefix,
    [property: JsonPropertyName("environment")] string? Environment,
    [property: JsonPropertyName("staff_can_cancel")] bool StaffCanCancel,
    [property: JsonPropertyName("logo_url")] string? LogoUrl);

/// <summary>
/// Slug and Products use the naming policy; UpdatedAfter is a string, so no date parsing happens on
/// read.
/// </summary>
public sealed record ProductSyncPage(
    string Slug,
    [property: JsonPropertyName("updated_after")] string UpdatedAfter,
    Product[] Products);

/// <summary>
/// The scale and NFC-e numbers are non-nullable ints, so a missing key reads as 0 rather than null;
/// callers cannot tell "absent" from "zero".
/// </summary>
public sealed record ScaleCompanySettings(
    [property: JsonPropertyName("slug")] string Slug,
    [property: JsonPropertyName("updated")] bool Updated,
    [property: JsonPropertyName("receipt_message")] string? ReceiptMessage,
    [property: JsonPropertyName("nfce_id_csc")] string? NfceIdCsc,
    [property: JsonPropertyName("nfce_csc")] string? NfceCsc,
    [property: JsonPropertyName("scale_plu_digits")] int ScalePluDigits,
    [property: JsonPropertyName("scale_content_type")] int ScaleContentType,
    [property: JsonPropertyName("scale_summary_variant")] int ScaleSummaryVariant,
    [property: JsonPropertyName("scale_price_item_prefix")] int ScalePriceItemPrefix,
    [property: JsonPropertyName("scale_plu_item_prefix")] int ScalePluItemPrefix,
    [property: JsonPropertyName("nfce_token_ttl_seconds")] int NfceTokenTtlSeconds,
    [property: JsonPropertyName("nfce_token_max_use")] int NfceTokenMaxUse,
    [property: JsonPropertyName("company_prefix")] string? CompanyPrefix,
    [property: JsonPropertyName("icms_mod_bc")] string? IcmsModBc,
    [property: JsonPropertyName("icms_general_cst")] string? IcmsGeneralCst,
    [property: JsonPropertyName("icms_general_aliquot")] decimal IcmsGeneralAliquot,
    [property: JsonPropertyName("icms_reduced_cst")] string? IcmsReducedCst,
    [property: JsonPropertyName("icms_reduced_aliquot")] decimal IcmsReducedAliquot,
    [property: JsonPropertyName("icms_reduced_ncms")] string? IcmsReducedNcms,
    [property: JsonPropertyName("pis_cst")] string? PisCst,
    [property: JsonPropertyName("cofins_cst")] string? CofinsCst);

/// <summary>
/// The int and bool fields are non-nullable. A missing product_thumb_max_kb or scale_plu_digits
/// reads as 0, and a missing sale_*_enabled or table_enabled flag reads as false. That makes an
/// omitted payment flag look the same as a disabled one. scale_plu_digits and scale_summary_variant
/// share their keys with ScaleCompanySettings, so both records can hold values for the same
/// settings.
/// </summary>
public sealed record SaleSettings(
    [property: JsonPropertyName("slug")] string Slug,
    [property: JsonPropertyName("product_thumb_max_kb")] int ProductThumbMaxKb,
    [property: JsonPropertyName("product_thumb_sizes")] int[] ProductThumbSizes,
    [property: JsonPropertyName("scale_plu_digits")] int ScalePluDigits,
    [property: JsonPropertyName("scale_summary_variant")] int ScaleSummaryVariant,
    [property: JsonPropertyName("sale_card_enabled")] bool SaleCardEnabled,
    [property: JsonPropertyName("sale_cash_enabled")] bool SaleCashEnabled,
    [property: JsonPropertyName("sale_chart_granularity")] string SaleChartGranularity,
    [property: JsonPropertyName("sale_pix_enabled")] bool SalePixEnabled,
    [property: JsonPropertyName("sale_prazo_enabled")] bool SalePrazoEnabled,
    [property: JsonPropertyName("table_enabled")] bool TableEnabled);

/// <summary>
/// The size parameter is lowercase and has no JsonPropertyName, so its key comes from the naming
/// policy. Its default of null lets a caller build a request from the product ids alone, as in new
/// ThumbsRequest(ids).
/// </summary>
public sealed record ThumbsRequest(
    [property: JsonPropertyName("product_ids")] string[] ProductIds,
    int? size = null);

/// <summary>
/// Thumbs binds the whole JSON object under "thumbs" as a dictionary from string keys to string
/// values. The record does not fix what the keys or values mean.
/// </summary>
public sealed record ThumbsResponse(
    [property: JsonPropertyName("thumbs")] System.Collections.Generic.Dictionary<string, string> Thumbs);

/// <summary>
/// Total uses the naming policy ("total"), while the response record Sale names it total_amount.
/// </summary>
public sealed record SaleInput(
    decimal Total,
    [property: JsonPropertyName("payment_method")] string PaymentMethod,
    [property: JsonPropertyName("idempotency_key")] string IdempotencyKey);

/// <summary>
/// The six leading parameters have no defaults. The trailing ones do, and System.Text.Json uses
/// those constructor defaults for absent keys. A body without sale_kind therefore gets SaleKind
/// "pdv", while customer_id, natureza, terminal_name and the cancel fields read as null. "kind" and
/// "sale_kind" are separate keys bound to separate properties. canceled_at and canceled_by use the
/// same keys as SaleCancelResult.
/// </summary>
public sealed record Sale(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("total_amount")] decimal TotalAmount,
    [property: JsonPropertyName("payment_method")] string PaymentMethod,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("created_at")] string CreatedAt,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("customer_id")] string? CustomerId = null,
    [property: JsonPropertyName("sale_kind")] string SaleKind = "pdv",
    [property: JsonPropertyName("natureza")] string? Natureza = null,
    [property: JsonPropertyName("terminal_name")] string? TerminalName = null,
    [property: JsonPropertyName("canceled_at")] string? CanceledAt = null,
    [property: JsonPropertyName("canceled_by")] string? CanceledBy = null);

/// <summary>
/// next_before_created_at and next_before_id go together as the cursor for the following page; send
/// both back unchanged.
/// </summary>
public sealed record SalePage(
    Sale[] Sales,
    [property: JsonPropertyName("next_before_created_at")] string? NextBeforeCreatedAt,
    [property: JsonPropertyName("next_before_id")] string? NextBeforeId);

/// <summary>
/// Reason is mapped explicitly to "reason", while Nfce takes its key from the naming policy. Nfce
/// is a non-nullable bool, so the body always carries a true or false value for it.
/// </summary>
public sealed record SaleCancelInput(
    [property: JsonPropertyName("reason")] string Reason,
    bool Nfce);

/// <summary>
/// The three fields have no defaults, so code that builds this record must pass all three. When
/// reading JSON, any missing key simply binds as null. canceled_at and canceled_by match the keys
/// of the same fields on Sale.
/// </summary>
public sealed record SaleCancelResult(
    [property: JsonPropertyName("status")] string? Status,
    [property: JsonPropertyName("canceled_at")] string? CanceledAt,
    [property: JsonPropertyName("canceled_by")] string? CanceledBy);

/// <summary>
/// Body for POST calls that take no data; it serializes to {}.
/// </summary>
public sealed record EmptyInput;

/// <summary>
/// Everything beyond status defaults to null, so a bare {"status": ...} binds; Danfe stays null
/// until the server includes it.
/// </summary>
public sealed record NfceSummary(
    [property: JsonPropertyName("status")] string? Status,
    [property: JsonPropertyName("danfe")] Danfe? Danfe = null,
    [property: JsonPropertyName("next_retry_at")] string? NextRetryAt = null,
    [property: JsonPropertyName("last_error")] string? LastError = null,
    [property: JsonPropertyName("contingency_type")] string? ContingencyType = null,
    [property: JsonPropertyName("error_code")] string? ErrorCode = null);

/// <summary>
/// Numeric fields are non-nullable, so a missing numero, modelo or valor reads as 0.
/// </summary>
public sealed record Danfe(
    [property: JsonPropertyName("chave")] string? Chave,
    [property: JsonPropertyName("numero")] int Numero,
    [property: JsonPropertyName("serie")] string? Serie,
    [property: JsonPropertyName("modelo")] int Modelo,
    [property: JsonPropertyName("sefaz_status")] string? SefazStatus,
    [property: JsonPropertyName("emitente_cnpj")] string? EmitenteCnpj,
    [property: JsonPropertyName("emitente_xnome")] string? EmitenteXnome,
    [property: JsonPropertyName("emitente_xfant")] string? EmitenteXfant,
    [property: JsonPropertyName("emitente_logo_url")] string? EmitenteLogoUrl,
    [property: JsonPropertyName("valor_total_nf")] decimal ValorTotalNf,
    [property: JsonPropertyName("valor_nominal_total")] decimal ValorNominalTotal,
    [property: JsonPropertyName("quantidade_itens")] int QuantidadeItens,
    [property: JsonPropertyName("protocolo")] string? Protocolo,
    [property: JsonPropertyName("data_autorizacao")] string? DataAutorizacao,
    [property: JsonPropertyName("qrcode_url")] string? QrcodeUrl,
    [property: JsonPropertyName("natureza_operacao")] string? NaturezaOperacao,
    [property: JsonPropertyName("desc_motderegjeicao")] string? DescMotderegjeicao,
    [property: JsonPropertyName("cofins_cst")] string? CofinsCst,
    [property: JsonPropertyName("pis_cst")] string? PisCst,
    [property: JsonPropertyName("finalidade")] int Finalidade,
    [property: JsonPropertyName("mod_bc_icms")] int ModBcIcms,
    [property: JsonPropertyName("items")] System.Text.Json.JsonElement? Items,
    [property: JsonPropertyName("destinatario_cnpj")] string? DestinatarioCnpj,
    [property: JsonPropertyName("destinatario_cpf")] string? DestinatarioCpf,
    [property: JsonPropertyName("destinatario_xnome")] string? DestinatarioXnome,
    [property: JsonPropertyName("forma_pagamento")] string? FormaPagamento,
    [property: JsonPropertyName("payments")] System.Text.Json.JsonElement? Payments,
    [property: JsonPropertyName("valor_troco")] decimal ValorTroco,
    [property: JsonPropertyName("icms_scenario")] string? IcmsScenario,
    [property: JsonPropertyName("icms_general_cst")] string? IcmsGeneralCst,
    [property: JsonPropertyName("icms_general_aliquot")] decimal IcmsGeneralAliquot,
    [property: JsonPropertyName("icms_general_label")] string? IcmsGeneralLabel,
    [property: JsonPropertyName("icms_reduced_cst")] string? IcmsReducedCst,
    [property: JsonPropertyName("icms_reduced_aliquot")] decimal IcmsReducedAliquot,
    [property: JsonPropertyName("icms_reduced_label")] string? IcmsReducedLabel,
    [property: JsonPropertyName("icms_reduced_ncms")] string? IcmsReducedNcms,
    [property: JsonPropertyName("shipped_generic_ativo")] bool ShippedGenericAtivo = false);
