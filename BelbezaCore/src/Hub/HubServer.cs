using System.Collections.Concurrent;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Belbeza.Core.Api;

namespace Belbeza.Core.Hub;

/// <summary>The loja's PC serving the hub: the devices on the network talk to
/// it, and it decides. TLS is mandatory — the cashiers' credentials have to
/// travel protected, and the certificate is what lets a tablet tell the hub
/// from a machine it does not know. Bound only to the shop's LAN addresses, so
/// nothing off the network can reach it, and even those are checked again per
/// request. <c>:0</c> asks the system for a port and <see cref="Port"/> reports
/// the one it got.</summary>
public sealed class HubServerOptions
{
    public required IReadOnlyList<IPAddress> BindAddresses { get; init; }
    public int Port { get; init; } = HubConstants.DefaultPort;
    public required X509Certificate2 Certificate { get; init; }
    public required string DeviceId { get; init; }
    public required Func<long> Epoch { get; init; }
    public required Func<long> NowMs { get; init; }
    /// <summary>Where the hub remembers which devices have touched it, so the
    /// reasons why one cannot are actually true. <c>null</c> disables it — the
    /// binaries are always wired to one; the tests that do not ask have none.</summary>
    public HubPeerTracker? Peers { get; init; }
    public int LoginsPerMinute { get; init; } = 10;
}

/// <summary>
/// The loja's PC serving the hub: the devices reach it over the LAN and <em>it</em>
/// decides. Today it serves the roster the office has assigned — the
/// file a device needs before its first sale, because without it nobody's sale
/// could commit. TLS 1.2/1.3 is mandatory: the credential has to travel
/// protected, and the pinned certificate is how a device tells the hub from a
/// machine it doesn't know. Bind is the loja LAN allowlist, and even then
/// every request is re-checked.
///
/// <para>The routes are named for where the authority is going, not where it is
/// today. Each one that exists now is genuine — answered from the shkua the
/// operator wrote, which is as much authority as this machine has; the ones
/// that will exist are not stubs that say OK.</para>
/// </summary>
public sealed class HubServer : IAsyncDisposable
{
    private const int MaxBody = 64 * 1024;
    private const int MaxLoginBody = 1024; // two short strings; nothing honest is near this
    private readonly WebApplication _app;

    private HubServer(WebApplication app, IReadOnlyList<Uri> addresses)
    {
        _app = app;
        Addresses = addresses;
    }

    /// <summary>The addresses Kestrel actually bound, in loopback form. Kestrel
    /// binds what it can rather than refusing to start: an address that is no
    /// longer on the machine is dropped rather than fatal, and the hub comes up
    /// on whatever remains, which is why Start looks at this instead of
    /// trusting what was asked for.</summary>
    public IReadOnlyList<Uri> Addresses { get; }

    /// <summary>The port the hub is listening on — the one Kestrel bound, which
    /// is the one it was given unless it was asked for an ephemeral port.</summary>
    public int Port => Addresses.Count > 0 ? Addresses[0].Port : 0;

    public static Task<HubServer> StartAsync(
        HubServerOptions options, HubDeviceAuthenticator devices,
        HubLoginService logins, HubRosterStore roster, CancellationToken ct = default) =>
        StartAsync(options, devices, logins, roster, tables: null, ct);

    /// <summary>
    /// Rejects an empty bind list up front: Kestrel given no Listen calls would fall back to its
    /// own default address instead of the shop's LAN.
    /// </summary>
    public static async Task<HubServer> StartAsync(
        HubServerOptions options, HubDeviceAuthenticator devices,
        HubLoginService logins, HubRosterStore roster, HubTablesEngine? tables, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(options);
        if (options.BindAddresses.Count == 0) throw new InvalidOperationException("Nenhum endereço da rede da loja para escutar.");

        // The empty builder brings no configuration, logging or hosting defaults, so every service
        // and limit the hub relies on is added explicitly below.
        var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions
        {
            ApplicationName = "Belbeza.Hub",
            ContentRootPath = AppContext.BaseDirectory,
        });
        // This process is a headless app in a window somebody might close. Never
        // write to a console nobody asked for — and never throw over a dead one:
        // console logging that dies mid-request is what killed the hub with the
        // operator standing at a closed window.
        builder.Logging.ClearProviders();

