using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Belbeza.Core.Api;
using Belbeza.Core.Kitchen.Network;
using Belbeza.Core.Printing;
using Belbeza.Core.Sales;
using Belbeza.Core.Security;
using Belbeza.Desktop.Services.Printing;

namespace Belbeza.Desktop.Services;

/// <summary>
/// A impressora de cupom deste computador: qual é, como está ligada (USB, serial, rede ou fila do
/// Windows) e como imprimir, tudo guardado no cofre. Imprime o que o núcleo monta em ESC/POS: a venda,
/// a abertura e o fechamento do caixa, a comanda, a via da cozinha das pizzas, o teste e o pulso da
/// gaveta. Cada impressão devolve o problema em texto, ou null quando saiu.
/// </summary>
public sealed class PrinterService : ObservableObject
{
    private const string TargetKey = "printer.target";
    private const string ModelKey = "printer.model";
    private const string WidthKey = "printer.width";
    private const string ColumnsKey = "printer.columns80";
    private const string AutoPrintKey = "printer.autoprint";
    private const string DrawerKey = "printer.drawer";
    private const string KnownKey = "printer.known";

    /// <summary>O texto de quem tenta imprimir sem impressora.</summary>
    public const string NotConfigured = "Nenhuma impressora configurada neste computador (Outros › Impressoras).";

    private readonly SecretStore _store;
    private readonly List<FoundPrinter> _known;
    private int _detecting;

    public PrinterService(SecretStore store)
    {
        _store = store;
        Target = PrinterTarget.Parse(store.Get(TargetKey));
        Model = store.Get(ModelKey) is { } id ? PrinterModels.ById(id) : null;
        Width = store.Get(WidthKey) == "57" ? 57 : 80;
        Columns80 = int.TryParse(store.Get(ColumnsKey), NumberStyles.None, CultureInfo.InvariantCulture, out var c) ? c : null;
        AutoPrint = store.Get(AutoPrintKey) != "0";
        OpenDrawerOnCash = store.Get(DrawerKey) == "1";
        _known = [.. (store.Get(KnownKey) ?? "").Split('\n').Select(ParseKnown).OfType<FoundPrinter>()];
    }

    /// <summary>Onde a impressora está ligada; null sem impressora.</summary>
    public PrinterTarget? Target { get; private set; }

