// Belbeza.Core.Api/Contracts.cs — Pequenos contratos do pareamento (puros, sem logica).
using System.Text.Json.Serialization;
using Belbeza.Core.Models; // LocalSale
using System.Collections.Generic;

namespace Belbeza.Core.Api
{
    /// <summary>Body do POST /app/api/pair.</summary>
    public sealed record PairRequest(string Email, string Password);

    // Credenciais da loja para o operador operar no caixa (entrada e nao persiste).
    // Nao e OperatorIdentity (CPF+PIN-do-caixa): e o login real do operador.
    public sealed record OperatorLoginInput(string Email, string Password);

    // Resposta do login do operador: nome para exibicao na barra (null se a
    // credencial nao for de conta de operador).
    public sealed record OperatorLoginResult(string? OperatorName);

    // deviceName: so preenchido quando apiKey veio nulo, isto e, a credencial e
    // de operador (store_users.operatorApiKey) e o pareamento retorna a apiKey
    // compartilhada da LOJA — que cada caixa reaproveita (mesmo padrao do login
    // de operador em OperatorLoginResult), ficando entao SEM nome proprio de
    // dispositivo. Aqui o nome e o Device.name dessa credencial de operador;
    // MainForm o usa como o nome do caixa so quando nao veio nome proprio, para
    // que a ARVORE do stock-tree liste caixas distintos na busca GLOBAL (o
    // deviceName nao e recuperavel depois — MeInfo so carrega operatorName, e o
    // filtro do stock-tree faz a resolucao do id -> nome contra esse campo).
    public sealed record PairResult(string ApiKey, string? DeviceName = null);

    /// <summary>Erro de contrato da API ({"error": "...", "message": "...", "cpfTaxId"?: "..."}).
    /// cpfTaxId — em POST /operator/resolve, o documento para qual foi emitido o set-password em lote
    /// quando o cadastrado e outro (caixa de atendente compartilhado).</summary>
    public sealed record ApiErrorBody(string? Error, string? Message, string? CpfTaxId = null);

    /// <summary>Identidade do dispositivo (GET /pair/me).
    /// operatorName — operador resolvido por um Bearer de operador, null quando este Bearer e o da loja.
    /// acceptsCash — a sessão de caixa aceita dinheiro físico (config da loja por dispositivo). Null: a API
    /// antiga não envia o campo → trata como aceita (comportamento de antes de existir o toggle).
    /// rejectsNonCash — recebíveis só em dinheiro: PIX/cartão/crediário, inclusive os registrados DENTRO de
    /// uma venda, deixam de ser aceitos (CancelSale ROLLBACK). Null: a API antiga não envia o campo →
    /// trata como false (comportamento de antes de existir o toggle).</summary>
    public sealed record MeInfo(MeCompany Company, string Device, string? OperatorName, bool? AcceptsCash, bool? RejectsNonCash);

    /// <summary>Empresa do caixa no GET /pair/me: razão social + CNPJ mascarado, ou vazios quando não resolveu.</summary>
    public sealed record MeCompany(string Name, string TaxId);

    /// <summary>Página de sincronização de produtos. Cada item é um PluAssignment do Tillpoint.
    /// Backwards-compatible: APIs antigas que retornam array puro ainda são deserializadas (via lógica do client).</summary>
    public sealed record ProductSyncPage(System.Collections.Generic.IReadOnlyList<ProductItem> Items, int Count, long Expect, bool Full, int Total);

    /// <summary>Configuracoes por empresa (GET /pair/settings) — o Belbeza so consome AssignOnWeigh + colors.os.
    /// Os widgets colors.cliente/operador/iniciar do Tillpoint NAO existem no Belbeza (decisao confirmada).</summary>
    public sealed record ScaleCompanySettings(bool AssignOnWeigh, Dictionary<string, string> Colors);

    /// <summary>Config de venda no POS (GET /pair/settings no bloco "sale") — espelha a tela "Configurações de venda"
    /// do Tillpoint (SaleSettings, i.e. um singleton por empresa). allow_no_weigh: vender pesável sem pesar, só alerta.</summary>
    public sealed record SaleSettings(bool AllowNoWeigh);

