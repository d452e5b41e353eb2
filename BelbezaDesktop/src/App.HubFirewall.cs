using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using Belbeza.Desktop.Services;

namespace Belbeza.Desktop;

public partial class App
{
    /// <summary>
    /// O processo elevado de <c>--hub-firewall &lt;porta&gt;</c>: troca as regras de entrada da central
    /// (TCP na porta, UDP na seguinte) por regras deste executável nas redes de domínio e privadas.
    /// O código de saída é 0 quando as duas regras foram criadas.
    /// </summary>
    private static int HubFirewallHelper(string? port)
    {
        if (!int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int tcp) || tcp is < 1 or > 65534)
        {
            FirewallLog("porta inválida: " + port);
            return 2;
        }
        if (Environment.ProcessPath is not { } exe)
        {
            FirewallLog("caminho do executável desconhecido");
            return 3;
        }
        int udp = tcp + 1;
        int code = 0;
        foreach (var (name, protocol, local) in new[] { (HubFirewall.TcpRule(tcp), "TCP", tcp), (HubFirewall.UdpRule(udp), "UDP", udp) })
        {
            // A regra antiga com o mesmo nome sai antes, para não sobrar uma de outra instalação.
            Netsh($"advfirewall firewall delete rule name=\"{name}\"");
            int added = Netsh($"advfirewall firewall add rule name=\"{name}\" dir=in action=allow program=\"{exe}\" " +
                $"protocol={protocol} localport={local.ToString(CultureInfo.InvariantCulture)} profile=domain,private enable=yes");
            if (added != 0) code = added;
        }
        FirewallLog(code == 0 ? $"regras criadas: TCP {tcp}, UDP {udp}, {exe}" : "falhou, código " + code.ToString(CultureInfo.InvariantCulture));
        return code;
    }

    private static int Netsh(string arguments)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            if (process is null) return 1;
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            FirewallLog($"netsh {arguments} => {process.ExitCode}: {output.Trim()}");
            return process.ExitCode;
        }
        catch (Win32Exception e)
        {
            FirewallLog("netsh não abriu: " + e.Message);
            return 1;
        }
    }
}
