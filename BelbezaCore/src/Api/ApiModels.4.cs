using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Corpo de <c>POST /api/pair</c>.</summary>
public sealed record PairRequest(string User, string Password, string Serial);

/// <summary>Resultado do pareamento (a leitura de empresa/usuário/scale continua via SQLite local).</summary>
public sealed record PairResult(bool SupportsOfflineExport);

/// <summary>Corpo de login do operador do caixa (<c>PIN</c> ou <c>User+Password</c>).</summary>
public sealed record OperatorLoginInput(string? Pin, string? User, string? Password);

/// <summary>Resposta de login/validação do operador do caixa.</summary>
public sealed record OperatorLoginResult(string Token, OperatorIdentity Operator);

/// <summary>Payload de erro uniforme da API (<c>friendly</c> = mensagem segura para exibir).</summary>
public sealed record ApiErrorBody(string Error, string Message, bool Friendly);

/// <summary><c>GET /api/me</c> — usuário + todas as empresas com permissão.</summary>
public sealed record MeInfo(IReadOnlyList<MeCompany> Companies);

/// <summary>Uma empresa do <c>/api/me</c>.</summary>
public sealed record MeCompany(
    long Id, long BranchId, string Name, string? Cnpj, string? Notes,
    string? Operator, string? OperatorId, string? OperatorRole);

/// <summary><c>GET /api/products/sync</c> — página de produtos.</summary>
public sealed record ProductSyncPage(IReadOnlyList<ProductSync> Items, string? Cursor, bool HasMore);

/// <summary><c>GET /api/scale-info</c> — botão SAT da empresa pareada.</summary>
public sealed record ScaleCompanySettings(
    int Enabled, string? Provider, string? Keyword, int TimeoutSeconds,
    string? NfceEmissionProvider, string? NfceTributaria);

/// <summary><c>GET/PUT /api/sale-settings</c> — campos de venda da empresa.</summary>
public sealed record SaleSettings(int DiscountApproval);

/// <summary>Corpo de <c>POST /api/files/thumbs</c> (lote de SHA256 de thumbnails).</summary>
public sealed record ThumbsRequest(IReadOnlyList<string> Hashes);

/// <summary>Resposta de <c>POST /api/files/thumbs</c> — SHA256 → base64 do arquivo.</summary>
public sealed record ThumbsResponse(Dictionary<string, string> Files);

/// <summary>Corpo de <c>POST /api/sales/create</c> (espelho de <c>Sale</c>, um trip só).</summary>
public sealed record SaleInput(
    long PartyId, double SubtotalCents, double DiscountCents, double? DiscountPercent,
    double TotalCents, double PaidCents, string? PaidMethod, double? ChangeCents,
    string? Cpf, int Pubid, double? PubidPercent, long? OriginalSaleId, string? Journal,
    IReadOnlyList<SaleItem> Items, IReadOnlyList<SalePayment>? Payments,
    string? WaiterCode, string? Adjustments, IReadOnlyList<string>? StationTicketsPrinted,
    long? TableTabId);

/// <summary>Entrada das colunas de NFC-e de uma venda (o desktop tem a própria SefazClient).</summary>
public sealed record SaleNfceTag(string? NfceQr, int NfceLegacy);

/// <summary>Extrato simplificado: total, método pago, troco (cupom despachado a partir daqui).</summary>
public sealed record Danfe(double TotalCents, string? PaidMethod, double? ChangeCents);

/// <summary>Corpo de <c>POST /api/sales/cancel</c> (estorno integral ou parcial por itens).</summary>
public sealed record SaleCancelInput(long SaleId, string? Reason, double? RequestedCents,
    IReadOnlyList<long>? ItemIndexes, string? WaiterCode, string? Number);

/// <summary>Resultado de <c>POST /api/sales/cancel</c>.</summary>
public sealed record SaleCancelResult(bool Ok, bool Full, double RefundedCents,
    string? PaidMethod, SaleListSummary? Sale, IReadOnlyList<SaleCancelItem> CanceledItems);

/// <summary>Corpo de <c>POST /api/nfce/emit</c> (cupom a partir do venda salvo, sem <c>SaleInput</c>).</summary>
public sealed record NfceEmitInput(long SaleId, string? WaiterCode, string? RequestId);

