using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Belbeza.Core.Fiscal;

namespace Belbeza.Core.Api
{
    /// <summary>
    /// All three members are nullable, so any of them may be missing from the body and still bind;
    /// checking them is up to the handler.
    /// </summary>
    public record PairRequest(string? PairingCode, string? DeviceId, string? DeviceName);
    /// <summary>
    /// BranchName, DeviceName, ApiToken and SyncIntervalMinutes are dropped from the JSON when
    /// null, so clients must treat a missing key as null. ProductPageSize is an int and is always
    /// written, even when it is 0.
    /// </summary>
    public record PairResult(string SessionToken, string? BranchName, string EnvironmentCode, string CompanyName, string TradeName, string Cnpj,
        string DeviceId, string? DeviceName, string BaseUrl, string? ApiToken,
        decimal? SyncIntervalMinutes, int ProductPageSize);
    public record OperatorLoginInput(string CompanyDocument, string? Username, string Pin);
    /// <summary>
    /// Initiate defaults to false, so an older body without the key reads as false.
    /// </summary>
    public record OperatorLoginResult(string Id, string Name, string? Username, string Role, decimal AllowedDiscountPercent, bool Initiate = false);
    /// <summary>
    /// Either member may be absent. When both are null, the written body is {}.
    /// </summary>
    public record ApiErrorBody(string? Message, string? Messages);
    public record MeCompany(string TradeName, string? LegalName, string Cnpj, string? Address,
        string RegimeTributario, string Modo, string? Api);
    public record MeInfo(MeCompany Company);
    /// <summary>
    /// Total is a long and counts the whole result set, while Products holds only the current page.
    /// A client stops paging once it has received Total items.
    /// </summary>
    public record ProductSyncPage(long Total, IReadOnlyList<Computer.Core.Models.Product> Products);
    public record ScaleCompanySettings(bool ScaleEnabled, string? ScaleBarcodePrefix);

    // Configurações de venda da empresa (setting do banco; o tablet sincroniza e aplica).
    public record SaleSettings(decimal DefaultDiscountPercent, decimal DefaultSurchargePercent,
        bool ShowTotalizers, bool BeepOnAdd, bool BeepOnLimit,
        bool PrintConfirmComanda, string ConfirmComandaCopies,
        decimal MinimumPurchase, string? ReceiptResetAt,
        bool ConsultPriceEnabled, bool ChangeTable, bool PrintOnConfirm,
        bool StockAutomatic, bool StepByStep, bool CashOpening, bool CashOpenInitiates,
        bool HidePriceItems, int HidePriceMinutes, bool ItemBeep,
        bool HideDescription, bool RequireSaleCustomer, bool ShowLastMissingPrice,
        bool CanUpdateDescription, bool CanNoteItems, bool CanChangeSeller,
        IReadOnlyList<string> TableCode,
        bool PaymentOnSelect, string TolerancePayment, bool TableProfile, bool TableChairsManage,
        string PartialPayment, bool TableMaximizeOccupied, bool TableLaunchDefaultOne,
        bool PrintBathroom, string BathroomPrinterMode, string? BathroomPrinter, int BathroomCopies,
        bool TablePreconta, bool TableProductStation,
        bool TableListWaiters, bool TableShowTotalizers,
        bool EditSoldPrices, bool TableConfirmResend,
        bool TableTransferKeepsWaiter, bool TableMultiWaiter,
        bool DisableSale, bool DisableStockAdjust, bool DedicateSales,
        bool SizeHasComplement, bool SaleReferenceMandatory,
        bool PrintZeroCashAmount, bool AutoOpenCashBox,
        string? RestaurantSalesMenuPath, string? RestaurantSalesMenuUrl, int RestaurantSalesMenuRecentHours);

    // Miniaturas das fotos do catálogo (até 24 por vez, codificadas em base64 PNG).
    public record ThumbsRequest(IReadOnlyList<string> ProductCodes);
    /// <summary>
    /// Dictionary keys are written exactly as stored, because the Web naming policy camel-cases
    /// property names but not dictionary keys, so a product code "AB12" stays "AB12" in the JSON.
    /// </summary>
    public record ThumbsResponse(Dictionary<string, string> Thumbs);

