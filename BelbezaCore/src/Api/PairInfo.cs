using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Dados de perfil devolvidos no aparelho tablet (gorjeta/totem). A pareação do
/// tablet entrega um token cru (legado) e estes dados vêm de um GET /api/pair subsequente;
/// o login com credenciais de operador já entrega todos no próprio OperatorLoginResult.</summary>
public sealed record PairInfo(
    string EmployeeId,
    string CompanyName);
