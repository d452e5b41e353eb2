namespace Belbeza.Core.Api;

// ── pareamento (bootstrap de device distribuído) ──────────────────
public record PairRequest(string Code, string PcFingerprint);
public record PairResult(string ClientId);

public record OperatorLoginInput(string Email, string Password);
/// <summary>
/// Under the context's WhenWritingNull setting, a null Error, Manager, CompanyId, CompanyName or
/// Csrf is left out of the JSON rather than written as null, so clients must treat a missing key as
/// null.
/// </summary>
public record OperatorLoginResult(bool Success, string? Error,
    string? Manager, int? CompanyId, string? CompanyName, string? Csrf);

// ── /v1/me (identidade do device) ─────────────────────────────────
public record MeInfo(string ClientId, bool Online, string[]? Roles,
    string? Operator, MeCompany? Company, string? TerminalName);
public record MeCompany(int Id, string Name);

/// <summary>
/// Offset and Limit come back as given, and Total counts every matching row, not just the Items on
/// this page.
/// </summary>
public record ProductSyncPage(int Total, int Offset, int Limit, List<ProductSyncWire> Items);

/// <summary>Observação/personalização: grupo de escolha. Marcadores nos
/// nomes da cozinha: [+R$3] acréscimo, [n=1] sem-desconto, [max=N],
/// [livre:txt] texto livre.</summary>
public record ObservationCatalog(int Id, string Name, bool Required, int MaxChoices,
    string? Kind);

/// <summary>Items do catalogo de observacoes + de que CADA um e valido.</summary>
public record ObservationSync(int ObsId, int ProdId);

/// <summary>Tabela de preco pizza/combo pizza: tamanhos, BORDAS E CATALOGO,
/// tudo CANALIZADO. Leitura: precos brutos + regras ativas + o que cada
/// item aceita (vale em todos os canais, so "Aceitar entrega no cardapio").
/// Gravacao: PATCH em massa (brutos; marcar/desmarcar o que aceita).</summary>
public record PizzaCatalog(string Kind,
    List<TablePriceRow> Rows,
    List<PriceRule> Rules,
    List<ProductSyncWire> Items,
    Dictionary<string, List<ChannelAfter>>? Accepts);

/// <summary>Cabecalho de um pedido de comandeira: mesa, pessoas, garcom e
/// (opcional) ids do modelo pizza/combo — eles marcam os itens (TipoPedido
/// RENDER, prefixo "[Pedido]") que o robo de impressao volta a ler do
/// Postgres; o robo atualiza EstacaoId/StatusComanda nesses mesmos itens.</summary>
public record ComandeiraTicketInput(decimal? TableNumber, int? People,
    string? WaiterId, string? WaiterName,
    int? ModelPizzaId, int? ModelComboPizzaId);

/// <summary>Resposta do POST .../ticket: o id do pedido, o do cabecalho
/// [Pedido] (espelho dos dados do modelo) e o kitchen_print que o robo de
/// impressao pega pelo LISTEN/NOTIFY.</summary>
public record ComandeiraTicketResult(string ProdId,
    string? HeaderId, long NotifyId);

/// <summary>Um pedido do historico da comandeira (DONE do ELO: o mais novo
/// primeiro). Rows = o modelo completo (ts[]/pz[]/co[]/it[] do grid).</summary>
public record ComandeiraTicket(long NotifyId, string Kind, string ModelName,
    int? ModelId, decimal? TableNumber, DateTime? At,
    string? WaiterName, string ProdId, object? Rows);

public record SaleWaiter(string? WaiterId, List<SaleItem> Items);

/// <summary>Cardapio com o que ja foi vendido * recursos prontos do produto
/// (produced) * abatimento por mesa (SolByTable, numero da mesa).</summary>
public record LivePromotions(List<Promotion> Items,
    Dictionary<string, decimal>? Sold,
    Dictionary<string, decimal>? Produced,
    Dictionary<string, decimal>? SoldByTable);

public record PromotionPage(int Total, int Offset, int Limit, List<Promotion> Items);

/// <summary>
/// StartAt and EndAt are plain strings and are not parsed during JSON binding, so their format is
/// not checked here.
/// </summary>
public record PromotionInput(string Category, string Product, decimal BasePrice,
    decimal PromoPrice, string StartAt, string EndAt, decimal MaxSol, bool Enabled,
    decimal ProducedStock, string? EspelhoCategory);

/// <summary>
/// This record has the same members as PromotionInput but is a separate type, and each is
/// registered in BelbezaJson on its own, so a member added to one must also be added to the other.
/// </summary>
public record PromotionUpdate(string Category, string Product, decimal BasePrice,
    decimal PromoPrice, string StartAt, string EndAt, decimal MaxSol, bool Enabled,
    decimal ProducedStock, string? EspelhoCategory);

/// <summary>Resposta de POST /pay: revisao final; cupomNaoFiscal so quando o
/// firing de NFC-e terminou Warn/Fail (nota contingente/pendente).</summary>
public record TablePayResult(bool Success, string? Error,
    TableAccount? Updated, string[]? Forbidden, string? CupomNaoFiscal);

// ── IDs ──
public record TableOpenInput(string Id, int? TableNumber, int? People, bool? DayUse, bool? Defer,
    string? WaiterId, string? WaiterName);
/// <summary>Desfaz a junção (splitTable): separa `count` itens solicitados
/// da conta agrupada destino para uma conta original de `toTableNumber`.
/// count padrão = todos os itens cujo sourceId seja a mesa-origem declarada
/// (usado pelo undo-merge do cliente Electron quando recebe o marcador
/// "[mesas:X+Y]" na taxa de serviço).</summary>
public record TableUnmergeInput(int TableNumber, int toTableNumber, int? count);
/// <summary>
/// The keys stay "id" and "name", the same as camelCase output from PascalCase names, so renaming
/// these parameters to Id and Name would not change the wire format.
/// </summary>
public record TableWaiterResolved(string id, string name);
public record TableLaunchInput(string? Id, decimal Amount);
public record TableCancelItemInput(string ItemId, int Qty);
/// <summary>
/// The lower-case parameter names already match the Web camelCase policy, so the JSON keys are
/// "fromTableNumber" and "intoTableNumber", the same as with PascalCase names.
/// </summary>
public record TableMergeInput(int fromTableNumber, int intoTableNumber);
/// <summary>
/// Every member defaults to null, so "{}" is valid input, and on output each null member is left
/// out.
/// </summary>
public record TableNewAccountInput(string? Id = null, int? TableNumber = null, int? People = null);
public record TableMoveItemsInput(string? ToAccountId, IReadOnlyList<TableMoveItem> Items, TableNewAccountInput? NewAccount = null);
public record TableMergeManyInput(int[] byTable);
public record TableCancelInput(string Reason);
public record TablePatchInput(int? toPeople);
/// <summary>
/// Percent is an int here, while TableItemsServiceInput and TableItemDiscountInput take a decimal
/// Percent, so a fractional value like 10.5 will not bind to this field.
/// </summary>
public record TablePayInput(IReadOnlyList<TablePayPayment> Payments, int Percent,
    decimal? ValorGorjeta, string? Authorize, bool? Nfce, bool? DayUse = null);
public record TableClaimInput(int TableNumber);
public record TableItemsServiceInput(int[] byTable, decimal Percent);
public record TableItemDiscountInput(int[] byTable, decimal Percent, string Reason);
