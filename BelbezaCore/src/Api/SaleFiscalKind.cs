using System.Text.Json;

namespace Belbeza.Core.Api;

/// <summary>
/// Constants for SaleSettings.FiscalKind, which is a plain string. Values outside this set still
/// deserialize without error.
/// </summary>
public static class SaleFiscalKind
{
	public const string Esfiha = "esfiha";
	public const string Normal = "normal";
	public const string Pizza = "pizza";
}
