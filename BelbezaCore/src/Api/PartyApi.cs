using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

#pragma warning disable CS1591 // resposta de API para cliente

// Linhas da lista/pesquisa de clientes — expõe só o necessário ao PDV.
public record PartyPage(IReadOnlyList<PartyRow> Rows, string? Next, int Total);