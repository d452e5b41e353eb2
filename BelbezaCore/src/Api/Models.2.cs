using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Body sent to pair a device using a pairing code. The result carries the device token used for
/// later calls.
/// </summary>
public record PairRequest(string Code, string DeviceLabel);
public record PairResult(string DeviceToken, string DeviceId);

/// <summary>Login do operador do PDV (supervisor/admin e abertura de caixa).</summary>
public record OperatorLoginInput(string Login, string Senha);

/// <summary>Sessão do operador — token curto do PDV + papel (definido pelo server por padrão).</summary>
public record OperatorLoginResult(string OperatorToken,
    [property: JsonPropertyName("role")] string Role,
    [property: JsonPropertyName("name")] string? Name,
    [property: JsonPropertyName("userId")] string? UserId);

/// <summary>
/// Error body read from failed responses. Both fields are nullable because either one may be
/// missing.
/// </summary>
public record ApiErrorBody(
    [property: JsonPropertyName("error")] string? Error,
    [property: JsonPropertyName("message")] string? Message);

/// <summary>
/// Minimal company identity, used inside MeInfo.
/// </summary>
public record MeCompany(string Id, string TradeName);
/// <summary>
/// Identity and pairing state of this device. LastSyncAt stays a raw string and is not parsed into
/// a date.
/// </summary>
public record MeInfo(
    [property: JsonPropertyName("company")] MeCompany Company,
    [property: JsonPropertyName("deviceLabel")] string? DeviceLabel,
    [property: JsonPropertyName("paired")] bool Paired,
    [property: JsonPropertyName("lastSyncAt")] string? LastSyncAt);

/// <summary>
/// One page of product sync. Items stays raw JSON, and a null NextCursor means there are no more
/// pages to fetch.
/// </summary>
public record ProductSyncPage(
    [property: JsonPropertyName("items")] JsonElement Items,
    [property: JsonPropertyName("nextCursor")] string? NextCursor,
    [property: JsonPropertyName("total")] int Total);

/// <summary>Configurações de balança da empresa (server — volta em TODA resposta do android).</summary>
public record ScaleCompanySettings(
    /// <summary>Cortes do PLU na etiqueta: "total" (5+6 dígitos) | "price" (6+5). Default "price".</summary>
    [property: JsonPropertyName("cutMode")] string? CutMode);

/// <summary>Configurações operacionais do PDV (empresa — sincronizadas do server).</summary>
public record SaleSettings(
    /// <summary>Imprime comanda da cozinha (PROMPT/AUTO/OFF). Default "PROMPT".</summary>
    [property: JsonPropertyName("kitchenPrintMode")] string? KitchenPrintMode,
    /// <summary>Bipagem em lote habilitada — tap re-bipa tudo selecionado (barber/flutter_android#4 follow-up).</summary>
    [property: JsonPropertyName("batchScan")] bool? BatchScan,
    /// <summary>Orçamento (cotação) com ciclo de vida e validade (#122, treino de mensagens do atendimento).</summary>
    [property: JsonPropertyName("orcamentoLifecycle")] bool? OrcamentoLifecycle,
    /// <summary>Validade em dias do orçamento (default 7, server clampa 1..365).</summary>
    [property: JsonPropertyName("orcamentoValidadeDias")] int? OrcamentoValidadeDias,
    /// <summary>Código da loja em NF (cPais/cMunFG/cLocEmit) — a sync salva as TRÊS no cache ANTES da 1ª emissão (base única).</summary>
    [property: JsonPropertyName("nfceIssuance")] NfceIssuanceSettings? NfceIssuance,
    /// <summary>Esta venda: emite NFC-e? null=regime não registrado (sobreviver = omitir o campo no JSON). Vai no payload do syncSale.</summary>
    [property: JsonPropertyName("nfceEmission")] bool? NfceEmission);

/// <summary>Política do pré-checkout (troca de frentista) em lote: quais mudanças exigem PIN.</summary>
public record ThumbsRequest(
    /// <summary>"sale"(padrão)|"future".</summary>
    [property: JsonPropertyName("policy")] string? Policy,
    [property: JsonPropertyName("batch")] bool Batch,
    [property: JsonPropertyName("combosOngoing")] List<string>? CombosOngoing);

/// <summary>Uma linha por (dia da semana × item): quem cubre o horário. Snapshot gravado por item (sobrevive edição de escala).</summary>
public record SaleWaiter(
    [property: JsonPropertyName("tAssignId")] string? TAssignId,
    [property: JsonPropertyName("name")] string? Name,
    /// <summary>null=sem escala (todos vendem); senão "HH:MM".</summary>
    [property: JsonPropertyName("shiftStart")] string? ShiftStart,
    [property: JsonPropertyName("shiftEnd")] string? ShiftEnd,
    [property: JsonPropertyName("startedAt")] string? StartedAt,
    [property: JsonPropertyName("endedAt")] string? EndedAt,
    /// <summary>Só a entrada REUSADA do Pré-checkout precisa marcar (sale-level): no syncSale o server APAGA os
    /// {txnId}:src:* de todas as entradas existentes. Só two-way (bipagens locais não têm srcRef).</summary>
    [property: JsonPropertyName("evictSources")] bool EvictSources = false);

/// <summary>Frentista responsável DO ATENDIMENTO (lookup-waiter) — usado pelo sortTable dos líderes e
/// pela janela manual de mudança (#118, pinSwitchWaiter).</summary>
public record TableWaiterResolved(
    [property: JsonPropertyName("waiterId")] string? WaiterId = null,
    [property: JsonPropertyName("waiterName")] string? WaiterName = null);

/// <summary>Política do pré-checkout (troca de frentista) em lote: preço + troca de frentista (escala).</summary>
public record ThumbsResponse(
    [property: JsonPropertyName("mode")] string Mode,
    /// <summary>1 PIN cobre o lote?</summary>
    [property: JsonPropertyName("batchAllowed")] bool BatchAllowed,
    /// <summary>Uma troca de frentista EXIGE operador.</summary>
    [property: JsonPropertyName("waiterRequiresLeader")] bool WaiterRequiresLeader,
    /// <summary>Mudanças reconhecíveis sem confirmação: "qty","value","discount","waiter".</summary>
    [property: JsonPropertyName("allowedWithoutConfirmation")] List<string>? AllowedWithoutConfirmation);

/// <summary>
/// Live snapshot of an open tab. Money fields are long cents, and Items stays raw JSON. The
/// optional fields default to null and are left out when null, so older payloads without them still
/// deserialize.
/// </summary>
public record TableLive(
    [property: JsonPropertyName("id")] string Id,
    /// <summary>Número do tablet do cacheiro (campo legado "tabNumber": tablets gravam aqui). Nomes INDEPENDENTES
    /// da rota (mesa): mesclar [tabNumbers] ou trocar cacheiro NÃO renumera.</summary>
    [property: JsonPropertyName("tabNumber")] int? TabNumber,
    [property: JsonPropertyName("clientNumber")] int? ClientNumber,
    [property: JsonPropertyName("clientLabel")] string? ClientLabel,
    [property: JsonPropertyName("currentWaiterId")] string? CurrentWaiterId,
    [property: JsonPropertyName("currentWaiterName")] string? CurrentWaiterName,
    [property: JsonPropertyName("serviceCents")] long ServiceCents,
    [property: JsonPropertyName("coverCents")] long CoverCents,
    [property: JsonPropertyName("discountCents")] long DiscountCents,
    [property: JsonPropertyName("subtotalCents")] long SubtotalCents,
    [property: JsonPropertyName("totalCents")] long TotalCents,
    [property: JsonPropertyName("openedAt")] string? OpenedAt,
    [property: JsonPropertyName("lastMessageAt")] string? LastMessageAt,
    [property: JsonPropertyName("itemsCount")] int ItemsCount,
    [property: JsonPropertyName("items")] JsonElement Items,
    /// <summary>Cacheiro RESPONSÁVEL POR TODA a comanda (id+name). Porta — retrocompat: sem campo o consumer deriva da leitura de payload.cacheiroCardapio.waiter.</summary>
    [property: JsonPropertyName("waiter")] string? Waiter = null,
    [property: JsonPropertyName("waiterName")] string? WaiterName = null,
    /// <summary>Pedido de Conta (porta de owner-pos #129/#132): ATIVO (append-only {requestedAt,waiterStationId,waiterStationName}; PT-BR do server), ID do CACHEIRO REAL do atendimento (autorização app-side; #131) e o VINCULADO à mesa (#131; projetado por tabAccountSnapshot). Retrocompat.</summary>
    [property: JsonPropertyName("accountRequests")] JsonElement? AccountRequests = null,
    [property: JsonPropertyName("resolvedWaiterId")] string? ResolvedWaiterId = null,
    [property: JsonPropertyName("tableNumber")] int? TableNumber = null,
    /// <summary>MULTI-MESA (sessão oficial do server): lista JÁ exposta ({number,tabNumber,startedAt?,role}), fallback = rota | tabNumbers | tableNumbers (derivado de mesas). CONTRÁRIO v2 de mesclar/trocar cacheiro: o número NÃO vira do leader — é da mesa/rota (numbers). Retrocompat.</summary>
    [property: JsonPropertyName("tableNumbers")] JsonElement? TableNumbers = null);

