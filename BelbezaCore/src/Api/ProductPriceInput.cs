using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Calcular preço de KitProduto pela receita (POST /api/products/price).</summary>
public sealed record ProductPriceInput(long ProductId, IReadOnlyList<long>? ComponentIds);
/// <summary>
/// Stored as double cents, so 2590 reads as R$ 25,90 and fractional cents can appear. This type has
/// no JsonSerializable entry in BelbezaJson.
/// </summary>
public sealed record ProductPriceResult(double PriceCents);
/// <summary>Corpo de exclusão de pessoa do CPF (POST /api/delete/person).</summary>
public sealed record DeletePersonInput(long PartyId);

/// <summary>Baixar atualização do Docker Hub (POST /api/updates/pull).</summary>
public sealed record DockerUpdatePullInput(string? ImageRef, string? Operator, string? TargetVersion);