/// <summary>Corpos vazios (abrir lançamento, fechamento de caixa, resto da atualização).</summary>
public sealed record EmptyInput;

/// <summary>Resumo do CF-e/NFC-e salvo (<c>GET /api/nfce/summary</c>).</summary>
public sealed record NfceSummary(int Status, string? Chave, string? Numero, string? Serie,
    string? Qr, string? UrlXml, string? Cuf, string? Ver, int Legacy);

/// <summary>Corpo de <c>POST /api/finance/settle</c> (baixa de uma ou mais contas).</summary>
public sealed record SettlementInput(string EntryIds /* JSON string[] em texto */,
    string Method, double CashCents, string? Type, string? Description, string? WaiterCode);
/// <summary>Corpo de <c>POST /api/finance/create</c> (nova conta a pagar/receber).</summary>
public sealed record FinanceEntryInput(string Type, string? EntryId, double? TotalCents,
    double? PaidCents, string? Description, string? Category,
    string? DueDate, string? PaidDate, string? ClosingDate, string? RepeatEndMonth,
    string? Journal, long? TableTabId);
/// <summary>Corpo de <c>POST /api/tables/launch</c> (envia itens à cozinha).</summary>
public sealed record TableLaunchInput(double? Cover, bool? PrintKitchen);
/// <summary>Corpo de <c>POST /api/tables/cancel-item</c> (remove itens da última saída).</summary>
public sealed record TableCancelItemInput(string? WaiterCode, IReadOnlyList<long>? ItemIndexes);
/// <summary>Corpo de <c>POST /api/tables/merge-many</c> (funde várias mesas na mesa-mãe).</summary>
public sealed record TableMergeManyInput(string? ParentResp, string? ChildResps);
/// <summary>Corpo de <c>POST /api/tables/cancel</c> (cancela a mesa).</summary>
public sealed record TableCancelInput(string? Reason, string? WaiterCode);
/// <summary>Corpo de <c>PATCH /api/tables</c> (renomeia e/ou move de setor).</summary>
public sealed record TablePatchInput(string? Label, int? Station);
/// <summary>Corpo de <c>POST /api/tables/pay</c> (fecha mesa ITEMS_TOTAL com troco Legacy).</summary>
public sealed record TablePayInput(IReadOnlyList<long>? SelectedItems, string? Payments,
    string? WaiterCode, string? Adjustments, bool? NoFiscalNote, string? RequestId,
    double? Tip, IReadOnlyList<long>? IgnoreItemIds);
/// <summary>Corpo de <c>POST /api/tables/claim</c> (reivindica itens de um garçom).</summary>
public sealed record TableClaimInput(string? FromWaiter, string? ToWaiter,
    IReadOnlyList<long>? ItemIds, string? WaiterCode, bool? IncludeMine);
/// <summary>Corpo de <c>POST /api/tables/items-service</c> (marca serviço nos itens).</summary>
public sealed record TableItemsServiceInput(IReadOnlyList<long>? ItemIds, int Enable, string? WaiterCode);
/// <summary>Corpo de <c>POST /api/tables/item-discount</c> (desconto por item).</summary>
public sealed record TableItemDiscountInput(long ItemId, double? Cents, double? Percent);
/// <summary>Corpo de <c>POST /api/tables/unmerge</c> (separa a mesa mã em mãe + filhas).</summary>
public sealed record TableUnmergeInput(IReadOnlyList<long>? ChildTabIds, string? WaiterCode);
/// <summary>Corpo de <c>POST /api/tables/open</c> (num <c>null</c> cria avulsa).</summary>
public sealed record TableOpenInput(int? Number, string? Label);
/// <summary>Corpos de <c>POST /api/tables/link*</c> e <c>merge</c>.</summary>
public sealed record TableLinkInput(long ChildTabId, string? WaiterCode);
/// <summary>
/// Links a tab to another by table number instead of tab id. The Web defaults in BelbezaJson make the
/// JSON keys camelCase (parentTabId, number, waiterCode). Number is a non-nullable int, so a
/// missing key deserializes to 0, not null.
/// </summary>
public sealed record TableLinkNumberInput(long ParentTabId, int Number, string? WaiterCode);
/// <summary>
/// Both tab ids are non-nullable longs, so an absent key arrives as 0. Handlers must not take 0 as
/// a real tab id.
/// </summary>
public sealed record TableMergeInput(long ParentTabId, long ChildTabId, string? WaiterCode);
/// <summary>
/// ItemIds is nullable, so an absent list and an empty list reach the handler differently. On
/// output, a null ItemIds is omitted entirely because BelbezaJson uses WhenWritingNull.
/// </summary>
public sealed record TableMoveItemsInput(IReadOnlyList<long>? ItemIds, long ChildTabId, string? WaiterCode);
/// <summary>Resultado de fechamento com fiscal gerado: inclui o texto do cupom.</summary>
public sealed record TablePayResult(bool Ok, long Id, string? Receipt, long PaymentId, double PaidCents, double ChangeCents, bool Cash);
/// <summary>Identidade consolidada pelos aliases da mesa.</summary>
public sealed record TableWaiterResolved(string Requested, string? Alias, long TabId,
    string? WaiterCode, string? WaiterName);

