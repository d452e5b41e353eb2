using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Belbeza.Core.Hub;

/// <summary>Login do aparelho contra o roster: por login (sem <c>@</c>) ou por e-mail, na mesma entrada.</summary>
public sealed partial class HubLoginService
{
	public HubLoginService(HubDb db, HubRosterStore roster, Func<DateTimeOffset>? now = null)
	{
		_db = db;
		_roster = roster;
		_now = now ?? (() => DateTimeOffset.UtcNow);
	}

	/// <summary>Vida de cada sessão. Null deixa a sessão sem prazo.</summary>
	public TimeSpan? SessionLifetime { get; init; }

	/// <summary>Valida o login ou o e-mail contra o roster, confere a senha e abre sessao.</summary>
	public HubLoginOutcome Login(string? deviceId, string? emailOrLogin, string? password)
	{
		// Input is trimmed and lowercased once, so the '@' test, the patterns and the roster match
		// all see the same form.
		var who = (emailOrLogin ?? "").Trim().ToLowerInvariant();
		// One field takes both: no '@' means a login name, checked against the login password; an
		// '@' means an e-mail, checked against the pdv password.
		var byLogin = !who.Contains('@', StringComparison.Ordinal);
		if (who.Length > 254
			|| password == null
			|| password.Length is < 1 or > 128
			|| (byLogin ? !LoginPattern().IsMatch(who) : !EmailPattern().IsMatch(who)))
		{
			return new HubLoginOutcome("invalid_body");
		}

		var roster = _roster.Current;
		if (roster == null)
		{
			return new HubLoginOutcome("no_roster");
		}

		// Login and e-mail keep separate guards and sessions, so failures on one kind never lock
		// the other.
		var kind = byLogin ? HubLoginService.KindLogin : HubLoginService.KindPdv;
		var m = roster.Members.FirstOrDefault(m => m.Status == "active" && (byLogin
			? string.Equals(m.Login, who, StringComparison.OrdinalIgnoreCase)
			: string.Equals(m.Email, who, StringComparison.OrdinalIgnoreCase)));
		var credential = m == null ? null : (byLogin ? m.LoginPassword : m.PdvPassword);
		if (m == null || credential == null)
		{
			// Conta inexistente, inativa ou sem este tipo de senha: a senha gasta o
			// mesmo tempo que a verificacao de uma conta valida, e ninguem descobre so
			// pelo tempo se o e-mail ou o login existe.
			ScryptPassword.VerifyDummy(password);
			return new HubLoginOutcome("invalid_login");
		}

		var now = _now();
		var nowMs = now.ToUnixTimeMilliseconds();
		// Read after the account is found, so lockout only applies to real accounts; unknown ones
		// fall to the dummy verify above.
		var guard = CurrentGuard(kind, m.UserId, credential, nowMs);
		// During a lock the password is not checked and the failure count does not grow.
		if (guard.LockedUntil is { } lockedTo && lockedTo > nowMs)
		{
			return new HubLoginOutcome("login_locked",
				Until: DateTimeOffset.FromUnixTimeMilliseconds(lockedTo));
		}
		if (!ScryptPassword.Verify(password, credential.Hash))
		{
			// With MaxFailedLogins 5, the fifth failure saves Failed 0 and LockedUntil now + 15
			// min, so after the lock a new round of five begins.
			var failed = guard.Failed + 1;
			_db.SaveGuard(kind, m.UserId, failed < HubConstants.MaxFailedLogins
				? guard with { Failed = failed }
				: guard with { Failed = 0, LockedUntil = nowMs + (long)HubConstants.LockDuration.TotalMilliseconds });
			return new HubLoginOutcome("invalid_login");
		}
		// Success clears both the local count and any expired lock.
		_db.SaveGuard(kind, m.UserId, guard with { Failed = 0, LockedUntil = null });

		// 32 random bytes give a 43-char unpadded base64url token, the exact length TokenPattern
		// accepts.
		var id = RandomNumberGenerator.GetBytes(32);
		var token = Base64Url(id);
		// Os bytes do token nao ficam na memoria depois de codificados.
		CryptographicOperations.ZeroMemory(id);
		// Only the token's SHA-256 is stored; the raw token leaves this method only in the
		// outcome.
		_db.StartSession(new HubDb.SessionRow(TokenHash(token), deviceId, m.UserId, kind,
			Fingerprint(credential.Hash), nowMs, nowMs,
			SessionLifetime is { } life ? nowMs + (long)life.TotalMilliseconds : null, null));
		return new HubLoginOutcome(null, token, m);
	}