    /// <summary>Pedido de miniaturas do arquivo de espelho (POST /pair/thumbs).
    /// variants opcional: quais tamanhos a classe pede — null/vazio = só o do botão ("btn", o único
    /// usado na UI do caixa); o catálogo inteiro pede ["btn","ctl"] de uma vez, reusando o mesmo pedido.</summary>
    public sealed record ThumbsRequest(long[] Ids, string[]? Variants = null);

    /// <summary>Resposta do POST /pair/thumbs. data = { "<variante>": { "<id>": "<base64>" } },
    /// ex.: { "btn": {...}, "ctl": {...} } — "btn" (o tamanho do botão) é sempre presente;
    /// "ctl" só aparece quando pedido (catálogo) — cliente antigo segue vendo só data.btn.
    /// balanceMs/speedKph = leitura da balança a cada pedido
    /// (null = balança desconectada ou leitura inválida). sync: ver ThumbsClient.
    /// O ETag da resposta NÃO faz parte do body serializado (por isso este record segue puro, sem campo de tag).
    /// syncAt: o MOMENTO no mesmo formato dos TIMESTAMPS do dump
    /// do catálogo (CURRENT_TIMESTAMP, UTC, "YYYY-MM-DD HH:MM:SS") — o cliente grava ESSE valor
    /// como cursor, NUNCA o ISO 8601/Z do relógio (comparar os dois é string compare e
    /// faz o cliente nunca avançar). Pode vir nulo (dump antigo).</summary>
    public sealed record ThumbsResponse(double? BalanceMs, double? SpeedKph,
      Dictionary<string, Dictionary<string, string>>? Data, string? Sync, string? SyncAt);

    // ---- vendas (sync das APIs publicas dos caixas) -------------------------
    // Cliente desta sync das APIs publicas dos caixas: POST de venda.
    // Envelope persistido por venda (LocalSale.Json) e o resumo da listagem da
    // tela de Vendas. Os nomes snake_case do contrato estao nos
    // JsonPropertyName explicitos.

    // Envelope da venda montado pelo PagamentoForm no momento em que a venda e
    // concluida (1o envio E re-envios da fila de pendentes): fecha direto
    // (status 'done') com os pagamentos ja aprovados pelo provider, igual ao
    // POST /app/api/sales legado. payments guarda o formato do legado
    // {type:'cash'|'debit'|'credit'|'digital', value} (PT-BR, sem centavos);
    // items o array do venda.json.
    public sealed record SaleInput(string Id,
        [property: JsonPropertyName("sale_number")] int SaleNumber,
        [property: JsonPropertyName("sold_at")] string SoldAt, string Origin,
        [property: JsonPropertyName("device_name")] string? DeviceName,
        [property: JsonPropertyName("account_number")] int? AccountNumber,
        [property: JsonPropertyName("waiter_name")] string? WaiterName,
        [property: JsonPropertyName("customer_name")] string? CustomerName,
        [property: JsonPropertyName("seller_id")] string? SellerId,
        [property: JsonPropertyName("seller_name")] string? SellerName,
        IReadOnlyList<SaleItemInput> Items,
        [property: JsonPropertyName("subtotal_cents")] long SubtotalCents,
        [property: JsonPropertyName("discount_cents")] long DiscountCents,
        [property: JsonPropertyName("service_cents")] long ServiceCents,
        [property: JsonPropertyName("cover_cents")] long CoverCents,
        [property: JsonPropertyName("total_cents")] long TotalCents,
        string Status,
        [property: JsonPropertyName("paid_cents")] long PaidCents,
        List<object?>? Payments);

    /// <summary>
    /// Parameter names here are already snake_case and lowercase-first, so the camelCase policy
    /// leaves them unchanged. For example, sold_at goes out as "sold_at" and total_cents as
    /// "total_cents", matching the names SaleInput sets through JsonPropertyName. Renaming these to
    /// PascalCase would silently change the wire names to "soldAt", "totalCents" and so on. The
    /// sale number is "number" here, not the "sale_number" that SaleInput sends. The canceled_*
    /// fields and the nullable flags are null on a sale that was never canceled or that lacks them.
    /// With WhenWritingNull they are left out when this record is written back.
    /// </summary>
    public sealed record Sale(string id, int number, string sold_at,
    string origin, string? device_name, int? account_number, string? waiter_name, string? customer_name,
    string? seller_id, string? seller_name, IReadOnlyList<SaleItemInput> items,
    long subtotal_cents, long discount_cents, long service_cents, long cover_cents, long total_cents,
    string status, long paid_cents, List<object?>? payments,
    string? operator_name, bool? counter, bool? offline, string? offline_at,
    string? canceled_at, string? canceled_reason, string? canceled_description);

