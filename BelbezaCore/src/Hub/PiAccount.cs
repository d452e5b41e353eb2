/*
 * Mutable row tying PiId and AreaCode to an AccountNumber; CreatedAt is a long, and the two
 * strings have no default and must be set.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Hub;

public sealed class PiAccount
{
    public int Id { get; set; }
    public string PiId { get; set; } = null!;
    public string AreaCode { get; set; } = null!;
    public int AccountNumber { get; set; }
    public long CreatedAt { get; set; }
}
