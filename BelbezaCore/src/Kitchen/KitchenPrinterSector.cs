using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Kitchen;

/// <summary>Minimal sector ref embedded on a kitchen printer.</summary>
public sealed record KitchenPrinterSector(string Id, string Name, string Category);
