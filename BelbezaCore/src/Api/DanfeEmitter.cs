/*
 * Immutable record holding the emitter's document, name and address as plain strings.
 */
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Belbeza;
using Belbeza.Core.Api;

namespace Belbeza.Core.Api;

public sealed record DanfeEmitter(string Document, string Name, string Address);