        builder.Services.AddRoutingCore();
        builder.WebHost.UseKestrelCore().UseKestrelHttpsConfiguration().ConfigureKestrel(k =>
        {
            k.AddServerHeader = false;
            // The global cap matches MaxBody; per-route reads enforce tighter limits of their own
            // on top of it.
            k.Limits.MaxRequestBodySize = MaxBody;
            k.Limits.MaxRequestHeadersTotalSize = 16 * 1024;
            k.Limits.MaxConcurrentConnections = 256;
            k.Limits.RequestHeadersTimeout = TimeSpan.FromSeconds(15);
            k.Limits.KeepAliveTimeout = TimeSpan.FromMinutes(2);
            // Every bind address shares one port and one certificate, so with Port 0 each address
            // may still be handed a different ephemeral port.
            foreach (var address in options.BindAddresses)
                k.Listen(address, options.Port, l =>
                {
                    l.Protocols = HttpProtocols.Http1AndHttp2;
                    l.UseHttps(h =>
                    {
                        h.ServerCertificate = options.Certificate;
                        // Only TLS 1.2 and 1.3 are accepted; a client offering nothing newer fails
                        // the handshake before any route runs.
                        h.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
                    });
                });
        });

        var app = builder.Build();
        var ep = new Endpoints(options, devices, logins, roster, tables);
        // Registered before the route maps, so the peer check runs ahead of every endpoint, ping
        // included.
        app.Use(Endpoints.Guard);
        // The handlers that take the HttpContext go in as Delegate: as a RequestDelegate their
        // IResult would never be written.
        app.MapGet("/hub/ping", ep.Ping);
        app.MapPost("/hub/login", (Delegate)ep.Login);
        app.MapPost("/hub/logout", (Delegate)ep.Logout);
        app.MapGet("/hub/me", (Delegate)ep.Me);
        app.MapGet("/hub/oplog/rejected", (Delegate)ep.Rejected);
        // Every device route here is /api/app/…. The name is kept
        // because the device already has a client that says it; only
        // the two kitchen pushes are named /api/device/….
        app.Map("/api/app/{**rest}", (Delegate)ep.Tables);
        app.MapPost("/api/device/printers", (Delegate)ep.Device);
        app.MapPost("/api/device/kitchen/{**rest}", (Delegate)ep.Device);