/// <summary>account-view = comanda viva: mesma forma do mesa-sale encerrada falta paymentTotals/kpi/receiptCustomer + brief (slim).</summary>
public record TableAccount(
    [property: JsonPropertyName("txnId")] string TxnId,
    [property: JsonPropertyName("tabNumber")] int? TabNumber,
    [property: JsonPropertyName("clientNumber")] int? ClientNumber,
    [property: JsonPropertyName("clientLabel")] string? ClientLabel,
    [property: JsonPropertyName("discountCents")] long DiscountCents,
    [property: JsonPropertyName("subtotalCents")] long SubtotalCents,
    [property: JsonPropertyName("serviceCents")] long ServiceCents,
    [property: JsonPropertyName("coverCents")] long CoverCents,
    [property: JsonPropertyName("totalCents")] long TotalCents,
    [property: JsonPropertyName("itemsCount")] int ItemsCount,
    [property: JsonPropertyName("openedAt")] string? OpenedAt,
    [property: JsonPropertyName("lastMessageAt")] string? LastMessageAt,
    [property: JsonPropertyName("waiterName")] string? WaiterName,
    [property: JsonPropertyName("currentWaiterName")] string? CurrentWaiterName,
    [property: JsonPropertyName("items")] JsonElement Items,
    [property: JsonPropertyName("brief")] string? Brief);

/// <summary>
/// Service station that a tab can be linked to. Sector may be missing.
/// </summary>
public record TableStation(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("sector")] string? Sector);

/// <summary>Ticket de consumo aberto da empresa (para ligar ao cacheiro). Painel-restaurante.</summary>
public record TableTicket(
    [property: JsonPropertyName("txnId")] string TxnId,
    [property: JsonPropertyName("number")] int? Number,
    [property: JsonPropertyName("label")] string? Label);

/// <summary>
/// Body to open a tab. Nullable fields left null are not sent, so only the identifiers that were
/// set reach the server.
/// </summary>
public record TableOpenInput(
    [property: JsonPropertyName("txnId")] string? TxnId,
    /// <summary>Nº do tablet do cacheiro — NÃO é mais o nº da mesa (rota; ver nota "Nomeação em 3 chaves independentes"):
    /// o builder de TODOS os operadores (offline+live) deixou de enviar isso (#137 Mudança B, envelope estável — o campo
    /// SOBREVIVE nullable pra tablets antigos). NÃO ressuscitar: o uso como renumeração morreu.</summary>
    [property: JsonPropertyName("tableNumber")] int? TableNumber,
    [property: JsonPropertyName("clientId")] string? ClientId,
    /// <summary>Número MANUAL da comanda do cliente (imprimível — contrato do server s46, porta owner-pos #93; hoje só pelo desktop).</summary>
    [property: JsonPropertyName("clientNumber")] int? ClientNumber,
    /// <summary>Nome LIVRE do cliente — slim #107/#85 discreto; porta owner-pos a6aa8727. Exclusivo com clientNumber/clientId (numérico PURO ⇒ 400 invalid client_label).</summary>
    [property: JsonPropertyName("clientLabel")] string? ClientLabel,
    /// <summary>NÃO MAIS o cacheiro do atendimento (owner-pos #131; retrocompat: tablets antigos ainda mandam — o server
    /// IGNORA; a autorização do Pedido de Conta usa o cacheiro REAL linkado). assignWaiterToTable virou chamada separada.</summary>
    [property: JsonPropertyName("waiterId")] string? WaiterId = null);

/// <summary>
/// StationId and TxnId are required strings. WaiterId is left out when null.
/// </summary>
public record TableLinkInput(
    [property: JsonPropertyName("stationId")] string StationId,
    [property: JsonPropertyName("txnId")] string TxnId,
    /// <summary>Opcional (#131): um cacheiro é passageiro único por vez — num estado em que o Pedido de Conta ainda não
    /// sumiu (a mesa FICA 'pedido') vinculá-lo a uma 2ª mesa é bloqueado por DESIGN nos 3 apps (card + pós-venda "Vincular
    /// uma mesa"; redescoberto na conferência da #135, 28/06). null = cacheiro fixo do atendimento (Aba#32 fecha pelo cliente).</summary>
    [property: JsonPropertyName("waiterId")] string? WaiterId = null);

/// <summary>Vincula a comanda pelo NÚMERO FÍSICO do cartão do cacheiro: server resolve número→cacheiro e
/// monta o atendimento. [txnId] preenche uma comanda ABERTA vazia (tablet — venda-do-caixa torna-se o atendimento).</summary>
public record TableLinkNumberInput(
    [property: JsonPropertyName("txnId")] string? TxnId,
    /// <summary>Rota/origem do tablet = sempre 1 na v1 (contrato do server); o número da comanda física vai em [number].</summary>
    [property: JsonPropertyName("tableNumber")] int? TableNumber,
    [property: JsonPropertyName("clientId")] string? ClientId,
    /// <summary>Número MANUAL da comanda do cliente — exclusivo de clientId (numérico puro): envio só de um atende ao contrato.</summary>
    [property: JsonPropertyName("clientNumber")] int? ClientNumber = null,
    /// <summary>Nome LIVRE do cliente — exclusivo com clientNumber/clientId (porta owner-pos #93/a6aa8727).</summary>
    [property: JsonPropertyName("clientLabel")] string? ClientLabel = null);

/// <summary>Sala aberta → notifica o líder do cacheiro (#107/#123; o numérico de
/// mesa sai invisível, #114). clientId = clientes.id (etiqueta #108). allItems = envia itens JÁ em aberto junto
/// (combo só-de-acompanhamento pós-pagamento, #115/#91).</summary>
public record TableLaunchInput(
    [property: JsonPropertyName("clientId")] string? ClientId,
    [property: JsonPropertyName("allItems")] bool AllItems = false);

/// <summary>Cancela um item da comanda (by-uuid). isCombo=true trata como combo(+filhos).</summary>
public record TableCancelItemInput(
    [property: JsonPropertyName("clientItemId")] string? ClientItemId,
    [property: JsonPropertyName("reason")] string? Reason = null,
    [property: JsonPropertyName("isCombo")] bool IsCombo = false);

/// <summary>
/// Both txn ids are required, and both are always written.
/// </summary>
public record TableMergeInput(
    [property: JsonPropertyName("txnId")] string TxnId,
    /// <summary>UUID de txn do `href=/atendimento/<uuid>` (NÃO o id de atendimento). Obrigatório.</summary>
    [property: JsonPropertyName("targetTabTxn")] string TargetTabTxn);

/// <summary>
/// ToTxn defaults to an empty string rather than null, so it is always written, even as "".
/// AllItems is a nullable bool, so null leaves it out, while false is sent on purpose.
/// </summary>
public record TableMoveItemsInput(
    /// <summary>De-txn (op. manual de migração de cacheiro — ex.: item lançado na comanda errada; usa [itemIds]).</summary>
    [property: JsonPropertyName("fromTxn")] string? FromTxn = null,
    /// <summary>UUID de txn do `href=/atendimento/<uuid>` (NÃO o id de atendimento). Obrigatório.</summary>
    [property: JsonPropertyName("toTxn")] string ToTxn = "",
    /// <summary>Origem TAB-neutra (contrato do server 2026-06-21, contorno temporário da cadeia offline-emit do
    /// owner-pos): sourceTxn = UUID de qualquer txn de origem · sourceTabTxn = a tab de origem PELA OUTRA EXTREMIDADE
    /// (targetTabTxn=toTxn pelo tablet) — o SERVER descobre o lado pelo "saldo" e move o lado QUE SOBROU (nunca o item
    /// sozinho). Precedência no server: itemIds → fromTxn → sourceTxn+sourceTabTxn (honrar itemIds+fromTxn+toTxn = item
    /// correto, fonte certa, auditoria TabMerge). Evolução owner-pos: itens interleaved por tab + qty + comboId (a-out).</summary>
    [property: JsonPropertyName("sourceTxn")] string? SourceTxn = null,
    [property: JsonPropertyName("sourceTabTxn")] string? SourceTabTxn = null,
    [property: JsonPropertyName("itemIds")] List<string>? ItemIds = null, /// <summary>Porta papel-2f59bd7e (porte owner-pos d41f90e1, como combo): null/true = mover TODOS os itens ATIVOS da origem PELA CHAVE SEMÂNTICA (contrato 2026-05-31, vigente owner-pos, reaplicado após limpeza) · false/sem origem = mover só [itemIds] (existente). Omitir do JSON quando null.</summary>
    [property: JsonPropertyName("allItems")] bool? AllItems = null);

/// <summary>Fecha o modo combo: destranca cobrança/cancelamento (best-effort).</summary>
public record TableMergeManyInput(
    [property: JsonPropertyName("txnIds")] List<string> TxnIds);

/// <summary>
/// ComboOngoing and IsComboKeep are plain bools, so they are always sent, false included.
/// UnlinkWaiter is nullable, so leaving it null keeps the field out of the body.
/// </summary>
public record TableCancelInput(
    [property: JsonPropertyName("reason")] string? Reason = null,
    [property: JsonPropertyName("comboOngoing")] bool ComboOngoing = false,
    [property: JsonPropertyName("isComboKeep")] bool IsComboKeep = false,
    /// <summary>Porta média 0c467f61 (junto com isComboKeep; v1.12.7 empacotada): desvincula o CACHEIRO na MESMA operação do cancelamento (sem 2ª chamada — owner-pos mata o lock). Omitir = A#30 vincula→desvincula.</summary>
    [property: JsonPropertyName("unlinkWaiter")] bool? UnlinkWaiter = null);

