using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api
{
    // Configs da loja (public_store) — só NO MODO CARDÁPIO. Delivery/Endereço = metadado do rider; Cupom embutido.
    public record ObservationRef(int? Id, string? Description = null, decimal? Price = null);
    /// <summary>
    /// Delivery is held as a raw JsonElement and passed through as it came; when it is null the
    /// "delivery" key is omitted rather than written as null.
    /// </summary>
    public record CardapioConfig(bool Open, bool OnlinePayment, decimal? MinimumPurchase, bool Closed,
        string? PendingCancelReason, int NewOrderAlertMinutes, string? BlockLogo,
        System.Text.Json.JsonElement? Delivery, string? Cupom, string? Endereco);
    /// <summary>
    /// Reason is non-nullable, so a body without it does not bind to a value.
    /// </summary>
    public record PendingCancelInput(string Reason);
    /// <summary>
    /// Every member is nullable and omitted when null.
    /// </summary>
    public record DeliveryConfirmInput(string? Name, string? Phone, string? Address);
    // Déficit por combinação exata de farinha (cols_not_dough_1–6): a regra de falta de pizza = todo o conjunto extra zerado.
    // DeficitKeys = combos com leftover > 0 (leftover = slots_free − borda extra). LendKind = 1 se a borda do slot8 ainda está aberta
    // e é miolo/recheado (ninguém pode usar; borda pura não conta). LendMinExtraFree = menor nº de pizzas novas que as bordas dos
    // slots 6/7 absorvem (1 cada, ainda não dadas, com tamanho na faixa — mesma grade de integridade); null = nenhuma absorve.
    public record PizzaMontarResp(string Mensagem, int? Dough, int? Border1, int? Border2, Dictionary<string, int>? DeficitKeys = null, int? LendKind = null, int? LendMinExtraFree = null);
    // Bridge Belbeza×backoffice (/api/session/sync/pizzaria/consultar): replica o diálogo de calcular esta kit no Belbeza (ComputerDlg Pizza).
    public record PizzariaConsultarSlot(int Meio, int Sabor1, int Sabor2, int Borda);
    /// <summary>
    /// Montando defaults to false when the key is absent.
    /// </summary>
    public record PizzariaConsultarReq(int Referencia, int Tamanho, decimal Quantidade, PizzariaConsultarSlot[] Slots, bool Montando = false);
    // MsgErro preenchida = o Belbeza avisaria ao operador (validação do diálogo) e a consulta NÃO ia ao back.
    // Fórmulas/MaxPizzas/Dough(/Borda/BordaImpostaFixa): a regra da var Dough/{Borda} do servidor Belbeza (HostBelbeza.Formula) —
    // a tenant (clone do Belbeza da operadora) calcula a kit com isso; o id bruto devolvido pelo /montar também continua.
    // BordaEfetiva = borda (centavos) se a promoção incide mesmo deixando VLBordasPizzas=0 (flag HostBelbeza.IgnorarMaxBordas).
    // BordaImpostaFixa = sku (1..20) de borda IMPOSTA pela promoção (sobrepõe a grade; pizza Combo); null = sem travamento.
    public record PizzariaConsultarResp(string? MsgErro, int MaxPizzas, decimal Quantidade, string? DoughFormula, string? BordaFormula1, string? BordaFormula2, string? Dough, string? Borda1, string? Borda2, int BordaEfetiva = 0, int? BordaImpostaFixa = null);
    // @leftover/@deficits: backlog operacional — falta de pizza da loja. @resets_falta: monta ?deficit=N.
    public record PizzariaConfirmarReq(int Referencia, int Tamanho, decimal Quantidade, PizzariaConsultarSlot[] Slots, decimal? ValorDaPizza = null, int? LeftoverSlot5 = null, Dictionary<string, int>? DeficitKeys = null, int? LendKind = null, int? LendMinExtraFree = null, int[]? ResetsFaltaKeys = null);
    // @balance_due/@balance_source = saldo de banco da kit no fechamento; no Oracle o saldo é do MESMO banco do mesa (acima)
    // — o app deve repassar no pagamento da mesa/comanda (pizzaTotal, mesa ou comanda).
    public record PizzariaConfirmarResp(string Mensagem, decimal Valor, int Borda, int Dough, decimal BalanceDue = 0, string? BalanceSource = null);
    // Landing page dinâmica (GET /api/v1/{nome,transacao}) — cliente dono da tenant.
    public record LandingNomeCampo(string Nome, string Campo);
    /// <summary>
    /// Preco and Tempo default to 0 and Categoria to null; a null Categoria is left out of the
    /// written item.
    /// </summary>
    public record LandingListaItem(int Codigo, string Nome, decimal Preco = 0, int Tempo = 0, string? Categoria = null);
    /// <summary>
    /// Each member is nullable and dropped when null, so the header may arrive partly empty.
    /// </summary>
    public record LandingHeader(string? Logo, string? ModeloCliente, decimal? Frete, string? FundoMesa, string? RetiraLoja, string? TextoBoasVindas);
    /// <summary>
    /// Networks that are not set are omitted from the JSON.
    /// </summary>
    public record LandingRedesSociais(string? Instagram, string? Spotify, string? Facebook, string? GoogleMaps, string? Whatsapp);
    /// <summary>
    /// All members are nullable; an item can appear with any subset of them.
    /// </summary>
    public record LandingHeaderItem(string? Tipo, string? Nome, string? Icone, string? Url);
    /// <summary>
    /// All members except the arrays are non-nullable strings and are always written.
    /// </summary>
    public record LandingNomeResp(string Versao, string DataGeracao, string Password, string NomeFantasia, string RazaoSocial, string ModeloCliente,
        string TextoBoasVindas, string EnderecoEntrega, string LogoMarca, string PrimeiraFraseFooter, string SegundaFraseFooter,
        LandingNomeCampo[] TextoPersonalizado, string[] FormasPagamento);
    /// <summary>
    /// The last member is named "_" (the @ is only C# escaping), and camel-casing leaves that name
    /// unchanged, so its JSON key is "_".
    /// </summary>
    public record LandingTransacaoResp(LandingListaItem[] Pizzas, LandingListaItem[] Categorias, LandingListaItem[] ProdutosLivres,
        LandingListaItem[] Tamanhos, LandingListaItem[] Adicionais, LandingHeader Header, LandingRedesSociais RedesSociais,
        LandingHeaderItem[] HeaderItens, LandingNomeResp @_);
}
