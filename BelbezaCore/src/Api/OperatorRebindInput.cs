/*
 * Rebind request keyed by Sequencial, with an optional user id and user name.
 */
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public record OperatorRebindInput(string Sequencial, string? UserId = null, string? UserName = null);
