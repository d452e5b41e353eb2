using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api
{
    // Cálculo de Preço Médio e de Custo — paridade com o Belbeza desktop (Computer.CalcPrice.AveragePrice/AverageCost:
    // max; max*PerProduct; max*qtd; max*BorderPrice; max*dough; soma/fatias → em centavos). BorderPrice/DoughPrice:
    // de MasterPizza.PriceBorder (não é preço da tamanho — está embutido no preço em display).
    //
    // Autorregulado (padrão do Belbeza→web): o backoffice é só NORMALIZAÇÃO de dado — grava REAIS INTEIROS (ceil),
    // para aparecer certo na web. O CENTAVO de redondamento é regra de CÁLCULO: vive no bridge (ajustado a cada
    // PASSO do algoritmo, como o desktop), exposto aqui via pizzariaMontar. Editar o catálogo NUNCA muda matemática.
    // dough_price do Belbeza (SH_ADICIONAISORSE/Pizza.Dough.Price) = dobra de massa agrandada = PriceSizeIncreased; só migra aparência a borda (aqui, do MySQL).
    public record FidelidadeConfig(int Id, string Nome, int MinPontos, decimal ValorPorPonto, string? Faixa, string? Descricao, bool Ativa, string? ParceiroNome, int ParceiroId);
    /// <summary>
    /// This is the row shape without Id, Ativa or the partner fields.
    /// </summary>
    public record FidelidadeMekeRow(string Nome, int MinPontos, decimal ValorPorPonto, string? Faixa);
    /// <summary>
    /// Mekey is omitted when null.
    /// </summary>
    public record FidelidadeCarteira(bool Ativo, int? Mekey, int Pontos, decimal Valor, string Efetivo, string? Faixa, string? Programa, string? Mensagem);
    /// <summary>
    /// Qualificados is an array and GanhadorEfetivo a single string; Aviso is omitted when null.
    /// </summary>
    public record FidelidadePosicao(bool Ativo, bool Engajado, int Pontos, int MeuPosicao, string Periodo, string[] Qualificados, string GanhadorEfetivo, decimal ValorPrevisto, string? Aviso, string Tipo);
    /// <summary>
    /// Criado is a string timestamp. Duplicata flags an event marked as a repeat.
    /// </summary>
    public record FidelidadeEvento(string Criado, string Tipo, int Pontos, string Origem, string? NomeFinal, bool Duplicata);
    /// <summary>
    /// A null HistoryId leaves the body as {}.
    /// </summary>
    public record FidelidadeMekeResp(int? HistoryId);
}