        // The bound addresses are only known after StartAsync, so they are read here rather than
        // taken from the options.
        await app.StartAsync(ct).ConfigureAwait(false);
        var addresses = app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
            .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>()?
            .Addresses.Select(a => new Uri(a.Replace("[::]", "localhost", StringComparison.Ordinal)))
            .ToList() ?? [];
        return new HubServer(app, addresses);
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            // Stop is given three seconds for in-flight requests; DisposeAsync runs in finally
            // even when the stop times out or throws.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            await _app.StopAsync(cts.Token).ConfigureAwait(false);
        }
        finally
        {
            await _app.DisposeAsync().ConfigureAwait(false);
        }
    }

    private sealed class Endpoints
    {
        private HubServerOptions                                 opts;
        private HubDeviceAuthenticator                           devices;
        private HubLoginService                                  logins;
        private HubRosterStore                                   roster;
        private HubTablesEngine?                                 tables;
        /// <summary>
        /// Keyed by peer IP; each value holds the minute index and the login count within that
        /// minute.
        /// </summary>
        private readonly ConcurrentDictionary<string, (long Window, int N)> _loginHits = new();

        public Endpoints(
            HubServerOptions options, HubDeviceAuthenticator devices,
            HubLoginService logins, HubRosterStore roster, HubTablesEngine? tables)
        {
            opts    = options;
            this.devices = devices;
            this.logins  = logins;
            this.roster  = roster;
            this.tables  = tables;
        }

        /// <summary>LAN-only, re-checked per connection: bind decides where the
        /// process listens, this decides who it answers. A peer outside the
        /// set is dropped without a response.</summary>
        public static async Task Guard(HttpContext ctx, Func<Task> next)
        {
            if (!LanAddresses.IsAllowedPeer(ctx.Connection.RemoteIpAddress))
            {
                // Abort closes the connection with no response written, so an outside peer learns
                // nothing about what answers here.
                ctx.Abort();
                return;
            }
            // Set before next() so it covers every response, including error results from the
            // endpoints.
            ctx.Response.Headers.CacheControl = "no-store";
            await next().ConfigureAwait(false);
        }

        /// <summary>Reachability and who answers. No credential — a device
        /// needs this before it has one, that is how it finds out where to send
        /// it.</summary>
        public IResult Ping() => Results.Json(
            new HubPing(opts.DeviceId, opts.Epoch(), opts.NowMs(), Features()),
            HubJson.Default.HubPing);

        /// <summary>What this hub will answer. A device in an older or newer
        /// release can read it, so it never writes to a part the hub would refuse —
        /// it takes the daemon's own word for it instead of waiting for a 404. A
        /// module appears once the daemon serves it <em>and</em> this shop's roster
        /// pays for it; comandeira is offered alongside tabs when the roster pays
        /// for both.</summary>
        private List<string> Features()
        {
            // With no tables engine only the basic routes exist, so nothing is advertised.
            if (tables is null) return [];
            var features = HubTablesEngine.Modules
                .Where(m => tables.IsLoaded(m) && HubTablesEngine.Serves(m, roster.Current)).ToList();
            // Comandeira is listed only when tabs is already listed, so it never appears without
            // its base module.
            if (features.Contains("tabs") && HubTablesEngine.Serves("comandeira", roster.Current))
                features.Add("comandeira");
            if (HubTablesEngine.Serves("cash", roster.Current)) features.Add("cash");
            if (HubTablesEngine.Serves("sales", roster.Current)) features.Add("sales");
            if (tables.KitchenLoaded && roster.Current?.Company.Modules.Contains("kitchen", StringComparer.Ordinal) == true)
                features.Add("kitchen");
            return features;
        }

        public async Task<IResult> Device(HttpContext ctx)
        {
            // Authentication runs before the path is checked, so an unsigned request cannot probe
            // which device routes exist.
            var (auth, body, denied) = await AuthenticateAsync(ctx, MaxBody).ConfigureAwait(false);
            if (denied is not null) return denied;
            var raw = RawTarget(ctx);
            if (tables is null || !HubTablesEngine.HandlesDevice(raw)) return Error(404, "not_found");
            // A served module follows the same roster flags as one served over
            // /api/app: switched off, it is not offered to anyone, and that is
            // as true for a device pushing bonus for a waiter it no longer
            // hosts as for a cashier asking for its tables. A device with no
            // list yet has exactly what every version before had.
            var module = HubTablesEngine.DeviceModuleOf(raw);
            if (module is not null && !DeviceModules.Allows(auth.Device.Modules, module))
                return Error(403, "module_disabled_on_device");
            // Only the device the office chose to drive the kitchen screens
            // reports them: two sellers pushing would mean two tablets
            // believing two different readings of what is ready.
            var reports = roster.Device(auth.Device.Id)?.Hub ?? false;
            var result = await tables.HandleDeviceAsync(auth.Device.Id, reports, ctx.Request.Method, raw, body, ctx.RequestAborted).ConfigureAwait(false);
            return Results.Text(result.Json, "application/json; charset=utf-8", Encoding.UTF8, result.Status);
        }

        public async Task<IResult> Login(HttpContext ctx)
        {
            // The rate limit is checked before the body is read or the signature verified, so a
            // flood costs a counter bump rather than crypto work.
            if (!Allow(ctx)) return Error(429, "rate_limited");
            var (auth, body, denied) = await AuthenticateAsync(ctx, MaxLoginBody).ConfigureAwait(false);
            if (denied is not null) return denied;
            if (!TryParseLogin(body, out var input)) return Error(400, "invalid_body");
            var outcome = logins.Login(auth.Device.Id, input.Email, input.Password);
            return outcome.Error switch
            {
                null => Results.Json(LoginResult(outcome.Token!, outcome.Member!, auth.Device), HubJson.Default.HubLoginResult),
                "invalid_body" => Error(400, "invalid_body"),
                "login_locked" => Results.Json(new HubError("login_locked", null, outcome.Until), HubJson.Default.HubError, statusCode: 429),
                "no_roster" => Error(503, "hub_not_ready"),
                _ => Error(401, "invalid_login"),
            };
        }

        public async Task<IResult> Logout(HttpContext ctx)
        {
            // Logout carries no meaningful body; anything over 64 bytes is refused as too large.
            var (auth, _, denied) = await AuthenticateAsync(ctx, 64).ConfigureAwait(false);
            if (denied is not null) return denied;
            // No token, nothing to revoke: logging out twice is the same as once.
            logins.Logout(auth.Device.Id, OperatorToken(ctx));
            return Results.Json(new Api.OkResult(true), Api.BelbezaJson.Default.OkResult);
        }

        public async Task<IResult> Me(HttpContext ctx)
        {
            // A max of 0 means any GET that carries a body gets 413.
            var (auth, _, denied) = await AuthenticateAsync(ctx, 0).ConfigureAwait(false);
            if (denied is not null) return denied;
            var session = logins.Session(auth.Device.Id, OperatorToken(ctx));
            if (session is null) return Error(401, "operator_required");
            var member = session.Member;
            return Results.Json(
                new HubMe(User(member), member.Role, Company(), member.Access ?? Empty, member.Policies ?? EmptyPolicies, DeviceInfo(auth.Device)),
                HubJson.Default.HubMe);
        }

        /// <summary>Who this device reaches. A restricted role is
        /// cut down to what it was given: a table it was not assigned is
        /// another answer, so that the tablet has no picture of it either
        /// — a hub that filled a table held by someone else into the
        /// tablet's own copy under an admin's name ready to be charged would
        /// be a leak, not a convenience.</summary>
        public async Task<IResult> Tables(HttpContext ctx)
        {
            var (auth, body, denied) = await AuthenticateAsync(ctx, MaxBody).ConfigureAwait(false);
            if (denied is not null) return denied;
            var raw = RawTarget(ctx);
            var module = HubTablesEngine.ModuleOf(raw);
            // Unknown paths are the daemon's answer (404 not_found), not a
            // blanket 501 — a tab id on a route that does not exist is not "not
            // implemented", it is not found.
            if (module is null) return Error(404, "not_found");
            // A module this device never switched on is not in its world.
            // Against a hub it offers, that line is never reached, because the
            // hub offers nothing that module reaches.
            if (!DeviceModules.Allows(auth.Device.Modules, HubTablesEngine.AccessModuleOf(module, ctx.Request.Method)))
                return Error(403, "module_disabled_on_device");
            // Checked after the device gate so a device that lacks the module gets 403 whether or
            // not the engine is present.
            if (tables is null) return Error(404, "not_found");
            // 503 here means the route exists but this shop's roster does not pay for it.
            if (!HubTablesEngine.Serves(module, roster.Current)) return Error(503, "not_served_by_hub");
            // The engine answers for whoever holds the token, and the
            // office's roster is what holds it now — so the grade is re-read
            // here, per request, on every route the route names.
            var session = logins.Session(auth.Device.Id, OperatorToken(ctx));
            if (session is null) return Error(401, "operator_required");
            var result = await tables.HandleAsync(
                new HubTablesRequest(new HubActor(session.Member, auth.Device.Id), ctx.Request.Method, raw, body),
                ctx.RequestAborted).ConfigureAwait(false);
            return Results.Text(result.Json, "application/json; charset=utf-8", Encoding.UTF8, result.Status);
        }

        /// <summary>Operator-gated: what the shop did not believe itself about.
        /// The tablet never sees why; the admin's business screen does,
        /// and it can only be asked by somebody who writes sales.</summary>
        public async Task<IResult> Rejected(HttpContext ctx)
        {
            var (auth, _, denied) = await AuthenticateAsync(ctx, 0).ConfigureAwait(false);
            if (denied is not null) return denied;
            var session = logins.Session(auth.Device.Id, OperatorToken(ctx));
            if (session is null) return Error(401, "operator_required");
            // This is the audit surface of the same authority sales and
            // expenses gate on: whoever may open the business screen reads it.
            if (session.Member.Level("tables") < 3 && session.Member.Level("tabs") < 3)
                return Error(403, "forbidden");
            return Results.Json(
                (tables?.RejectedOps() ?? []).Select(o => new HubRejectedOp(
                    o.Epoch, o.Seq, o.OpId, HubTablesEngine.Iso(DateTimeOffset.FromUnixTimeMilliseconds(o.At)),
                    o.UserId, o.Method, o.Path, o.Code, o.Response)).ToList(),
                HubReplayJson.Default.ListHubRejectedOp);
        }

        private HubLoginResult LoginResult(string token, HubRosterMember member, HubRosterDevice device) =>
            new(token, User(member), member.Role, Company(), member.Access ?? Empty,
                member.Policies ?? EmptyPolicies, DeviceInfo(device));

        private static HubMeDevice? DeviceInfo(HubRosterDevice? d) =>
            d is null ? null : new HubMeDevice(d.Id, d.Name, d.Modules);

        private static HubUser User(HubRosterMember m) => new(m.UserId, m.Name, m.Email, m.Login);

        private HubCompanyInfo Company()
        {
            var c = roster.Current.Company;
            return new HubCompanyInfo(c.Id, c.Name, c.TradeName, c.Modules);
        }

        /// <summary>Signature + roster membership. Failed attempts are not
        /// remembered: an unsigned flood could otherwise be turned into the
        /// revocation of a known device by spending its window on nonces no
        /// real request will ever carry. Duplicates of what was <em>accepted</em>
        /// are the ones that get remembered.</summary>
        private async Task<(HubDeviceAuth Auth, byte[] Body, IResult? Denied)> AuthenticateAsync(
            HttpContext ctx, int maxBody)
        {
            var body = await ReadBodyAsync(ctx, maxBody).ConfigureAwait(false);
            // A null Auth is returned with every denial, so callers must check Denied before
            // touching Auth.
            if (body is null) return (null!, [], Error(413, "body_too_large"));
            // The roster is checked before signature verification, so no device is authenticated
            // against an empty roster.
            if (roster.Current is null) return (null!, body, Error(503, "hub_not_ready"));
            var headers = ctx.Request.Headers;
            // The raw target, not the decoded path, is what the signature covers, so re-encoding
            // by the server cannot break verification.
            var target = RawTarget(ctx);
            var result = devices.Authenticate(new HubDeviceRequest(
                Authorization: headers.Authorization.FirstOrDefault(),
                Time: headers["X-Device-Time"].FirstOrDefault(),
                Signature: headers["X-Device-Signature"].FirstOrDefault(),
                Method: ctx.Request.Method,
                RawTarget: target,
                Body: body), "pos");
            if (result.Ok)
            {
                // Remember it now that it has earned it: a device is not worth
                // a red lamp once it has proven who it is.
                var ip = ctx.Connection.RemoteIpAddress;
                // An IPv4 peer reaching a dual-stack socket arrives as ::ffff:a.b.c.d; it is
                // mapped back so the same device is recorded under one address form.
                opts.Peers?.Seen(result.Device!.Id, ip?.IsIPv4MappedToIPv6 == true ? ip.MapToIPv4().ToString() : ip?.ToString(), opts.NowMs());
                return (result, body, null);
            }
            // Only a device_clock error carries the hub's current time, letting the device measure
            // its skew from it.
            var error = new HubError(result.Error!, result.Error == "device_clock" ? opts.NowMs() : null);
            return (result, body, Results.Json(error, HubJson.Default.HubError, statusCode: result.Status));
        }

        private static async Task<byte[]?> ReadBodyAsync(HttpContext ctx, int max)
        {
            // A declared length over the limit is refused without reading; the loop below still
            // guards chunked or undeclared bodies.
            if (ctx.Request.ContentLength is long declared && declared > max) return null;
            using var ms = new MemoryStream();
            var buffer = new byte[4096];
            int n;
            while ((n = await ctx.Request.Body.ReadAsync(buffer, ctx.RequestAborted).ConfigureAwait(false)) > 0)
            {
                // Checked before writing, so the buffer never grows past max; a body of exactly
                // max bytes is accepted.
                if (ms.Length + n > max) return null;
                ms.Write(buffer, 0, n);
            }
            return ms.ToArray();
        }

        private static bool TryParseLogin(byte[] body, out HubLoginInput input)
        {
            input = null!;
            try
            {
                using var doc = JsonDocument.Parse(body);
                if (doc.RootElement.ValueKind is not JsonValueKind.Object) return false;
                string? email = null, password = null;
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    // Any non-string value, unknown field or missing field rejects the whole body;
                    // a duplicated key keeps its last value.
                    if (p.Value.ValueKind is not JsonValueKind.String) return false;
                    switch (p.Name)
                    {
                        case "email": email = p.Value.GetString(); break;
                        case "password": password = p.Value.GetString(); break;
                        default: return false;
                    }
                }
                if (email is null || password is null) return false;
                input = new HubLoginInput(email, password);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private bool Allow(HttpContext ctx)
        {
            // Peers without an address all share the "?" bucket and its limit.
            var key = ctx.Connection.RemoteIpAddress?.ToString() ?? "?";
            // Minute windows are fixed, not sliding: with a limit of 10, ten attempts at 12:00:59
            // and ten more at 12:01:00 all pass.
            var window = opts.NowMs() / 60_000L;
            var hit = _loginHits.AddOrUpdate(key, (window, 1), (_, old) =>
                old.Window == window ? (window, old.N + 1) : (window, 1));
            // Pruning only starts past 4096 keys and removes entries from earlier minutes; the
            // current minute's keys are always kept.
            if (_loginHits.Count > 4096)
                foreach (var (k, v) in _loginHits) if (v.Window != window) _loginHits.TryRemove(k, out _);
            // Rejected attempts still increment the count, so retrying inside a window keeps it
            // refused.
            return hit.N <= opts.LoginsPerMinute;
        }

        private static string RawTarget(HttpContext ctx) =>
            ctx.Features.Get<IHttpRequestFeature>()?.RawTarget ??
            (ctx.Request.Path + ctx.Request.QueryString).ToString();

        private static IResult Error(int status, string error) =>
            Results.Json(new HubError(error), HubJson.Default.HubError, statusCode: status);

        private static string? OperatorToken(HttpContext ctx) => ctx.Request.Headers["X-Operator-Token"].FirstOrDefault();

        private static readonly IReadOnlyDictionary<string, ModuleAccess> Empty =
            new Dictionary<string, ModuleAccess>();

        private static readonly IReadOnlyDictionary<string, int> EmptyPolicies =
            new Dictionary<string, int>();
    }
}
