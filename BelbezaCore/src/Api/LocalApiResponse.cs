using System.Security.Cryptography;
using System.Text.Json;

namespace Belbeza.Core.Api;

/// <summary>Resposta que o host envia de volta pela API — status + corpo JSON cru.</summary>
public sealed record LocalApiResponse(int Status, string Body);
