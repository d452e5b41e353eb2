using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;
using Belbeza.Core.Hub;
using Belbeza.Core.Security;
using Belbeza.Stubs;

namespace BelbezaCore.Tests;

/// <summary>The store hub as <c>HubRuntime.StartAsync</c> builds it (HubDb in a temporary folder, the
/// roster, the login service, the engine, the replay sender, an in-memory P-256 certificate), served
/// on 127.0.0.1 and called over HTTPS with signed device requests. HubRuntime itself needs Windows
/// key storage.</summary>
public sealed class HubHarness : IAsyncDisposable
{
    public const string DeviceId = "dev-1";
    public const string Secret = "s3cret";
    public const string UserId = "0190a1b2-0000-7000-8000-000000000001";
    public const string Email = "ana@loja.test";
    public const string Password = "1234";
    public const string ProductId = "0190a1b2-0000-7000-8000-0000000000aa";

    private readonly string _dir = Directory.CreateTempSubdirectory("hub").FullName;
    private readonly ECDsa _deviceKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    private HubReplaySender _sender = null!;
    public HubDb Db { get; private set; } = null!;
    public HubCloudStub Cloud { get; private set; } = null!;
    public HubRosterStore Roster { get; private set; } = null!;
    public HubTablesEngine Engine { get; private set; } = null!;
    public HubServer Server { get; private set; } = null!;
    public HttpClient Http { get; private set; } = null!;
    public string? Token { get; set; }

    public static async Task<HubHarness> StartAsync()
    {
        var h = new HubHarness();
        await h.InitAsync();
        return h;
    }

