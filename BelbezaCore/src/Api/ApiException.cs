/*
 * Carries API failures and turns them into user-facing text. ApiException holds a machine-readable
 * Code, an optional HTTP Status and a few init-only extras. Its boolean shortcuts test Code, and
 * for the store cash case also Scope, by exact string comparison. ApiMessages.Of takes the same
 * code-and-status pair and returns a fixed pt-BR sentence, falling back to a status-based sentence
 * for unknown codes. The two types share nothing beyond these string keys, so a new code only gets
 * its own text once a matching arm is added to Of.
 */
namespace Belbeza.Core.Api;

/// <summary>
/// Falha de uma chamada à API. <see cref="Code"/> é a chave estável do contrato
/// (ex.: "login_locked"), nunca o texto da mensagem.
/// </summary>
public sealed class ApiException : Exception
{
    /// <summary>
    /// The parameterless and message-only constructors chain here; the inner-exception constructor
    /// does not. Status defaults to 0 when the caller has none, and Of reports it literally, so an
    /// unknown code with status 0 reads "Não foi possível concluir (erro 0)."
    /// </summary>
    public ApiException(string code, string message, int status = 0) : base(message)
    {
        // Code is stored as given, and the shortcuts compare it case-sensitively, so a code of
        // "Offline" would leave Offline false.
        Code = code;
        // Status is kept apart from Code, so two errors with the same Code can differ in Status;
        // Of only reads Status when no code arm matches.
        Status = status;
    }

    /// <summary>
    /// Generic fallback: the code "error" has no arm in Of, so Of("error", 0) lands on the default
    /// arm and yields the "erro 0" sentence.
    /// </summary>
    public ApiException()
        : this("error", "Erro", 0)
    {
    }

    /// <summary>
    /// Keeps the caller's text as Message but still uses the generic code "error", so every boolean
    /// shortcut is false for it.
    /// </summary>
    public ApiException(string message)
        : this("error", message, 0)
    {
    }

    /// <summary>
    /// Calls base directly instead of the main constructor so the inner exception is kept; Status
    /// therefore stays at int's default of 0.
    /// </summary>
    public ApiException(string message, Exception innerException) : base(message, innerException)
    {
        // Needed because this path skips the main constructor; without it Code would be null
        // despite its non-nullable type, and every shortcut check would be false.
        Code = "error";
    }

    /// <summary>
    /// Get-only: assigned only by the constructors, so it cannot change after the exception is
    /// created.
    /// </summary>
    public string Code { get; }
    /// <summary>
    /// Get-only like Code; it is 0 on every constructor path that does not pass a status.
    /// </summary>
    public int Status { get; }

    // Campos extras que algumas respostas de erro trazem junto do código.
    public int? IntoNumber { get; init; }
    /// <summary>
    /// Init-only like the neighbouring extras, so they can be set only in an object initializer at
    /// construction and stay null unless set there.
    /// </summary>
    public string? IntoAccountId { get; init; }
    public int? TableNumber { get; init; }
    /// <summary>
    /// Read by StoreCashClosed, which needs both Code "cash_closed" and Scope exactly "store"; a
    /// cash_closed error with a null or any other Scope leaves StoreCashClosed false.
    /// </summary>
    public string? Scope { get; init; }

    /// <summary>O servidor recusou porque o caixa da loja está fechado
    /// (cash_closed + scope store).</summary>
    public bool StoreCashClosed => Code == "cash_closed" && Scope == "store";

    /// <summary>Sem resposta HTTP: rede caiu, servidor fora do ar.</summary>
    public bool Offline => Code == "offline";

    /// <summary>O computador da loja está indisponível (código "hub_offline").</summary>
    public bool HubOffline => Code == "hub_offline";

    /// <summary>O servidor recusou por falta de permissão (código "forbidden").</summary>
    public bool Forbidden => Code == "forbidden";
}