/// <summary>Corpo de <c>POST /api/sales/create</c> do modo Comandeira Garçom (cria/atualiza ticket).</summary>
public sealed record ComandeiraTicketInput(string Table, string Source, string? Device,
    string? Status, string? WaiterCode, long UpdateTicketId, IReadOnlyList<SaleItem> Items);
/// <summary>Resultado de <c>POST /api/sales/create</c> no modo Comandeira Garçom.</summary>
public sealed record ComandeiraTicketResult(long Id, bool Ok, bool Edit, long TicketId);

/// <summary>Corpos de <c>POST /api/pizza/*</c> (operador de caixa faz o upsell assistido).</summary>
public sealed record PizzaInput(long ProductId, IReadOnlyList<long>? FlavorIds,
    IReadOnlyList<long>? CrustIds, long CrustId, IReadOnlyList<long>? Ids);
/// <summary>
/// FlavorIds has no "?" here, unlike PizzaInput. The annotation alone does not make the serializer
/// reject a body without the key, so a handler can still get null.
/// </summary>
public sealed record PizzaComboInput(long ProductId, IReadOnlyList<long> FlavorIds);

/// <summary>
/// Prices here are in cents like the rest of the contract, so SizeCents 4500 is R$ 45,00. Both id
/// lists are non-nullable, so clients should send [] rather than omit them.
/// </summary>
public sealed record PizzaQuoteRequest(double SizeCents, string SizeName, int MaxFlavors,
    IReadOnlyList<long> FlavorIds, IReadOnlyList<long> CrustIds);
/// <summary>
/// BasePriceCents is in cents. ComplementIds should be [] when no complement is chosen.
/// </summary>
public sealed record AcaiQuoteRequest(double BasePriceCents, IReadOnlyList<long> ComplementIds);
/// <summary>
/// The scoop and flavor counts are plain ints, so an omitted key arrives as 0 rather than null.
/// </summary>
public sealed record SorveteQuoteRequest(double BasePriceCents, int BaseScoops,
    IReadOnlyList<long> FlavorIds, int IceCreamCount, int SorbetCount);
/// <summary>
/// The property is ProdId, not ProductId, so the JSON key is "prodId". Clients that send
/// "productId" leave it at 0; Web defaults read keys case-insensitively but do not map different
/// names.
/// </summary>
public sealed record BurgerQuoteRequest(long ProdId, double BasePriceCents, IReadOnlyList<long> Ids);
/// <summary>Resultado do orçamento de uma montagem (alimenta o J da venda).</summary>
public sealed record PizzaQuote(double PriceCents, string Title,
    IReadOnlyList<AggregationItem> Aggregation, long ProductId, IReadOnlyList<long> FlavorIds,
    IReadOnlyList<long>? CrustIds = null, long CrustId = 0);
/// <summary>Resultado do orçamento de um combo (1/2/3).</summary>
public sealed record PizzaComboQuote(double PriceCents, string Title, long ProductId,
    IReadOnlyList<long> FlavorIds);
