using System.Diagnostics;
using System.IO;
using Belbeza.Core;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Trilho da abertura: cada etapa lenta do boot registra seu tempo relativo ao início do
/// processo. Quando uma instalação mediana arrasta — antivírus na pasta, rede, Velopack,
/// JIT, SQLite — o <c>abertura.log</c> mostra onde cada milissegundo foi. O registro vai
/// para o disco a partir da oitava etapa ou quando o catálogo termina de sincronizar.
/// </summary>
public static class StartupTrace
{
    /// <summary>
    /// Measured from the process start time, not from first use of this class, so time before
    /// managed code ran is included.
    /// </summary>
    private static readonly DateTime Started = Process.GetCurrentProcess().StartTime;
    private static readonly HashSet<string> Seen = [];
    private static readonly List<string> Steps = [];

    /// <summary>
    /// Each step name counts only once; repeated marks are ignored so the log line cannot grow
    /// without bound.
    /// </summary>
    public static void Mark(string step)
    {
        // The lock covers both the list and the file append, so concurrent marks never interleave
        // inside a line.
        lock (Seen)
        {
            if (!Seen.Add(step))
                return;
            Steps.Add($"{(DateTime.Now - Started).TotalMilliseconds:0} ms {step}");
            // Once eight steps exist, every further new step rewrites the whole list as another
            // line in the file.
            if (step != "catálogo sincronizado" && Steps.Count < 8)
                return;
            try
            {
                var dir = Path.Combine(AppInfo.DataDir, "logs");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "abertura.log"),
                    $"{DateTime.Now:O} v{AppInfo.Version} {string.Join(" · ", Steps)}{Environment.NewLine}");
            }
            catch (IOException) { }
        }
    }
}
