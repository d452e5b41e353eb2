using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Belbeza.Core.Hub;
using Belbeza.Core.Hub.Client;
using Belbeza.Core.Security;
using Belbeza.Stubs;

namespace BelbezaCore.Tests;

/// <summary>The store hub as <c>HubRuntime.StartAsync</c> builds it (HubDb in a temporary folder, the
/// roster, the login service, the engine, the replay sender, an in-memory P-256 certificate), served
/// on 127.0.0.1 and called over HTTPS with device requests signed as <c>HubClient</c> signs them.
/// HubRuntime needs Windows key storage, and HubClient keeps the hub's address and the operator's
/// token in the DPAPI <c>SecretStore</c>, which is Windows only.</summary>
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
    public HubReplaySender Sender { get; private set; } = null!;
    public HubDb Db { get; private set; } = null!;
    public HubCloudStub Cloud { get; private set; } = null!;
    public HubRosterStore Roster { get; private set; } = null!;
    public HubTablesEngine Engine { get; private set; } = null!;
    public HubMirrorStore Mirror { get; private set; } = null!;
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
        Mirror = new HubMirrorStore(Db, Cloud);
        var catalog = new MemoryHubCatalog { PaymentMethods = [] };
        catalog.Products[ProductId] = new HubProduct(ProductId, "Suco", 1000, true, "0190a1b2-0000-7000-8000-0000000000c1", false);
        Engine = new HubTablesEngine(Db, () => Roster.Current!, catalog, null, () => 1) { HubDeviceId = "hub-1" };
        Mirror.Engine = Engine;
        Sender = new HubReplaySender(Db, Cloud);
        Engine.OpAppended += (_, _) => Sender.Kick();
        Engine.Confirm = async (op, ct) => { await Sender.SendPendingAsync(ct); return Sender.Result(op.Epoch, op.Seq)!; };
        await Mirror.RefreshAsync("tables");
        await Mirror.RefreshAsync("tabs");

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
            ServerCertificateCustomValidationCallback = (_, c, _, _) => HubClient.PinMatches(c, pin),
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

    /// <summary>The roster device's signer: its key and pairing secret.</summary>
    private sealed class DeviceSigner(ECDsa key, string secret) : IHubDeviceSigner
    {
        public string Authorization() => $"Device {DeviceId}.{secret}";
        public string Sign(string payload) => Convert.ToBase64String(
            key.SignData(Encoding.UTF8.GetBytes(payload), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
        public long ClockOffsetMs { get; set; }
    }

    /// <summary>A request signed as the roster's device, as <c>HubClient</c> signs it.
    /// <paramref name="fault"/> spoils one part: "signature" (signs another target), "clock" (a time
    /// ten minutes off), "secret" (a wrong pairing secret), "replay" (sends the same request twice).</summary>
    public async Task<(HttpStatusCode Status, JsonNode? Body)> SendAsync(string method, string target, JsonNode? body = null,
        string? fault = null)
    {
        var signer = new DeviceSigner(_deviceKey, fault == "secret" ? "other" : Secret) { ClockOffsetMs = fault == "clock" ? -600_000 : 0 };
        var bytes = body is null ? [] : Encoding.UTF8.GetBytes(body.ToJsonString());
        var time = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + signer.ClockOffsetMs).ToString(System.Globalization.CultureInfo.InvariantCulture);
        var signature = signer.Sign(HubDeviceAuthenticator.SigningPayload(time, method, fault == "signature" ? target + "x" : target, bytes));
        if (fault == "replay") await SendOnceAsync(method, target, bytes, time, signature, signer.Authorization());
        return await SendOnceAsync(method, target, bytes, time, signature, signer.Authorization());
    }

    private async Task<(HttpStatusCode Status, JsonNode? Body)> SendOnceAsync(string method, string target, byte[] bytes,
        string time, string signature, string authorization)
    {
        using var req = new HttpRequestMessage(new HttpMethod(method), target);
        if (bytes.Length > 0 || method is "POST" or "PUT")
        {
            req.Content = new ByteArrayContent(bytes);
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
        req.Headers.TryAddWithoutValidation("Authorization", authorization);
        req.Headers.Add("X-Device-Time", time);
        req.Headers.Add("X-Device-Signature", signature);
        if (Token is not null) req.Headers.Add("X-Operator-Token", Token);
        using var res = await Http.SendAsync(req);
        var text = await res.Content.ReadAsStringAsync();
        return (res.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
    }

    public async Task LoginAsync()
    {
        var (status, body) = await SendAsync("POST", "/hub/login", new JsonObject { ["email"] = Email, ["password"] = Password });
        Assert.Equal(HttpStatusCode.OK, status);
        Token = body!["token"]!.GetValue<string>();
    }

    public static string NewId() => Uuid7.New();

    public async ValueTask DisposeAsync()
    {
        Http.Dispose();
        await Server.DisposeAsync();
        Sender.Dispose();
        Engine.Dispose();
        Roster.Dispose();
        Db.Dispose();
        _deviceKey.Dispose();
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }
}

public sealed class HubServerTests
{
    private static JsonObject Open(int number) => new() { ["requestId"] = HubHarness.NewId(), ["tableNumber"] = number };

    private static JsonObject Launch(int quantity) => new()
    {
        ["requestId"] = HubHarness.NewId(),
        ["items"] = new JsonArray(new JsonObject { ["productId"] = HubHarness.ProductId, ["quantity"] = quantity }),
    };

    private static async Task<string> OpenCashAsync(HubHarness h, long opening)
    {
        var (status, body) = await h.SendAsync("POST", "/api/app/cash/sessions",
            new JsonObject { ["requestId"] = HubHarness.NewId(), ["openingCents"] = opening, ["note"] = null, ["id"] = HubHarness.NewId() });
        Assert.Equal(HttpStatusCode.Created, status);
        return body!["id"]!.GetValue<string>();
    }

    [Fact]
    public async Task Operator_logs_in_and_the_hub_knows_him_by_his_token()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        var (status, me) = await h.SendAsync("GET", "/hub/me");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(HubHarness.Email, me!["user"]!["email"]!.GetValue<string>());
        Assert.Equal(HubHarness.DeviceId, me["device"]!["id"]!.GetValue<string>());

        h.Token = null;
        Assert.Equal(HttpStatusCode.Unauthorized, (await h.SendAsync("GET", "/hub/me")).Status);
        var (wrong, error) = await h.SendAsync("POST", "/hub/login", new JsonObject { ["email"] = HubHarness.Email, ["password"] = "errada" });
        Assert.Equal(HttpStatusCode.Unauthorized, wrong);
        Assert.Equal("invalid_login", error!["error"]!.GetValue<string>());
    }

    [Fact]
    public async Task Table_opens_takes_items_merges_is_paid_and_closes()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        await OpenCashAsync(h, 0);
        var seven = (await h.SendAsync("POST", "/api/app/tables/accounts", Open(7))).Body!["id"]!.GetValue<string>();
        Assert.Equal(HttpStatusCode.Created, (await h.SendAsync("POST", $"/api/app/tables/accounts/{seven}/items", Launch(2))).Status);
        var eight = (await h.SendAsync("POST", "/api/app/tables/accounts", Open(8))).Body!["id"]!.GetValue<string>();
        await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/items", Launch(1));

        var (merged, table) = await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/merge", new JsonObject { ["fromAccountId"] = seven });
        Assert.Equal(HttpStatusCode.OK, merged);
        Assert.Equal(3000, table!["dueCents"]!.GetValue<long>());
        Assert.Equal("merged", (await h.SendAsync("GET", $"/api/app/tables/accounts/{seven}")).Body!["status"]!.GetValue<string>());
        var items = table["launches"]!.AsArray().Select(l => (JsonNode)l!["id"]!.GetValue<string>()).ToArray();
        var (discounted, after) = await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/items/discount",
            new JsonObject { ["itemIds"] = new JsonArray(items), ["mode"] = "percent", ["value"] = 1000 });
        Assert.Equal(HttpStatusCode.OK, discounted);
        Assert.Equal(2700, after!["dueCents"]!.GetValue<long>());

        var (paid, pay) = await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/pay", new JsonObject
        {
            ["requestId"] = HubHarness.NewId(), ["mode"] = "all", ["depositId"] = null, ["orderId"] = null, ["saleId"] = null,
            ["payments"] = new JsonArray(new JsonObject { ["method"] = "cash", ["amountCents"] = 2700, ["receivedCents"] = 5000 }),
        });
        Assert.Equal(HttpStatusCode.Created, paid);
        Assert.Equal("paid", pay!["account"]!["status"]!.GetValue<string>());
        Assert.Equal(2300, pay["sale"]!["payments"]![0]!["changeCents"]!.GetValue<long>());

        // Paid in full, the table is closed: it takes nothing more.
        var (late, refused) = await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/items", Launch(1));
        Assert.Equal(HttpStatusCode.Conflict, late);
        Assert.Equal("table_locked", refused!["error"]!.GetValue<string>());
        // Each write went to the cloud as it happened (the payment waits for it).
        Assert.Contains(h.Cloud.Ops, o => o.Path == $"/api/app/tables/accounts/{eight}/pay");
    }

    [Fact]
    public async Task Items_move_and_a_merge_comes_apart_into_new_accounts_without_the_target_key()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        var seven = (await h.SendAsync("POST", "/api/app/tables/accounts", Open(7))).Body!["id"]!.GetValue<string>();
        var item = (await h.SendAsync("POST", $"/api/app/tables/accounts/{seven}/items", Launch(2))).Body!["launches"]![0]!["id"]!.GetValue<string>();
        var (moved, _) = await h.SendAsync("POST", $"/api/app/tables/accounts/{seven}/move-items", new JsonObject
        {
            ["newAccount"] = new JsonObject { ["tableNumber"] = 9 },
            ["items"] = new JsonArray(new JsonObject { ["itemId"] = item, ["quantity"] = 1 }),
        });
        Assert.Equal(HttpStatusCode.OK, moved);

        var eight = (await h.SendAsync("POST", "/api/app/tables/accounts", Open(8))).Body!["id"]!.GetValue<string>();
        await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/merge", new JsonObject { ["fromAccountId"] = seven });
        var (unmerged, _) = await h.SendAsync("POST", $"/api/app/tables/accounts/{eight}/unmerge", new JsonObject { ["fromAccountId"] = seven });
        Assert.Equal(HttpStatusCode.OK, unmerged);
    }

    [Fact]
    public async Task Tab_opens_under_its_number_and_takes_items()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        var (opened, tab) = await h.SendAsync("POST", "/api/app/tabs/accounts", Open(15));
        Assert.Equal(HttpStatusCode.Created, opened);
        var id = tab!["id"]!.GetValue<string>();
        Assert.Equal(1000, (await h.SendAsync("POST", $"/api/app/tabs/accounts/{id}/items", Launch(1))).Body!["dueCents"]!.GetValue<long>());
        var live = (await h.SendAsync("GET", "/api/app/tabs/live")).Body!;
        var listed = Assert.Single(live["accounts"]!.AsArray());
        Assert.Equal(15, listed!["tableNumber"]!.GetValue<int>());
    }

    [Fact]
    public async Task Cash_session_opens_takes_a_movement_and_closes_counted()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        var id = await OpenCashAsync(h, 10000);
        var (moved, _) = await h.SendAsync("POST", $"/api/app/cash/sessions/{id}/movements", new JsonObject
        {
            ["requestId"] = HubHarness.NewId(), ["kind"] = "withdrawal", ["amountCents"] = 2500, ["note"] = "troco", ["id"] = HubHarness.NewId(),
        });
        Assert.Equal(HttpStatusCode.Created, moved);

        var (closed, session) = await h.SendAsync("POST", $"/api/app/cash/sessions/{id}/close", new JsonObject { ["countedCents"] = 7000, ["note"] = null });
        Assert.Equal(HttpStatusCode.OK, closed);
        Assert.Equal("closed", session!["status"]!.GetValue<string>());
        Assert.Equal(7500, session["expectedCents"]!.GetValue<long>());
        Assert.Equal(-500, session["differenceCents"]!.GetValue<long>());
        Assert.Null((await h.SendAsync("GET", "/api/app/cash")).Body!["current"]);
    }

    [Fact]
    public async Task Roster_cash_session_takes_movements_offline_and_leaves_the_open_list_when_closed()
    {
        await using var h = await HubHarness.StartAsync();
        var roster = JsonNode.Parse(h.Cloud.RosterJson)!;
        var id = HubHarness.NewId();
        roster["version"] = "v2";
        roster["cashSessions"] = new JsonArray(new JsonObject
        {
            ["id"] = id, ["number"] = 4, ["userId"] = HubHarness.UserId, ["userName"] = "Ana", ["openedAt"] = DateTimeOffset.UtcNow.ToString("O"),
        });
        h.Cloud.RosterJson = roster.ToJsonString();
        await h.Roster.RefreshAsync();
        await h.LoginAsync();
        h.Cloud.Offline = true;
        foreach (var amount in new[] { 1000, 500 })
            Assert.Equal(HttpStatusCode.Created, (await h.SendAsync("POST", $"/api/app/cash/sessions/{id}/movements", new JsonObject
            {
                ["requestId"] = HubHarness.NewId(), ["kind"] = "supply", ["amountCents"] = amount, ["note"] = null, ["id"] = HubHarness.NewId(),
            })).Status);

        var (closed, _) = await h.SendAsync("POST", $"/api/app/cash/sessions/{id}/close", new JsonObject { ["countedCents"] = 1500, ["note"] = null });
        Assert.Equal(HttpStatusCode.OK, closed);
        Assert.Null((await h.SendAsync("GET", "/api/app/cash")).Body!["current"]);
    }

    [Fact]
    public async Task Direct_sale_while_offline_is_kept_and_reaches_the_cloud_later()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        await OpenCashAsync(h, 0);
        await h.Sender.SendPendingAsync();
        h.Cloud.Offline = true;
        var (sold, sale) = await h.SendAsync("POST", "/api/app/sales", new JsonObject
        {
            ["requestId"] = HubHarness.NewId(),
            ["items"] = new JsonArray(new JsonObject { ["productId"] = HubHarness.ProductId, ["quantity"] = 2, ["unitPriceCents"] = 1000, ["discountCents"] = 0 }),
            ["payment"] = new JsonObject { ["method"] = "pix", ["amountCents"] = 2000 },
        });
        Assert.Equal(HttpStatusCode.Created, sold);
        Assert.True(sale!["offline"]!.GetValue<bool>());
        Assert.Equal(2000, sale["totalCents"]!.GetValue<long>());
        Assert.Equal(1, h.Engine.PendingOps());

        h.Cloud.Offline = false;
        await h.Sender.SendPendingAsync();
        Assert.Equal(0, h.Engine.PendingOps());
        Assert.Contains(h.Cloud.Ops, o => o.Path == "/api/app/sales");
    }

    [Fact]
    public async Task Snapshot_from_the_cloud_keeps_what_the_hub_wrote_offline()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        h.Cloud.Offline = true;
        var id = (await h.SendAsync("POST", "/api/app/tables/accounts", Open(5))).Body!["id"]!.GetValue<string>();
        await h.SendAsync("POST", $"/api/app/tables/accounts/{id}/items", Launch(1));

        h.Cloud.Offline = false;
        Assert.True(await h.Mirror.RefreshAsync("tables"));
        var (status, account) = await h.SendAsync("GET", $"/api/app/tables/accounts/{id}");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(1000, account!["dueCents"]!.GetValue<long>());
    }

    [Theory]
    [InlineData("signature", "invalid_signature")]
    [InlineData("clock", "device_clock")]
    [InlineData("secret", "invalid_device_secret")]
    [InlineData("replay", "replayed_request")]
    public async Task Device_requests_are_refused_unless_signed_in_time_by_a_roster_device(string fault, string error)
    {
        await using var h = await HubHarness.StartAsync();
        var (status, body) = await h.SendAsync("GET", "/hub/me", fault: fault);
        Assert.Equal(HttpStatusCode.Unauthorized, status);
        Assert.Equal(error, body!["error"]!.GetValue<string>());
        Assert.Equal(fault == "clock", body["serverTime"] is not null);
    }
}