	/// <summary>Valida o token do header; devolve null se nao existe, e de outro aparelho, venceu ou foi revogado.</summary>
	public HubSession? Session(string? deviceId, string? token)
	{
		if (token == null || !TokenPattern().IsMatch(token))
		{
			return null;
		}
		var hash = TokenHash(token);
		var s = _db.Session(hash);
		// A token shown from another device gets null and is not revoked, so it cannot be used to
		// log the owner out.
		if (s == null || s.RevokedAt != null || s.DeviceId != deviceId)
		{
			return null;
		}
		var now = _now().ToUnixTimeMilliseconds();
		if (s.ExpiresAt is { } exp && exp <= now)
		{
			_db.RevokeSession(hash, now);
			return null;
		}
		var m = _roster.Member(s.UserId);
		// Trocar a senha muda a impressao digital da credencial e derruba a sessao.
		var credential = m == null ? null : (s.Kind == KindLogin ? m.LoginPassword : m.PdvPassword);
		if (m == null || m.Status != "active" || credential == null || Fingerprint(credential.Hash) != s.CredFp)
		{
			_db.RevokeSession(hash, now);
			return null;
		}
		// LastUsedAt is written at most once a minute, to keep writes off every request.
		if (now - s.LastUsedAt > 60_000)
		{
			_db.TouchSession(hash, now);
		}
		return new HubSession(s.DeviceId, m, s.Kind, DateTimeOffset.FromUnixTimeMilliseconds(s.CreatedAt),
			s.ExpiresAt is { } expires ? DateTimeOffset.FromUnixTimeMilliseconds(expires) : null);
	}

	/// <summary>Revoga a sessao do header.</summary>
	public void Logout(string? deviceId, string? token)
	{
		if (token == null || !TokenPattern().IsMatch(token))
		{
			return;
		}
		var hash = TokenHash(token);
		var s = _db.Session(hash);
		if (s != null && s.DeviceId == deviceId)
		{
			_db.RevokeSession(hash, _now().ToUnixTimeMilliseconds());
		}
	}

	/// <summary>Revoga sessoes vencidas, de membro sumido ou com senha trocada, e de aparelho sumido ou inativo.</summary>
	public int Reconcile()
	{
		var roster = _roster.Current;
		if (roster == null)
		{
			return 0;
		}
		var now = _now().ToUnixTimeMilliseconds();
		var revoked = 0;
		foreach (var s in _db.ActiveSessions())
		{
			var m = roster.Members.FirstOrDefault(m => m.UserId == s.UserId);
			var credential = m == null ? null : (s.Kind == KindLogin ? m.LoginPassword : m.PdvPassword);
			var d = roster.Devices.FirstOrDefault(d => d.Id == s.DeviceId);
			// Unlike Session, this also revokes when the device is gone from the roster or
			// inactive.
			if (s.ExpiresAt is { } e && e <= now
				|| m == null
				|| credential == null
				|| Fingerprint(credential.Hash) != s.CredFp
				|| d == null
				|| d.Status != "active")
			{
				_db.RevokeSession(s.TokenHash, now);
				revoked++;
			}
		}
		// Removes rows older than 30 days relative to now; see PurgeSessions for which timestamp
		// it compares.
		_db.PurgeSessions(now - (long)TimeSpan.FromDays(30).TotalMilliseconds);
		return revoked;
	}

	internal static byte[] TokenHash(string token)
	{
		return SHA256.HashData(Encoding.ASCII.GetBytes(token));
	}

	private static string Base64Url(byte[] bytes)
	{
		return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	// Contagem e lockout ficam no banco local, por (tipo, userId).
	//
	// Se a credencial ou o estado de erros da nuvem mudou, recomeca do que a nuvem mandou.
	private HubDb.GuardRow CurrentGuard(string kind, string userId, HubPasswordHash credential, long nowMs)
	{
		var fp = Fingerprint(credential.Hash);
		long? cloudLocked = credential.LockedUntil is { } c && c.ToUnixTimeMilliseconds() > nowMs
			? c.ToUnixTimeMilliseconds() : null;
		var g = _db.Guard(kind, userId);
		// The local row is kept while the cloud's hash, count and active lock match what it was
		// built from.
		if (g != null && g.CredFp == fp && g.CloudFailed == credential.FailedCount && g.CloudLocked == cloudLocked)
		{
			return g;
		}
		if (g != null && g.CredFp == fp && g.CloudFailed == credential.FailedCount
			&& cloudLocked == null && g.CloudLocked is { } until && until <= nowMs)
		{
			// Keeps local failures when the only change is that the cloud lock ran out.
			return g with { CloudLocked = null }; // lock da nuvem expirou sem erro novo aqui: zera o espelho
		}
		// Any change in the cloud's state restarts from the cloud's count and lock, dropping local
		// failures.
		return new HubDb.GuardRow(fp, credential.FailedCount, cloudLocked, credential.FailedCount, cloudLocked);
	}

	// Na sessao fica so a impressao digital do hash da senha.
	private static string Fingerprint(string hash)
	{
		return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(hash)));
	}

	private readonly HubDb _db;
	private readonly HubRosterStore _roster;
	private readonly Func<DateTimeOffset> _now;

	public const string KindPdv = "pdv";
	public const string KindLogin = "login";

	/// <summary>
	/// Logins are 2 to 32 chars; 13 or more must start and end with a letter or digit, with '.',
	/// '_' or '-' allowed only in between.
	/// </summary>
	[GeneratedRegex("^(?:[a-z0-9]{2,12}|[a-z0-9][a-z0-9._-]{1,30}[a-z0-9])$",
		RegexOptions.CultureInvariant)]
	private static partial Regex LoginPattern();
	[GeneratedRegex(@"^[^\s@]+@[^\s@]+\.[^\s@]+$", RegexOptions.CultureInvariant)]
	private static partial Regex EmailPattern();
	[GeneratedRegex("^[A-Za-z0-9_-]{43}$", RegexOptions.CultureInvariant)]
	private static partial Regex TokenPattern();
}