    // Vendas / Cancelamento de Venda (desktop).
    public record SaleInput(string RequestId, string Items, string? Client, string? Cpf, string? Cfop,
        decimal ServiceCharge, decimal ServiceChargeFee, decimal Increase, decimal IncreaseFee,
        decimal Discount, decimal DiscountFee, string Mode, string? User);
    // Modo: "Sale" (consome estoque), "Budget" (orçamento, sem estoque) ou "Ticket" (comanda avulsa, sem estoque).
    public record Sale(string Id, string Number, string? Client, decimal SaleValue, decimal NetValue, decimal AmountPaid,
        decimal Balance, decimal Discount, decimal Increase, decimal ServiceCharge, string? User,
        DateTime Posted, string Status, string Mode = "Sale", IReadOnlyList<SaleItem>? Items = null);
    /// <summary>
    /// As in other paged records, Total counts all matches and is independent of how many Sales
    /// this page carries.
    /// </summary>
    public record SalePage(long Total, IReadOnlyList<Sale> Sales);
    public record SaleCancelInput(string? User, string? Reason);
    /// <summary>
    /// This is the number of rows cancelled, so 0 means nothing was changed, not that an error
    /// occurred.
    /// </summary>
    public record SaleCancelResult(int Cancelled);

    // NFC-e — emissão via Focus (desktop; endpoints sob /api/session/nfce/*).
    public record NfceEmitInput(string RequestId);
    /// <summary>
    /// Serializes to {} and accepts {}; it exists so a body-bound endpoint always has a type to
    /// bind to.
    /// </summary>
    public record EmptyInput();

    // Projeção enviada ao tablet após emitir (só o DANFE é preenchido ali; o resto vem em caso de erro de autorização).
    public record NfceSummary(bool Ok, string Status, string? Number, string? Series, string? Protocol,
        string? Key, string? Message, int Environment);

    // DANFE simplificado para exibir / imprimir no tablet (GET /nfce/{key}/danfe).
    public record Danfe(string TradeName, string Cnpj, string? Address, string? IE,
        string? Number, string? Series, string? IssuedAt, string? Operation,
        IReadOnlyList<DanfeItem> Items, decimal Subtotal, decimal Discount, decimal TotalValue,
        IReadOnlyList<DanfePayment> Payments, decimal Received, decimal Change,
        bool Success, string Status, string? Message, string? Key, string? Digest,
        string? QrCode, string? ConsultUrl, int Environment, string? WatermarkText);

    // Clientes (parceiros com IsCustomer).
    // Picker de cliente: página + Total (total = 0 sinaliza cadastro vazio, usado pelo tablet).
    public record CustomerPickerPage(int Total, IReadOnlyList<Party> Customers);

    // Crédito do cliente na venda (ambiente ERP) — saldo, mov (cap. 86).
    public record CustomerCredit(decimal Balance, DateTime? Expiration);

    // Caixa (Favos — gestão financeira, multi-abertura do mesmo dia): m=0 sem caixa aberto (banner); >0 = id do caixa aberto;
    // -1 = sessão inválida (sem exigir senha). LastSangria/LastSuprimento = último resíduo do aviso soft do fechamento.
    public record CashOverview(int IdCashBox, string? LastClosing, string? LastSangria, string? LastSuprimento);
    /// <summary>
    /// Closed is null while the session is open, so its key is absent from the JSON. IsOpen is
    /// written explicitly, so readers can rely on it instead.
    /// </summary>
    public record CashSession(int Id, DateTime Opened, DateTime? Closed, decimal OpenValue,
        decimal SangriaTotal, decimal SuprimentoTotal, decimal SalesCash, decimal SalesCard,
        decimal SalesMulti, decimal SalesOther, bool IsOpen, string? OpenedBy);
    public record CashSessionPage(long Total, IReadOnlyList<CashSession> Sessions);
    public record CashOpenInput(decimal OpenValue);
    public record CashMovementInput(string Type, decimal Value, string? Reason);
    /// <summary>
    /// All values are written, including 0. CardRemnantId is a plain int, so "no card remnant" has
    /// to be sent as some int value, because null is not allowed.
    /// </summary>
    public record CashCloseInput(decimal BillsValue, decimal CoinsValue, int CardRemnantId, decimal CardRemnantValue, string? Note);

