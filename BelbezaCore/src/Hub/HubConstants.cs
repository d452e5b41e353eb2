using System.Text;

namespace Belbeza.Core.Hub;

/// <summary>
/// Shared limits for the hub's network and login checks.
/// </summary>
public static class HubConstants
{
	public const int DefaultPort = 47830;
	/// <summary>UDP port for hub discovery beacons.</summary>
	public const int DefaultBeaconPort = 47831;
	/// <summary>Max LAN addresses announced in the beacon.</summary>
	public const int MaxLanAddrs = 8;
	/// <summary>Tolerance of the client-hub clock difference on signed requests.</summary>
	public const long MaxClockSkewMs = 120_000;
	/// <summary>Tentativas falhas de login antes da conta bloquear por <see cref="LockDuration"/>.</summary>
	public const int MaxFailedLogins = 5;
	/// <summary>
	/// MaxFailedLogins and LockDuration are read by the login check on each failed attempt.
	/// </summary>
	public static readonly TimeSpan LockDuration = TimeSpan.FromMinutes(15);
}

/// <summary>Senha de um membro no roster.</summary>
/// <param name="Hash">Hash scrypt da senha.</param>
/// <param name="FailedCount">Erros contados pela nuvem.</param>
/// <param name="LockedUntil">Fim do lock na nuvem; null se nao ha.</param>
public sealed record HubPasswordHash(string Hash, int FailedCount, DateTimeOffset? LockedUntil)
{
	/// <summary>
	/// The scrypt hash is masked in the record's ToString; only the count and lock are printed.
	/// </summary>
	private bool PrintMembers(StringBuilder builder)
	{
		builder.Append("Hash = ***, FailedCount = ").Append(FailedCount).Append(", LockedUntil = ").Append(LockedUntil);
		return true;
	}
}