/// <summary>
/// Every field is nullable and left out when null, so a patch sends only the values that were set.
/// For example, setting only ServiceCents = 500 sends {"serviceCents":500}.
/// </summary>
public record TablePatchInput(
    [property: JsonPropertyName("waiterId")] string? WaiterId = null,
    [property: JsonPropertyName("serviceCents")] long? ServiceCents = null,
    [property: JsonPropertyName("coverCents")] long? CoverCents = null);

/// <summary>Granularidade do cacheiro emancipado do combo (#128/#130): _cacheiro BODY NIVEL COMBO: null/true = todo o combo (agregado); {itemId}[, barberTs, firstAssignedAt] = um personal (re-associa). payments/receiptCustomer = MESMO corpo do sale (confirmado com owner-pos #128/#130: item→Kestrel /api/comanda/tabs/{txnId}/pay) + /api/pdv/processarPagamento DENTRO de _cacheiro (1ª mensagem clientOnline=true|AUTO, 2ª persist) — FECHA o fluxo tablet→desktop do pagamento pós-venda (marcador pay-after da venda offline sincronizada); omitir = igual ao sale (back-compat condicional ao projeto do lado server; contrato COMITADO #130, cruzamento 29/06).</summary>
public record TablePayInput(
    [property: JsonPropertyName("_cacheiro")] JsonElement? Cacheiro = null,
    [property: JsonPropertyName("payments")] List<SalePayment>? Payments = null,
    /// <summary>Dados do cliente de recebível no pós-venda (CNPJ/endereço/lat-lon) PELO MESMO CAMINHO do direct-sale (farol identidade) — sem isso o recebível do PDV nasce sem cliente/coords (bug positivo owner-pos 28/07: só vira registrado via 2ª msg sale-extra). Retrocompat: omitido = comportamento antigo.</summary>
    [property: JsonPropertyName("receiptCustomer")] SaleReceiptCustomer? ReceiptCustomer = null);

/// <summary>pay-after = CONTRATO GERAL do ITEM (porta owner-pos 55aa5113 das meditações, 12/06): resposta do per-ITEM /callback/final — {status:paid,txnId} | {paymentPending:true,paymentReason:customer_unresolved|customer_not_found|amount_mismatch|payment_failed|integration_error|duplicate_sale,errors[],warnings[]} (+405/502). "duplicate_sale" é o OPOSTO do pending — "já confirmado, NÃO reenviar" — convenção dos apps: trata como SUCESSO e desbloqueia do outbox (nunca rearma). Opcionais deliberadamente (a 1ª resposta do /pay da comanda retorna vazio/201 antes — resposta via WebSocket); campos SOLTOS (não embrulhados em "pay-after") = MESMO formato que o Kestrel já emite para o processarPagamento da venda direta, logo o pay-after do item reusa 100% do decoder (porta owner-pos).</summary>
public record TablePayResult(
    [property: JsonPropertyName("status")] string? Status = null,
    [property: JsonPropertyName("txnId")] string? TxnId = null,
    [property: JsonPropertyName("paymentPending")] bool PaymentPending = false,
    [property: JsonPropertyName("paymentReason")] string? PaymentReason = null,
    [property: JsonPropertyName("errors")] JsonElement? Errors = null,
    [property: JsonPropertyName("warnings")] JsonElement? Warnings = null,
    /// <summary>Lixeira (B1): "cancelled" ⇒ a comanda já estava cancelada (em emissão/fechamento) — o pós-venda remove o recibo (contrato C-A e42938b9 / B1.1 acf074c1).</summary>
    [property: JsonPropertyName("error")] string? Error = null);

/// <summary>Claim do tablet (porta owner-pos 929c15f8, 12/06): assumir/ceder a comanda liberada pelo Pedido de Conta. POST /api/pdv/tablets/{tabletId}/table-claim — corpo {fromTxn,toTxn,toStationId} POR ÚLTIMO com waiterStationId IGUAL ao outro — o REJEITA: POR ÚLTIMO prevalece.</summary>
public record TableClaimInput(
    [property: JsonPropertyName("fromTxn")] string? FromTxn,
    [property: JsonPropertyName("toTxn")] string? ToTxn,
    [property: JsonPropertyName("toStationId")] string? ToStationId);

/// <summary>Manejo LIVRE (owner-pos #112, ids opacos resolvidos pelos LABELS que espelham o web: "N de D" / "unidade i de D"): sem qty mover/cancelar = item inteiro; com = parcial (aggregated key do server; D inalterado = mesmo lote). barberTs null+emancipated true = VOLTA ao combo (des-separa).</summary>
public record TableItemsServiceInput(
    [property: JsonPropertyName("txnId")] string TxnId,
    [property: JsonPropertyName("toTxn")] string? ToTxn = null,
    [property: JsonPropertyName("itemIds")] List<string>? ItemIds = null, /// <summary>Um tap = TODAS as unidades SELECIONADAS, uma operação só — owner-pos #126 embrulha em comboBarber (sem agregado v1); back-compat intacto.</summary>
    [property: JsonPropertyName("qty")] int? Qty = null,
    [property: JsonPropertyName("all")] bool All = false,
    [property: JsonPropertyName("reason")] string? Reason = null,
    /// <summary>Cacheiro escolhido no picker (sortTable). null/omitido+emancipated+desembaralhar opcional = mover/cancelar sem re-atribuir; false = default do server.</summary>
    [property: JsonPropertyName("emancipated")] bool Emancipated = false,
    [property: JsonPropertyName("barberTs")] string? BarberTs = null,
    /// <summary>Timestamp EXISTENTE para emancipar sem cortar (split por menu outlier).</summary>
    [property: JsonPropertyName("firstAssignedAt")] string? FirstAssignedAt = null,
    /// <summary>Nome do cacheiro escolhido no picker (sortTable(barberId, barberName)) — persiste barberTs=nome nos combos.</summary>
    [property: JsonPropertyName("barberName")] string? BarberName = null,
    [property: JsonPropertyName("divideQty")] int DivideQty = 0);

/// <summary>"Vira combo" (contrato owner-pos #116, HÍBRIDO): um item FLAT virado em combo ao ser atendido/cobrado — ANTES (sale ainda prefixa pós-venda) o combo ganha o filho e TODOS os valores; DEPOIS (sale ignora) fica flat pro fechamento herdar a 1ª comissão, e este campo vira SÓ o rótulo do repasse. Chave empírica da 3ª via = título EXATO do garçom. Item JSON = o MESMO de table-sale (flat OU combo-pronto _children via payloadCardapio). Retrocompat: omitir = nada-a-menos. Back-to-self = quem MANDA vira no garçom do pai.</summary>
public record TableItemDiscountInput(
    [property: JsonPropertyName("item")] JsonElement? Item = null,
    /// <summary>#112 (12/06): CÓDIGO salvo (vendaCardapio.menu — NÃO sq_001 portal); modo imediato leva menuId? JsonElement na Edge.</summary>
    [property: JsonPropertyName("descontoCardapio")] JsonElement? DescontoCardapio = null,
    [property: JsonPropertyName("codigoAcessoGarcom")] string? CodigoAcessoGarcom = null);

/// <summary>Desfaz a separação do combo (volta ao bloco original pelo serviço do cacheiro) — owner-pos #129/#132: SÓ a empresa coloca/tira o pin da mesa (o tablet NÃO tem lock; merge/unmerge sempre editáveis). Desenha (confirmado): pin e desvincular são independentes — unlink SOLTA o pin, pin SEM unlink SEGURA o cacheiro. Filhos do combo mantêm o cacheiro; cancelados do combo saem do merge (o tablet tira também se o combopai inteiro foi cancelado). flatFound=false ⇒ ninguém se serviu (normal nos desembaralhados).</summary>
public record TableUnmergeInput(
    [property: JsonPropertyName("txnId")] string TxnId,
    [property: JsonPropertyName("comboLockTxns")] List<string> ComboLockTxns);

/// <summary>Grade promocional (contrato offline do #49, divergência 3 aceita 03/06): reaproveita quaisquer combos atuais (cobram no contexto) + grade e preço do Combo avulso NOVO (A: 201063a4). income = diário (v1). On=lição13: default atual=true (far-future offline=false). Nada hardcode preço/% — grade consumida na MONTAGEM do item ☐COMBO ativo (#74).</summary>
public record LivePromotions(
    /// <summary>Preços completos (igual empresa) — reaproveita quaisquer combos; cobram em combo comanda+cliente, sem campos obrigatórios novos.</summary>
    [property: JsonPropertyName("incomeCombos")] JsonElement IncomeCombos,
    [property: JsonPropertyName("incomeCombosGrid")] JsonElement IncomeCombosGrid,
    [property: JsonPropertyName("comboAvulsoPrecoUnitario")] decimal ComboAvulsoPrecoUnitario);