    // Downloads da loja (Super Admin) — uma área para subir/atualizar os arquivos. Banco, formato assets-v2.
    public record ReleaseInfo(string? Name, string MinVersion, int MinBuild, string? Notes, DateTime UpdatedAt);
    public record DashboardData(
        decimal OpenBalance, decimal TodaySangria, decimal TodaySuprimento, int MonthCounterTotal,
        IReadOnlyList<SerieValor> RevenueMonth, IReadOnlyList<SerieValor> RevenueHours, IReadOnlyList<SerieValor> RevenueYear,
        IReadOnlyList<SerieValor> ProfitMonth, IReadOnlyList<SerieValor> ProfitHours, IReadOnlyList<SerieValor> ProfitYear,
        IReadOnlyList<SerieValor> SalesByWeekday,
        IReadOnlyList<RankingItem> RevenueInMonth, IReadOnlyList<RankingItem> RevenueBySlot, IReadOnlyList<RankingItem> RevenueByScale, IReadOnlyList<RankingItem> RevenueBySale, IReadOnlyList<RankingItem> RevenueCondFiscal,
        IReadOnlyList<RankingItem> RevenueByCustomer, IReadOnlyList<RankingItem> RevenueByCashier, IReadOnlyList<RankingItem> RevenueByInterlocutor,
        IReadOnlyList<RankingItem> MarginByGroup, IReadOnlyList<RankingItem> MarginByCategory, IReadOnlyList<RankingItem> MarginBySeller,
        IReadOnlyList<RankingItem> MarginByCustomer, IReadOnlyList<RankingItem> MarginBySegment,
        IReadOnlyList<RankingItem> CancelByReason);
    // Lista rica do Gerenciamento de Clientes (GET /api/session/customer/parties) — campos de cliente + IsFrequent + agregados.
    public record PartyPage(long Total, IReadOnlyList<Party> Parties);
    /// <summary>
    /// PurchaseCount, LastPurchase and TotalPurchased are aggregates computed for output.
    /// PartyInput does not carry them, so they are never written back.
    /// </summary>
    public record Party(int Id, string RegisterType, string? Name, string? LegalName, string? Tid, string? Email, string? PhonesNumber,
        string? Cep, string? Street, string? StreetNumber, string? Details, string? Neighborhood, string? City, string? Uf,
        string? CodGroup, string? CodCondFiscal, int? CustomerPlan, bool RegisterActive, bool CanBill, bool IsIndustry,
        string? BillingMail, string? Obs, decimal CreditLimit, DateTime? CreditLimitExpiration, bool IsCustomer,
        bool IsFrequent, int PurchaseCount, DateTime? LastPurchase, decimal TotalPurchased);
    /// <summary>
    /// This record has no Id; the record to update is chosen outside the body. Name is non-nullable
    /// here but nullable on Party.
    /// </summary>
    public record PartyInput(string RegisterType, string Name, string? LegalName, string? Tid, string? Email, string? PhonesNumber,
        string? Cep, string? Street, string? StreetNumber, string? Details, string? Neighborhood, string? City, string? Uf,
        string? CodGroup, string? CodCondFiscal, int? CustomerPlan, bool RegisterActive, bool CanBill, bool IsIndustry,
        string? BillingMail, string? Obs, bool IsCustomer);
    /// <summary>
    /// A null Party or a null Error is omitted, so a success body carries only "party" and a
    /// failure only "error".
    /// </summary>
    public record CnpjImportResult(PartyInput? Party, string? Error);
    /// <summary>
    /// Ibge is the only non-nullable member, so it is always written, while the address parts may
    /// be absent.
    /// </summary>
    public record CepInfo(string? Street, string? Neighborhood, string? City, string? Uf, string Ibge);
    // Limite de crédito (clientes > Clientes): liberar nova data (vencida UTC-3) / descontar valor descartando.
    public record CreditLimitInput(decimal? Value, int? Days);
    /// <summary>
    /// The body is always exactly {"ok":true} or {"ok":false}.
    /// </summary>
    public record OkResult(bool Ok);
    // Configurações visuais do desktop (menu Layout) — grid 20×5: tipo 1=em branco, 2=função (3=tecla rápida),
    // 4=promoção, 5=departamento; -1 = célula liberada. Blocos de departamento ocupam uma linha inteira (Chaves.cs).
    // Ícones e cores ficam no próprio Belbeza.Library (endpoints próprios).
    public record TableSettings(string ProductsBlock, string FunctionsKeys, string ProductsTable, string FunctionsTable,
        bool CashOpening, bool CaixaInicia, bool Uppercase, bool BlockProdKey, bool BlockPreco, bool ClassifierCategory, bool ShowProduct, bool ShowPromo);
    // Movimentação de estoque via app (Entradas, Inventário, Ajuste de Inventário, Alterar Estoque Mínimo).
    public record StockPage(long Total, IReadOnlyList<StockRow> Products);
    public record StockRow(int Id, string? Description, string? Barcode, string? InternalCode, string? Code,
        bool UnfractionedProduct, string? UnitValue, decimal Currently, decimal CurrentlyWeighted, decimal AverageCost,
        decimal SaleValues, decimal OfferValue, decimal OfferPercent, decimal MinStock, string? Location, string? CodGroup)
    {
        /// <summary>
        /// These init-only members sit outside the positional constructor, so the serializer sets
        /// them after construction; an absent key leaves them null or false.
        /// </summary>
        public string? PhotoPath { get; init; }
        public string? Supplier { get; init; }
        public string? Brand { get; init; }
        public string? ProductCategory { get; init; }
        public bool IfNegativeStockDoNotSell { get; init; }
    }
    public record StockMovementPage(long Total, IReadOnlyList<StockMovementRow> Movements);
    public record StockMovementInput(int ProductId, string Type, decimal Quantity, decimal UnitValue, bool IncreaseValue, string? Reason);
    /// <summary>
    /// This is the id of the created movement row.
    /// </summary>
    public record StockMovementResult(int Id);
    /// <summary>
    /// This is the only value that can be changed through this body.
    /// </summary>
    public record StockMinInput(decimal MinStock);
    /// <summary>
    /// Total covers all purchases; Purchases is the current page.
    /// </summary>
    public record PurchasePage(long Total, IReadOnlyList<Purchase> Purchases);
    public record Purchase(int Id, DateTime Registered, string? Seller, int? IdParty, int? IdFinance, bool HaveNfe,
        string? Obs, decimal ValueTotal, decimal Freight, IReadOnlyList<PurchaseItem>? Items = null);
    public record PurchaseInput(string RequestId, int IdParty, PurchaseItemInput[] Items, decimal Icms, decimal Ipi,
        decimal Freight, decimal Expenses, decimal Insurance, decimal Discount,
        int Condition, string? DueDates, string? Obs, string? Seller, bool CreateFinance);

