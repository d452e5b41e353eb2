using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Belbeza.Core.Api;

/// <summary>
/// Synced is the first member, so a default value reads as Synced.
/// </summary>
public enum SyncStatus { Synced, Dirty, Syncing }
