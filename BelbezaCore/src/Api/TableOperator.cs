using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>Operador de /operator/login — só a identidade (nome) sai pro app; o Password que
/// casou segue indo na VENDA (contrato preservado), nunca volta pro cliente.</summary>
public sealed record TableOperator(
    int Role,
    string Name);
