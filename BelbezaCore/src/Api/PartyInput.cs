using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

// Cadastro/edição de cliente — os campos opcionais vão sempre no corpo
// (null limpa o valor no servidor).
public record PartyInput(
    string Document,
    string Name,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? TradeName,
    IReadOnlyList<string> Phones,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Whatsapp,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Email,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? PostalCode,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Street,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Number,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Complement,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? District,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? City,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? State,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.Never)] string? Reference,
    IReadOnlyList<PartyContact> Contacts,
    string Status,
    bool RegistryImported,
    int? Version = null);