    // Financeiro a pagar/receber + despesas — totais (Registered + CancelDate + DiscardDate + Settlements → finance_total_json).
    public record FinanceEntryPage(long Total, IReadOnlyList<FinanceEntry> Finances);
    /// <summary>
    /// Installments is not nullable, so it is always written, as [] when the entry has none.
    /// CancelDate and DiscardDate are omitted when null.
    /// </summary>
    public record FinanceEntry(int Id, int EntryType, int IdParty, DateTime Emission, DateTime Registered,
        DateTime? CancelDate, DateTime? DiscardDate, string? CancelReason, bool Resolved,
        decimal ValueTotal, decimal AmountSettled, decimal Balance, IReadOnlyList<FinanceInstallment> Installments);
    /// <summary>
    /// A null IdParty or Emission is omitted. Emission is a string here, while
    /// FinanceEntry.Emission is a DateTime.
    /// </summary>
    public record FinanceEntryInput(string RequestId, int EntryType, int? IdParty, string? Emission, decimal ValueTotal, string? Description, string? CodCharging);
    /// <summary>
    /// CashBoxId may be null, and its key is then left out.
    /// </summary>
    public record SettlementInput(string RequestId, int IdFinance, int IdInstallment, decimal AmountPaid,
        string? Observation, string? Bank, decimal Interest, decimal Fine, decimal Discount, int? CashBoxId);
    public record EntryCancelInput(string? Reason, string? Notes);

    // Relatório de vendas do histórico por categoria (group_layout_report) — grupos/subgrupos/totais/faturamento.
    public record SalesReport(IReadOnlyList<ProductCategorySync> List, bool HasSubGroups, int TotalAmount,
        decimal TotalValue, decimal TotalNetValue, decimal TotalCost, decimal Profit, decimal ProfitPercent);

