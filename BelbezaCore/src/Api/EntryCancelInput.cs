using System.Runtime.CompilerServices;
using Belbeza.Core;
using Belbeza.Core.Data;

namespace Belbeza.Core.Api;

/// <summary>Request body with the cancellation reason.</summary>
/// <param name="Reason">Mandatory reason.</param>
public sealed record EntryCancelInput(string Reason);
