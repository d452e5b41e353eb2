using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace Belbeza.Core.Api;

// A merged-away tab's identity (its base_account_id + the
// account number at merge time), listed alongside the surviving parent's own
// number on every account snapshot (absent / null on a plain tab).
public sealed record TableMergedFrom(string AccountId, int Number);