/// <summary>Mensagens em pt-BR. Quem renderiza é a UI, a partir do <c>code</c>.</summary>
public static class ApiMessages
{
    /// <summary>
    /// Maps a code to pt-BR text by exact, case-sensitive match. Status matters only when no arm
    /// matches: 429 gives the wait-a-minute text, and any other value is embedded in the generic
    /// message, e.g. Of("x", 500) returns "Não foi possível concluir (erro 500)."
    /// </summary>
    public static string Of(string code, int status)
    {
        // Arms are constant patterns, so their order does not change the result, and "or" arms
        // share one text. Keys such as "cash_closed:store" match only if the caller passes that
        // exact combined string; a bare "cash_closed" gets "Abra o caixa antes de vender." A null
        // code matches no constant and falls to the default arm.
        return code switch
        {
            "invalid_login" => "Login, e-mail ou senha incorretos.",
            "nfce_item_without_ncm" => "NFC-e: algum produto está sem NCM. Complete os dados fiscais do produto no painel e reenvie.",
            "nfce_csosn_mei" => "NFC-e: para MEI, o CSOSN do produto precisa ser 102 ou 300. Corrija no painel e reenvie.",
            "nfce_exists" => "Esta venda já tem NFC-e.",
            "nfce_cancel_not_available" => "O cancelamento de NFC-e pela emissão própria ainda não está disponível.",
            "order_not_completed" => "A venda precisa estar concluída para emitir a NFC-e.",
            "signer_unavailable" or "sefaz_unavailable" => "SEFAZ ou serviço de emissão fora do ar agora. A NFC-e fica pendente e será enviada de novo.",
            "danfe_unavailable" => "O XML autorizado desta NFC-e ainda não está disponível. Tente de novo em instantes.",
            "danfe_invalid" => "Não foi possível montar o DANFE a partir do XML autorizado. Avise o suporte.",
            "xml_integrity" => "O XML autorizado não confere com o original guardado (integridade). Impressão bloqueada; avise o suporte.",
            "login_locked" => "Muitas tentativas erradas. Tente de novo em 15 minutos.",
            "operator_required" => "Sua sessão no PDV terminou. Entre de novo.",
            "invalid_code" => "Código inválido ou vencido. Gere um novo no painel (PDVs → Adicionar PDV).",
            "attestation_failed" => "Não foi possível comprovar a segurança deste computador.",
            "insecure_device" => "Este computador não tem a área segura exigida pela loja.",
            "device_blocked" => "Este PDV foi bloqueado no painel da loja.",
            "module_inactive" => "O módulo PDV não está ativo nesta loja. O dono pode ativar no painel web, em Outros › Loja APP.",
            "unauthenticated" => "Este PDV precisa ser conectado de novo.",
            "forbidden" => "Seu usuário não tem permissão para esta ação.",
            "code_taken" => "Já existe um produto com este código.",
            "gtin_taken" => "Já existe um produto com este código de barras.",
            "product_limit" => "Você atingiu o limite de produtos do seu plano.",
            "version_conflict" => "Este registro foi alterado em outro lugar. Abra de novo para ver a versão atual.",
            "not_found" => "Registro não encontrado.",
            "invalid_body" => "Confira os dados informados.",
            "order_limit" => "Limite de vendas do plano FREE neste mês atingido. Conheça o START para vendas ilimitadas.",
            "insufficient_payment" => "O valor recebido é menor que o total.",
            "payment_mismatch" => "A soma das formas de pagamento não fecha com o total.",
            "discount_too_high" => "Algum desconto é maior que o valor do item.",
            "product_not_found" => "Algum produto não existe mais. Remova-o e adicione de novo.",
            "product_inactive" => "Algum produto está inativo. Remova-o da venda.",
            "customer_not_found" => "Cliente não encontrado. Escolha outro ou venda para consumidor final.",
            "cash_closed" => "Abra o caixa antes de vender.",
            "cash_closed:store" => "Nenhum caixa aberto na loja. Abra o caixa para receber.",
            "cash_already_open:store" => "O caixa da loja já está aberto. Todos recebem nele: não é preciso abrir outro.",
            "store_cash_closed" => "Nenhum caixa aberto na loja: abra um caixa antes de abrir mesa ou comanda.",
            "item_paid" => "Este item já foi pago (total ou em parte): a taxa de serviço dele não muda mais.",
            "deposit_exceeds_due" => "O adiantamento já recebido ficaria maior que o total da conta. Essa mudança não pode ser feita.",
            "cover_already_charged" => "Esses couverts já foram cobrados: a conta não pode ficar com menos couverts que os já pagos.",
            "zero_total_blocked" => "Esta loja não vende com o valor igual a R$ 0,00. Confira os preços ou o desconto (Ajustes › Vendas).",
            "customer_required" => "Escolha o cliente para vender fiado.",
            "credit_not_allowed" => "Seu perfil não pode vender fiado.",
            "price_not_allowed" => "O preço de algum item está diferente do cadastro, e seu perfil não pode alterar preço.",
            "price_required" => "Algum produto está sem preço de venda no cadastro. Peça para cadastrar o preço.",
            "already_canceled" => "Esta venda já foi cancelada.",
            "invalid_cancel" => "Esta venda não pode ser cancelada.",
            "document_taken" => "Já existe um cadastro com este CPF/CNPJ.",
            "no_credits" => "Seus créditos deste mês acabaram.",
            "daily_limit" => "Limite diário de consultas atingido. Tente amanhã.",
            "cnpj_not_found" => "CNPJ não encontrado na Receita Federal. O crédito foi devolvido.",
            "registry_unavailable" => "A consulta à Receita está indisponível agora. O crédito foi devolvido.",
            "supplier_not_found" => "Fornecedor não encontrado. Escolha outro ou deixe sem fornecedor.",
            "amount_above_balance" => "O valor é maior que o saldo do lançamento.",
            "entry_closed" => "Este lançamento já está quitado ou cancelado.",
            "entry_from_origin" => "Lançamentos de vendas e compras são cancelados pela venda/compra.",
            "entry_has_payments" => "Lançamento com baixa não pode ser cancelado.",
            "invalid_date" => "Confira a data informada.",
            "invalid_period" => "Período inválido (até 366 dias).",
            "invalid_due_date" => "Vencimento inválido. Escolha uma data a partir de hoje.",
            "cash_already_open" => "Você já tem um caixa aberto.",
            "session_closed" => "Este caixa já foi fechado.",
            "insufficient_cash" => "A sangria é maior que o dinheiro do caixa.",
            "web_only" => "Disponível só no painel web.",
            "payment_method_invalid" => "Forma de pagamento desativada ou alterada. Atualize e escolha de novo.",
            "category_not_found" => "Categoria não encontrada. Atualize a lista.",
            "promotion_period" => "Confira o período: o fim precisa ser depois do início, ainda no futuro, e a campanha pode durar até 3 anos.",
            "promotion_items_limit" => "Uma campanha pode ter até 1.000 produtos.",
            "promotion_product_not_found" => "Algum produto da campanha foi excluído. Atualize a lista de produtos.",
            "promotion_limit" => "Limite de campanhas atingido. Exclua campanhas antigas.",
            "promotion_invalid" => "A promoção de algum item terminou ou mudou. Atualize a venda.",
            "comandeira_requires_tabs" => "Ative o módulo Comandas para usar a Comandeira.",
            "product_not_weighed" => "Só produtos vendidos por kg.",
            "number_unavailable" => "Todos os números de comanda estão em uso.",
            "receivable_paid" => "O fiado desta venda já teve recebimento. Trate a devolução no Financeiro antes de cancelar.",
            "not_supported_offline" => "Esta ação ainda não funciona pela central da loja. Use o painel web ou o caixa com internet.",
            "pizza_price_changed" => "O preço de alguma pizza mudou no cardápio. Confira o novo total e finalize de novo.",
            "pizza_invalid" or "pizza_combo_invalid" => "Alguma pizza não confere com o cardápio atual. Confira e monte de novo.",
            "pizza_limit" => "Limite do cardápio da pizzaria atingido.",
            "acai_price_changed" => "O preço de algum copo de açaí mudou no cardápio. Confira o novo total e finalize de novo.",
            "acai_combo_invalid" or "acai_invalid" => "Algum copo de açaí não confere com o cardápio atual. Confira e monte de novo.",
            "acai_limit" => "Limite do cardápio do açaí atingido.",
            "sorvete_price_changed" => "O preço de algum sorvete mudou no cardápio. Confira o novo total e finalize de novo.",
            "sorvete_combo_invalid" or "sorvete_invalid" => "Algum sorvete não confere com o cardápio atual. Confira e monte de novo.",
            "sorvete_limit" => "Limite do cardápio da sorveteria atingido.",
            "burger_price_changed" => "O preço de algum hambúrguer mudou no cardápio. Confira o novo total e finalize de novo.",
            "burger_invalid" or "burger_combo_invalid" => "Algum hambúrguer não confere com o cardápio atual. Confira e monte de novo.",
            "burger_limit" => "Limite do cardápio da hamburgueria atingido.",
            "hub_offline" => "Sem conexão com o computador da loja. Confira se ele está ligado, com o BELBEZA aberto, e se este computador está na mesma rede.",
            "hub_login_required" => "Confirme sua senha na faixa do topo (\"Computador da loja\") para usar o computador da loja, inclusive sem internet.",
            "hub_not_ready" => "A central da loja ainda está carregando as mesas. Tente de novo em instantes.",
            "module_disabled_on_device" => "Este módulo está desligado neste computador. O administrador pode liberar no painel, em PDVs.",
            _ => status == 429 ? "Muitas tentativas. Aguarde um minuto." : $"Não foi possível concluir (erro {status}).",
        };
    }
}