    /// <summary>Pagina de vendas (GET /pair/sales).</summary>
    public sealed record SalePage(IReadOnlyList<SaleListItem> items, int total, double totalLiters);

    // ---- sync de vendas ao ERP central (API publica) --------------------------
    // POST de venda à API e cancel por (deviceName, saleNumber).

    // Cancel do POST /app/api/sales/cancel. O result traz o numero de
    // estorno que o comprovante reimpresso usa.
    public sealed record SaleCancelInput(string DeviceName, int SaleNumber,
        /* opcional — texto do motivo e da descricao: */
        string? Reason, string? Description);
    // {"reversalId":N,"saleId":N}: estorno do caixa + id da venda.
    public sealed record SaleCancelResult(
        [property: JsonPropertyName("reversalId")] int ReversalId,
        [property: JsonPropertyName("saleId")] int? SaleId);

    /// <summary>Emissão de NFC-e de uma venda já sincronizada (POST /app/api/sales/nfce).
    /// `taxId` mascarado trata-se como CONSUMIDOR (sem CPF). `destination` = documento completo
    /// do cliente da venda (quando há); sem destination a venda usa o taxId mascarado.</summary>
    public sealed record NfceEmitInput(string DeviceName, int SaleNumber,
        [property: JsonPropertyName("taxId")] string? TaxId, string? Destination);

    // Source-generated metadata for every back-office message. A type must be listed here,
    // directly or as a member of a listed type, before it can go through this context. Asking the
    // context for an unlisted type fails at run time, not at build time. The generic lists such as
    // List<ProductCategorySync> are registered as that exact shape, so a caller must ask for
    // List<T>, not an array or another collection of T.
    [System.Text.Json.Serialization.JsonSourceGenerationOptions(System.Text.Json.JsonSerializerDefaults.Web,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PairRequest))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PairResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(OperatorLoginInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(OperatorLoginResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ApiErrorBody))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(MeInfo))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(MeCompany))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ProductSyncPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ScaleCompanySettings))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SaleSettings))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ThumbsRequest))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ThumbsResponse))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SaleInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(Sale))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SalePage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SaleCancelInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SaleCancelResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(NfceEmitInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(EmptyInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(NfceSummary))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(Danfe))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CustomerPickerPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CustomerCredit))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CashOverview))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CashSession))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CashSessionPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CashOpenInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CashMovementInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CashCloseInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ReleaseInfo))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(DashboardData))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PartyPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(Party))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PartyInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CnpjImportResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CnpjImportInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CepInfo))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(CreditLimitInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(OkResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableSettings))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(StockPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(StockRow))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(StockMovementPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(StockMovementInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(StockMovementResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(StockMinInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PurchasePage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(Purchase))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PurchaseInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(FinanceEntryPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(FinanceEntry))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(FinanceEntryInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SettlementInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(EntryCancelInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SalesReport))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<ProductCategorySync>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<PaymentMethodConfig>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableLive))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableAccount))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<TableWaiter>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<SaleWaiter>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<TableStation>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(List<TableTicket>))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableOpenInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableLinkInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableLinkNumberInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableLaunchInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableCancelItemInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableMergeInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableMoveItemsInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableMergeManyInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableCancelInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TablePatchInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TablePayInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TablePayResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableClaimInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableItemsServiceInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableItemDiscountInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableUnmergeInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(TableWaiterResolved))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(LivePromotions))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PromotionPage))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(Promotion))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PromotionInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PromotionUpdate))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ComandeiraConfig))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ComandeiraTicketInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ComandeiraTicketResult))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ComandeiraTicket))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PizzaCatalog))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ObservationCatalog))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(ObservationSync))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PizzaInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PizzaComboInput))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PizzaQuoteRequest))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(AcaiQuoteRequest))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(SorveteQuoteRequest))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(BurgerQuoteRequest))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PizzaQuote))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(PizzaComboQuote))]
    [System.Text.Json.Serialization.JsonSerializable(typeof(System.Text.Json.JsonElement))]
    public sealed partial class BelbezaJson : JsonSerializerContext { }
}
