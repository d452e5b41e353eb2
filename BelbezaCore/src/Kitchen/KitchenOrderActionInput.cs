/*
 * Order action input in which both the sector list and the event id may be null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

public sealed record KitchenOrderActionInput(IReadOnlyList<string>? SectorIds, string? EventId);