    // Restaurante/Tablet: acompanhamento de pedidos (tablets ↔ desktop ↔ KDS cozinha).
    public record TableLive(int IdSale, int TableNumber, int People, bool CoverCharged, int? IdWaiter, string? WaiterName, DateTime Opened, string Status,
        decimal SaleValue, decimal Total, decimal Paid, decimal Balance, int Items, IReadOnlyList<SaleItem> ItemList);
    /// <summary>
    /// This is a trimmed view of one table's sale for payment screens. Status is a free string.
    /// </summary>
    public record TableAccount(int IdSale, decimal Paid, decimal Balance, string Status);
    /// <summary>
    /// Every member except RequestId and TableNumber has a default of null, so a tablet may send
    /// only {"requestId":"…","tableNumber":12}. Unset values are also left out when this record is
    /// written.
    /// </summary>
    public record TableOpenInput(string RequestId, int? TableNumber, int? People = null, bool? CoverCharged = null, bool? Individual = null, string? LinkedTableId = null, string? WaiterId = null);
    // Fichas de consumo de uma mesa lançada (uma por pessoa no individual; sempre 1 no coletivo) — GET tables/{id}/tickets.
    public record TableTicket(int IdSale, decimal SaleValue, decimal Balance, string Status);
    /// <summary>
    /// LinkedTableId is a string, unlike the int table numbers used elsewhere.
    /// </summary>
    public record TableLinkInput(string LinkedTableId);
    public record TableLinkNumberInput(int TableNumber);
    public record TableLaunchInput(int Quantity, string? Note = null, string? SizeIdsJson = null);
    public record TableCancelItemInput(int Qty);
    /// <summary>
    /// Source and Target are int sale ids.
    /// </summary>
    public record TableMergeInput(int Source, int Target);
    /// <summary>
    /// SaleItemIds lists the items moved from Source to Target; an empty array still binds.
    /// </summary>
    public record TableMoveItemsInput(int Source, int Target, int[] SaleItemIds);
    /// <summary>
    /// Sales lists the sale ids to merge together.
    /// </summary>
    public record TableMergeManyInput(int[] Sales);
    public record TableCancelInput(string? ReasonCancel);
    /// <summary>
    /// Every member is nullable, and null keys are omitted. A patch that changes only People is
    /// therefore {"people":4}.
    /// </summary>
    public record TablePatchInput(int? People, int? TableNumber, bool? CoverCharged, string? WaiterId);
    /// <summary>
    /// The defaults make a missing Interest, Fine or Discount read as 0, so an absent key and an
    /// explicit zero arrive the same. The nullable members are omitted when null, so a plain
    /// payment can carry only amount and cashbox, for example {"amount":50.00,"idCashbox":3}.
    /// </summary>
    public record TablePayInput(decimal Amount, int? IdCashbox, int[]? SaleItemIds, int? Ticket,
        decimal Interest = 0, decimal Fine = 0, decimal Discount = 0,
        string? ParentSessionId = null, int? PayerIndex = null, string? BillId = null);
    /// <summary>
    /// StatusInstallment is a free string describing the installment after payment.
    /// </summary>
    public record TablePayResult(bool Ok, decimal AmountPaid, decimal Balance, string StatusInstallment);
    public record TableClaimInput(int SaleItemId);
    public record TableItemsServiceInput(int[] SaleItemIds, bool Service);
    /// <summary>
    /// Kind is a free string that says how Discount is read.
    /// </summary>
    public record TableItemDiscountInput(int[] SaleItemIds, decimal Discount, string Kind);
    public record TableUnmergeInput(string MergedId);
    // Garçons — lançamento de mesa: lista da mesa / itens da venda / item lançado com quem serviu.
    public record TableWaiter(int IdWaiter, string? Name, decimal Total);
    /// <summary>
    /// ItemsCount and Total are this waiter's share of one sale.
    /// </summary>
    public record SaleWaiter(int IdSale, int IdWaiter, string? Name, int ItemsCount, decimal Total);
    public record TableStation(int Id, string Description);
    /// <summary>
    /// A null IdWaiter is omitted, so "no waiter found" arrives as {}.
    /// </summary>
    public record TableWaiterResolved(int? IdWaiter);

    // Promoções — temporários NSeq_Main (códigos ≥1j): acartelado, 3P2, variável.
    public record LivePromotions(bool HaveLivePromotion, IReadOnlyList<Computer.Core.Models.Product> Products)
    {
        /// <summary>
        /// Set after construction, like other init-only members; when null these keys are omitted
        /// from the response and the reader gets null back.
        /// </summary>
        public string? ConfigRePurchaseValue { get; init; }
        public string? ConfigRePurchaseType { get; init; }
    }
    /// <summary>
    /// Total counts all promotions; Promotions is the current page.
    /// </summary>
    public record PromotionPage(long Total, IReadOnlyList<Promotion> Promotions);
    /// <summary>
    /// StartValidity and EndValidity are strings, not DateTime, so their format is whatever the
    /// producer wrote.
    /// </summary>
    public record Promotion(int Id, string? Description, string? StartValidity, string? EndValidity, decimal Pay, decimal Bonus,
        decimal BillQty, decimal BillUsed, decimal Price, IReadOnlyList<PromotionItem> Items);
    /// <summary>
    /// Kind selects which of Pay, Bonus, Quantity, Percent and Value apply. All of them are always
    /// sent, because they are non-nullable.
    /// </summary>
    public record PromotionInput(int Kind, string? Description, string? StartValidity, string? EndValidity,
        decimal Pay, decimal Bonus, decimal Quantity, decimal Percent, decimal Value, PromotionItemInput[] Items);
    /// <summary>
    /// Only the description and the validity strings can be changed; a null member is omitted.
    /// </summary>
    public record PromotionUpdate(string? Description, string? StartValidity, string? EndValidity);