/// <summary>Resposta do create ESTENDIDO (owner-pos #71): campos da emissão no MESMO body. fiscalError = mensagem de status DA EMPRESA (textToast, ASCII) — local resolve, não inventa nem filtra normativa; KO local = Dialog explícito.</summary>
public record ComandeiraTicketResult(
    [property: JsonPropertyName("id")] string? Id = null,
    [property: JsonPropertyName("shortCode")] string? ShortCode = null,
    [property: JsonPropertyName("url")] string? Url = null,
    [property: JsonPropertyName("nfce")] JsonElement? Nfce = null,
    [property: JsonPropertyName("fiscalError")] string? FiscalError = null,
    [property: JsonPropertyName("localConfig")] PreEmitConfig? LocalConfig = null);

/// <summary>
/// One page of promotions, with counts for total items, page size and page count.
/// </summary>
public record PromotionPage(
    [property: JsonPropertyName("items")] List<Promotion> Items,
    [property: JsonPropertyName("total")] int Total,
    [property: JsonPropertyName("page")] int Page,
    [property: JsonPropertyName("pageSize")] int PageSize,
    [property: JsonPropertyName("pageCount")] int PageCount);

/// <summary>
/// Promotion as returned by the server. Alerts stays raw JSON, so its shape is not checked here.
/// </summary>
public record Promotion(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("mode")] string Mode,
    [property: JsonPropertyName("percentOff")] decimal? PercentOff,
    [property: JsonPropertyName("validFrom")] string? ValidFrom,
    [property: JsonPropertyName("validUntil")] string? ValidUntil,
    [property: JsonPropertyName("alerts")] JsonElement Alerts,
    [property: JsonPropertyName("active")] bool Active);

/// <summary>
/// Create body. Mode and Title are required, and the other fields are left out when null.
/// </summary>
public record PromotionInput(
    [property: JsonPropertyName("title")] string Title,
    /// <summary>"once" | "far-future" | "forever".</summary>
    [property: JsonPropertyName("mode")] string Mode,
    [property: JsonPropertyName("percentOff")] decimal? PercentOff = null,
    [property: JsonPropertyName("validFrom")] string? ValidFrom = null,
    [property: JsonPropertyName("validUntil")] string? ValidUntil = null,
    [property: JsonPropertyName("alerts")] List<long>? Alerts = null);

/// <summary>
/// Partial update. Only the fields that are not null are sent, so Active = false alone toggles the
/// promotion without touching the other fields.
/// </summary>
public record PromotionUpdate(
    [property: JsonPropertyName("active")] bool? Active = null,
    [property: JsonPropertyName("title")] string? Title = null,
    [property: JsonPropertyName("percentOff")] decimal? PercentOff = null,
    [property: JsonPropertyName("validFrom")] string? ValidFrom = null,
    [property: JsonPropertyName("validUntil")] string? ValidUntil = null,
    [property: JsonPropertyName("alerts")] List<long>? Alerts = null);

/// <summary>
/// Outgoing sale body. Every optional field defaults to null and is left out when null, because of
/// the context's WhenWritingNull. Items is a non-nullable JsonElement, so a default (undefined)
/// element must not reach the serializer.
/// </summary>
public record SaleInput(
    [property: JsonPropertyName("items")] JsonElement Items,
    [property: JsonPropertyName("paymentAmounts")] Dictionary<string, long>? PaymentAmounts = null,
    [property: JsonPropertyName("creditCents")] long? CreditCents = null,
    [property: JsonPropertyName("nfceEmission")] bool? NfceEmission = null,
    [property: JsonPropertyName("customerId")] string? CustomerId = null,
    [property: JsonPropertyName("receiptCustomer")] SaleReceiptCustomer? ReceiptCustomer = null,
    [property: JsonPropertyName("tableNumber")] int? TableNumber = null,
    [property: JsonPropertyName("waiterId")] string? WaiterId = null,
    [property: JsonPropertyName("createdAt")] string? CreatedAt = null,
    [property: JsonPropertyName("counter")] bool? Counter = null,
    [property: JsonPropertyName("provisional")] bool? Provisional = null,
    [property: JsonPropertyName("offlineAt")] string? OfflineAt = null,
    [property: JsonPropertyName("manualDiscountCents")] long? ManualDiscountCents = null);

/// <summary>Pagamento registrado na venda (vem do payments endpoint e re-expõe no getSale).</summary>
public record SalePayment(
    [property: JsonPropertyName("method")] string? Method,
    [property: JsonPropertyName("amountCents")] long AmountCents,
    [property: JsonPropertyName("installments")] int? Installments,
    [property: JsonPropertyName("cardBrand")] string? CardBrand);

/// <summary>
/// Server view of one sale. Money fields are long cents, so a total of 12.50 arrives as 1250. The
/// nullable ServiceCents and CoverCents keep "not sent" apart from 0. CashRefundCents and
/// PromoDiscountCents do not keep that apart.
/// </summary>
public record Sale(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("number")] int Number,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("createdAt")] string CreatedAt,
    /// <summary>ID do cliente local da lista (clientes.id) — carimbado no ato da venda.</summary>
    [property: JsonPropertyName("customerId")] string? CustomerId,
    /// <summary>Nome do cliente (clientes.nome) que o PDV gravou.</summary>
    [property: JsonPropertyName("customerName")] string? CustomerName,
    [property: JsonPropertyName("subtotalCents")] long SubtotalCents,
    [property: JsonPropertyName("discountCents")] long DiscountCents,
    [property: JsonPropertyName("totalCents")] long TotalCents,
    [property: JsonPropertyName("itemsCount")] int ItemsCount,
    [property: JsonPropertyName("items")] IReadOnlyList<SaleItem> Items,
    [property: JsonPropertyName("payments")] IReadOnlyList<SalePayment>? Payments,
    [property: JsonPropertyName("sellerName")] string? SellerName,
    // Cancelamento (TES #70, 24/06): preenchidos no getSale de venda CANCELADA (colunas v1.12 #69).
    [property: JsonPropertyName("canceledAt")] string? CanceledAt,
    [property: JsonPropertyName("canceledByName")] string? CanceledByName,
    [property: JsonPropertyName("cancelReason")] string? CancelReason,
    [property: JsonPropertyName("cashRefundCents")] long CashRefundCents,
    [property: JsonPropertyName("promoDiscountCents")] long PromoDiscountCents = 0,
    /// <summary>Dados do cliente do envio do PDV ("inter") — null se não enviados.</summary>
    [property: JsonPropertyName("receiptCustomer")] SaleReceiptCustomer? ReceiptCustomer = null,
    /// <summary>Taxa de serviço em CENTAVOS.</summary>
    [property: JsonPropertyName("serviceCents")] long? ServiceCents = null,
    /// <summary>Couvert artístico em CENTAVOS.</summary>
    [property: JsonPropertyName("coverCents")] long? CoverCents = null,
    /// <summary>Número da MESA quando a venda foi lançada num tablet.</summary>
    [property: JsonPropertyName("tableNumber")] int? TableNumber = null,
    /// <summary>Número da COMANDA do cliente.</summary>
    [property: JsonPropertyName("tabNumber")] int? TabNumber = null,
    /// <summary>Nome do cacheiro responsável.</summary>
    [property: JsonPropertyName("waiterName")] string? WaiterName = null,
    /// <summary>Venda de BALCÃO (sem cacheiro).</summary>
    [property: JsonPropertyName("counter")] bool Counter = false,
    /// <summary>Provisória OFFLINE (#120): ainda finalizando no servidor.</summary>
    [property: JsonPropertyName("provisional")] bool Provisional = false,
    /// <summary>Instante UTC da venda offline (ISO8601).</summary>
    [property: JsonPropertyName("offlineAt")] string? OfflineAt = null)
{
    // Declared as init properties in the body, not as positional parameters, so Sale can be built
    // without them. When the JSON has no "canceled" key, Canceled stays false.
    [JsonPropertyName("canceled")] public bool Canceled { get; init; }
    // When the JSON has no "manualDiscountCents" key, ManualDiscountCents stays 0. It is a plain
    // long, so a missing value and an explicit zero look the same.
    [JsonPropertyName("manualDiscountCents")] public long ManualDiscountCents { get; init; }
}

/// <summary>Dados do cliente como o PDV registrou (persistidos em vendedadofat — #18/pré-WhatsApp).</summary>
public record SaleReceiptCustomer(
    [property: JsonPropertyName("type")] string? Type,
    [property: JsonPropertyName("cpf")] string? Cpf,
    [property: JsonPropertyName("cnpj")] string? Cnpj,
    [property: JsonPropertyName("razaoSocial")] string? RazaoSocial,
    [property: JsonPropertyName("telefone")] string? Telefone,
    [property: JsonPropertyName("email")] string? Email);

