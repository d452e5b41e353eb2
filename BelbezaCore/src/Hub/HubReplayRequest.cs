/*
 * Pairs an epoch with the list of replay ops to send.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed record HubReplayRequest(
  long Epoch,
  IReadOnlyList<HubReplayOp> Ops);
