using Belbeza.Core.Hub;

namespace Belbeza.Desktop.Services;

/// <summary>O que a tela diz do firewall da central: a faixa do topo e a linha do cartão.</summary>
public static class HubFirewallTexts
{
    /// <summary>A faixa do topo; nula quando não há nada a fazer.</summary>
    public static string? Notice(HubFirewallCheck? check) => check?.State switch
    {
        HubFirewallState.Missing =>
            "O firewall do Windows está bloqueando os celulares e maquininhas neste computador da loja. Libere o BELBEZA (o Windows pede a confirmação de um administrador).",
        HubFirewallState.ProfilesOnly =>
            "O firewall do Windows libera o BELBEZA só em outro tipo de rede. Libere também nesta rede para os celulares acharem este computador.",
        HubFirewallState.PublicNetwork =>
            "A rede deste computador está marcada como Pública no Windows, e os celulares não acham a central. Marque-a como Privada nas configurações de rede do Windows.",
        HubFirewallState.Outdated =>
            "As regras do BELBEZA no firewall do Windows estão desligadas ou são de outra instalação. Peça a quem administra este computador para conferir.",
        _ => null,
    };

    /// <summary>A linha do cartão da central.</summary>
    public static string Summary(HubFirewallCheck? check) => check?.State switch
    {
        null => "Firewall do Windows: ainda não conferido.",
        HubFirewallState.Ok => "Firewall do Windows: o BELBEZA está liberado.",
        HubFirewallState.Off => "Firewall do Windows desligado: os celulares acham este computador, mas ele fica sem a proteção do Windows.",
        HubFirewallState.NoNetwork => "Firewall do Windows: este computador não está em nenhuma rede agora.",
        HubFirewallState.Unknown => "Firewall do Windows: não foi possível conferir.",
        _ => Notice(check)!,
    };
}
