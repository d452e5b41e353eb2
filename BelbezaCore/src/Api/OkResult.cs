/*
 * Wraps a single success flag as a result record.
 */
namespace Belbeza.Core.Api;

public sealed record OkResult(bool Ok);
