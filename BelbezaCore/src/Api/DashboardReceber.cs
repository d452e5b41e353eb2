/*
 * Immutable positional records for dashboard rows of receivables, birthdays and products sold.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// DataCrediario arrives as text, while DataBr is a DateTime. ValorTotal and Valor are separate
/// decimal amounts.
/// </summary>
public sealed record DashboardReceber(
    int Id,
    string? Cpf,
    string Nome,
    string DataCrediario,
    DateTime DataBr,
    decimal ValorTotal,
    decimal Valor);

public sealed record DashboardAniversariante(int Id, string? Nome, string DataAniversario, string Email);

public sealed record DashboardProdutoVendido(
    string? Barras,
    string Descricao,
    decimal Quantidade,
    decimal Total,
    decimal ValorUnitario,
    decimal Custo,
    decimal Estoque,
    string? Cod);
