/*
 * Wraps one HttpClient that talks to the cloud API. Requests built by SignedCoreAsync carry a
 * device HMAC over time, method, path and body hash, plus the operator token when one is held. The
 * public generic verbs go through RouteAsync, which tries LocalRoutes first, then the signed cloud
 * call, then OfflineRoutes only when that call failed as offline. SendAsync turns transport
 * failures into offline or tls ApiExceptions and error replies into coded ApiExceptions via
 * ErrorFrom, and raises the access, operator and module events along the way. A device_clock
 * rejection stores the server clock offset on the identity and retries once.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Belbeza.Core.Sales;
using Belbeza.Core.Security;

namespace Belbeza.Core.Api;

/// <summary>HttpClient for the BELBEZA cloud API: device HMAC headers plus operator
/// token. Failures surface as readable <see cref="ApiException"/> messages;
/// transport failures are distinct so pages can fall back to offline data.</summary>
public sealed partial class BelbezaApi : IDisposable
{
    /// <summary>
    /// Error code for local-route failures that are not already ApiExceptions; LocalAsync reports
    /// them with status 503.
    /// </summary>
    public const string LocalErrorCode = "hub_internal";

    /// <summary>
    /// Source of the signing key, pairing data, operator token and clock offset read by each signed
    /// request; login, logout and the clock retry write back to it.
    /// </summary>
    private readonly DeviceIdentity _identity;
    /// <summary>
    /// Shared by every call and disposed only in Dispose.
    /// </summary>
    private readonly HttpClient _http;

    public BelbezaApi(DeviceIdentity identity, HttpMessageHandler? handler = null,
        Uri? baseAddress = null)
    {
        _identity = identity;
        // Without a handler, a SocketsHttpHandler is built that decompresses gzip and deflate,
        // stops connecting after 10 seconds and recycles pooled connections after 5 minutes, or
        // after 2 minutes idle.
        _http = new HttpClient(handler ?? new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            ConnectTimeout = TimeSpan.FromSeconds(10),
            PooledConnectionLifetime = TimeSpan.FromMinutes(5),
            PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2)
        })
        {
            // Relative paths such as /api/device/pair resolve against this base. When the
            // 30-second Timeout expires, HttpClient throws a TaskCanceledException that SendAsync
            // reports as offline.
            BaseAddress = baseAddress ?? AppInfo.ApiBase,
            Timeout = TimeSpan.FromSeconds(30)
        };
        _http.DefaultRequestHeaders.UserAgent.Add(
            new ProductInfoHeaderValue("BELBEZA-Windows", AppInfo.Version));
    }

    /// <summary>
    /// Raised by ErrorFrom for any error coded operator_required, whether it came from the cloud or
    /// from a local route.
    /// </summary>
    public event EventHandler? OperatorLost;
    /// <summary>
    /// Raised with the first non-empty x-belbeza-access header value of any cloud reply, success or
    /// error.
    /// </summary>
    public event EventHandler<string>? AccessSeen;
    /// <summary>A call failed because this device was switched off for the
    /// module (module_disabled_on_device).</summary>
    public event EventHandler? ModuleDisabledOnDevice;

    /// <summary>A response to a /api/device/ route carried X-Belbeza-Access.</summary>
    public event EventHandler<string>? DeviceAccessSeen;

    // ---------------------------------------------------------------------
    // Auth
    // ---------------------------------------------------------------------

    public async Task<PairResult> PairAsync(string code, string name,
        CancellationToken ct = default)
    {
        // Each pairing attempt asks the identity for a fresh signing key and sends the returned
        // value as the public key.
        var publicKey = _identity.CreateSigningKey();
        var request = new PairRequest(code, name, publicKey,
            Array.Empty<string>(), MachineModel(),
            Environment.OSVersion.Version.ToString(3), AppInfo.Version);
        using var req = new HttpRequestMessage(HttpMethod.Post, "/api/device/pair")
        {
            Content = JsonContent(request, BelbezaJson.Default.PairRequest)
        };
        // Unsigned: it goes straight to SendAsync, so there are no device headers and no clock
        // retry; errors still arrive as ApiException.
        var text = await SendAsync(req, ReadText, false, ct).ConfigureAwait(false);
        var result = Deserialize(text, BelbezaJson.Default.PairResult);
        // Saved only after the reply has parsed; a failed or unreadable reply throws before this
        // line.
        _identity.SavePairing(result.DeviceId, result.Secret, result.CompanyName, result.UserEmail);
        return result;
    }

    public async Task<OperatorLoginResult> OperatorLoginAsync(string email, string password,
        CancellationToken ct = default)
    {
        // The old token is dropped first, so the login request carries no X-Operator-Token and a
        // failed login leaves no operator behind.
        _identity.ClearOperator();
        var normalized = email.Trim().ToLowerInvariant();
        var text = await SignedAsync(HttpMethod.Post, "/api/device/login",
            Serialize(new OperatorLoginInput(normalized, password), BelbezaJson.Default.OperatorLoginInput),
            ct).ConfigureAwait(false);
        var result = Deserialize(text, BelbezaJson.Default.OperatorLoginResult);
        // Later signed requests send this token as X-Operator-Token.
        _identity.SaveOperator(normalized, result.Token);
        return result;
    }

    public async Task OperatorLogoutAsync(CancellationToken ct = default)
    {
        try
        {
            // The cloud is called only when a token is held; any ApiException, offline included,
            // is swallowed, and the local token is cleared either way.
            if (_identity.OperatorToken != null)
                await SignedAsync(HttpMethod.Post, "/api/device/logout", null, ct).ConfigureAwait(false);
        }
        catch (ApiException) { }
        finally { _identity.ClearOperator(); }
    }

    /// <summary>Tells the cloud this unit is going away now.</summary>
    public Task DeviceDisconnectAsync(CancellationToken ct = default) =>
        SignedAsync(HttpMethod.Post, "/api/device/disconnect", null, ct);

    // ---------------------------------------------------------------------
    // Generic verbs
    // ---------------------------------------------------------------------

    public IApiLocalRoutes? LocalRoutes { get; set; }
    /// <summary>
    /// Used by RouteAsync only after the cloud call throws an ApiException whose Offline flag is
    /// set.
    /// </summary>
    public IApiLocalRoutes? OfflineRoutes { get; set; }

    /// <summary>
    /// Paths are relative to /api/app, so "/x" + Query(...) becomes /api/app/x?...; local and
    /// offline routes apply through RouteAsync.
    /// </summary>
    public async Task<T> GetAsync<T>(string path, JsonTypeInfo<T> output,
        CancellationToken ct = default) =>
        Deserialize(await RouteAsync(HttpMethod.Get, "/api/app" + path, null, ct).ConfigureAwait(false), output);

    /// <summary>A device-signed call to a full path, always sent to the cloud.</summary>
    public Task<string?> RemoteAsync(HttpMethod method, string fullPath, string? body,
        CancellationToken ct = default) =>
        SignedAsync(method, fullPath, body, ct, retry: true);

    /// <summary>Runs a call against local routes. Unexpected failures become a
    /// 503 <see cref="ApiException"/> with <see cref="LocalErrorCode"/>.</summary>
    private static async Task<LocalApiResponse?> LocalAsync(IApiLocalRoutes local,
        HttpMethod method, string fullPath, string? body, CancellationToken ct)
    {
        // A null result means the local routes do not handle this path.
        try { return await local.TryHandleAsync(method.Method, fullPath, body, ct).ConfigureAwait(false); }
        catch (ApiException) { throw; }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch (Exception e) when (e is not OutOfMemoryException and not StackOverflowException)
        {
            // Status 503 lets the caller read the failure like a server error, not as offline, so
            // RouteAsync does not fall back to offline routes.
            throw new ApiException(LocalErrorCode,
                "O computador da loja não conseguiu fazer isso agora. Tente de novo.", 503);
        }
    }

    /// <summary>Sends an /api/app call: local routes first (a null answer means "not mine"), then
    /// the signed cloud call, then the offline routes when the cloud cannot be reached.</summary>
    private async Task<string> RouteAsync(HttpMethod method, string fullPath, string? body,
        CancellationToken ct)
    {
        // A non-null local answer is final, even with an error status, and the cloud is not
        // called.
        if (LocalRoutes is { } local
            && await LocalAsync(local, method, fullPath, body, ct).ConfigureAwait(false) is { } answer)
            return LocalText(answer);
        // Uses the default retry, so one clock mismatch is corrected silently.
        try { return await SignedAsync(method, fullPath, body, ct).ConfigureAwait(false); }
        catch (ApiException e) when (e.Offline && OfflineRoutes is { } offline)
        {
            // Offline routes may also decline with null; then the original offline error is
            // rethrown.
            if (await LocalAsync(offline, method, fullPath, body, ct).ConfigureAwait(false) is { } served)
                return LocalText(served);
            throw;
        }
    }

    /// <summary>A local answer read like a server one: 2xx gives the body, anything else its error.</summary>
    private string LocalText(LocalApiResponse res) =>
        res.Status is >= 200 and < 300 ? res.Body : throw ErrorFrom(res.Status, res.Body);

    /// <summary>
    /// POST, PATCH and PUT serialize the body with the given type info and share CallAsync, so they
    /// are routed the same way GetAsync is.
    /// </summary>
    public Task<T> PostAsync<TBody, T>(string path, TBody body, JsonTypeInfo<TBody> input,
        JsonTypeInfo<T> output, CancellationToken ct = default) =>
        CallAsync(HttpMethod.Post, path, Serialize(body, input), output, ct);

    public Task<T> PatchAsync<TBody, T>(string path, TBody body, JsonTypeInfo<TBody> input,
        JsonTypeInfo<T> output, CancellationToken ct = default) =>
        CallAsync(HttpMethod.Patch, path, Serialize(body, input), output, ct);

    public Task<T> PutAsync<TBody, T>(string path, TBody body, JsonTypeInfo<TBody> input,
        JsonTypeInfo<T> output, CancellationToken ct = default) =>
        CallAsync(HttpMethod.Put, path, Serialize(body, input), output, ct);

    /// <summary>
    /// Sends no body; SignedCoreAsync still signs the hash of an empty byte array.
    /// </summary>
    public Task<T> DeleteAsync<T>(string path, JsonTypeInfo<T> output, CancellationToken ct = default) =>
        CallAsync(HttpMethod.Delete, path, null, output, ct);

    /// <summary>
    /// Bytes come straight from the signed cloud call on the thread pool, bypassing local and
    /// offline routes.
    /// </summary>
    public Task<byte[]> GetBytesAsync(string path, CancellationToken ct = default) =>
        Task.Run(() => SignedCoreAsync(HttpMethod.Get, "/api/app" + path, null, true, ReadBytes, ct), ct);

    /// <summary>Device-signed call that keeps status and ETag. With
    /// If-None-Match, a 304 comes back with a null body. Runs on the thread
    /// pool instead of the caller's context.</summary>
    public Task<DeviceResponse> DeviceCallAsync(HttpMethod method, string path, string? body,
        string? ifNoneMatch = null, CancellationToken ct = default) =>
        Task.Run(() => SignedCoreAsync(method, path, body, true, ReadDevice, ct, ifNoneMatch), ct);

    /// <summary>
    /// For a 304 the body is not read, so Body is null, while ETag carries whatever tag the server
    /// sent.
    /// </summary>
    private static async Task<DeviceResponse> ReadDevice(HttpResponseMessage res, CancellationToken ct)
    {
        int status = (int)res.StatusCode;
        var etag = res.Headers.ETag?.Tag;
        string? text = res.StatusCode == HttpStatusCode.NotModified ? null
            : await res.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        return new DeviceResponse(status, etag, text);
    }

    private async Task<T> CallAsync<T>(HttpMethod method, string path, string? body,
        JsonTypeInfo<T> output, CancellationToken ct) =>
        Deserialize(await RouteAsync(method, "/api/app" + path, body, ct).ConfigureAwait(false), output);

    /// <summary>
    /// Drops pairs whose value is null and escapes values but not keys: ("q","a b"),("p",null)
    /// gives "?q=a%20b", and all-null input gives "".
    /// </summary>
    public static string Query(params (string Key, string? Value)[] pairs)
    {
        var q = pairs.Where(p => p.Value != null)
            .Select(p => $"{p.Key}={Uri.EscapeDataString(p.Value!)}").ToArray();
        return q.Length == 0 ? "" : "?" + string.Join('&', q);
    }

    /// <summary>Latest release info, not cached. Returns null when it cannot be
    /// reached, answers with an error, or the reply is unreadable.</summary>
    public async Task<ReleaseInfo?> LatestReleaseAsync(CancellationToken ct = default)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, AppInfo.ReleasesUrl);
            // No-cache asks caches along the way to revalidate, so the reply reflects the current
            // release.
            request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            using var res = await _http.SendAsync(request, ct).ConfigureAwait(false);
            // Any non-2xx status yields null without reading the body.
            if (!res.IsSuccessStatusCode) return null;
            var text = await res.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            return JsonSerializer.Deserialize(text, BelbezaJson.Default.ReleaseInfo);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException)
        {
            // Caller cancellation also lands here, because TaskCanceledException is caught
            // regardless of ct.
            return null;
        }
    }

    // ---------------------------------------------------------------------
    // Signed transport
    // ---------------------------------------------------------------------

    private Task<string> SignedAsync(HttpMethod method, string path, string? body,
        CancellationToken ct, bool retry = true) =>
        Task.Run(() => SignedCoreAsync(method, path, body, retry, ReadText, ct), ct);

    /// <summary>
    /// ReadText, ReadBytes and ReadDevice are the read callbacks SendAsync runs on a successful
    /// reply.
    /// </summary>
    private static Task<string> ReadText(HttpResponseMessage res, CancellationToken ct) =>
        res.Content.ReadAsStringAsync(ct);

    private static Task<byte[]> ReadBytes(HttpResponseMessage res, CancellationToken ct) =>
        res.Content.ReadAsByteArrayAsync(ct);

    private async Task<T> SignedCoreAsync<T>(HttpMethod method, string path, string? body,
        bool retry, Func<HttpResponseMessage, CancellationToken, Task<T>> read,
        CancellationToken ct, string? ifNoneMatch = null)
    {
        // A null body is hashed as empty bytes, so GET and DELETE signatures cover an empty body.
        var bodyBytes = body == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(body);
        // Timestamp in Unix milliseconds, shifted by ClockOffsetMs and formatted with the
        // invariant culture so the header and the signed text match exactly.
        string time = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                       + _identity.ClockOffsetMs).ToString(System.Globalization.CultureInfo.InvariantCulture);
        // The signed text is time, method, path and hex SHA-256 of the body, joined by newlines,
        // e.g. "<time>\nPOST\n/api/device/login\n<hash>"; the path is signed as passed, query
        // string included.
        string signed = $"{time}\n{method.Method}\n{path}\n{DeviceIdentity.Sha256Hex(bodyBytes)}";
        using var request = new HttpRequestMessage(method, path);
        // A POST always gets a content object, empty when body is null; the JSON Content-Type is
        // set only when a body exists.
        if (body != null || method == HttpMethod.Post)
        {
            request.Content = new ByteArrayContent(bodyBytes);
            if (body != null)
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        }
        // The identity's value is added as-is, with no header validation.
        request.Headers.TryAddWithoutValidation("Authorization", _identity.Authorization());
        request.Headers.Add("X-Device-Time", time);
        request.Headers.Add("X-Device-Signature", _identity.Sign(signed));
        request.Headers.Add("X-App-Version", "win-" + AppInfo.Version);
        // Read once per attempt, so a login or logout between the first try and the clock retry
        // changes what the retry sends.
        var operatorToken = _identity.OperatorToken;
        if (operatorToken != null)
            request.Headers.Add("X-Operator-Token", operatorToken);
        if (ifNoneMatch != null)
            request.Headers.TryAddWithoutValidation("If-None-Match", ifNoneMatch);
        try
        {
            // A 304 counts as success only when If-None-Match was sent.
            return await SendAsync(request, read, ifNoneMatch != null, ct).ConfigureAwait(false);
        }
        catch (ClockException e)
        {
            // The second attempt has already corrected the clock, so a repeat mismatch becomes a
            // device_clock error with status 0.
            if (!retry)
                throw new ApiException("device_clock", "A data e a hora do computador estão erradas.", 0);
            // Offset is server time minus local time: server 1,000,500 and local 1,000,000 give
            // +500 ms, which is added to each later timestamp.
            _identity.ClockOffsetMs = e.ServerTime - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // The request is rebuilt and re-signed with the new time; retry false limits this to
            // one extra attempt.
            return await SignedCoreAsync(method, path, body, false, read, ct, ifNoneMatch)
                .ConfigureAwait(false);
        }
    }

    private async Task<T> SendAsync<T>(HttpRequestMessage request,
        Func<HttpResponseMessage, CancellationToken, Task<T>> read, bool notModifiedOk,
        CancellationToken ct)
    {
        try
        {
            // Captured before sending; the relative path decides whether DeviceAccessSeen also
            // fires.
            var originalPath = request.RequestUri?.OriginalString;
            using var res = await _http.SendAsync(request, ct).ConfigureAwait(false);
            // Access headers are reported before the status check, so error replies report them
            // too.
            if (res.Headers.TryGetValues("x-belbeza-access", out var values))
            {
                var value = values.FirstOrDefault();
                if (value is { Length: > 0 })
                {
                    AccessSeen?.Invoke(this, value);
                    if (originalPath?.StartsWith("/api/device/", StringComparison.Ordinal) == true)
                        DeviceAccessSeen?.Invoke(this, value);
                }
            }
            if (res.IsSuccessStatusCode || (notModifiedOk && res.StatusCode == HttpStatusCode.NotModified))
                return await read(res, ct).ConfigureAwait(false);

            // Error bodies are read as text and parsed leniently, so a non-JSON body still yields
            // an http_<status> error.
            var text = await res.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            var body = ErrorBody(text);
            // device_clock with serverTime becomes a ClockException for SignedCoreAsync's retry;
            // without serverTime it falls through as an ordinary error.
            if (body?.Error == "device_clock" && body.ServerTime is { } clock)
                throw new ClockException(clock);
            throw ErrorFrom((int)res.StatusCode, text);
        }
        catch (HttpRequestException e) when (e.InnerException is System.Security.Authentication.AuthenticationException)
        {
            // TLS handshake failures are caught before the general HttpRequestException catch,
            // which would otherwise report them as offline.
            throw new ApiException("tls", "Conexão segura recusada. Confira a data e a hora do computador e a rede.", 0);
        }
        catch (HttpRequestException)
        {
            // Any other transport failure is marked offline, which lets RouteAsync try the offline
            // routes.
            throw new ApiException("offline", "Sem conexão com a internet.", 0);
        }
        catch (TaskCanceledException) when (!ct.IsCancellationRequested)
        {
            // A cancellation not requested through ct is taken as the HttpClient timeout; caller
            // cancellation propagates unchanged.
            throw new ApiException("offline", "O servidor demorou para responder. Verifique a internet.", 0);
        }
    }

    private static ApiErrorBody? ErrorBody(string text)
    {
        // Returns null for text that is not JSON, and JSON null also gives null.
        try { return JsonSerializer.Deserialize(text, BelbezaJson.Default.ApiErrorBody); }
        catch (JsonException) { return null; }
    }

    private ApiException ErrorFrom(int status, string text)
    {
        var body = ErrorBody(text);
        // Without a server code, e.g. an HTML 502 page, the code becomes http_502.
        var code = body?.Error ?? $"http_{status}";
        // These events fire while the error is being built, for cloud and local errors alike.
        if (code == "operator_required") OperatorLost?.Invoke(this, EventArgs.Empty);
        if (code == "module_disabled_on_device") ModuleDisabledOnDevice?.Invoke(this, EventArgs.Empty);
        // Some codes build their message from extra body fields: credit_limit with availableCents
        // 1500 shows 1500 cents through Money.Brl. Guarded cases whose field is missing fall to
        // ApiMessages.Of.
        var message = code switch
        {
            "credit_limit" => $"Limite de fiado insuficiente (disponível: {Money.Brl(body?.AvailableCents ?? 0)}).",
            "discount_not_allowed" => $"O desconto passa do limite do seu perfil ({body?.MaxPct ?? 0}% do subtotal).",
            "promotion_invalid" => $"A promoção do item {body?.Line} terminou ou mudou. Atualize a venda.",
            "pizza_invalid" or "pizza_combo_invalid" when body?.Reason is { } reason =>
                PizzaPricing.Message(reason),
            "acai_invalid" or "acai_combo_invalid" when body?.Reason is { } reason =>
                PizzaPricing.Message(reason, ComposedLine.Acai),
            "sorvete_invalid" or "sorvete_combo_invalid" when body?.Reason is { } reason =>
                PizzaPricing.Message(reason, ComposedLine.Sorvete),
            "burger_combo_invalid" or "burger_invalid" when body?.Reason is { } reason =>
                PizzaPricing.Message(reason, ComposedLine.Burger),
            "invalid_body" when body?.Field == "endsAt" =>
                ApiMessages.Of("promotion_period", status),
            "cash_already_open" or "cash_closed" when body?.Scope == "store" =>
                ApiMessages.Of(code + ":store", status),
            _ => ApiMessages.Of(code, status)
        };
        // TableNumber takes the body's TableNumber and falls back to its Number.
        return new ApiException(code, message, status)
        {
            TableNumber = body?.TableNumber ?? body?.Number,
            Scope = body?.Scope,
            IntoNumber = body?.IntoNumber,
            IntoAccountId = body?.IntoAccountId
        };
    }

    internal static string Serialize<T>(T value, JsonTypeInfo<T> info) => JsonSerializer.Serialize(value, info);

    /// <summary>
    /// A JSON null reply becomes invalid_response, while malformed JSON still throws JsonException.
    /// </summary>
    private static T Deserialize<T>(string text, JsonTypeInfo<T> info) =>
        JsonSerializer.Deserialize(text, info) ??
        throw new ApiException("invalid_response", "Resposta inesperada do servidor.", 0);

    private static ByteArrayContent JsonContent<T>(T value, JsonTypeInfo<T> info)
    {
        var content = new ByteArrayContent(Encoding.UTF8.GetBytes(Serialize(value, info)));
        content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        return content;
    }

    private static string MachineModel()
    {
        var name = "Windows · " + Environment.MachineName;
        // Capped at 60 characters.
        return name.Length <= 60 ? name : name[..60];
    }

    /// <summary>
    /// Disposes the HttpClient and, with it, the handler, including one passed to the constructor.
    /// </summary>
    public void Dispose() => _http.Dispose();

    /// <summary>Server clock differs from the device's beyond the grace window.</summary>
    private sealed class ClockException(long serverTime) : Exception
    {
        /// <summary>
        /// Server time in Unix milliseconds, taken from the error body's serverTime and used to
        /// compute the clock offset.
        /// </summary>
        public long ServerTime { get; } = serverTime;
    }
}
