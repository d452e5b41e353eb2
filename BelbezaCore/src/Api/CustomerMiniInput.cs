/*
 * Minimal customer input: a required name with an optional CPF and phone.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

public sealed record CustomerMiniInput(string Name, string? Cpf, string? Phone);