/// <summary>
/// Qty is decimal, which allows fractional, weighed quantities such as 0.350. SubtotalCents is
/// nullable, so a missing subtotal is kept apart from 0.
/// </summary>
public record SaleItem(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("name")] string? Name,
    [property: JsonPropertyName("qty")] decimal Qty,
    [property: JsonPropertyName("unitPriceCents")] long UnitPriceCents,
    [property: JsonPropertyName("subtotalCents")] long? SubtotalCents,
    [property: JsonPropertyName("kind")] string? Kind,
    [property: JsonPropertyName("isCombo")] bool? IsCombo = null,
    [property: JsonPropertyName("isPizza")] bool? IsPizza = null,
    /// <summary>Promocional/bonificado (#49): TRUE ⇒ subtotal 0 by-spec — exibe 0 explícito, NUNCA suprime via omitZero.</summary>
    [property: JsonPropertyName("bonificado")] bool Bonificado = false,
    /// <summary>Combo porta (contrato 2026-06-23 C8bb0): Total Atendimento = rows.filter(parents).subtotal — o parent É o de menor cobrança dentro do agrupamento e já traz o child junto no _chain (não re-emitido flat). Cobrança pura (espelho barber_sales 049) — em Pedidos/Média NÃO aparece como soltos, só na origem da comanda.</summary>
    [property: JsonPropertyName("isCookingOrigin")] bool? IsCookingOrigin = null,
    /// <summary>Cozinha/preparo (produtos.feedsisComandeira, descoberta server 21/06): true = soma no KDS, vendedorNome NULL (sai do ranking). Ausente/null = não-cozinha (V>0 ⇒ retratil). Barbearia hoje false/ausente.</summary>
    [property: JsonPropertyName("feedsisComandeira")] bool? FeedsIsComandeira = null,
    /// <summary>Opcionais de pizza/lanche (meia-pizza, molhos) — contrato optNames.</summary>
    [property: JsonPropertyName("optNames")] JsonElement? OptNames = null,
    /// <summary>Observações do item (competente ccfc6638 abb8b600): {name: texto, qty: unidades completo|number} — opacos, ecoa como vierem.</summary>
    [property: JsonPropertyName("observations")] JsonElement? Observations = null);

/// <summary>
/// One page of sales. Total is the overall count, not the size of the page.
/// </summary>
public record SalePage(
    [property: JsonPropertyName("items")] IReadOnlyList<Sale> Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>Cancelamento total de venda FECHADA (by-the-book) — POST /api/pdv/sale-cancel.
/// RefundCash: devolução de dinheiro físico → subtrai do caixa aberto (cashMovements 'refund'); o DESTINO
/// (caixa atual vs cofre do dono) é decisão de NEGÓCIO no desktop. Espelha v1.12.40 desktop #69.</summary>
public record SaleCancelInput(
    [property: JsonPropertyName("reason")] string Reason,
    [property: JsonPropertyName("refundCash")] bool RefundCash);

/// <summary>
/// Outcome of a cancellation: the updated sale plus the cash that was refunded, in cents.
/// </summary>
public record SaleCancelResult(
    [property: JsonPropertyName("sale")] Sale Sale,
    [property: JsonPropertyName("cashRefundCents")] long CashRefundCents,
    [property: JsonPropertyName("canceled")] bool Canceled);

// ---- NFC-e (POST /api/pdv/nfce/emit · /nfce/cancel) ----

/// <summary>Body do /nfce/emit: [SaleIds] (uuid) OU [TxnId] (comanda — CRÍTICO: receiptId é UUID pra VENDA e timecode
/// pra COMANDA; é do cliente dizer fonte via tipo do OUTRO id DO MESMO PEDIDO, espelho ad210e8b). Sem eco de origem no
/// envio. Operador = [OperatorId] OU [NfceOperatorToken] (login app'i; server resolve — confirmado 2026-06-23).
/// message do 400 é PT-BR (empresa@slim = MENSAGEM ao OPERADOR, never chaveá — convenção). Divergência tunada do
/// contrato: countingDocumentIndicator=false + operation=ISSUE (sucesso de 01/07/2026 manual evidencia o formato; espelho
/// 13/06). ENTREGA SAT = ADAPTER (approve obrigatório em posses sem SAT; Ad 002/2013, espelho simulation/receipt/Sat.kt).</summary>
public record NfceEmitInput(
    [property: JsonPropertyName("saleIds")] List<string> SaleIds,
    /// <summary>Comanda (txnId) — emissão ancorada na TIMECODE (#78 2026-06-20): fallback saleIds timecode retirado.</summary>
    [property: JsonPropertyName("txnId")] string? TxnId = null,
    [property: JsonPropertyName("force")] bool? Force = null,
    [property: JsonPropertyName("environment")] string? Environment = "homologation",
    [property: JsonPropertyName("operatorId")] string? OperatorId = null,
    [property: JsonPropertyName("operatorToken")] string? NfceOperatorToken = null,
    [property: JsonPropertyName("countingDocumentIndicator")] bool? CountingDocumentIndicator = false,
    [property: JsonPropertyName("operation")] string? Operation = null,
    [property: JsonPropertyName("operationNature")] string? OperationNature = null,
    [property: JsonPropertyName("priceDisplayMode")] string? PriceDisplayMode = null,
    [property: JsonPropertyName("chargeComponent")] string? ChargeComponent = null);

/// <summary>
/// Summary of a tax receipt. Series and number appear both as generic fields and as nfce-prefixed
/// fields, so either pair may be the filled one.
/// </summary>
public record NfceSummary(
    [property: JsonPropertyName("series")] int? Series,
    [property: JsonPropertyName("number")] long? Number,
    [property: JsonPropertyName("nfceNumber")] long? NfceNumber,
    [property: JsonPropertyName("nfceSeries")] int? NfceSeries,
    [property: JsonPropertyName("chave")] string? Chave,
    [property: JsonPropertyName("authorizedAt")] string? AuthorizedAt,
    [property: JsonPropertyName("environment")] string? Environment,
    [property: JsonPropertyName("qrCodeUrl")] string? QrCodeUrl,
    /// <summary>Payload completo do Kestrel (href = danfeUrl custom 13/06; status; totalValue). NULL p/ barberias (JS-local = backward compat).</summary>
    [property: JsonPropertyName("danfe")] Danfe? Danfe,
    [property: JsonPropertyName("contingency")] JsonElement? Contingency);

// ---- DANFE (navegador), contrato Kestrel-pronto A#73--- Envio livre (sem CPF) — confirmado 30/06 (7c1fa9cc implementado).
public record Danfe(
    [property: JsonPropertyName("href")] string? Href,
    [property: JsonPropertyName("status")] string? Status,
    [property: JsonPropertyName("authorizedAt")] string? AuthorizedAt,
    [property: JsonPropertyName("totalValue")] long? TotalValue);

// ---- /api/clientonline/picker?scope=... — livre, destino "scope=all" (quadrante 1.3.1 ATEH o equity de UM APP: mesmo
// same-account de o o owner-pos+Kestrel).
public record CustomerPickerPage(
    [property: JsonPropertyName("items")] JsonElement Items,
    [property: JsonPropertyName("page")] int? Page,
    [property: JsonPropertyName("pageSize")] int? PageSize,
    [property: JsonPropertyName("total")] int? Total);

/// <summary>
/// Credit figures in cents. Snake_case names are set explicitly, because Web defaults would
/// otherwise map them to camelCase.
/// </summary>
public record CustomerCredit(
    [property: JsonPropertyName("cents")] long Cents,
    [property: JsonPropertyName("cap_available_cents")] long? CapAvailableCents,
    [property: JsonPropertyName("spent_cents")] long? SpentCents,
    [property: JsonPropertyName("remaining_cents")] long? RemainingCents,
    [property: JsonPropertyName("overLimit")] bool? OverLimit,
    [property: JsonPropertyName("reason")] string? Reason);

// ---- Caixa (F3) — mapeadores id/idClient→Id (legado alias temporário), valores abertos em JsonElement.
public record CashOverview(
    [property: JsonPropertyName("cashAccounts")] JsonElement CashAccounts,
    [property: JsonPropertyName("lastClosing")] JsonElement LastClosing,
    [property: JsonPropertyName("openSession")] JsonElement OpenSession);

/// <summary>
/// Id maps to "id" and Id_legacy maps to "idClient". Both are read, so callers must pick whichever
/// one the server filled in. Id_legacy defaults to "" and not null, so it is always written when
/// serializing.
/// </summary>
public record CashSession(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("status")] string Status = "",
    [property: JsonPropertyName("rows")] JsonElement? Rows = null);

/// <summary>
/// Items stays raw JSON, and only Total is typed.
/// </summary>
public record CashSessionPage(
    [property: JsonPropertyName("items")] JsonElement Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>Body de abertura. [cashAccountId] (preferido, server deriva openedByRole) OU [openedByRole] legado.
/// NÃO há mais campo int do client (form-drop 10/07/2026): o Kestrel casa cash_accounts.id VARCHAR.</summary>
public record CashOpenInput(
    [property: JsonPropertyName("cashAccountId")] string? CashAccountId,
    [property: JsonPropertyName("openedByRole")] string? OpenedByRole);

/// <summary>
/// Cash movement. AmountCents is a long in cents. The meaning of Type is decided by the server.
/// </summary>
public record CashMovementInput(
    [property: JsonPropertyName("type")] string Type,
    [property: JsonPropertyName("amountCents")] long AmountCents,
    [property: JsonPropertyName("reason")] string? Reason);

/// <summary>
/// Counted cash at closing, in cents. For example, 150.00 counted is sent as 15000.
/// </summary>
public record CashCloseInput(
    [property: JsonPropertyName("countedCents")] long CountedCents);

// ---- Release info (GET /api/pdv/release-info?platform=android) ----
public record ReleaseInfo(
    [property: JsonPropertyName("currentVersion")] string? CurrentVersion,
    [property: JsonPropertyName("latestVersion")] string? LatestVersion,
    [property: JsonPropertyName("updateAvailable")] bool? UpdateAvailable,
    [property: JsonPropertyName("downloadUrl")] string? DownloadUrl,
    [property: JsonPropertyName("releaseNotes")] string? ReleaseNotes);

/// <summary>
/// Dashboard totals. The money fields are in cents.
/// </summary>
public record DashboardData(
    [property: JsonPropertyName("totalVendidoCents")] long TotalVendidoCents,
    [property: JsonPropertyName("servicosRealizados")] int ServicosRealizados,
    [property: JsonPropertyName("ticketMedioCents")] long TicketMedioCents,
    [property: JsonPropertyName("clientesAtendidos")] int ClientesAtendidos,
    [property: JsonPropertyName("topVendedores")] JsonElement? TopVendedores);

// ---- Parceiros (Clientes/Fornecedores/Funcionários) — F4
public record PartyPage(
    [property: JsonPropertyName("items")] JsonElement Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Same id/idClient pairing as CashSession. Id_legacy is "" when the server sends no "idClient".
/// </summary>
public record Party(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("kind")] string? Kind = null,
    [property: JsonPropertyName("name")] string? Name = null,
    [property: JsonPropertyName("data")] JsonElement? Data = null);

/// <summary>
/// Data is a free-form map of raw JSON values, so its keys are not checked here.
/// </summary>
public record PartyInput(
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("data")] Dictionary<string, JsonElement>? Data);

