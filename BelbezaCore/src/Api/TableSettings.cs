using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;


/// <summary>
/// A configuração da operação por mesa, sempre a versão inteira (serviço, taxa de mesa e tolerância de
/// ociosidade), para que gravar só o que o atendimento tocou não apague o resto.
/// </summary>
/// <param name="ServiceEnabled"><c>true</c> liga a sugestão de serviço nas telas de pedido.</param>
/// <param name="ServiceBp">A sugestão em basis points — 1000 = 10%.</param>
/// <param name="CoverEnabled"><c>true</c> liga a taxa de mesa.</param>
/// <param name="CoverCents">A taxa de mesa na unidade mínima da moeda — 1500 = R$ 15.</param>
/// <param name="IdleMinutes">Minutos para uma mesa ser marcada como ociosa.</param>
public sealed record TableSettings(
    bool ServiceEnabled,
    int ServiceBp,
    bool CoverEnabled,
    long CoverCents,
    int IdleMinutes,
    bool? DailyReset = null,
    bool? PracaEnabled = null,
    string? Numbering = null);
