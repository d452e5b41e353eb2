using System.Runtime.InteropServices;
using Belbeza.Core.Hub;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Lê no firewall do Windows se os balcões chegam à central: a porta TCP dela e a UDP do aviso na
/// rede, só para este executável. Só lê; quem cria as regras é o <c>--hub-firewall</c> elevado.
/// </summary>
public static class HubFirewall
{
    /// <summary>Perfis do Windows (NET_FW_PROFILE2): domínio, privada, pública.</summary>
    const int Domain = 1, Private = 2, Public = 4;
    const int Tcp = 6, Udp = 17, Inbound = 1, Allow = 1;

    public static string TcpRule(int port) => "BELBEZA central da loja (TCP " + port + ")";
    public static string UdpRule(int port) => "BELBEZA central da loja (UDP " + port + ")";

    public static HubFirewallCheck Check(string exe, int tcpPort, int udpPort)
    {
        try
        {
            // Sem endereço de rede local não há celular que alcance este computador.
            if (LanAddresses.Local().Count == 0) return new(HubFirewallState.NoNetwork, 0, false);

            dynamic policy = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2", true)!)!;
            int current = policy.CurrentProfileTypes;
            bool on = false;
            foreach (int profile in new[] { Domain, Private, Public })
                if ((current & profile) != 0 && (bool)policy.FirewallEnabled[profile]) on = true;
            if (!on) return new(HubFirewallState.Off, current, false);

            dynamic? tcp = Rule(policy, TcpRule(tcpPort)), udp = Rule(policy, UdpRule(udpPort));
            if (tcp is null || udp is null) return new(HubFirewallState.Missing, current, true);
            if (!Fits(tcp, exe, Tcp, tcpPort) || !Fits(udp, exe, Udp, udpPort))
                return new(HubFirewallState.Outdated, current, true);

            int covered = (int)tcp.Profiles & (int)udp.Profiles;
            if ((covered & current) != 0) return new(HubFirewallState.Ok, current, true);
            // As regras valem na rede privada, mas o Windows marcou esta como pública.
            if ((current & Public) != 0 && (covered & Private) != 0) return new(HubFirewallState.PublicNetwork, current, true);
            return new(HubFirewallState.ProfilesOnly, current, true);
        }
        catch (Exception e) when (e is COMException or InvalidCastException
            or Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
        {
            App.Log(e);
            return new(HubFirewallState.Unknown, 0, false);
        }
    }

    static dynamic? Rule(dynamic policy, string name)
    {
        // Item falha quando não há regra com esse nome.
        try { return policy.Rules.Item(name); }
        catch (Exception e) when (e is COMException or System.IO.FileNotFoundException) { return null; }
    }

    static bool Fits(dynamic rule, string exe, int protocol, int port) =>
        (bool)rule.Enabled && (int)rule.Action == Allow && (int)rule.Direction == Inbound
        && (int)rule.Protocol == protocol && (string)rule.LocalPorts == port.ToString(System.Globalization.CultureInfo.InvariantCulture)
        && string.Equals((string)rule.ApplicationName, exe, StringComparison.OrdinalIgnoreCase);
}
