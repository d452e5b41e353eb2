using System.IO;
using System.Globalization;
using System.Net.Http;
using System.Net.NetworkInformation;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core;
using Belbeza.Core.Api;
using Velopack;
using Velopack.Sources;

namespace Belbeza.Desktop.Services;

/// <summary>
/// Atualização automática: consulta a última versão publicada, avisa quando há uma mais nova
/// ou obrigatória e instala pelo Velopack.
/// </summary>
public sealed partial class UpdateService : ObservableObject, IDisposable
{
    // Releases são estáticas e servidas numa URL fixa.
    public static readonly Uri FeedUrl = new("https://releases.example/windows/");

    private readonly BelbezaApi _api;
    private readonly Timer _timer;
    private UpdateInfo? _pending;

    /// <param name="background">Liga a checagem de fundo: a primeira em cinco segundos, depois
    /// a cada meia hora e sempre que a rede volta.</param>
    public UpdateService(BelbezaApi api, bool background = true)
    {
        _api = api;
        // A timer is created even when background checking is off, so Dispose always has something
        // to release.
        _timer = background
            ? new Timer(_ => _ = CheckAsync(), null, TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(30))
            : new Timer(_ => { }, null, Timeout.Infinite, Timeout.Infinite);
        if (background)
            NetworkChange.NetworkAvailabilityChanged += (_, e) =>
            {
                if (e.IsAvailable)
                    _ = CheckAsync();
            };
    }

    [ObservableProperty] public partial string? Available { get; private set; }
    [ObservableProperty] public partial bool Required { get; private set; }
    [ObservableProperty] public partial bool Installing { get; private set; }
    [ObservableProperty] public partial int Progress { get; private set; }

    public async Task CheckAsync()
    {
        // A null release means nothing to report; the previous Available and Required values stay
        // untouched.
        var release = await _api.LatestReleaseAsync().ConfigureAwait(false);
        if (release is null)
            return;
        var newer = Compare(release.Version, AppInfo.Version) > 0;
        // Required when the current version is below the published minimum, even if it is not
        // older than the latest.
        var required = release.MinVersion is not null && Compare(release.MinVersion, AppInfo.Version) > 0;
        // The observable properties change on the UI thread so bindings are updated there.
        Ui.Post(() =>
        {
            Available = newer ? release.Version : null;
            Required = required;
        });
    }

    // Instalação só faz sentido instalado de verdade. Em dev, Velopack não instala (IsInstalled = false).
    public static bool CanInstall
    {
        get
        {
            try { return new UpdateManager(new SimpleWebSource(FeedUrl.ToString())).IsInstalled; }
            catch (Exception e) when (e is InvalidOperationException or NotSupportedException or IOException) { return false; }
        }
    }

    /// <summary>Baixa e aplica; o app reinicia sozinho. False se não havia release ou falha.</summary>
    public async Task<bool> InstallAsync()
    {
        // Guards against a second install while one is running; the flag is reset in finally.
        if (Installing)
            return false;
        Installing = true;
        try
        {
            var mgr = new UpdateManager(new SimpleWebSource(FeedUrl.ToString()));
            if (!mgr.IsInstalled)
                return false;
            // The first update found is cached and reused on later attempts instead of checking
            // again.
            _pending ??= await mgr.CheckForUpdatesAsync().ConfigureAwait(true);
            if (_pending is null)
                return false;
            // Progress reports are marshalled to the UI thread, since Velopack may report from
            // another thread.
            await mgr.DownloadUpdatesAsync(_pending, p => Ui.Post(() => Progress = p)).ConfigureAwait(true);
            mgr.ApplyUpdatesAndRestart(_pending);
            return true;
        }
        catch (Exception e) when (e is HttpRequestException or IOException or InvalidOperationException)
        {
            return false;
        }
        finally
        {
            Installing = false;
        }
    }

    /// <summary>
    /// Compares numerically by part; missing parts count as zero and non-numeric parts as zero, so
    /// "1.2" equals "1.2.0" and "1.10" is above "1.9".
    /// </summary>
    public static int Compare(string a, string b)
    {
        static int[] Parts(string v) =>
            v.Split('.').Select(p => int.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out var n) ? n : 0).ToArray();
        var pa = Parts(a);
        var pb = Parts(b);
        for (var i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            var na = i < pa.Length ? pa[i] : 0;
            var cmp = na.CompareTo(i < pb.Length ? pb[i] : 0);
            if (cmp != 0)
                return cmp;
        }
        return 0;
    }

    public void Dispose() => _timer.Dispose();
}
