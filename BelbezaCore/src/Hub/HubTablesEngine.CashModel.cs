/*
 * Serves the offline hub's cash module: it lists open cash sessions, picks the session that
 * applies to a user, dispatches the cash HTTP routes, validates request bodies and commits cash
 * writes under the engine's gate. Open sessions come from two sources: the roster's sessions,
 * filtered by pending account changes and acks, plus sessions known only in local cash state.
 * Reads go through CashReadAsync, which checks access level 1 inside the gate. Writes go through
 * CashCommitAsync with level 2, and a close additionally waits for confirmation, undoing the local
 * closure through ForgetCash when it is rejected. A published cash snapshot supplies per-session
 * baselines only while its epoch matches the current one.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Belbeza.Core.Data;

namespace Belbeza.Core.Hub;

public sealed partial class HubTablesEngine
{
    /// <summary>
    /// Counts jobs per printer that are pending or claimed and were created between 12 hours and 60
    /// seconds before now; a job created 30 seconds ago is not yet an alert. Removed printers are
    /// dropped, and the oldest backlog is listed first, ties broken by name.
    /// </summary>
    private JsonArray PrinterAlerts(DateTimeOffset now)
    {
        var k = _kitchen;
        return new JsonArray(k.Jobs.Values
            .Where(j => j.Status is "pending" or "claimed"
                && j.CreatedAt < now.AddSeconds(-60) && j.CreatedAt > now.AddHours(-12))
            .GroupBy(j => j.PrinterId, StringComparer.Ordinal)
            .Select(g => (Printer: k.Printers[g.Key], Pending: g.Count(), Since: g.Min(j => j.CreatedAt)))
            .Where(x => x.Printer is { Removed: false })
            .OrderBy(x => x.Since)
            .ThenBy(x => x.Printer.Name, StringComparer.Ordinal)
            .Select(x => (JsonNode)new JsonObject
            {
                ["printerId"] = x.Printer.Id,
                ["name"] = x.Printer.Name,
                ["pending"] = x.Pending,
                ["since"] = Iso(x.Since),
            }).ToArray());
    }

    /// <summary>
    /// Returns the text after the first '|'; with no '|' IndexOf gives -1, so the whole key comes
    /// back. Example: "a|b|c" gives "b|c".
    /// </summary>
    private static string PrinterOfLink(string key) =>
        key.Substring(key.IndexOf('|', StringComparison.Ordinal) + 1);

    /// <summary>
    /// Without a roster this is per-user cash mode.
    /// </summary>
    internal bool StoreCashMode => _roster()?.StoreCash ?? false;

    /// <summary>
    /// Roster sessions come first, in roster order, and local-only sessions are appended after
    /// them.
    /// </summary>
    internal List<OpenCash> OpenCashSessions()
    {
        var roster = _roster();
        IReadOnlySet<string>? pending = null;
        // Memoized so the pending-accounts query runs at most once per call, and only if some
        // filter actually needs it.
        IReadOnlySet<string> Pending() => pending ??= _db.PendingAccounts(CashModule);
        // A roster session whose account still has pending changes is hidden once its cash has
        // an ack (this hub closed it).
        var list = (roster?.CashSessions ?? Array.Empty<HubRosterCashSession>())
            .Where(s => !Pending().Contains(s.Id) || _cash.Ack(s.Id) is null)
            .Select(s => new OpenCash(s.Id, s.Number, s.UserId, s.UserName, s.OpenedAt,
                _cash.Sessions.Rows.TryGetValue(s.Id, out var m) ? m : null, s.StoreCash,
                s.HubDeviceId, s.ConflictSessionId, BaselineOf(s.Id))).ToList();
        // With no local rows there is nothing to append, and the pending query is skipped.
        if (_cash.Sessions.Rows.Count == 0) return list;
        // A local session is added only if it is not already listed, is absent from the roster and
        // has no ack. It must also have pending changes, or there must be no roster, or the roster
        // version must equal the one it was recorded under. It gets number 0, this hub as its
        // device, and no conflict.
        foreach (var s in _cash.Sessions.Values)
            if (!list.Any(c => c.Id == s.Id) && roster?.CashSessions.Any(c => c.Id == s.Id) != true
                && _cash.Ack(s.Id) is null && (Pending().Contains(s.Id) || roster is null || roster.Version == s.RosterVersion))
                list.Add(new OpenCash(s.Id, 0, s.OpenedBy, s.OpenedByName, s.OpenedAt, s,
                    s.StoreCash, HubDeviceId, null, BaselineOf(s.Id)));
        return list;
    }

    /// <summary>
    /// Volatile access lets the snapshot be read and swapped without holding the gate; readers
    /// should copy it to a local once, as BaselineOf does.
    /// </summary>
    public HubCashSnapshot? CashSnapshot => System.Threading.Volatile.Read(ref _cashSnapshot);

    public void SetCashSnapshot(HubCashSnapshot? snapshot) => System.Threading.Volatile.Write(ref _cashSnapshot, snapshot);

    /// <summary>
    /// Returns null when there is no snapshot, when its epoch is not the current epoch, or when it
    /// lacks the session. Otherwise it copies the session's figures together with the snapshot's
    /// time, epoch and applied-through position.
    /// </summary>
    internal HubCashBaseline? BaselineOf(string sessionId)
    {
        var snapshot = CashSnapshot;
        var session = snapshot?.Epoch == _epoch()
            ? snapshot.Sessions.FirstOrDefault(x => x.Id == sessionId)
            : null;
        return session is null ? null : new HubCashBaseline(session.OpeningCents, session.Totals,
            session.ByMethod, session.Movements, snapshot!.GeneratedAt, snapshot.Epoch, snapshot.AppliedThrough);
    }

    /// <summary>
    /// Rebuilds the open list on every call; CashOverview passes its own list to avoid a second
    /// build.
    /// </summary>
    internal OpenCash? CashSessionFor(string userId) => CashSessionFor(userId, OpenCashSessions());

    /// <summary>Same tie-break as the connected engine; a local session is never a conflict,
    /// and its hub lives HERE, which is what makes the till win on the hub it ran on.</summary>
    private OpenCash? CashSessionFor(string userId, List<OpenCash> open)
    {
        // In store mode every open session is a candidate, otherwise only the user's own. The
        // order is: this hub's sessions, then the user's own, then sessions without a conflict,
        // then the earliest opened, then id. Example: in store mode, another user's session on
        // this hub beats mine opened on another hub.
        var single = StoreCashMode;
        var hub = HubDeviceId;
        return open
            .Where(c => single || c.UserId == userId)
            .OrderBy(c => hub != null && c.HubDevice == hub ? 0 : 1)
            .ThenBy(c => c.UserId == userId ? 0 : 1)
            .ThenBy(c => c.ConflictSessionId is null ? 0 : 1)
            .ThenBy(c => c.OpenedAt)
            .ThenBy(c => c.Id, StringComparer.Ordinal)
            .FirstOrDefault();
    }

    /// <summary>
    /// Both cases are 409 "cash_closed"; the scope field tells the client whether the store till or
    /// the user's own till is missing.
    /// </summary>
    internal HubTablesException CashClosed() => StoreCashMode
        ? new HubTablesException(409, "cash_closed",
            new JsonObject { ["scope"] = "store", ["message"] = CashStoreClosedMessage })
        : new HubTablesException(409, "cash_closed",
            new JsonObject { ["scope"] = "user", ["message"] = CashClosedMessage });

    /// <summary>
    /// Throws rather than returning null, so a write without an applicable session fails with
    /// cash_closed.
    /// </summary>
    private string CashSessionOf(Ctx ctx) =>
        CashSessionFor(ctx.Me)?.Id ?? throw CashClosed();

    /// <summary>
    /// Settings writes and audit are refused with 503 offline; any route not matched falls through
    /// to 404.
    /// </summary>
    private async Task<HubTablesResponse> DispatchCashAsync(HubActor actor, Route r, CancellationToken ct)
    {
        if (r.Method == "GET" && r.Parts.Length == 0)
            return await CashReadAsync(actor, () => Ok(CashOverview(actor)), ct).ConfigureAwait(false);
        if (r.Is("GET", "settings"))
            return await CashReadAsync(actor, () => Ok(new JsonObject { ["usersOpenCash"] = !StoreCashMode }), ct).ConfigureAwait(false);
        if (r.Is("PUT", "settings"))
            throw new HubTablesException(503, "not_supported_offline",
                new JsonObject { ["message"] = CashSettingsOnlineMessage });
        if (r.Is("GET", "sessions", "*"))
        {
            var id = Param(r.Parts[1], "id");
            return await CashReadAsync(actor, () =>
            {
                var s = OpenCashSessions().FirstOrDefault(c => c.Id == id)
                        ?? throw new HubTablesException(404, "not_found");
                return Ok(CashSessionJson(actor, s));
            }, ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "sessions"))
        {
            // Every accepted body field is read before input.Strict(), so a new field must be read
            // above that call.
            var input = Input.Parse(Body(r));
            var requestId = input.Uuid("requestId");
            // An opening float may be zero, while a movement amount below uses minimum 1.
            var opening = CashCents(input, "openingCents", 0);
            var note = CashNote(input);
            var id = input.Uuid("id", optional: true);
            input.Strict();
            return await CashCommitAsync(actor, r, ctx => OpenCashSession(ctx, requestId, opening,
                note, id), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "sessions", "*", "movements"))
        {
            var session = Param(r.Parts[1], "id");
            var input = Input.Parse(Body(r));
            var requestId = input.Uuid("requestId");
            // kind must be a JSON string equal to exactly "supply" or "withdrawal"; anything else,
            // including absence, is invalid_body.
            if (input.Element("kind") is not { ValueKind: JsonValueKind.String } kind
                || kind.GetString() is not ("supply" or "withdrawal"))
                throw Input.Invalid("kind", "invalid_body");
            var @out = kind.GetString() == "withdrawal";
            var amount = CashCents(input, "amountCents", 1);
            var note = CashNote(input);
            var id = input.Uuid("id", optional: true);
            input.Strict();
            return await CashCommitAsync(actor, r, ctx => CashMovement(ctx, session, requestId,
                @out ? "withdrawal" : "supply", amount, note, id), ct).ConfigureAwait(false);
        }
        if (r.Is("POST", "sessions", "*", "close"))
        {
            var session = Param(r.Parts[1], "id");
            var input = CloseInput.Parse(Body(r));
            // Only close passes confirm, so only closes wait for the commit's confirmation.
            return await CashCommitAsync(actor, r, ctx => CloseCashSession(ctx, session, input), ct, confirm: true).ConfigureAwait(false);
        }
        if (r.Is("GET", "sessions"))
            return await CashReadAsync(actor, () => Ok(CashHistory(actor, r.Query)), ct).ConfigureAwait(false);
        if (r.Is("GET", "sessions", "*", "audit"))
            throw new HubTablesException(503, "not_supported_offline",
                new JsonObject { ["message"] = CashOnlineMessage });
        throw new HubTablesException(404, "not_found");
    }

    private async Task<HubTablesResponse> CashCommitAsync(HubActor actor, Route r,
        Func<Ctx, HubTablesResponse> write, CancellationToken ct, bool confirm = false)
    {
        // op is captured through onOp; if the commit produced no op, there is nothing to confirm.
        HubOp? op = null;
        var response = await CommitAsync(actor, _tables, r, () => CashCheck(actor, 2), write,
            CashModule, false, ct, deferReflect: true, onOp: o => op = o).ConfigureAwait(false);
        if (!confirm || op is null)
            return response;
        var session = r.Parts.Length > 1 ? r.Parts[1] : "";
        // On rejection with any code other than session_closed, the local closure is removed so
        // the session shows as open again; session is "" when the route has no id part.
        return await ConfirmedAsync(response, op, null, ct, rejected: code =>
        {
            if (code != "session_closed")
                ForgetCash(c => c.Remove(c.Closures, session));
        }).ConfigureAwait(false);
    }

    /// <summary>Undoes a reflected change of this engine's cash, in memory AND on disk: the
    /// removal is applied to the memory image and committed under a new version. Takes THIS
    /// engine's gate.</summary>
    internal void ForgetCash(Action<CashState> remove)
    {
        // Holds this engine's gate for both the in-memory removal and the disk commit, releasing
        // it in finally even on the early return.
        Enter();
        try
        {
            remove(_cash);
            // If the removal changed nothing, no version is spent and nothing is written.
            if (_cash.Dirty.Count == 0) return;
            // On a disk failure the image is reloaded from disk, which still has the session.
            try
            {
                // The version is bumped before the write; if the write throws, the image is
                // reloaded from disk and the exception is rethrown.
                _db.CommitMany([new HubCommit(CashModule, _cash.TakeChanges(), ++_cash.Version, _cash.CloudVersion)],
                    _epoch());
            }
            catch
            {
                _cash.LoadFrom(_db, null);
                throw;
            }
        }
        finally { _gate.Release(); }
    }

    // Only whole numbers from min up to 99999999999 are accepted: a fraction or an
    // out-of-range value is refused loudly, instead of truncated.
    private static long CashCents(Belbeza.Core.Hub.Input i, string name, long min)
    {
        // A number such as 12.0 passes, because it equals its truncation, but 12.5 fails. Values
        // below min or above 99,999,999,999 fail too. The result always fits in a long.
        if (i.Element(name) is not { ValueKind: JsonValueKind.Number } v || !v.TryGetDecimal(out var d)
            || d != decimal.Truncate(d) || d < min || d > 99_999_999_999m)
            throw Input.Invalid(name, "invalid_body");
        return (long)d;
    }

    // Whitespace runs collapsed, trimmed, null or empty absent, 400 cut BEFORE collapsing
    // (so an input past that cut stays REFUSED even if it collapses below 200), then the
    // <=200 bound AFTER, and the printable alphabet. A note over the limit that collapses
    // to exactly 200 is ACCEPTED.
    private static string? CashNote(Belbeza.Core.Hub.Input i)
    {
        // A missing "note" key is refused; only an explicit JSON null means no note.
        if (i.Element("note") is not { } element)
            throw Input.Invalid("note", "invalid_body");
        if (element.ValueKind == JsonValueKind.Null) return null;
        if (element.ValueKind != JsonValueKind.String || element.GetString()!.Length > 400)
            throw Input.Invalid("note", "invalid_body");
        var note = Input.Collapse(element.GetString()!);
        // Characters below space and DEL (127) are rejected after collapsing.
        if (note.Length > 200 || note.Any(c => c < ' ' || c == 127))
            throw Input.Invalid("note", "invalid_body");
        return note.Length == 0 ? null : note;
    }

    private void CashCheck(HubActor actor, int level)
    {
        // Module access is checked before level, so an inactive module reports module_inactive
        // even to low-level actors. Level 1 allows reads, 2 writes, and 3 viewing others'
        // sessions.
        if (!HasAccess(CashModule)) throw new HubTablesException(403, "module_inactive");
        if (actor.Level(CashModule) < level) throw new HubTablesException(403, "forbidden");
    }

    private async Task<HubTablesResponse> CashReadAsync(HubActor actor, Func<HubTablesResponse> read,
        CancellationToken ct)
    {
        // The access check and the read run inside the gate, so the read sees one consistent
        // state.
        await EnterAsync(ct).ConfigureAwait(false);
        try { CashCheck(actor, 1); return read(); }
        finally { _gate.Release(); }
    }

    private JsonObject CashOverview(HubActor actor)
    {
        var open = OpenCashSessions();
        var current = CashSessionFor(actor.UserId, open);
        // Only level 3 sees other sessions, oldest first; the actor's current session is never
        // repeated in others.
        JsonNode?[] others = actor.Level(CashModule) >= 3
            ? open.Where(c => c.Id != current?.Id).OrderBy(c => c.OpenedAt)
                .Select(c => (JsonNode?)CashRowJson(actor, c)).ToArray()
            : Array.Empty<JsonNode?>();
        return new JsonObject
        {
            ["current"] = current is null ? null : CashSessionJson(actor, current),
            ["others"] = new JsonArray(others),
            ["usersOpenCash"] = !StoreCashMode,
            ["offline"] = true,
        };
    }

    /// <summary>
    /// Produces the open-row shape: closure fields are null, and openingCents is 0 when the session
    /// has no local row.
    /// </summary>
    private static JsonObject CashRowJson(HubActor actor, OpenCash c) => new()
    {
        ["id"] = c.Id,
        ["number"] = c.Number,
        ["status"] = "open",
        ["openedAt"] = Iso(c.OpenedAt),
        ["openedByName"] = c.UserName,
        ["openingCents"] = c.OpeningCents ?? 0,
        ["closedAt"] = null,
        ["closedByName"] = null,
        ["countedCents"] = null,
        ["expectedCents"] = null,
        ["differenceCents"] = null,
        ["mine"] = c.UserId == actor.UserId,
        ["storeCash"] = c.StoreCash,
        ["conflictSessionId"] = c.ConflictSessionId,
    };

    /// <summary>A cursor request gets an empty page offline; without it the section is the
    /// open sessions plus the closures whose session this hub still has, with the connected
    /// field names (`number` is 0 for a session known only locally).</summary>
    private JsonObject CashHistory(HubActor actor, string query)
    {
        // Any cursor parameter, whatever its value, yields an empty final page, because offline
        // history is a single page.
        if (QueryPairs(query).Any(p => p.Name == "cursor"))
            return new JsonObject { ["rows"] = new JsonArray(), ["next"] = null, ["offline"] = true };
        var roster = _roster();
        var open = OpenCashSessions();
        var pending = _db.PendingAccounts(CashModule);
        var rows = open.Select(c => (
            c.OpenedAt, c.Id, json: CashHistoryRow(actor, c, null)))
            .ToList();
        foreach (var closure in _cash.Closures.Values)
        {
            if (open.Any(c => c.Id == closure.Id)) continue; // still open
            // A closure is skipped when its account has no pending changes and a roster exists
            // whose version differs from the closure's.
            if (!pending.Contains(closure.Id) && roster is not null
                && roster.Version != closure.RosterVersion) continue;
            var dbSession = _cash.Sessions[closure.Id];
            var rosterSession = roster?.CashSessions.FirstOrDefault(x => x.Id == closure.Id);
            // Roster data is preferred for number, user and device. Otherwise the local row is
            // used with number 0, and with neither, the closure is left out.
            var session = rosterSession is not null
                ? new OpenCash(rosterSession.Id, rosterSession.Number, rosterSession.UserId,
                    rosterSession.UserName, rosterSession.OpenedAt, dbSession, rosterSession.StoreCash,
                    rosterSession.HubDeviceId, rosterSession.ConflictSessionId, BaselineOf(rosterSession.Id))
                : dbSession is not null
                    ? new OpenCash(dbSession.Id, 0, dbSession.OpenedBy, dbSession.OpenedByName,
                        dbSession.OpenedAt, dbSession, dbSession.StoreCash, HubDeviceId, null,
                        BaselineOf(dbSession.Id))
                    : null;
            if (session is not null)
                rows.Add((session.OpenedAt, session.Id, CashHistoryRow(actor, session, closure)));
        }
        return new JsonObject
        {
            // Id desc as the stable tie-break: two sessions opened in the same instant
            // would sort unspecified otherwise.
            ["rows"] = new JsonArray(rows
                .OrderByDescending(x => x.OpenedAt).ThenByDescending(x => x.Id, StringComparer.Ordinal)
                .Select(x => (JsonNode)x.json).ToArray()),
            ["next"] = null,
            ["offline"] = true,
        };
    }

    /// <summary>One history row: the connected field names, closed or not. The closure fields -
    /// status, closedAt, closedByName, countedCents, expectedCents, differenceCents,
    /// salesTotalCents - are taken from CashSessionJson, the SAME serializer as the detail
    /// route: the row and the detail cannot disagree.</summary>
    private JsonObject CashHistoryRow(HubActor actor, OpenCash c, CashClosureRow? closed)
    {
        // DeepClone is needed because a JsonNode already attached to the detail object cannot be
        // added to a second parent.
        var detail = CashSessionJson(actor, c, closed);
        var n = CashRowJson(actor, c);
        foreach (var k in new[] { "status", "closedAt", "closedByName", "countedCents",
            "expectedCents", "differenceCents", "salesTotalCents" })
            n[k] = detail[k]?.DeepClone();
        return n;
    }

    internal CashUnreflected Unreflected(HubCashBaseline b) => Unreflected(b.HubEpoch, b.HubSeq);

    internal CashUnreflected UnreflectedNow()
    {
        var snapshot = CashSnapshot;
        // Uses the snapshot's epoch and applied-through position only while the epoch is current,
        // otherwise (null, null).
        return snapshot?.Epoch == _epoch() ? Unreflected(snapshot.Epoch, snapshot.AppliedThrough) : Unreflected(null, null);
    }
}
