using System.Globalization;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Belbeza.Core.Security;

namespace Belbeza.Core.Hub.Client;

/// <summary>
/// O cliente LAN: autentica o APARELHO contra o hub (<see cref="IHubDeviceSigner"/>),
/// descobre o hub pela nuvem, verifica o que ele anuncia (pin da SPKI) antes de confiar nele e faz o
/// LOGIN do operador (senha validada CONTRA O HUB, nunca localmente).
/// O cache (<c>SecretStore</c>) guarda O ENDEREÇO DO HUB. <see cref="HubRemoteRoutes"/> decide POR ROTA
/// quem atende; o operador logado vira <c>X-Operator-Token</c> nas requisições que o pedem.
/// </summary>
public sealed class HubClient : IDisposable
{
    public const string CacheKey = "hub_client";
    public const string TokenKey = "hub_op_token";

    /// <summary>
    /// O hub em que o token do operador foi obtido — <see cref="HubClientCache.DeviceId"/> +
    /// <see cref="HubClientCache.Epoch"/>. Sem isto, um token de outro hub seguiria valendo.
    /// </summary>
    public const string TokenForKey = "hub_op_for";

    /// <summary>Tempo máximo de uma varredura de alcance.</summary>
    public static readonly TimeSpan PingTimeout = TimeSpan.FromSeconds(4);
    /// <summary>Depois de uma falha de ALCANCE, não insista a cada requisição.</summary>
    public static readonly TimeSpan UnreachableBackoff = TimeSpan.FromSeconds(10);
    public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);

    private readonly SecretStore _store;
    private readonly IHubDeviceSigner _signer;
    private readonly IHubCloud _cloud;
    private readonly Func<bool> _disabled;
    private readonly Func<DateTimeOffset> _now;

    private readonly Lock _lock = new();
    private readonly Dictionary<string, HttpClient> _clients = new(StringComparer.Ordinal);
    private readonly SemaphoreSlim _probeGate = new(1, 1);

    private HubClientCache? _cache;
    private bool _needProbe = true;
    private DateTimeOffset _unreachableUntil = DateTimeOffset.MinValue;

    public HubClient(SecretStore store, IHubDeviceSigner signer, IHubCloud cloud,
        Func<bool>? disabled = null, Func<DateTimeOffset>? now = null)
    {
        _store = store;
        _signer = signer;
        _cloud = cloud;
        _disabled = disabled ?? (() => false);
        _now = now ?? (() => DateTimeOffset.UtcNow);
        _cache = Load(store);
    }

    /// <summary>O hub entrou ou saiu; o estado deve recompor.</summary>
    public event EventHandler? Changed;

    public HubClientCache? Cache
    {
        get { using (_lock.EnterScope()) return _cache; }
    }

    /// <summary>Há um hub a falar com (e ele não está desativado).</summary>
    public bool Active => !_disabled() && Cache is { Spki.Length: > 0 } c && c.Port > 0;

    public IReadOnlyList<string> Features => Cache?.Features ?? Array.Empty<string>();

    /// <summary>O token do operador desta instalação. Só vale para o MESMO hub (deviceId + epoch) em que
    /// foi obtido.</summary>
    public string? OperatorToken
    {
        get
        {
            var c = Cache;
            if (c is null) return null;
            var token = _store.Get(TokenKey);
            return token is not null && _store.Get(TokenForKey) == Tag(c) ? token : null;
        }
    }

    public bool HasSession => OperatorToken is not null;

    /// <summary>Estamos falando com o hub agora (última tentativa de rede teve êxito).</summary>
    public bool Connected { get; private set; }

    /// <summary>
    /// deviceId "d1" with epoch 3 gives "d1:3". The token only counts when the stored tag equals
    /// this.
    /// </summary>
    private static string Tag(HubClientCache c) => c.DeviceId + ":" + c.Epoch.ToString(CultureInfo.InvariantCulture);

    private static HubClientCache? Load(SecretStore store)
    {
        // Unreadable JSON in the store is treated as having no hub.
        try { return store.Get(CacheKey) is { } raw ? JsonSerializer.Deserialize<HubClientCache>(raw, HubClientJson.Default.HubClientCache) : null; }
        catch (JsonException) { return null; }
    }

    private void Save(HubClientCache? cache)
    {
        using (_lock.EnterScope()) _cache = cache;
        _store.Set((CacheKey, cache is null ? null : JsonSerializer.Serialize(cache, HubClientJson.Default.HubClientCache)));
    }

    // ------------------------------------------------------- descoberta e alcance

    /// <summary>
    /// Consulta a NUVEM pelo hub da loja e atualiza o cache. Nuvem indisponível NÃO apaga: o
    /// cache fica e o alcance é refeito com ele. Hub sumido (resposta sem objeto) apaga.
    /// </summary>
    public async Task RefreshAsync(CancellationToken ct = default)
    {
        if (_disabled()) return;
        HubInfo? info;
        try { info = await _cloud.InfoAsync(ct).ConfigureAwait(false); }
        catch (Belbeza.Core.Api.ApiException)
        {
            // With the cloud unavailable, the cached hub is still probed. With no cache there is
            // nothing to probe.
            if (Cache is not null) await ProbeAsync(ct).ConfigureAwait(false);
            return;                                              // offline-first: o cache fica
        }

        var current = Cache;
        if (info is null)
        {
            // The hub is gone and nothing was cached, so there is nothing to clear or announce.
            if (current is null) return;
            Save(null);
            ClearSession();
            Connected = false;
            Changed?.Invoke(this, EventArgs.Empty);
            return;
        }

        // Mesmo deviceId + mesmo epoch = o mesmo hub: preserva o último endereço bom e a sessão.
        var sameHub = current is not null && current.DeviceId == info.DeviceId && current.Epoch == info.Epoch;

        // When the cloud gives no port, 47830 is used. LastIp survives only for the same deviceId
        // and epoch. Features survive for the same deviceId even across an epoch change.
        var next = new HubClientCache(
            info.DeviceId, info.PublicKey, info.LanAddrs, info.Port ?? HubConstants.DefaultPort,
            info.TlsSpkiSha256, info.Epoch,
            LastIp: sameHub ? current!.LastIp : null,
            Features: current?.DeviceId == info.DeviceId ? current.Features : null);

        // A different hub invalidates the operator token, which is bound to deviceId plus epoch.
        if (!sameHub) ClearSession();
        // Record equality avoids rewriting an unchanged cache.
        if (next != current) Save(next);
        if (!sameHub) Changed?.Invoke(this, EventArgs.Empty);

        await ProbeAsync(ct).ConfigureAwait(false);
    }

    /// <summary>Refaz o alcance pelos endereços do cache, sem mexer na nuvem.</summary>
    public async Task<bool> ProbeAsync(CancellationToken ct = default)
    {
        if (_disabled() || Cache is not { Spki.Length: > 0 } cache) return false;
        var spki = cache.Spki;

        await _probeGate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // primeiro o que funcionou por último, depois os endereços anunciados pela nuvem
            var candidates = new List<string>();
            // The last address that worked goes first. Cloud-announced addresses follow, and
            // duplicates of it are dropped regardless of case.
            if (cache.LastIp is { } last) candidates.Add(last);
            candidates.AddRange(cache.LanAddrs.Where(a => !candidates.Contains(a, StringComparer.OrdinalIgnoreCase)));
            if (candidates.Count == 0) return Unreachable();

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // The 4 s limit covers the whole sweep across all addresses, not each ping.
            cts.CancelAfter(PingTimeout);      // varredura inteira limitada, sem depender do SocketsHttpHandler

            // All candidates are pinged in parallel, and the first ping that answers with the
            // cached deviceId wins.
            var tasks = candidates.Select(ip => PingAsync(ip, cache, spki, cts.Token)).ToList();
            while (tasks.Count > 0)
            {
                var done = await Task.WhenAny(tasks).ConfigureAwait(false);
                tasks.Remove(done);
                var hit = await done.ConfigureAwait(false);
                if (hit is null) continue;

                // Once there is a hit, the remaining pings are cancelled. They count as misses in
                // PingAsync.
                await cts.CancelAsync().ConfigureAwait(false);

                var fresh = Cache;
                // If the cache was replaced by another hub during the sweep, this hit does not
                // belong to it.
                if (fresh is null || fresh.DeviceId != cache.DeviceId) return false;   // re-paired no meio
                var features = hit.Ping.Features ?? Array.Empty<string>();
                var updated = fresh with { LastIp = hit.Ip, Features = features.ToList() };
                // The cache is saved only when the address or the announced feature list changed.
                var changed =
                    updated.LastIp != fresh.LastIp
                    || !features.SequenceEqual(fresh.Features ?? Array.Empty<string>());
                if (changed) Save(updated);
                _needProbe = false;
                _unreachableUntil = default;
                var was = Connected;
                Connected = true;
                if (changed || !was) Changed?.Invoke(this, EventArgs.Empty);
                return true;
            }
            // All pings missed or timed out, so the backoff starts.
            return Unreachable();
        }
        finally { _probeGate.Release(); }
    }

    private bool Unreachable()
    {
        _needProbe = true;
        // With the clock at 12:00:00, new probes from requests are refused until 12:00:10.
        _unreachableUntil = _now() + UnreachableBackoff;
        var was = Connected;
        Connected = false;
        if (was) Changed?.Invoke(this, EventArgs.Empty);
        return false;
    }

    private sealed record PingHit(string Ip, HubPing Ping);

    private async Task<PingHit?> PingAsync(string ip, HubClientCache cache, string spki, CancellationToken ct)
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Get, BaseUri(ip, cache.Port) + "/hub/ping");
            using var res = await Client(spki).SendAsync(req, ct).ConfigureAwait(false);
            if (!res.IsSuccessStatusCode) return null;

            var ping = JsonSerializer.Deserialize<HubPing>(await res.Content.ReadAsStringAsync(ct).ConfigureAwait(false), HubJson.Default.HubPing);
            // deviceId do ping diferente do cache ⇒ este IP não é o hub pareado
            return ping is not null && ping.DeviceId == cache.DeviceId ? new PingHit(ip, ping) : null;
        }
        catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException or JsonException or IOException)
        {
            return null;
        }
    }

    public static string BaseUri(string ip, int port)
    {
        // colchetes em literal IPv6
        return System.Net.IPAddress.TryParse(ip, out var parsed) && parsed.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6
            ? "https://[" + ip + "]:" + port.ToString(CultureInfo.InvariantCulture)
            : "https://" + ip + ":" + port.ToString(CultureInfo.InvariantCulture);
    }

    private HttpClient Client(string spki)
    {
        using (_lock.EnterScope())
        {
            // There is one HttpClient per pin, because the pin is captured by that handler's
            // certificate callback. A new pin gets a new client, and older ones live until
            // Dispose.
            if (_clients.TryGetValue(spki, out var existing)) return existing;

            var handler = new SocketsHttpHandler
            {
                ConnectTimeout = TimeSpan.FromSeconds(3),
                PooledConnectionLifetime = TimeSpan.FromMinutes(5),     // rotaciona endereço após DHCP
                AllowAutoRedirect = false,                              // o hub não redireciona
                UseProxy = false,                                       // conexão direta na LAN
                SslOptions =
                {
                    EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13,
                    // O certificado do hub é autoassinado: a confiança vem só do pin da SPKI;
                    // a cadeia e o nome do servidor são ignorados de propósito.
                    RemoteCertificateValidationCallback = (_, certificate, _, _) => PinMatches(certificate, spki),
                },
            };
            // RequestTimeout bounds a single request. Probes are bounded separately by the sweep's
            // own 4 s cancellation.
            var http = new HttpClient(handler) { Timeout = RequestTimeout };
            http.DefaultRequestHeaders.UserAgent.Add(new System.Net.Http.Headers.ProductInfoHeaderValue("BELBEZA-Windows", AppInfo.Version));

            _clients[spki] = http;
            return http;
        }
    }

    /// <summary>SHA-256 da SubjectPublicKeyInfo DER do certificado, em Base64.</summary>
    public static bool PinMatches(X509Certificate? certificate, string spki)
    {
        if (certificate is null || string.IsNullOrEmpty(spki)) return false;
        try
        {
            // Uma cópia própria do certificado, descartada ao fim da comparação.
            using var leaf = X509CertificateLoader.LoadCertificate(certificate.GetRawCertData());
            // The hash covers only the public key, so a reissued certificate with the same key
            // still matches.
            var actual = SHA256.HashData(leaf.PublicKey.ExportSubjectPublicKeyInfo());
            byte[] expected;
            // A pin that is not Base64 rejects every certificate instead of throwing from the TLS
            // callback.
            try { expected = Convert.FromBase64String(spki); }
            catch (FormatException) { return false; }
            // A decoded pin of the wrong length never equals the 32-byte SHA-256 digest and so is
            // rejected.
            return CryptographicOperations.FixedTimeEquals(actual, expected);   // constante: o pin não vaza por timing
        }
        catch (CryptographicException)
        {
            // Certificado ilegível: não confere com o pin.
            return false;
        }
    }

    // --------------------------------------------------- transporte para o roteador local

    /// <summary>
    /// Uma requisição para o hub. O alcance vem do cache.
    /// Respostas HTTP do hub são RETORNADAS — conta que não fecha (409) e sessão expirada (401) são
    /// regras DELE, refletidas para a caixa, nunca recalculadas aqui.
    /// </summary>
    public async Task<HubRawResponse> SendAsync(string method, string target, string? body, bool withOperator,
        CancellationToken ct = default)
    {
        var cache = Cache;
        if (_disabled() || cache is null || cache.Spki is not { Length: > 0 } spki)
            throw new HubUnreachableException();

        // A probe runs only when one was requested or no address has worked yet. During the 10 s
        // backoff after a failed sweep, requests fail at once instead of sweeping again.
        if (_needProbe || cache.LastIp is null)
        {
            if (_now() < _unreachableUntil) throw new HubUnreachableException();
            if (!await ProbeAsync(ct).ConfigureAwait(false)) throw new HubUnreachableException();
            // ProbeAsync may have saved a new LastIp, so the cache is read again before sending.
            cache = Cache!;
        }

        var attempt = 0;
        while (true)
        {
            HubRawResponse res;
            try
            {
                // The operator token is read again on each attempt, so a session cleared between
                // attempts is not sent.
                res = await SendOnceAsync(cache, spki, method, target, body, withOperator ? OperatorToken : null, ct)
                    .ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException or IOException || ex is OperationCanceledException && !ct.IsCancellationRequested)
            {
                // O endereço não serve mais: o alcance é refeito na próxima requisição
                _needProbe = true;
                // Changed fires only on the switch from connected to disconnected, not on every
                // failed request.
                if (Connected)
                {
                    Connected = false;
                    Changed?.Invoke(this, EventArgs.Empty);
                }
                throw new HubUnreachableException("Sem conexão com o computador da loja.", ex);
            }

            // Relógio do aparelho fora da tolerância: o hub informa a hora dele. Um único
            // ajuste + uma única retentativa — nunca laço.
            if (attempt == 0 && res.Status == 401 && ErrorOf(res.Body) is { Error: "device_clock", ServerTime: { } server })
            {
                // The offset is the hub's time minus local UTC milliseconds. With a hub time of
                // 1_000_500 and a local time of 1_000_000, the offset is 500, which SendOnceAsync
                // adds to every X-Device-Time from then on.
                _signer.ClockOffsetMs = server - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Only attempt 0 may adjust the clock. A second device_clock 401 is returned to
                // the caller as it is.
                attempt++;
                continue;
            }
            return res;
        }
    }

    private async Task<HubRawResponse> SendOnceAsync(HubClientCache cache, string spki, string method, string target,
        string? body, string? token, CancellationToken ct)
    {
        // The signature covers exactly these bytes. A null body is signed as an empty byte array.
        var bytes = body is null ? [] : Encoding.UTF8.GetBytes(body);

        var signer = _signer;
        // The signed time must be the same string sent in X-Device-Time, or the signature will not
        // match.
        var time = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + signer.ClockOffsetMs).ToString(CultureInfo.InvariantCulture);
        // Signing runs off the caller's thread, since the signer may be slow.
        var (authorization, signature) = await Task.Run(() => (
                signer.Authorization(),
                signer.Sign(HubDeviceAuthenticator.SigningPayload(time, method, target, bytes))), ct)
            .ConfigureAwait(false);

        using var req = new HttpRequestMessage(new HttpMethod(method), BaseUri(cache.LastIp!, cache.Port) + target);
        // POST, PUT and PATCH always carry content, empty when there is no body. A content type is
        // set only when there is a body.
        if (body is not null || method is "POST" or "PUT" or "PATCH")
        {
            req.Content = new ByteArrayContent(bytes);
            if (body is not null)
                req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
        }
        // The Authorization value comes from the signer in its own scheme and is added without
        // header validation.
        req.Headers.TryAddWithoutValidation("Authorization", authorization);
        req.Headers.Add("X-Device-Time", time);
        req.Headers.Add("X-Device-Signature", signature);
        req.Headers.Add("X-App-Version", "win-" + AppInfo.Version);
        if (token is not null) req.Headers.Add("X-Operator-Token", token);

        using var res = await Client(spki).SendAsync(req, ct).ConfigureAwait(false);
        var raw = await res.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        return new HubRawResponse((int)res.StatusCode, raw);
    }

    internal static HubError? ErrorOf(string body)
    {
        try { return JsonSerializer.Deserialize<HubError>(body, HubJson.Default.HubError); }
        catch (JsonException) { return null; }
    }

    // ------------------------------------------------------------------ sessão do operador

    /// <summary>
    /// Login do operador CONTRA O HUB — a senha NUNCA é validada localmente e nunca passa
    /// pela nuvem. O token fica na chave; esquecê-lo traz a tela de senha de volta.
    /// </summary>
    public async Task<HubLoginOutcome> LoginAsync(string email, string password, CancellationToken ct = default)
    {
        // The old token is cleared first, so any failure below leaves no session at all.
        ClearSession();        // nunca reutiliza o token de outra conta
        if (_disabled()) return new HubLoginOutcome(false, "disabled");
        if (Cache is null) await RefreshAsync(ct).ConfigureAwait(false);
        if (!Active) return new HubLoginOutcome(false, "no_hub");

        // The token is tagged with the hub read here, not with whatever the cache holds when the
        // response arrives.
        var requested = Cache!;     // o token fica associado a EXATAMENTE este hub

        // The email is trimmed and lower-cased before it is sent.
        var input = JsonSerializer.Serialize(new HubLoginInput(email.Trim().ToLowerInvariant(), password), HubJson.Default.HubLoginInput);
        HubRawResponse res;
        try { res = await SendAsync("POST", "/hub/login", input, false, ct).ConfigureAwait(false); }
        catch (HubUnreachableException) { return new HubLoginOutcome(false, "hub_unreachable", Unreachable: true); }

        if (res.Status != 200)
        {
            var e = ErrorOf(res.Body);
            // Without a readable error code, the outcome carries "http_" plus the status, such as
            // "http_500".
            return new HubLoginOutcome(false, e?.Error ?? "http_" + res.Status.ToString(CultureInfo.InvariantCulture), Until: e?.Until);
        }

        HubLoginResult? parsed;
        try { parsed = JsonSerializer.Deserialize<HubLoginResult>(res.Body, HubJson.Default.HubLoginResult); }
        catch (JsonException) { parsed = null; }
        var token = parsed?.Token;
        if (string.IsNullOrEmpty(token)) return new HubLoginOutcome(false, "invalid_response");

        // The token and its hub tag are written in one call, so a token is never stored without
        // its tag.
        _store.Set((TokenKey, token), (TokenForKey, Tag(requested)));
        Changed?.Invoke(this, EventArgs.Empty);
        return new HubLoginOutcome(true, Result: parsed);
    }

    /// <summary>Encerra a sessão NO HUB (se for o MESMO hub que emitiu o token) e sempre limpa o token local.</summary>
    public async Task LogoutAsync(CancellationToken ct = default)
    {
        // The hub is called only for a token that belongs to the current active hub. The call is
        // limited to 4 s, and the local token is cleared regardless.
        if (HasSession && Active)
        {
            try
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                cts.CancelAfter(PingTimeout);
                await SendAsync("POST", "/hub/logout", null, true, cts.Token).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HubUnreachableException or OperationCanceledException) { }
        }
        ClearSession();
    }

    /// <summary>Token do operador tornou-se desconhecido/expirado (401 operator_required).</summary>
    public void ClearSession()
    {
        // Changed fires only when a token was actually removed.
        var had = _store.Get(TokenKey) is not null;
        _store.Set((TokenKey, null), (TokenForKey, null));
        if (had) Changed?.Invoke(this, EventArgs.Empty);
    }

    // ------------------------------------------------------- alcance a refazer

    /// <summary>
    /// O hub deixou de atender a rota: o alcance é refeito na próxima requisição.
    /// </summary>
    public void MarkStale() => _needProbe = true;

    public void Dispose()
    {
        using (_lock.EnterScope())
        {
            // The clients are disposed under the lock, so Client cannot hand out one that is being
            // disposed.
            foreach (var client in _clients.Values) client.Dispose();
            _clients.Clear();
        }
        _probeGate.Dispose();
    }
}
