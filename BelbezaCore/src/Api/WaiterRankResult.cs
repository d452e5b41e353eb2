using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Garçons rankeados por ano — tabela waiter_rank_YYYY do Advanced
/// (fato T-205 [Prod]; ranking atualiza a cada close de caixa — F-001 staging).
/// Year null/0 → ano corrente; UserId null = sem dados daquele ano.</summary>
public sealed record WaiterRankEntry(string Id, string Name, long? UserId, int Sales);
/// <summary>
/// Year is returned so a request sent with null or 0 learns which year was actually resolved.
/// </summary>
public sealed record WaiterRankResult(List<WaiterRankEntry>? Waiters, int? Year);

/// <summary>GET /company/calcs/distance?product=&amp;ip= — termômetro de
/// cálculos. Distância de suplicação em % (maior = mais próximo
/// da cobrança); af/acc 0 = vazio. Optional.</summary>
public sealed record CalcsDistance(decimal? Af, decimal? Acc, string? Error);