/// <summary>
/// RazaoSocial is required. The address parts may be missing.
/// </summary>
public record CnpjImportResult(
    [property: JsonPropertyName("razaoSocial")] string RazaoSocial,
    [property: JsonPropertyName("cep")] string? Cep,
    [property: JsonPropertyName("rua")] string? Rua,
    [property: JsonPropertyName("bairro")] string? Bairro,
    [property: JsonPropertyName("cidade")] string? Cidade,
    [property: JsonPropertyName("uf")] string? Uf);

/// <summary>
/// AsFornecedor is always sent, false included.
/// </summary>
public record CnpjImportInput(
    [property: JsonPropertyName("cnpj")] string Cnpj,
    [property: JsonPropertyName("asFornecedor")] bool AsFornecedor = false);

/// <summary>
/// Address looked up by postal code. Only Cep is required.
/// </summary>
public record CepInfo(
    [property: JsonPropertyName("cep")] string Cep,
    [property: JsonPropertyName("rua")] string? Rua,
    [property: JsonPropertyName("bairro")] string? Bairro,
    [property: JsonPropertyName("cidade")] string? Cidade,
    [property: JsonPropertyName("uf")] string? Uf);

/// <summary>
/// A null limit is left out of the body entirely, so a server cannot tell it apart from a body with
/// no field.
/// </summary>
public record CreditLimitInput(
    [property: JsonPropertyName("creditLimitCents")] long? CreditLimitCents);

/// <summary>
/// Generic acknowledgement.
/// </summary>
public record OkResult(
    [property: JsonPropertyName("ok")] bool Ok);

// ---- Estoque (F5)
public record TableSettings(
    [property: JsonPropertyName("enabled")] bool Enabled,
    /// <summary>Offline/fases (#105): 'offline' (tet) | 'online' (bistrô) | 'kds-live'. Sem estado KDS em posses offline;
    /// ataliho por display.type (KDS=clientes.displays.json[0]); cache do kds-live stale sem mostrar — slim nunca
    /// distingue online/KDS/offline (empresa pré-declara mode; sem automação estado).</summary>
    [property: JsonPropertyName("mode")] string? Mode,
    /// <summary>host_online_pair (trava separada). ⚠ DEPRECADO 11/07: WIP empresa (gavetas abertas,
    /// 2º possível conta+skin tablet), PIN paralelo ao pairing fixo com teclado-resolve. NÃO surfaça sem aprovação.</summary>
    [property: JsonPropertyName("pairing")] bool? Pairing = false);

/// <summary>
/// One page of stock rows, with the overall count in Total.
/// </summary>
public record StockPage(
    [property: JsonPropertyName("items")] IReadOnlyList<StockRow> Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Id_legacy defaults to "" when "idClient" is missing. PriceCents defaults to 0 and Active
/// defaults to true, so a row that leaves out those keys reads as free and active.
/// </summary>
public record StockRow(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("name")] string? Name = null,
    [property: JsonPropertyName("category")] string? Category = null,
    [property: JsonPropertyName("unit")] string? Unit = null,
    [property: JsonPropertyName("priceCents")] long PriceCents = 0,
    [property: JsonPropertyName("kind")] string? Kind = null,
    /// <summary>Ingredientes no mesmo catálogo — consumo ao vender pizza/açaí é por INGREDIENTE, nunca pelo produto vendido (mesmo contrato do NFC-e #104, 28/06/2026 + esclarecimento 2026/07/01).</summary>
    [property: JsonPropertyName("ingredienteId")] string? IngredienteId = null,
    [property: JsonPropertyName("ncm")] string? Ncm = null,
    [property: JsonPropertyName("cest")] string? Cest = null,
    [property: JsonPropertyName("cfop")] long? Cfop = null,
    [property: JsonPropertyName("csosn")] long? Csosn = null,
    [property: JsonPropertyName("cst")] string? Cst = null,
    [property: JsonPropertyName("cstPis")] string? CstPis = null,
    [property: JsonPropertyName("cstCofins")] string? CstCofins = null,
    /// <summary>null/true = suprime (opt-out explícito; d95c007e slim).</summary>
    [property: JsonPropertyName("active")] bool Active = true,
    /// <summary>null = criativo default, setável na edição (portal) + app.</summary>
    [property: JsonPropertyName("trackStock")] bool? TrackStock = null);

/// <summary>
/// Movements reuse the input record's shape for reading, including its legacy keys.
/// </summary>
public record StockMovementPage(
    [property: JsonPropertyName("movements")] IReadOnlyList<StockMovementInput> Movements,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Each value has a current key and a legacy key: inventoryItemName/itemName,
/// inventoryItemId/itemId and movementType/type. Each pair binds to separate properties, so a
/// reader has to fall back from one to the other. Quantity and BalanceAfter default to 0 when
/// absent.
/// </summary>
public record StockMovementInput(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("inventoryItemName")] string? ItemName = null,
    [property: JsonPropertyName("itemName")] string? ItemName_legacy = null,
    [property: JsonPropertyName("inventoryItemId")] string? ItemId = null,
    [property: JsonPropertyName("itemId")] string? ItemId_legacy = null,
    [property: JsonPropertyName("movementType")] string? Type = null,
    [property: JsonPropertyName("type")] string? Type_legacy = null,
    [property: JsonPropertyName("createdAt")] string? CreatedAt = null,
    [property: JsonPropertyName("date")] string? Date = null,
    [property: JsonPropertyName("status")] string? Status = null,
    [property: JsonPropertyName("quantity")] decimal Quantity = 0,
    [property: JsonPropertyName("balanceAfter")] decimal BalanceAfter = 0,
    [property: JsonPropertyName("reason")] string? Reason = null);

/// <summary>
/// MovementId and Id are separate keys, and either one may carry the created id.
/// </summary>
public record StockMovementResult(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("movementId")] string? MovementId = null);

/// <summary>
/// MinimumQuantity is always written, even at 0, because it is not nullable.
/// </summary>
public record StockMinInput(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("minimumQuantity")] decimal MinimumQuantity = 0);

// ---- Financeiro (F6): compras/contas a pagar e receber.
public record PurchasePage(
    [property: JsonPropertyName("items")] IReadOnlyList<Purchase> Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Money fields default to 0 when absent, so a missing remainingCents reads as fully settled.
/// </summary>
public record Purchase(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("supplierName")] string? SupplierName = null,
    [property: JsonPropertyName("purchaseDate")] string? PurchaseDate = null,
    [property: JsonPropertyName("firstDueDate")] string? FirstDueDate = null,
    [property: JsonPropertyName("date")] string? Date = null,
    [property: JsonPropertyName("item")] string? Item = null, /// <summary>Dedup accounts-payable-local #75.</summary>
    [property: JsonPropertyName("totalCents")] long TotalCents = 0,
    [property: JsonPropertyName("paidCents")] long PaidCents = 0,
    [property: JsonPropertyName("remainingCents")] long RemainingCents = 0,
    [property: JsonPropertyName("amountCents")] long AmountCents = 0);

/// <summary>
/// Items is a sequence of value tuples. System.Text.Json serializes only public properties, and a
/// ValueTuple exposes fields, so each element goes out as an empty object unless field inclusion is
/// enabled.
/// </summary>
public record PurchaseInput(
    [property: JsonPropertyName("supplierName")] string SupplierName,
    [property: JsonPropertyName("purchaseDate")] string? PurchaseDate,
    /// <summary>Data da próxima parcela (ISO date) — null = quitação imediata. Convenção divergente entre squads: servidor=nextDueDate; android loga firstDueDate, web aceita os dois.</summary>
    [property: JsonPropertyName("firstDueDate")] string? FirstDueDate,
    [property: JsonPropertyName("items")] IEnumerable<(string Name, int Qty, long TotalPriceCents)> Items,
    [property: JsonPropertyName("afterPrazoPaymentMethod")] string? AfterPrazoPaymentMethod = null);