    // Comandeira — comandas física e virtual (ESC/POS) e cardápio virtual (HTML).
    public record ComandeiraConfig(bool PhysicalActive, bool VirtualActive, string? PhysicalPrinter, int PhysicalCopies,
        string SaleMode, int ProductsPerLine, string? FooterMessage, int MaxSequence, string? CodeShortenerPath,
        bool BreakQuantityLine, string GetTimeMode, bool SkipSequence, bool PrintDescriptionLine,
        bool NewGroupPersonalized, bool MergeTotalOption, bool CardapioActive, string? CardapioTheme, string CardapioView);
    /// <summary>
    /// Pay defaults to 0 and FinishType to null, so a ticket with codes only, such as
    /// {"codes":[1,2]}, is accepted. A null Waiter or FinishType is omitted when written.
    /// </summary>
    public record ComandeiraTicketInput(int[] Codes, string? Waiter, decimal Pay = 0M, string? FinishType = null);
    /// <summary>
    /// Number is the printed ticket number.
    /// </summary>
    public record ComandeiraTicketResult(int Number);
    /// <summary>
    /// Url is omitted when null. Clicks is always written.
    /// </summary>
    public record ComandeiraTicket(int Id, int Number, DateTime Printed, string? Waiter, bool Closed, decimal Pay,
        string? FinishType, string? Url, int Clicks);

    // Catálogo de pizzaria (public_pizzaria_nsequence) + composição/montagens (public_pizza/pizza_article/pizza_piece).
    public record PizzaCatalog(string? Library, int MaxPieces, IReadOnlyList<TableStation> Stations,
        IReadOnlyList<ObservationSync> Observations, IReadOnlyList<Computer.Core.Models.Table> Tables)
    {
        /// <summary>
        /// Set after construction; while null the key is left out of the JSON, so a reader cannot
        /// tell "not sent" from "no values".
        /// </summary>
        public IReadOnlyList<int>? NewTestTable { get; init; }
    }
    /// <summary>
    /// This wraps the list so the JSON root is an object, not an array.
    /// </summary>
    public record ObservationCatalog(IReadOnlyList<ObservationSync> Observations);
    /// <summary>
    /// Type is a plain int code.
    /// </summary>
    public record ObservationSync(int Id, string? Description, decimal Price, int Type);
    // Montagem de uma pizza: SaleItems (chaves >= 1j) viram SaleItemPizza (pizza1/pizza2 = IDs de public_pizza).
    public record PizzaInput(int[] SaleItemIds, int? Pizza1, int? Pizza2, int? Border, int? Doughs,
        string? Observation);
    // Combo de pizza (saleitem_pizza_combo): grava o combo + preço no item selecionado (tablet só troca).
    public record PizzaComboInput(int SaleItemId, int? Combo1, int? Neighbor1, int? Combo2, int? Neighbor2,
        int? Combo3, int? Neighbor3, decimal Quantity, decimal Amount);
    // Orçamento de montagem: consulta o painel e devolve os preços dos sabores (nunca cobrança).
    public record PizzaQuoteRequest(int? Catalog, int? Dough, int? Size, int? Border, int? ShapeCut,
        int[]? Pizza1, int[]? Pizza2, decimal Quantity);
    /// <summary>
    /// Message is omitted when null; the prices are always written, including 0.
    /// </summary>
    public record PizzaQuote(decimal Price, decimal Pizza1Price, decimal Pizza2Price, string? Message);
    /// <summary>
    /// FixedPrice defaults to false, so a quote written without it reads back as a price that is
    /// not fixed.
    /// </summary>
    public record PizzaComboQuote(decimal Price, bool Highest, bool FixedPrice = false);
    /// <summary>
    /// All four members are non-nullable, so each one is written even when empty.
    /// </summary>
    public record PizzarioCatalog(PizzarioPriceRow[] Precos, PizzarioSizeRow[] Tamanhos, PizzarioCategoryRow[] Categorias, PizzarioCalcExtras CalcExtras);
}