    /// <summary>O modelo escolhido: colunas, corte, gaveta e se informa o estado.</summary>
    public PrinterModel? Model
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            // A construção lê o cofre sem regravar.
            if (_known is not null) Save((ModelKey, value?.Id));
        }
    }

    /// <summary>A bobina em mm: 57 ou 80.</summary>
    public int Width
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            if (_known is not null) Save((WidthKey, value.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>Colunas escolhidas para a bobina de 80 mm; null segue o modelo.</summary>
    public int? Columns80
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            if (_known is not null) Save((ColumnsKey, value?.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>Imprime o cupom sozinho ao fim da venda.</summary>
    public bool AutoPrint
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            if (_known is not null) Save((AutoPrintKey, value ? "1" : "0"));
        }
    }

    /// <summary>Abre a gaveta quando a venda tem dinheiro.</summary>
    public bool OpenDrawerOnCash
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            if (_known is not null) Save((DrawerKey, value ? "1" : "0"));
        }
    }

    /// <summary>Há impressora e modelo: dá para imprimir.</summary>
    public bool Configured => Target is not null && Model is not null;

    /// <summary>Uma linha para os Ajustes: o modelo, a ligação e a bobina.</summary>
    public string Summary => Configured
        ? $"{Model!.DisplayName} · {Target!.LinkLabel} · {Width} mm"
        : "Nenhuma impressora configurada";

    /// <summary>As impressoras já usadas neste computador, para voltar a elas.</summary>
    public IEnumerable<FoundPrinter> Known => _known.ToList();

    /// <summary>As colunas da linha com esse modelo na bobina atual.</summary>
    public int ColumnsFor(PrinterModel model)
    {
        ArgumentNullException.ThrowIfNull(model);
        return Width == 57 ? model.Columns57 : Columns80 ?? model.Columns80;
    }

    /// <summary>Passa a imprimir nessa impressora; o modelo dela, quando conhecido, vem junto.</summary>
    public void Use(FoundPrinter printer)
    {
        ArgumentNullException.ThrowIfNull(printer);
        _known.RemoveAll(k => k.Target.SameDevice(printer.Target));
        _known.Insert(0, printer);
        Target = printer.Target;
        if (printer.Model is { } model) Model = model;
        PrinterReach.Shared.Expire();
        Save((TargetKey, Target.Serialize()), (KnownKey, KnownText()));
    }

    /// <summary>Este computador deixa de ter impressora; ela segue entre as já usadas.</summary>
    public void Forget()
    {
        Target = null;
        Model = null;
        Save((TargetKey, null));
    }

    /// <summary>Tira uma impressora da lista das já usadas.</summary>
    public void ForgetKnown(PrinterTarget target)
    {
        if (_known.RemoveAll(k => k.Target == target) > 0) Save((KnownKey, KnownText()));
    }

    /// <summary>
    /// Procura as impressoras ligadas: sem impressora escolhida, uma só pronta passa a ser a deste
    /// computador; com uma escolhida, um novo endereço do mesmo aparelho (outra porta USB, outra COM)
    /// é guardado. Sem <paramref name="force"/>, nada procura quando já há impressora.
    /// </summary>
    public async Task AutoDetectAsync(bool force = false)
    {
        if (Configured && !force) return;
        if (Interlocked.Exchange(ref _detecting, 1) == 1) return;
        try
        {
            var found = await ScanLocalAsync().ConfigureAwait(false);
            Ui.Post(() =>
            {
                if (Target is { } current)
                {
                    if (found.FirstOrDefault(f => f.Ready && f.Target.SameDevice(current)) is { } same && same.Target != current)
                    {
                        Target = same.Target;
                        Save((TargetKey, Target.Serialize()));
                    }
                }
                else if (found.Where(f => f.Ready).ToList() is [var only])
                {
                    Use(only);
                }
            });
        }
        catch (Exception e) when (e is IOException or Win32Exception or UnauthorizedAccessException or InvalidOperationException)
        {
            App.Log(e);
        }
        finally { Volatile.Write(ref _detecting, 0); }
    }

    /// <summary>Se a impressora escolhida responde agora; <paramref name="interactive"/> mede de novo.</summary>
    public Task<bool> ReachableAsync(bool interactive)
        => Target is { } t ? PrinterReach.Shared.OnlineAsync(t, interactive) : Task.FromResult(false);

    /// <summary>O estado da impressora (papel, tampa, erro), null quando ela não diz.</summary>
    public Task<PrinterStatus?> StatusAsync()
    {
        if (Target is not { } t) return Task.FromResult<PrinterStatus?>(null);
        return Task.Run(async () =>
        {
            try
            {
                switch (t.Link)
                {
                    case PrinterLink.Usb:
                        return LocalPrinters.ResolveUsb(t) is { } path ? PrinterNative.UsbStatus(path) : null;
                    case PrinterLink.Network:
                        return await NetworkStatusAsync(t).ConfigureAwait(false);
                    case PrinterLink.Com:
                        return LocalPrinters.ResolveCom(t) is { } port ? SerialStatus(port) : null;
                    default:
                        // A fila do Windows segura a porta: o estado é o que o spooler conta.
                        return null;
                }
            }
            catch (Exception e) when (e is IOException or Win32Exception or UnauthorizedAccessException or SocketException
                                           or InvalidOperationException or TimeoutException or OperationCanceledException)
            {
                // A network printer that does not answer in time cancels the status token: it did not say.
                return null;
            }
        });
    }

    public Task<string?> PrintTestAsync(MeCompany? company)
        => PrintAsync(m => Receipts.Test(company, m, Width, ColumnsFor(m)), "Teste");

    public Task<string?> PrintSaleAsync(Sale sale, MeCompany? company)
        => PrintAsync(m => Receipts.Sale(sale, company, m, Width, null, ColumnsFor(m)), "Cupom");

    /// <summary>O cupom da venda como sairia no papel, para a tela.</summary>
    public IReadOnlyList<PreviewLine> PreviewSale(Sale sale, MeCompany? company)
    {
        var model = Model ?? PrinterModels.ElginI9;
        return EscPosPreview.Decode(Receipts.Sale(sale, company, model, Width, null, ColumnsFor(model)));
    }

    /// <summary>O DANFE da NFC-e da venda.</summary>
    public Task<string?> PrintNfceAsync(Danfe danfe)
        => PrintAsync(m => Receipts.Nfce(danfe, m, Width, ColumnsFor(m)), "NFC-e");

    /// <summary>A pré-conta da mesa ou comanda.</summary>
    public Task<string?> PrintPrebillAsync(TableAccount account, MeCompany? company, bool tab)
        => PrintAsync(m => Receipts.Prebill(account, company, m, Width, DateTimeOffset.Now.ToString("o", CultureInfo.InvariantCulture),
            ColumnsFor(m), tab), "Pré-conta");

    public Task<string?> PrintCashOpenAsync(CashSession session, MeCompany? company)
        => PrintAsync(m => Receipts.CashOpen(session, company, m, Width, ColumnsFor(m)), "Abertura de caixa");

    public Task<string?> PrintCashCloseAsync(CashSession session, MeCompany? company)
        => PrintAsync(m => Receipts.CashClose(session, company, m, Width, ColumnsFor(m)), "Fechamento de caixa");

    /// <summary>A via da cozinha das pizzas (ou de outra linha montada) de uma venda.</summary>
    public Task<string?> PrintPizzaKitchenAsync(IReadOnlyList<KitchenPizza> pizzas, string saleLabel, string? customer, ComposedLine? line)
        => PrintAsync(m => Receipts.PizzaKitchen(pizzas, saleLabel, DateTime.Now.ToString("HH:mm", CultureInfo.InvariantCulture),
            customer, m, Width, ColumnsFor(m), line), "Cozinha");

    /// <summary>
    /// A comanda desenhada como imagem, com o logo da loja quando o ticket pede; o desenho é feito aqui
    /// (na thread da tela) e vai para a impressora em raster.
    /// </summary>
    public async Task<string?> PrintComandeiraAsync(ComandeiraTicket ticket, CompanyLogo? logo)
    {
        ArgumentNullException.ThrowIfNull(ticket);
        if (Model is not { } model || Target is null) return NotConfigured;
        var dots = ComandeiraTicketLayout.DotsFor(Width, ColumnsFor(model));
        MonoBitmap? art = null;
        if (ticket.PrintLogo && ticket.LogoUpdatedAt is { } version && logo is not null)
        {
            var (w, h) = ThermalLogo.BoxFor(dots);
            art = await logo.GetAsync(version, w, h).ConfigureAwait(true);
        }
        var drawing = ComandeiraTicketLayout.Build(ticket, dots, Measure, art is null ? null : (art.Width, art.Height));
        var image = Render(drawing, art);
        return await PrintAsync(m => Receipts.Comandeira(image, m, Width, ColumnsFor(m)), "Comanda").ConfigureAwait(false);
    }

    /// <summary>O pulso que abre a gaveta ligada à impressora.</summary>
    public Task<string?> OpenDrawerAsync()
        => PrintAsync(m => new EscPos(m, Width, ColumnsFor(m)).OpenDrawer().ToArray(), "Gaveta", status: false);

    // ── Estáticos ────────────────────────────────────────────────────────

    /// <summary>As impressoras ligadas a este computador agora.</summary>
    public static Task<List<FoundPrinter>> ScanLocalAsync() => Task.Run(LocalPrinters.ScanAsync);

    /// <summary>
    /// A chave de uma impressora deste computador, a mesma para o mesmo aparelho em outra porta:
    /// <c>usb:</c>, <c>com:</c>, <c>spooler:</c> ou a chave de rede (<c>net:</c>).
    /// </summary>
    public static string LocalKey(PrinterTarget target)
    {
        ArgumentNullException.ThrowIfNull(target);
        var key = target.Link switch
        {
            PrinterLink.Usb => "usb:" + (target.Key ?? LocalPrinters.UsbKey(target.Address)),
            PrinterLink.Com => "com:" + (target.Key ?? target.Address),
            PrinterLink.Network => ParseEndpoint(target.Address) is ({ } ip, var port)
                ? NetPrinterAddress.Key(target.Key, ip, port)
                : "net:" + target.Address,
            _ => "spooler:" + target.Address,
        };
        key = key.ToLowerInvariant();
        return key.Length <= 120 ? key : key[..120];
    }

    /// <summary>O IP e a porta digitados (<c>192.168.0.50</c> ou <c>192.168.0.50:9100</c>); IP null se não lê.</summary>
    public static (IPAddress? Ip, int Port) ParseEndpoint(string text)
        => NetPrinterAddress.ParseEndpoint(text) is { } ep ? (ep.Address, ep.Port) : (null, NetPrinterAddress.DefaultPort);

    /// <summary>Manda os bytes pelo jeito de ligar do alvo; o problema em texto, ou null quando foi.</summary>
    internal static async Task<string?> SendAsync(PrinterTarget target, byte[] data, string document)
    {
        try
        {
            switch (target.Link)
            {
                case PrinterLink.Network:
                    if (ParseEndpoint(target.Address) is not ({ } ip, var port))
                        return "Endereço da impressora inválido: " + target.Address + ".";
                    await TcpNetPrinterTransport.Instance.SendAsync(new IPEndPoint(ip, port), data, CancellationToken.None).ConfigureAwait(false);
                    return null;
                case PrinterLink.Usb:
                    await Task.Run(() => PrinterNative.WriteUsb(LocalPrinters.ResolveUsb(target) ?? throw Missing(target), data)).ConfigureAwait(false);
                    return null;
                case PrinterLink.Com:
                    await Task.Run(() =>
                    {
                        using var serial = new SerialPort(LocalPrinters.ResolveCom(target) ?? throw Missing(target), 9600)
                        {
                            WriteTimeout = 10_000,
                        };
                        serial.Open();
                        serial.Write(data, 0, data.Length);
                    }).ConfigureAwait(false);
                    return null;
                default:
                    await Task.Run(() => PrinterNative.WriteSpooler(target.Address, data, "BELBEZA " + document)).ConfigureAwait(false);
                    return null;
            }
        }
        catch (Exception e) when (e is IOException or Win32Exception or UnauthorizedAccessException or SocketException
                                       or InvalidOperationException or TimeoutException or PrintSystemException
                                       or OperationCanceledException)
        {
            PrinterReach.Shared.Expire();
            return "A impressora não recebeu (" + target.LinkLabel + "): " + e.Message;
        }
    }

    // ── Por dentro ───────────────────────────────────────────────────────

    /// <summary>Monta com o modelo escolhido e manda; antes, o modelo que informa o estado é consultado.</summary>
    private async Task<string?> PrintAsync(Func<PrinterModel, byte[]> build, string document, bool status = true)
    {
        if (Model is not { } model || Target is not { } target) return NotConfigured;
        var data = build(model);
        if (status && model.LiveStatus && await StatusAsync().ConfigureAwait(false) is { CanPrint: false } s)
            return s.Message;
        return await SendAsync(target, data, document).ConfigureAwait(false);
    }

    private static IOException Missing(PrinterTarget t)
        => new("A impressora " + t.LinkLabel + " não está ligada a este computador agora.");

    private static async Task<PrinterStatus?> NetworkStatusAsync(PrinterTarget t)
    {
        if (ParseEndpoint(t.Address) is not ({ } ip, var port)) return null;
        using var client = new TcpClient(ip.AddressFamily);
        using var cts = new CancellationTokenSource(PrinterPresence.TcpTimeout * 2);
        await client.ConnectAsync(ip, port, cts.Token).ConfigureAwait(false);
        var stream = client.GetStream();
        var bytes = new byte?[4];
        var one = new byte[1];
        for (var n = 1; n <= 4; n++)
        {
            await stream.WriteAsync(new byte[] { 0x10, 0x04, (byte)n }, cts.Token).ConfigureAwait(false);
            if (await stream.ReadAsync(one, cts.Token).ConfigureAwait(false) != 1) break;
            bytes[n - 1] = one[0];
        }
        return PrinterStatus.Parse(bytes[0], bytes[1], bytes[2], bytes[3]);
    }

    private static PrinterStatus? SerialStatus(string port)
    {
        using var serial = new SerialPort(port, 9600) { ReadTimeout = 500, WriteTimeout = 500 };
        serial.Open();
        var bytes = new byte?[4];
        for (var n = 1; n <= 4; n++)
        {
            serial.Write([0x10, 0x04, (byte)n], 0, 3);
            try { bytes[n - 1] = (byte)serial.ReadByte(); }
            catch (TimeoutException) { break; }
        }
        return PrinterStatus.Parse(bytes[0], bytes[1], bytes[2], bytes[3]);
    }

    private void Save(params (string Key, string? Value)[] entries)
    {
        try { _store.Set(entries); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or System.Security.Cryptography.CryptographicException)
        {
            App.Log(e);
        }
        foreach (var name in new[] { nameof(Target), nameof(Model), nameof(Width), nameof(Columns80), nameof(AutoPrint),
                     nameof(OpenDrawerOnCash), nameof(Configured), nameof(Summary), nameof(Known) })
            OnPropertyChanged(name);
    }

    private string KnownText() => string.Join('\n', _known.Select(k =>
        string.Join('\t', k.Target.Serialize(), k.Model?.Id ?? "", Clean(k.Description))));

    private static FoundPrinter? ParseKnown(string line)
    {
        var parts = line.Split('\t');
        return parts.Length == 3 && PrinterTarget.Parse(parts[0]) is { } target
            ? new FoundPrinter(target, PrinterModels.ById(parts[1]), parts[2], true, null, false)
            : null;
    }

    private static string Clean(string text) => new([.. text.Select(ch => char.IsControl(ch) ? ' ' : ch)]);

    // ── A comanda em imagem ──────────────────────────────────────────────

    private static Typeface Face(bool bold)
        => new(new FontFamily("Segoe UI"), FontStyles.Normal, bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);

    private static FormattedText Text(string text, int size, bool bold)
        => new(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Face(bold), Math.Max(1, size), Brushes.Black, 1.0);

    private static double Measure(string text, int size, bool bold) => Text(text, size, bold).WidthIncludingTrailingWhitespace;

    /// <summary>Desenha o ticket em branco e preto, um ponto por pixel.</summary>
    private static MonoBitmap Render(TicketDrawing d, MonoBitmap? logo)
    {
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
        {
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, d.Width, d.Height));
            foreach (var op in d.Ops)
            {
                switch (op)
                {
                    case TicketFill f:
                        dc.DrawRectangle(Brushes.Black, null, new Rect(f.X, f.Y, f.Width, f.Height));
                        break;
                    case TicketBox b:
                        var half = b.Stroke / 2.0;
                        dc.DrawRectangle(null, new Pen(Brushes.Black, b.Stroke),
                            new Rect(b.X + half, b.Y + half, Math.Max(0, b.Width - b.Stroke), Math.Max(0, b.Height - b.Stroke)));
                        break;
                    case TicketText t:
                        var text = Text(t.Text, t.Pt, t.Bold);
                        text.MaxTextWidth = Math.Max(1, t.Width);
                        text.MaxLineCount = 1;
                        text.TextAlignment = t.Align switch
                        {
                            TicketAlign.Center => TextAlignment.Center,
                            TicketAlign.Right => TextAlignment.Right,
                            _ => TextAlignment.Left,
                        };
                        dc.DrawText(text, new Point(t.X, t.Y));
                        break;
                    case TicketLogo l when logo is not null:
                        dc.DrawImage(Gray(logo), new Rect(l.X, l.Y, l.Width, l.Height));
                        break;
                }
            }
        }
        var bitmap = new RenderTargetBitmap(d.Width, Math.Max(1, d.Height), 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        var pixels = new byte[d.Width * bitmap.PixelHeight * 4];
        bitmap.CopyPixels(pixels, d.Width * 4, 0);
        var gray = new byte[d.Width * bitmap.PixelHeight];
        for (var i = 0; i < gray.Length; i++)
            gray[i] = (byte)((pixels[i * 4] + pixels[i * 4 + 1] + pixels[i * 4 + 2]) / 3);
        return MonoBitmap.FromGray(gray, d.Width, bitmap.PixelHeight);
    }

    private static BitmapSource Gray(MonoBitmap art)
    {
        var pixels = new byte[art.Width * art.Height];
        for (var y = 0; y < art.Height; y++)
            for (var x = 0; x < art.Width; x++)
                pixels[y * art.Width + x] = art[x, y] ? (byte)0 : (byte)255;
        return BitmapSource.Create(art.Width, art.Height, 96, 96, PixelFormats.Gray8, null, pixels, art.Width);
    }
}