/// <summary>
/// One page of finance entries.
/// </summary>
public record FinanceEntryPage(
    [property: JsonPropertyName("items")] IReadOnlyList<FinanceEntry> Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Party id has a current key and a legacy key, partyId and partyIdClient, held in separate
/// properties. The money fields default to 0 when absent.
/// </summary>
public record FinanceEntry(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("idClient")] string Id_legacy = "",
    [property: JsonPropertyName("kind")] string? Kind = null,
    [property: JsonPropertyName("partyId")] string? PartyId = null,
    [property: JsonPropertyName("partyIdClient")] string? PartyId_legacy = null,
    [property: JsonPropertyName("partyName")] string? PartyName = null,
    [property: JsonPropertyName("description")] string? Description = null,
    [property: JsonPropertyName("amountCents")] long AmountCents = 0,
    [property: JsonPropertyName("paidCents")] long PaidCents = 0,
    [property: JsonPropertyName("remainingCents")] long RemainingCents = 0,
    [property: JsonPropertyName("dueDate")] string? DueDate = null,
    [property: JsonPropertyName("issueDate")] string? IssueDate = null,
    [property: JsonPropertyName("status")] string? Status = null,
    [property: JsonPropertyName("notes")] string? Notes = null);

/// <summary>
/// Create body for a payable or receivable. The amount is in cents, and the nullable dates and
/// party are left out when null.
/// </summary>
public record FinanceEntryInput(
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("amountCents")] long AmountCents,
    [property: JsonPropertyName("description")] string? Description,
    [property: JsonPropertyName("dueDate")] string? DueDate,
    [property: JsonPropertyName("issueDate")] string? IssueDate,
    [property: JsonPropertyName("partyId")] string? PartyId);

/// <summary>
/// Partial or full settlement, in cents. CashAccountId is left out when null.
/// </summary>
public record SettlementInput(
    [property: JsonPropertyName("amountCents")] long AmountCents,
    [property: JsonPropertyName("cashAccountId")] string? CashAccountId);

/// <summary>
/// Reason is left out when null, which sends an empty object.
/// </summary>
public record EntryCancelInput(
    [property: JsonPropertyName("reason")] string? Reason);

/// <summary>
/// Report sections are kept as raw JSON.
/// </summary>
public record SalesReport(
    [property: JsonPropertyName("summary")] JsonElement Summary,
    [property: JsonPropertyName("byPaymentMethod")] JsonElement ByPaymentMethod,
    [property: JsonPropertyName("topProducts")] JsonElement TopProducts);

// ================================================================
// Promoções (PromotionController) — #69.
// ================================================================

/// <summary>
/// Grade promocional como colocada (contrato 2026/07/12: sem alertas/mode — os campos são version/from/till).
/// FONTE da dedupe da notificação (#61, 2026/07/10): Terças 21:00/21:30 trazem REPETIDOS os mesmos
/// alertSeconds[3]=1800 com tags lembrete30-2 e lembrete30-3 — chave cruzada DEVE ser só a origem
/// (title+alert30Cents+alert15Cents), NUNCA a tag.
/// </summary>
public record ComandeiraConfig(
    [property: JsonPropertyName("promociones")] PromotionGrid Promociones,
    [property: JsonPropertyName("labels")] Dictionary<string, string>? Labels);

/// <summary>
/// ClientId and Entrega are required. Status defaults to "paid" and is therefore sent unless it is
/// set to null explicitly.
/// </summary>
public record ComandeiraTicketInput(
    [property: JsonPropertyName("clientId")] string ClientId,
    [property: JsonPropertyName("entrega")] JsonElement Entrega,
    [property: JsonPropertyName("waiterId")] string? WaiterId = null,
    [property: JsonPropertyName("payments")] IReadOnlyList<SalePayment>? Payments = null,
    [property: JsonPropertyName("receiptCustomer")] SaleReceiptCustomer? ReceiptCustomer = null,
    [property: JsonPropertyName("items")] JsonElement? Items = null,
    [property: JsonPropertyName("subtotalCents")] long? SubtotalCents = null,
    [property: JsonPropertyName("taxaEntregaCents")] long? TaxaEntregaCents = null,
    [property: JsonPropertyName("totalCents")] long? TotalCents = null,
    [property: JsonPropertyName("organization")] string? Organization = null,
    [property: JsonPropertyName("customerId")] string? CustomerId = null,
    [property: JsonPropertyName("nfceEmission")] bool? NfceEmission = null,
    [property: JsonPropertyName("status")] string? Status = "paid", /// <summary>
    /// Campos do envio do kiosk #71 (2026/07/15) — todos opcionais:
    /// sem <see cref="TableNumber"/>/<see cref="WaiterId"/> o tablet/slim nasce desacoplado da mesa
    /// (claim manual depois), sem <see cref="TableStatus"/>="open" o relay center não lista o pedido
    /// (prod_mqzb3sefr0y0_1/f3 2026-07-15), sem payments/kitchen o pós-venda "sem pagamento registrado"
    /// (2026/07/20), sem receiptCustomer o recibo fica sem cliente.
    /// </summary>
    [property: JsonPropertyName("tableNumber")] int? TableNumber = null,
    [property: JsonPropertyName("tableStatus")] string? TableStatus = null,
    [property: JsonPropertyName("kitchen")] JsonElement? Kitchen = null,
    [property: JsonPropertyName("organizationKind")] string? OrganizationKind = null);

/// <summary>
/// Envelope do create ESTENDIDO (owner-pos #71): mesmo POST, campos da emissão no MESMO corpo.
/// FiscalError é a msg de status DA EMPRESA (ASCII) — se local resolve, local resolve; se ficou pensando, Dialog explícito (assim como KO local).
/// </summary>
public record ComandeiraTicket(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("shortCode")] string? ShortCode,
    [property: JsonPropertyName("url")] string? Url,
    [property: JsonPropertyName("nfce")] JsonElement? Nfce);

/// <summary>
/// Set de ingredientes (pizza/açaí) + metadados do cardápio — GET em tempo real do card (app na janela
/// de 5min); latência HTTP ~75 ms mede offline (contrato 04/Jul, owner-pos #72).
/// </summary>
public record PizzaCatalog(
    [property: JsonPropertyName("ingredientsSet")] IReadOnlyList<PizzaGridSet>? IngredientsSet,
    [property: JsonPropertyName("meta")] JsonElement? Meta);

/// <summary>
/// Observation types are typed. Labels stay raw JSON.
/// </summary>
public record ObservationCatalog(
    [property: JsonPropertyName("observationTypes")] IReadOnlyList<ComboObservationType>? ObservationTypes,
    [property: JsonPropertyName("observationLabels")] JsonElement? ObservationLabels,
    [property: JsonPropertyName("snapshotAt")] string? SnapshotAt);

/// <summary>
/// Sync da @site =&gt; TABELA TIPADA OBRIGATÓRIA desde o DIP (unificação 11/07 #103): tipo é MODELO (categories.share_variant),
/// NÃO 'tipo de preco' do servidor, que passa a SER o produto — campos de preço pro padrão meio-e-meio desaparecem daqui
/// (source:'portal' observações como bevida permitida entram no MESMO fio tipado).
/// </summary>
public record ObservationSync(
    [property: JsonPropertyName("table")] IReadOnlyList<ComboObservationType>? Table);

/// <summary>
/// Pizza order. Inteira is always sent, false included.
/// </summary>
public record PizzaInput(
    [property: JsonPropertyName("sabor")] PizzaGridSet Sabor,
    [property: JsonPropertyName("inteira")] bool Inteira,
    [property: JsonPropertyName("tamanho")] PizzaGridSet? Tamanho,
    [property: JsonPropertyName("massa")] string? Massa,
    [property: JsonPropertyName("isoptcod")] int? Isoptcod,
    [property: JsonPropertyName("molhos")] PizzaGridSet? Molhos,
    [property: JsonPropertyName("borda")] IReadOnlyList<int>? Borda,
    [property: JsonPropertyName("obs")] string? Obs,
    [property: JsonPropertyName("bebida")] PizzaGridSet? Bebida);

/// <summary>
/// Combo pizza montado via meta.combo (#83) — espelho de PizzaInput: 2 unidades (inteiroOuMetade) +
/// bebida USER-SELECTED + comboId + seleção DOS ADICIONAIS POR NOME só na parte adicionais
/// (owner-pos #74: adicionais padrão do comboPorta preenchidos DE CADA unidade após o server resolver —
/// prefixo "Adicionais"). Sub-item pizza do combo (pizzaNumero/pizzaParte/pizzaNome).
/// </summary>
/// <summary>comboOptions por CONTRATO (não detecção): piScomboRegra=INDEPENDENTE (owner-pos d35e8fef) — mesmo sabor/tamanho/bebida no último pedido ⇒ carimbar estes campos (pre-selecão "Este pedido") em vez de padrão.</summary>
public record PizzaComboInput(
    [property: JsonPropertyName("sabor")] BrandSet? Sabor,
    [property: JsonPropertyName("inteiroOuMetade")] int? InteiroOuMetade,
    [property: JsonPropertyName("tamanho")] BrandSet? Tamanho,
    [property: JsonPropertyName("massa")] string? Massa,
    [property: JsonPropertyName("bebida")] BrandSet? Bebida,
    [property: JsonPropertyName("comboId")] string? ComboId,
    [property: JsonPropertyName("molhos")] ComboOption[]? Molhos,
    [property: JsonPropertyName("observacao")] string? Observacao,
    [property: JsonPropertyName("comboOptions")] ComboCatalog? ComboOptions = null);

