/*
 * Runs the app's entry point: Velopack startup hooks first, then an early-exit firewall helper
 * mode, then a named mutex so only one instance per session opens its window. OnStartup sets pt-BR
 * culture, lowers the animation frame rate on machines without hardware rendering, and logs
 * exceptions on the UI thread and from unobserved tasks to monthly files under the data folder. It
 * then builds AppServices, loads visuals and theme from its Store, and shows the main window.
 * OnExit disposes those services while a background watchdog forces the exit after 15 seconds.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Belbeza.Core;
using Belbeza.Desktop.Services;
using Belbeza.Desktop.ViewModels;
using System.Threading.Tasks;
using Velopack;

namespace Belbeza.Desktop;

/// <summary>Inicialização, instância única e captura de erros (log local, sem enviar nada).</summary>
public partial class App : Application
{
    private AppServices? _services;

    [STAThread]
    public static void Main()
    {
        // Velopack runs before anything else; its uninstall hook calls Uninstall.CleanUp.
        VelopackApp.Build().OnBeforeUninstallFastCallback(_ => Uninstall.CleanUp()).Run();

        // Processo auxiliar de firewall: executa e sai antes do mutex, sem nunca abrir a janela do app.
        var args = Environment.GetCommandLineArgs();
        if (args.Length >= 2 && args[1] == "--hub-firewall")
        {
            // The helper's integer result becomes the process exit code; without a third argument
            // it receives null.
            Environment.ExitCode = HubFirewallHelper(args.Length >= 3 ? args[2] : null);
            return;
        }

        // The Local\ prefix scopes the mutex to the user session. principal is true only for the
        // process that created it, and using keeps it held until Main returns.
        using var mutex = new Mutex(true, @"Local\BELBEZA.PDV.SingleInstance", out bool principal);
        if (!principal)
        {
            // A second launch brings the running instance forward and exits without creating an
            // App.
            SingleInstance.FocusRunning();
            return;
        }

        var app = new App();
        app.InitializeComponent();
        app.Run();
    }

    /// <summary>Log do auxiliar de firewall.</summary>
    private static void FirewallLog(string text)
    {
        // IO and access errors are swallowed, so a failed log write never stops the helper.
        try
        {
            string dir = Path.Combine(AppInfo.DataDir, "logs");
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, $"firewall-{DateTime.Now:yyyy-MM}.log"),
                $"{DateTime.Now:O} v{AppInfo.Version} {text}{Environment.NewLine}");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // Interface em português do Brasil.
        var br = CultureInfo.GetCultureInfo("pt-BR");
        // Affects threads created later; the Language override below makes WPF formatting follow
        // pt-BR too.
        CultureInfo.DefaultThreadCurrentCulture = br;
        CultureInfo.DefaultThreadCurrentUICulture = br;
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(br.IetfLanguageTag)));

        // 30 fps em máquina sem aceleração por hardware: menos CPU nas transições.
        if ((RenderCapability.Tier >> 16) == 0)
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline),
                new FrameworkPropertyMetadata(30));

        DispatcherUnhandledException += (_, args) =>
        {
            Log(args.Exception);
            MessageBox.Show("Algo deu errado. O BELBEZA continua aberto; se o problema continuar, feche e abra de novo.",
                "BELBEZA", MessageBoxButton.OK, MessageBoxImage.Warning);
            // Marking it handled keeps the app running after the warning.
            args.Handled = true;
        };
        TaskScheduler.UnobservedTaskException += (_, args) => { Log(args.Exception); args.SetObserved(); };
        base.OnStartup(e);

        // Mede o caminho frio até a janela na tela.
        StartupTrace.Mark("início");
        // Services come first because Visuals and Theme read its Store; the same instance goes to
        // MainViewModel and is disposed in OnExit.
        _services = new AppServices();
        StartupTrace.Mark("serviços prontos");
        Visuals.Load(_services.Store);
        Theme.Load(_services.Store);
        var window = new MainWindow { DataContext = new MainViewModel(_services) };
        MainWindow = window;
        window.ContentRendered += (_, _) => StartupTrace.Mark("janela na tela");
        window.Show();
    }

    /// <summary>
    /// Saída sem prender o processo: se o fechamento travar, o watchdog força a saída após 15 segundos.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        int code = e.ApplicationExitCode;
        // The watchdog starts before Dispose, so a hanging shutdown still ends with the original
        // exit code; as a background thread it never delays a normal exit.
        new Thread(() =>
        {
            Thread.Sleep(TimeSpan.FromSeconds(15));
            StartupTrace.Mark("fechamento travado: saída forçada");
            Environment.Exit(code);
        })
        { IsBackground = true, Name = "watchdog de saída" }.Start();
        // Null when startup failed before the services were built.
        _services?.Dispose();
        base.OnExit(e);
    }

    internal static void Log(Exception ex)
    {
        // Only IOException is swallowed while writing the log.
        try
        {
            string dir = Path.Combine(AppInfo.DataDir, "logs");
            Directory.CreateDirectory(dir);
            var causas = new System.Text.StringBuilder();
            // Each inner exception adds one indented "causa" line, outermost first.
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                causas.Append(CultureInfo.InvariantCulture, $"{Environment.NewLine}  causa: {inner.GetType().FullName}: {inner.Message}");
            File.AppendAllText(Path.Combine(dir, $"erros-{DateTime.Now:yyyy-MM}.log"),
                $"{DateTime.Now:O} v{AppInfo.Version} {ex.GetType().FullName}: {ex.Message}{causas}{Environment.NewLine}{ex.StackTrace}{Environment.NewLine}");
        }
        catch (IOException) { /* sem log, ok */ }
    }
}
