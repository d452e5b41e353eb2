using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed class Party
{
    public string? ClientCode { get; set; }
    public string? CpfCnpj { get; set; }
    public IReadOnlyList<PartyAddress>? Addresses { get; set; }
    public CreditScorePeriod? CreditScore { get; set; }
    public CreditScorePeriod? CreditScorePrev { get; set; }
    public string? Email { get; set; }
    public string? FantasyName { get; set; }
    public string? FinanceName { get; set; }
    public string? Id { get; set; }
    public string? InscEstadual { get; set; }
    public string? Name { get; set; }
    public IReadOnlyList<PartyPhone>? Phones { get; set; }
    public string? Type { get; set; }
}