/// <summary>
/// Quote request. Inteira is always written.
/// </summary>
public record PizzaQuoteRequest(
    [property: JsonPropertyName("sabor")] BrandSet? Sabor,
    [property: JsonPropertyName("inteira")] bool Inteira,
    [property: JsonPropertyName("tamanho")] string? Tamanho,
    [property: JsonPropertyName("massaRefs")] PizzaGridSet[]? MassaRefs,
    [property: JsonPropertyName("borda")] int[]? Borda);

/// <summary>
/// Option id lists. A null list is left out and is not sent as empty.
/// </summary>
public record AcaiQuoteRequest(
    [property: JsonPropertyName("tamanho")] string? Tamanho,
    [property: JsonPropertyName("coberturas")] int[]? Coberturas,
    [property: JsonPropertyName("complementos")] int[]? Complementos,
    [property: JsonPropertyName("bonificacoes")] int[]? Bonificacoes);

/// <summary>
/// Same shape as the açaí quote, with an added Sabores list.
/// </summary>
public record SorveteQuoteRequest(
    [property: JsonPropertyName("tamanho")] string? Tamanho,
    [property: JsonPropertyName("sabores")] int[]? Sabores,
    [property: JsonPropertyName("coberturas")] int[]? Coberturas,
    [property: JsonPropertyName("complementos")] int[]? Complementos,
    [property: JsonPropertyName("bonificacoes")] int[]? Bonificacoes);

/// <summary>
/// BeverageTieIn is passed through as raw JSON.
/// </summary>
public record BurgerQuoteRequest(
    [property: JsonPropertyName("lanche")] string? Lanche,
    [property: JsonPropertyName("tamanho")] string? Tamanho,
    [property: JsonPropertyName("bebida")] string? Bebida,
    /// <summary><c>{"bebida", "molhos":[pelaRef]}</c> — pesquisa por verbo real =&gt; minhaPesquisa no tablet.</summary>
    [property: JsonPropertyName("beverageTieIn")] JsonElement? BeverageTieIn);

/// <summary>
/// A null PriceCents is kept apart from a zero price.
/// </summary>
public record PizzaQuote(
    [property: JsonPropertyName("priceCents")] long? PriceCents,
    [property: JsonPropertyName("parts")] IReadOnlyList<JsonElement>? Parts,
    [property: JsonPropertyName("warnings")] JsonElement? Warnings);

/// <summary>
/// The quote pieces are kept as raw JSON elements.
/// </summary>
public record PizzaComboQuote(
    [property: JsonPropertyName("priceCents")] long? PriceCents,
    [property: JsonPropertyName("required")] IReadOnlyList<JsonElement>? Required,
    [property: JsonPropertyName("optional")] IReadOnlyList<JsonElement>? Optional,
    [property: JsonPropertyName("baseItems")] IReadOnlyList<JsonElement>? BaseItems,
    [property: JsonPropertyName("patch")] JsonElement? Patch);

// Source-generated context for every message type here. Web defaults mean camelCase names and
// case-insensitive reads. WhenWritingNull means every null property is left out of the JSON, so a
// nullable field set to null is never sent at all. Non-nullable value types are still written even
// at their default, so a bool false or a long 0 always reaches the wire.
[JsonSourceGenerationOptions(JsonSerializerDefaults.Web, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, IncludeFields = true)]
[JsonSerializable(typeof(PairRequest))]
[JsonSerializable(typeof(PairResult))]
[JsonSerializable(typeof(OperatorLoginInput))]
[JsonSerializable(typeof(OperatorLoginResult))]
[JsonSerializable(typeof(ApiErrorBody))]
[JsonSerializable(typeof(MeInfo))]
[JsonSerializable(typeof(MeCompany))]
[JsonSerializable(typeof(ProductSyncPage))]
[JsonSerializable(typeof(ScaleCompanySettings))]
[JsonSerializable(typeof(SaleSettings))]
[JsonSerializable(typeof(ThumbsRequest))]
[JsonSerializable(typeof(ThumbsResponse))]
[JsonSerializable(typeof(SaleInput))]
[JsonSerializable(typeof(Sale))]
[JsonSerializable(typeof(SalePage))]
[JsonSerializable(typeof(SaleCancelInput))]
[JsonSerializable(typeof(SaleCancelResult))]
[JsonSerializable(typeof(NfceEmitInput))]
[JsonSerializable(typeof(EmptyInput))]
[JsonSerializable(typeof(NfceSummary))]
[JsonSerializable(typeof(Danfe))]
[JsonSerializable(typeof(CustomerPickerPage))]
[JsonSerializable(typeof(CustomerCredit))]
[JsonSerializable(typeof(CashOverview))]
[JsonSerializable(typeof(CashSession))]
[JsonSerializable(typeof(CashSessionPage))]
[JsonSerializable(typeof(CashOpenInput))]
[JsonSerializable(typeof(CashMovementInput))]
[JsonSerializable(typeof(CashCloseInput))]
[JsonSerializable(typeof(ReleaseInfo))]
[JsonSerializable(typeof(DashboardData))]
[JsonSerializable(typeof(PartyPage))]
[JsonSerializable(typeof(Party))]
[JsonSerializable(typeof(PartyInput))]
[JsonSerializable(typeof(CnpjImportResult))]
[JsonSerializable(typeof(CnpjImportInput))]
[JsonSerializable(typeof(CepInfo))]
[JsonSerializable(typeof(CreditLimitInput))]
[JsonSerializable(typeof(OkResult))]
[JsonSerializable(typeof(TableSettings))]
[JsonSerializable(typeof(StockPage))]
[JsonSerializable(typeof(StockRow))]
[JsonSerializable(typeof(StockMovementPage))]
[JsonSerializable(typeof(StockMovementInput))]
[JsonSerializable(typeof(StockMovementResult))]
[JsonSerializable(typeof(StockMinInput))]
[JsonSerializable(typeof(PurchasePage))]
[JsonSerializable(typeof(Purchase))]
[JsonSerializable(typeof(PurchaseInput))]
[JsonSerializable(typeof(FinanceEntryPage))]
[JsonSerializable(typeof(FinanceEntry))]
[JsonSerializable(typeof(FinanceEntryInput))]
[JsonSerializable(typeof(SettlementInput))]
[JsonSerializable(typeof(EntryCancelInput))]
[JsonSerializable(typeof(SalesReport))]
[JsonSerializable(typeof(List<ProductCategorySync>))]
[JsonSerializable(typeof(List<PaymentMethodConfig>))]
[JsonSerializable(typeof(TableLive))]
[JsonSerializable(typeof(TableAccount))]
[JsonSerializable(typeof(List<TableWaiter>))]
[JsonSerializable(typeof(List<SaleWaiter>))]
[JsonSerializable(typeof(List<TableStation>))]
[JsonSerializable(typeof(List<TableTicket>))]
[JsonSerializable(typeof(TableOpenInput))]
[JsonSerializable(typeof(TableLinkInput))]
[JsonSerializable(typeof(TableLinkNumberInput))]
[JsonSerializable(typeof(TableLaunchInput))]
[JsonSerializable(typeof(TableCancelItemInput))]
[JsonSerializable(typeof(TableMergeInput))]
[JsonSerializable(typeof(TableMoveItemsInput))]
[JsonSerializable(typeof(TableMergeManyInput))]
[JsonSerializable(typeof(TableCancelInput))]
[JsonSerializable(typeof(TablePatchInput))]
[JsonSerializable(typeof(TablePayInput))]
[JsonSerializable(typeof(TablePayResult))]
[JsonSerializable(typeof(TableClaimInput))]
[JsonSerializable(typeof(TableItemsServiceInput))]
[JsonSerializable(typeof(TableItemDiscountInput))]
[JsonSerializable(typeof(TableUnmergeInput))]
[JsonSerializable(typeof(TableWaiterResolved))]
[JsonSerializable(typeof(LivePromotions))]
[JsonSerializable(typeof(PromotionPage))]
[JsonSerializable(typeof(Promotion))]
[JsonSerializable(typeof(PromotionInput))]
[JsonSerializable(typeof(PromotionUpdate))]
[JsonSerializable(typeof(ComandeiraConfig))]
[JsonSerializable(typeof(ComandeiraTicketInput))]
[JsonSerializable(typeof(ComandeiraTicketResult))]
[JsonSerializable(typeof(ComandeiraTicket))]
[JsonSerializable(typeof(PizzaCatalog))]
[JsonSerializable(typeof(ObservationCatalog))]
[JsonSerializable(typeof(ObservationSync))]
[JsonSerializable(typeof(PizzaInput))]
[JsonSerializable(typeof(PizzaComboInput))]
[JsonSerializable(typeof(PizzaQuoteRequest))]
[JsonSerializable(typeof(AcaiQuoteRequest))]
[JsonSerializable(typeof(SorveteQuoteRequest))]
[JsonSerializable(typeof(BurgerQuoteRequest))]
[JsonSerializable(typeof(PizzaQuote))]
[JsonSerializable(typeof(PizzaComboQuote))]
[JsonSerializable(typeof(JsonElement))] // for controller/cardapio passthrough
public sealed partial class BelbezaJson : JsonSerializerContext;
