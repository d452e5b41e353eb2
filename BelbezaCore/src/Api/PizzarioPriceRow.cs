using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api
{
    // Cadastro de pizza (pizzaria): 22 buckets {Tabela A, Tabela I × 11 tamanhos}. P/M/G do backoffice;
    // as outras 8 colunas chegam vazias/zero — vêm do PMA da operadora dona da tenant.
    public record PizzarioPriceRow(int Tamanho, string? A, string? I);
    /// <summary>
    /// Sabores is a nullable string, not a list.
    /// </summary>
    public record PizzarioSizeRow(int Size, string? Sabores);
    public record PizzarioCategoryRow(int Id, string Nome);
}