    private async Task InitAsync()
    {
        Cloud = new HubCloudStub(RosterJson(), new Dictionary<string, JsonObject>
        {
            ["tables"] = new() { ["service_enabled"] = false, ["cover_enabled"] = false },
            ["tabs"] = new() { ["service_enabled"] = false, ["cover_enabled"] = false, ["numbering"] = "manual" },
        });
        Db = HubDb.Open(Path.Combine(_dir, "hub.db"), RandomNumberGenerator.GetBytes(32));
        Roster = new HubRosterStore(Db, Cloud);
        await Roster.RefreshAsync();
        var logins = new HubLoginService(Db, Roster);
        var mirror = new HubMirrorStore(Db, Cloud);
        var catalog = new MemoryHubCatalog { PaymentMethods = [] };
        catalog.Products[ProductId] = new HubProduct(ProductId, "Suco", 1000, true, "0190a1b2-0000-7000-8000-0000000000c1", false);
        Engine = new HubTablesEngine(Db, () => Roster.Current!, catalog, null, () => 1) { HubDeviceId = "hub-1" };
        mirror.Engine = Engine;
        Engine.Fault += (_, e) => File.AppendAllText("/tmp/explore.txt", "FAULT " + e + "\n");
        _sender = new HubReplaySender(Db, Cloud);
        Engine.OpAppended += (_, _) => _sender.Kick();
        Engine.Confirm = async (op, ct) => { await _sender.SendPendingAsync(ct); return _sender.Result(op.Epoch, op.Seq)!; };
        await mirror.RefreshAsync("tables");
        await mirror.RefreshAsync("tabs");

        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest("CN=BELBEZA Central, OU=hub-1", key, HashAlgorithmName.SHA256);
        using var self = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        var cert = X509CertificateLoader.LoadPkcs12(self.Export(X509ContentType.Pkcs12, "x"), "x");
        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        Server = await HubServer.StartAsync(new HubServerOptions
        {
            BindAddresses = [IPAddress.Loopback], Port = 0, Certificate = cert, DeviceId = "hub-1",
            Epoch = () => 1, NowMs = Now,
        }, new HubDeviceAuthenticator(id => Roster.Device(id), Now), logins, Roster, Engine);
        var pin = HubCertificate.SpkiPin(cert);
        Http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, c, _, _) => c is not null && HubCertificate.SpkiPin(c) == pin,
        }) { BaseAddress = new Uri($"https://127.0.0.1:{Server.Port}") };
    }

    private string RosterJson() => new JsonObject
    {
        ["version"] = "v1", ["generatedAt"] = DateTimeOffset.UtcNow.ToString("O"),
        ["company"] = new JsonObject
        {
            ["id"] = "c1", ["code"] = 1, ["name"] = "Loja", ["tradeName"] = "Loja",
            ["modules"] = new JsonArray("tables", "tabs", "cash", "pos", "kitchen"),
        },
        ["devices"] = new JsonArray(new JsonObject
        {
            ["id"] = DeviceId, ["kind"] = "pos", ["name"] = "Caixa 2", ["status"] = "active", ["hub"] = false,
            ["entitled"] = true, ["publicKey"] = Convert.ToBase64String(_deviceKey.ExportSubjectPublicKeyInfo()),
            ["secretHash"] = DeviceIdentity.Sha256Hex(Encoding.UTF8.GetBytes(Secret)),
        }),
        ["members"] = new JsonArray(new JsonObject
        {
            ["userId"] = UserId, ["name"] = "Ana", ["email"] = Email, ["login"] = "ana", ["role"] = "owner", ["status"] = "active",
            ["pdvPassword"] = new JsonObject { ["hash"] = ScryptPassword.Hash(Password, 16384), ["failedCount"] = 0 },
            ["loginPassword"] = new JsonObject { ["hash"] = ScryptPassword.Hash(Password, 16384), ["failedCount"] = 0 },
            ["access"] = new JsonObject
            {
                ["tables"] = Level(3), ["tabs"] = Level(3), ["cash"] = Level(3), ["pos"] = Level(2), ["sales"] = Level(2), ["kitchen"] = Level(3),
            },
            ["policies"] = new JsonObject { ["max_discount_pct"] = 100, ["cancel_items"] = 1 },
        }),
        ["cashSessions"] = new JsonArray(),
    }.ToJsonString();

    private static JsonObject Level(int n) => new() { ["level"] = n };

    /// <summary>A request signed as the roster's device: the same text <c>BelbezaApi</c> signs.</summary>
    public async Task<(HttpStatusCode Status, JsonNode? Body)> SendAsync(string method, string target, JsonNode? body = null,
        string? time = null)
    {
        var bytes = body is null ? [] : Encoding.UTF8.GetBytes(body.ToJsonString());
        time ??= DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(System.Globalization.CultureInfo.InvariantCulture);
        var payload = $"{time}\n{method}\n{target}\n{DeviceIdentity.Sha256Hex(bytes)}";
        using var req = new HttpRequestMessage(new HttpMethod(method), target);
        if (body is not null || method is "POST" or "PUT")
        {
            req.Content = new ByteArrayContent(bytes);
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
        req.Headers.TryAddWithoutValidation("Authorization", $"Device {DeviceId}.{Secret}");
        req.Headers.Add("X-Device-Time", time);
        req.Headers.Add("X-Device-Signature", Convert.ToBase64String(
            _deviceKey.SignData(Encoding.UTF8.GetBytes(payload), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence)));
        if (Token is not null) req.Headers.Add("X-Operator-Token", Token);
        using var res = await Http.SendAsync(req);
        var text = await res.Content.ReadAsStringAsync();
        return (res.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
    }

    public async Task LoginAsync()
    {
        var (status, body) = await SendAsync("POST", "/hub/login", new JsonObject { ["email"] = Email, ["password"] = Password });
        Console.WriteLine("LOGIN " + status + " " + body);
        Assert.Equal(HttpStatusCode.OK, status);
        Token = body!["token"]!.GetValue<string>();
    }

    public static string NewId() => Uuid7.New();

    public async ValueTask DisposeAsync()
    {
        Http.Dispose();
        await Server.DisposeAsync();
        _sender.Dispose();
        Engine.Dispose();
        Roster.Dispose();
        Db.Dispose();
        _deviceKey.Dispose();
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }
}

public sealed class HubServerTests
{
    [Fact]
    public async Task Explore()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        async Task<JsonNode?> P(string m, string t, JsonNode? b = null) { var r = await h.SendAsync(m, t, b); File.AppendAllText("/tmp/explore.txt", $"== {m} {t}\n{r.Status} {r.Body}\n"); return r.Body; }
        var a = await P("POST", "/api/app/tables/accounts", new JsonObject { ["requestId"] = HubHarness.NewId(), ["tableNumber"] = 7 });
        var id = a!["id"]!.GetValue<string>();
        await P("POST", $"/api/app/tables/accounts/{id}/items", new JsonObject { ["requestId"] = HubHarness.NewId(), ["items"] = new JsonArray(new JsonObject { ["productId"] = HubHarness.ProductId, ["quantity"] = 2 }) });
        var b = await P("POST", "/api/app/tables/accounts", new JsonObject { ["requestId"] = HubHarness.NewId(), ["tableNumber"] = 8 });
        var id2 = b!["id"]!.GetValue<string>();
        await P("POST", $"/api/app/tables/accounts/{id2}/merge", new JsonObject { ["fromAccountId"] = id });
        await P("POST", $"/api/app/tables/accounts/{id2}/pay", new JsonObject { ["requestId"] = HubHarness.NewId(), ["mode"] = "all", ["depositId"] = null, ["orderId"] = null, ["saleId"] = null, ["payments"] = new JsonArray(new JsonObject { ["method"] = "cash", ["amountCents"] = 2000, ["receivedCents"] = 2000 }) });
        await P("POST", "/api/app/tabs/accounts", new JsonObject { ["requestId"] = HubHarness.NewId(), ["tableNumber"] = 15 });
        var c = await P("POST", "/api/app/cash/sessions", new JsonObject { ["requestId"] = HubHarness.NewId(), ["openingCents"] = 10000, ["note"] = null, ["id"] = HubHarness.NewId() });
        var sid = c?["id"]?.GetValue<string>() ?? "x";
        await P("POST", $"/api/app/cash/sessions/{sid}/movements", new JsonObject { ["requestId"] = HubHarness.NewId(), ["kind"] = "withdrawal", ["amountCents"] = 500, ["note"] = null, ["id"] = HubHarness.NewId() });
        await P("POST", "/api/app/sales", new JsonObject { ["requestId"] = HubHarness.NewId(), ["items"] = new JsonArray(new JsonObject { ["productId"] = HubHarness.ProductId, ["quantity"] = 1, ["unitPriceCents"] = 1000, ["discountCents"] = 0 }), ["payment"] = new JsonObject { ["method"] = "cash", ["amountCents"] = 1000, ["receivedCents"] = 1000 } });
        await P("POST", $"/api/app/cash/sessions/{sid}/close", new JsonObject { ["countedCents"] = 10500, ["note"] = null });
        await P("GET", "/api/app/cash");
    }
}
