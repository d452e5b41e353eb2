using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;


/// <summary>
/// Corpo para criar a promoção com itens. `weekdays: null` é todos os dias.
/// </summary>
/// <param name="Name">Nome.</param>
/// <param name="StartsAt">Abre em RFC3339.</param>
/// <param name="EndsAt">Fecha em RFC3339.</param>
/// <param name="Items">Itens da composição.</param>
/// <param name="Weekdays">Dias da semana, ou null para todos.</param>
public sealed record PromotionInput(string Name, string StartsAt, string EndsAt,
    IReadOnlyList<PromotionItemInput> Items, IReadOnlyList<int>? Weekdays);

/// <summary>
/// Corpo para salvar a edição de uma promoção. <c>version</c> é a versão lida antes da alteração.
/// </summary>
/// <param name="Name">Nome.</param>
/// <param name="StartsAt">Abre em RFC3339.</param>
/// <param name="EndsAt">Fecha em RFC3339.</param>
/// <param name="Items">Itens.</param>
/// <param name="Weekdays">Dias, ou null para todos.</param>
/// <param name="Version">Versão lida antes.</param>
public sealed record PromotionUpdate(string Name, string StartsAt, string EndsAt,
    IReadOnlyList<PromotionItemInput> Items, IReadOnlyList<int>? Weekdays, int Version);

/// <summary>
/// Uma página de promoções e a quantidade que cada situação seleciona.
/// </summary>
/// <param name="Rows">As promoções da página.</param>
/// <param name="Next">O cursor da próxima página, ou <c>null</c> se esta foi a última.</param>
/// <param name="Counts">Quantas promoções existem em cada situação.</param>
public sealed record PromotionPage(IReadOnlyList<PromotionRow> Rows, string? Next, PromotionCounts Counts);
