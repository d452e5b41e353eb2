/*
 * Exercises the store hub end to end over loopback HTTPS, called as the store's other PCs call it.
 * HubHarness assembles the hub's parts in dependency order against HubCloudStub and serves them.
 * It signs every request with the roster device's P-256 key, its pairing secret and a millisecond
 * timestamp, and after LoginAsync the operator token rides along too. Api() hooks HubRoutes into
 * BelbezaApi, so Core services such as TableService and SalesService reach the hub through that
 * same signed path. Tests toggle the cloud's Offline flag to check that writes are kept and
 * replayed later, and send spoiled requests to check device refusals.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Api;
using Belbeza.Core.Data;
using Belbeza.Core.Hub;
using Belbeza.Core.Hub.Client;
using Belbeza.Core.Sales;
using Belbeza.Core.Security;
using Belbeza.Core.Services;
using Belbeza.Stubs;

namespace BelbezaCore.Tests;

/// <summary>The store hub as <c>HubRuntime.StartAsync</c> builds it (HubDb in a temporary folder, the
/// roster, the login service, the engine, the replay sender, an in-memory P-256 certificate), served
/// on 127.0.0.1 and called over HTTPS with device requests signed as <c>HubClient</c> signs them.
/// HubRuntime needs Windows key storage, and HubClient keeps the hub's address and the operator's
/// token in the DPAPI <c>SecretStore</c>, which is Windows only.</summary>
public sealed class HubHarness : IAsyncDisposable
{
    /// <summary>
    /// RosterJson lists only this device, and DeviceSigner always names it in the Authorization
    /// header, so every request the harness sends comes from this one device.
    /// </summary>
    public const string DeviceId = "dev-1";
    /// <summary>
    /// Only its SHA-256 hex goes into the roster as secretHash; the plain value travels in the
    /// Authorization header.
    /// </summary>
    public const string Secret = "s3cret";
    public const string UserId = "0190a1b2-0000-7000-8000-000000000001";
    public const string Email = "ana@loja.test";
    /// <summary>
    /// Hashed into both the pdv and the login password entries of the roster member, so the same
    /// value works for either.
    /// </summary>
    public const string Password = "1234";
    /// <summary>
    /// Registered in the in-memory catalog at 1000 cents, the unit price that every test's
    /// arithmetic starts from.
    /// </summary>
    public const string ProductId = "0190a1b2-0000-7000-8000-0000000000aa";

    /// <summary>
    /// Holds hub.db and, through OpenLocalDb and Api, the PC's own store and secret folder;
    /// DisposeAsync deletes it.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("hub").FullName;
    /// <summary>
    /// Its public key goes into the roster, so requests it signs verify as the roster device.
    /// </summary>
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
        // The constructor alone leaves every part null; the properties are usable only after
        // InitAsync.
        var h = new HubHarness();
        await h.InitAsync();
        return h;
    }

    private async Task InitAsync()
    {
        // Only "tables" and "tabs" have settings, so a snapshot request for any other module fails
        // with module_inactive.
        Cloud = new HubCloudStub(RosterJson(), new Dictionary<string, JsonObject>
        {
            ["tables"] = new() { ["service_enabled"] = false, ["cover_enabled"] = false },
            ["tabs"] = new() { ["service_enabled"] = false, ["cover_enabled"] = false, ["numbering"] = "manual" },
        });
        // Opened with a fresh random 32-byte key for each harness.
        Db = HubDb.Open(Path.Combine(_dir, "hub.db"), RandomNumberGenerator.GetBytes(32));
        Roster = new HubRosterStore(Db, Cloud);
        // Must run before the engine and the login service use it, because the engine reads
        // Roster.Current with a null-forgiving operator.
        await Roster.RefreshAsync();
        var logins = new HubLoginService(Db, Roster);
        Mirror = new HubMirrorStore(Db, Cloud);
        var catalog = new MemoryHubCatalog { PaymentMethods = [] };
        catalog.Products[ProductId] = new HubProduct(ProductId, "Suco", 1000, true, "0190a1b2-0000-7000-8000-0000000000c1", false);
        // The last lambda gives the engine epoch 1, matching the server's Epoch option below.
        Engine = new HubTablesEngine(Db, () => Roster.Current!, catalog, null, () => 1) { HubDeviceId = "hub-1" };
        // Set before the two refreshes below, so they run with the engine in place.
        Mirror.Engine = Engine;
        Sender = new HubReplaySender(Db, Cloud);
        // Each appended operation wakes the sender, so writes head for the cloud soon after they
        // happen.
        Engine.OpAppended += (_, _) => Sender.Kick();
        // Confirmation flushes the whole pending queue and then looks up this op's result by epoch
        // and sequence, so a confirmed write such as the table payment waits for the cloud round
        // trip; the null-forgiving operator assumes the flush produced a result.
        Engine.Confirm = async (op, ct) => { await Sender.SendPendingAsync(ct); return Sender.Result(op.Epoch, op.Seq)!; };
        // Both modules are loaded from the cloud's settings before the server starts taking
        // requests.
        await Mirror.RefreshAsync("tables");
        await Mirror.RefreshAsync("tabs");

        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest("CN=BELBEZA Central, OU=hub-1", key, HashAlgorithmName.SHA256);
        // Starting a day in the past keeps the certificate valid despite small clock differences
        // at creation.
        using var self = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        // Re-imported from a PKCS#12 export so the server holds its own copy with a private key,
        // independent of key and self, which are disposed when this method returns.
        var cert = X509CertificateLoader.LoadPkcs12(self.Export(X509ContentType.Pkcs12, "x"), "x");
        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // Port 0 lets the system pick a free port; Server.Port reports the chosen one, which
        // BaseAddress uses below.
        Server = await HubServer.StartAsync(new HubServerOptions
        {
            BindAddresses = [IPAddress.Loopback], Port = 0, Certificate = cert, DeviceId = "hub-1",
            Epoch = () => 1, NowMs = Now,
        }, new HubDeviceAuthenticator(id => Roster.Device(id), Now), logins, Roster, Engine);
        // The SPKI pin replaces chain validation: the self-signed certificate is accepted only
        // when its public key matches this pin.
        var pin = HubCertificate.SpkiPin(cert);
        Http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, c, _, _) => HubClient.PinMatches(c, pin),
        }) { BaseAddress = new Uri($"https://127.0.0.1:{Server.Port}") };
    }

    /// <summary>
    /// Built once at start-up; the roster test edits the copy held in Cloud.RosterJson rather than
    /// calling this again.
    /// </summary>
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
        /// <summary>
        /// The id is always the harness constant and the secret is whatever SendAsync passed in, so
        /// the "secret" fault changes only the part after the dot.
        /// </summary>
        public string Authorization() => $"Device {DeviceId}.{secret}";
        /// <summary>
        /// DER-encoded ECDSA signature over a SHA-256 hash of the UTF-8 payload.
        /// </summary>
        public string Sign(string payload) => Convert.ToBase64String(
            key.SignData(Encoding.UTF8.GetBytes(payload), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence));
        /// <summary>
        /// Added to the real clock when SendAsync stamps X-Device-Time.
        /// </summary>
        public long ClockOffsetMs { get; set; }
    }

    /// <summary>A request signed as the roster's device, as <c>HubClient</c> signs it.
    /// <paramref name="fault"/> spoils one part: "signature" (signs another target), "clock" (a time
    /// ten minutes off), "secret" (a wrong pairing secret), "replay" (sends the same request twice).</summary>
    public async Task<(HttpStatusCode Status, JsonNode? Body)> SendAsync(string method, string target, JsonNode? body = null,
        string? fault = null)
    {
        // Example: fault "clock" sets ClockOffsetMs to -600000, so the time header reads ten
        // minutes earlier than now.
        var signer = new DeviceSigner(_deviceKey, fault == "secret" ? "other" : Secret) { ClockOffsetMs = fault == "clock" ? -600_000 : 0 };
        // The signed bytes are exactly the bytes sent; an absent body signs and sends an empty
        // array.
        var bytes = body is null ? [] : Encoding.UTF8.GetBytes(body.ToJsonString());
        var time = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + signer.ClockOffsetMs).ToString(System.Globalization.CultureInfo.InvariantCulture);
        // For "signature" only the signed target gains an "x"; the request still goes to target,
        // so the payload the hub rebuilds differs from the signed one.
        var signature = signer.Sign(HubDeviceAuthenticator.SigningPayload(time, method, fault == "signature" ? target + "x" : target, bytes));
        // The first send repeats the same time and signature, and its result is dropped; only the
        // second, identical request is returned, the one the hub must refuse as a replay.
        if (fault == "replay") await SendOnceAsync(method, target, bytes, time, signature, signer.Authorization());
        return await SendOnceAsync(method, target, bytes, time, signature, signer.Authorization());
    }

    private async Task<(HttpStatusCode Status, JsonNode? Body)> SendOnceAsync(string method, string target, byte[] bytes,
        string time, string signature, string authorization)
    {
        using var req = new HttpRequestMessage(new HttpMethod(method), target);
        // POST and PUT always get JSON content, even when it is empty, so a bodiless POST still
        // carries a Content-Type.
        if (bytes.Length > 0 || method is "POST" or "PUT")
        {
            req.Content = new ByteArrayContent(bytes);
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
        // Added without validation so the custom Device scheme goes out exactly as written.
        req.Headers.TryAddWithoutValidation("Authorization", authorization);
        req.Headers.Add("X-Device-Time", time);
        req.Headers.Add("X-Device-Signature", signature);
        // Requests carry an operator only after LoginAsync or a test sets Token; while it is null
        // the hub sees just the device.
        if (Token is not null) req.Headers.Add("X-Operator-Token", Token);
        using var res = await Http.SendAsync(req);
        var text = await res.Content.ReadAsStringAsync();
        // An empty response body comes back as null rather than failing to parse.
        return (res.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
    }

    /// <summary>The body HubClient sends to sign in.</summary>
    public static JsonNode Login(string password) => JsonSerializer.SerializeToNode(new HubLoginInput(Email, password), HubJson.Default.HubLoginInput)!;

    public async Task LoginAsync()
    {
        // Goes through the same signed path as every other call, and the test fails here unless
        // the hub answers 200.
        var (status, body) = await SendAsync("POST", "/hub/login", Login(Password));
        Assert.Equal(HttpStatusCode.OK, status);
        // Kept on the harness, so every later SendAsync, including the ones made through Api(),
        // carries this operator.
        Token = body!["token"]!.GetValue<string>();
    }

    public static string NewId() => Uuid7.New();

    /// <summary>A PC's own local store, in the hub's temporary folder.</summary>
    public LocalDb OpenLocalDb() => LocalDb.Open(Path.Combine(_dir, "pdv.db"), RandomNumberGenerator.GetBytes(32));

    /// <summary>The Core's client of a PC on the store's network: its calls for the hub's modules reach this hub.</summary>
    public BelbezaApi Api() => new(new DeviceIdentity(new SecretStore(_dir))) { LocalRoutes = new HubRoutes(this) };

    /// <summary>What <c>BelbezaApi</c> sends for the local routes, sent to the hub as a device on the store's network does:
    /// the routes <see cref="HubRemoteRoutes"/> gives the hub (which itself needs HubClient's Windows-only store).</summary>
    sealed class HubRoutes(HubHarness hub) : IApiLocalRoutes
    {
        public async Task<LocalApiResponse> TryHandleAsync(string method, string path, string body, CancellationToken ct = default)
        {
            // Paths that ModuleOf assigns to no module get null, hidden from the non-nullable
            // return type by null!.
            if (HubRemoteRoutes.ModuleOf(method, path) is null) return null!;
            // Sent with the harness's device signature and current Token, and the hub's status and
            // JSON are passed back unchanged.
            var (status, json) = await hub.SendAsync(method, path, body is null ? null : JsonNode.Parse(body));
            // A response without a body becomes an empty string.
            return new LocalApiResponse((int)status, json?.ToJsonString() ?? "");
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The client goes first, then the server and the parts behind it; Db is disposed last
        // because the sender, engine and roster use it.
        Http.Dispose();
        await Server.DisposeAsync();
        Sender.Dispose();
        Engine.Dispose();
        Roster.Dispose();
        Db.Dispose();
        _deviceKey.Dispose();
        // An IOException, such as one caused by a file still held open, leaves the folder behind
        // instead of failing the test.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }
}

/// <summary>The hub as the other PCs call it: through the Core's services and the records they send.</summary>
public sealed class HubServerTests
{
    /// <summary>
    /// Each launch gets a fresh request id; a quantity of q units of the product comes to q × 1000
    /// cents.
    /// </summary>
    private static TableLaunchInput Launch(int quantity) => new(HubHarness.NewId(), [new TableLaunchItem(HubHarness.ProductId, quantity)]);

    /// <summary>Opens the cash as the cash page does (<c>CashActionViewModel</c>).</summary>
    private static Task<CashSession> OpenCashAsync(BelbezaApi api, long opening) =>
        api.PostAsync("/cash/sessions", new CashOpenInput(HubHarness.NewId(), opening, null!), BelbezaJson.Default.CashOpenInput, BelbezaJson.Default.CashSession);

    /// <summary>
    /// Returns the session as it stands after the movement.
    /// </summary>
    private static Task<CashSession> MoveCashAsync(BelbezaApi api, string session, string kind, long amount) =>
        api.PostAsync($"/cash/sessions/{session}/movements", new CashMovementInput(HubHarness.NewId(), kind, amount, null!),
            BelbezaJson.Default.CashMovementInput, BelbezaJson.Default.CashSession);

    /// <summary>
    /// Only the "cash" method is counted; the null-forgiving operator assumes Build returns a body
    /// for this input.
    /// </summary>
    private static Task<CashSession> CloseCashAsync(BelbezaApi api, string session, long counted) =>
        api.PostAsync($"/cash/sessions/{session}/close", CashClose.Build(new Dictionary<string, long?> { ["cash"] = counted }, null)!,
            BelbezaJson.Default.CashCloseInput, BelbezaJson.Default.CashSession);

    /// <summary>
    /// Current is null when no session is open, which the closing tests check for.
    /// </summary>
    private static async Task<CashSession?> CurrentCashAsync(BelbezaApi api) =>
        (await api.GetAsync("/cash", BelbezaJson.Default.CashOverview)).Current;

    /// <summary>A walk-in counter sale of two juices paid by pix.</summary>
    private static SaleInput WalkIn() => new(HubHarness.NewId(), null,
        [new SaleItemInput(HubHarness.ProductId, 2, 1000, 0)], [new SalePaymentInput("pix", 2000)]);

    [Fact]
    public async Task Operator_logs_in_and_the_hub_knows_him_by_his_token()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        var (status, me) = await h.SendAsync("GET", "/hub/me");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(HubHarness.Email, me!["user"]!["email"]!.GetValue<string>());
        Assert.Equal(HubHarness.DeviceId, me["device"]!["id"]!.GetValue<string>());

        // With the token cleared, the device signature alone does not let the request through
        // /hub/me.
        h.Token = null;
        Assert.Equal(HttpStatusCode.Unauthorized, (await h.SendAsync("GET", "/hub/me")).Status);
        // The wrong password still comes in a correctly signed request, so the 401 and
        // invalid_login come from the password check.
        var (wrong, error) = await h.SendAsync("POST", "/hub/login", HubHarness.Login("errada"));
        Assert.Equal(HttpStatusCode.Unauthorized, wrong);
        Assert.Equal("invalid_login", error!["error"]!.GetValue<string>());
    }

    [Fact]
    public async Task Table_opens_takes_items_merges_is_paid_and_closes()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        using var api = h.Api();
        var tables = new TableService(api);
        await OpenCashAsync(api, 0);
        var seven = (await tables.OpenAsync(7, 1)).Id;
        await tables.LaunchAsync(seven, Launch(2));
        var eight = (await tables.OpenAsync(8, 1)).Id;
        await tables.LaunchAsync(eight, Launch(1));

        // Table eight takes table seven's items, so 2×1000 + 1×1000 = 3000 is due, and seven is
        // left with the status "merged".
        var table = await tables.MergeAsync(eight, seven);
        Assert.Equal(3000, table.DueCents);
        Assert.Equal("merged", (await tables.GetAsync(seven)).Status);
        var items = table.Groups.SelectMany(g => g.ItemIds!).ToList();
        // A "percent" discount of 1000 over all the merged items takes 3000 down to 2700, so 300
        // comes off, which reads the value as hundredths of a percent.
        Assert.Equal(2700, (await tables.DiscountItemsAsync(eight, new TableItemDiscountInput(items, "percent", 1000))).DueCents);

        // "all" pays the whole account: 2700 is due and 5000 is received in cash.
        var pay = await tables.PayAsync(eight, new TablePayInput(HubHarness.NewId(), "all", [new SalePaymentInput("cash", 2700, 5000)]));
        Assert.Equal("paid", pay.Account.Status);
        // Change is the amount received minus the amount paid: 5000 − 2700 = 2300.
        Assert.Equal(2300, pay.Sale.Payments[0].ChangeCents);

        // Paid in full, the table is closed: it takes nothing more.
        var refused = await Assert.ThrowsAsync<ApiException>(() => tables.LaunchAsync(eight, Launch(1)));
        Assert.Equal("table_locked", refused.Code);
        // Each write went to the cloud as it happened (the payment waits for it).
        Assert.Contains(h.Cloud.Ops, o => o.Path == $"/api/app/tables/accounts/{eight}/pay");
    }

    [Fact]
    public async Task Items_move_and_a_merge_comes_apart_into_new_accounts_without_the_target_key()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        using var api = h.Api();
        var tables = new TableService(api);
        var seven = (await tables.OpenAsync(7, 1)).Id;
        // Takes the first item id of the first group as the item to move.
        var item = (await tables.LaunchAsync(seven, Launch(2))).Groups[0].ItemIds![0];
        // Moves one of its two units into a new account for table 9, which leaves one unit on
        // table seven.
        await tables.MoveItemsToNewAsync(seven, new TableNewAccountInput(TableNumber: 9), [new TableMoveItem(item, 1)]);

        var eight = (await tables.OpenAsync(8, 1)).Id;
        await tables.MergeAsync(eight, seven);
        // No assertion follows, so the test passes as long as the move, the merge and the unmerge
        // all succeed.
        await tables.UnmergeAsync(eight, seven);
    }

    [Fact]
    public async Task Tab_opens_under_its_number_and_takes_items()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        using var api = h.Api();
        var tabs = new TableService(api, "tabs");
        // Goes through the "tabs" module, whose settings here set numbering to "manual"; the test
        // expects the tab to keep number 15.
        var id = (await tabs.OpenTabAsync(false, 1, tabNumber: 15)).Id;
        // One unit at 1000 cents leaves 1000 due.
        Assert.Equal(1000, (await tabs.LaunchAsync(id, Launch(1))).DueCents);
        Assert.Equal(15, Assert.Single((await tabs.LiveAsync()).Accounts).TableNumber);
    }

    /// <summary>The cash, a table's cancel and payment and a walk-in sale, with the bodies the desktop sends
    /// (no ids the hub mints itself, a walk-in sale's <c>"customerId": null</c>), and the cash counted at the end.</summary>
    [Fact]
    public async Task Cash_table_cancel_and_payment_and_a_walk_in_sale_are_taken_and_the_cash_closes_counted()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        using var api = h.Api();
        var tables = new TableService(api);
        using var db = h.OpenLocalDb();
        using var sales = new SalesService(api, db, () => HubHarness.UserId);
        // Expected cash: an opening of 10000 plus a supply of 500 makes 10500 before any sale.
        var cash = await OpenCashAsync(api, 10000);
        await MoveCashAsync(api, cash.Id, "supply", 500);

        var table = (await tables.OpenAsync(7, 1)).Id;
        var item = (await tables.LaunchAsync(table, Launch(2))).Groups[0].ItemIds![0];
        // Two units (2000) with one cancelled leave 1000 due.
        Assert.Equal(1000, (await tables.CancelItemAsync(table, item, 1, "pedido errado")).DueCents);
        // Paid 1000 in cash, so expected cash rises to 11500.
        Assert.Equal("paid", (await tables.PayAsync(table, new TablePayInput(HubHarness.NewId(), "all", [new SalePaymentInput("cash", 1000, 1000)]))).Account.Status);
        // Paid by pix, so expected cash stays at 11500.
        var sold = Assert.IsType<SaleOutcome.Done>(await sales.CreateAsync(WalkIn(), "Suco", 2000));
        Assert.Equal(2000, sold.Sale.TotalCents);

        var closed = await CloseCashAsync(api, cash.Id, 11000);
        // 11000 counted against 11500 expected gives a difference of −500.
        Assert.Equal(("closed", 11500L, -500L), (closed.Status, closed.ExpectedCents, closed.DifferenceCents));
        Assert.Null(await CurrentCashAsync(api));
    }

    [Fact]
    public async Task Roster_cash_session_takes_movements_offline_and_leaves_the_open_list_when_closed()
    {
        await using var h = await HubHarness.StartAsync();
        var roster = JsonNode.Parse(h.Cloud.RosterJson)!;
        var id = HubHarness.NewId();
        // RosterAsync sends the roster again only when its version differs from the one the hub
        // holds, so the version moves from v1 to v2 along with the new session.
        roster["version"] = "v2";
        roster["cashSessions"] = new JsonArray(new JsonObject
        {
            ["id"] = id, ["number"] = 4, ["userId"] = HubHarness.UserId, ["userName"] = "Ana", ["openedAt"] = DateTimeOffset.UtcNow.ToString("O"),
        });
        h.Cloud.RosterJson = roster.ToJsonString();
        // After this refresh the roster holds the session under the harness user, although no cash
        // was opened through the hub.
        await h.Roster.RefreshAsync();
        await h.LoginAsync();
        using var api = h.Api();
        // Everything below runs with the cloud unreachable, so the hub alone handles the movements
        // and the close.
        h.Cloud.Offline = true;
        // Two supplies of 1000 and 500 add up to the 1500 counted at the close.
        foreach (var amount in new[] { 1000, 500 }) await MoveCashAsync(api, id, "supply", amount);

        Assert.Equal("closed", (await CloseCashAsync(api, id, 1500)).Status);
        Assert.Null(await CurrentCashAsync(api));
    }

    [Fact]
    public async Task Direct_sale_while_offline_is_kept_and_reaches_the_cloud_later()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        using var api = h.Api();
        using var db = h.OpenLocalDb();
        using var sales = new SalesService(api, db, () => HubHarness.UserId);
        await OpenCashAsync(api, 0);
        // Flushes the cash opening now, so the pending count below covers only the sale.
        await h.Sender.SendPendingAsync();
        h.Cloud.Offline = true;
        var sold = Assert.IsType<SaleOutcome.Done>(await sales.CreateAsync(WalkIn(), "Suco", 2000));
        Assert.Equal(2000, sold.Sale.TotalCents);
        // The offline sale is the one operation waiting.
        Assert.Equal(1, h.Engine.PendingOps());

        h.Cloud.Offline = false;
        // Once the cloud is back, the flush replays the sale and the pending count drops to zero.
        await h.Sender.SendPendingAsync();
        Assert.Equal(0, h.Engine.PendingOps());
        Assert.Contains(h.Cloud.Ops, o => o.Path == "/api/app/sales");
    }

    [Fact]
    public async Task Snapshot_from_the_cloud_keeps_what_the_hub_wrote_offline()
    {
        await using var h = await HubHarness.StartAsync();
        await h.LoginAsync();
        using var api = h.Api();
        var tables = new TableService(api);
        h.Cloud.Offline = true;
        // The account and its launch are written while offline, so the cloud receives no op for
        // either.
        var id = (await tables.OpenAsync(5, 1)).Id;
        await tables.LaunchAsync(id, Launch(1));

        h.Cloud.Offline = false;
        // The cloud's snapshot holds none of those offline writes, yet the test expects the
        // refresh to report true and the account to keep its 1000 due.
        Assert.True(await h.Mirror.RefreshAsync("tables"));
        Assert.Equal(1000, (await tables.GetAsync(id)).DueCents);
    }

    [Theory]
    [InlineData("signature", "invalid_signature")]
    [InlineData("clock", "device_clock")]
    [InlineData("secret", "invalid_device_secret")]
    [InlineData("replay", "replayed_request")]
    public async Task Device_requests_are_refused_unless_signed_in_time_by_a_roster_device(string fault, string error)
    {
        await using var h = await HubHarness.StartAsync();
        // There is no login here; the expected error codes show that each refusal comes from the
        // device check.
        var (status, body) = await h.SendAsync("GET", "/hub/me", fault: fault);
        Assert.Equal(HttpStatusCode.Unauthorized, status);
        Assert.Equal(error, body!["error"]!.GetValue<string>());
        // Only the clock refusal is expected to include the hub's serverTime.
        Assert.Equal(fault == "clock", body["serverTime"] is not null);
    }
}
