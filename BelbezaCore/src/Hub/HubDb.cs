using System.Globalization;
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Security;

namespace Belbeza.Core.Hub;

/// <summary>
/// O SQLite do hub – a fonte primária das views. Encriptado em repouso
/// (SQLCipher) e com chave DPAPI; cache de montagem (`mirror`) e buffer de escrita (`oplog`) dentro do
/// mesmo ficheiro, separados por `module`.
/// </summary>
public sealed class HubDb : IDisposable
{
    /// <summary>Ficheiro da base dentro da pasta de estado do hub.</summary>
    public const string FileName = "hub.db";

    /// <summary>Versão do schema (`PRAGMA user_version`); a migração é sempre incremental.</summary>
    private const int SchemaVersion = 2;

    private readonly SqliteConnection _conn;
    /// <summary>
    /// One connection is shared by every method; each public call takes this lock so commands and
    /// transactions from different threads never interleave on it.
    /// </summary>
    private readonly Lock _lock = new();

    /// <summary>
    /// The SQLite native provider must be initialised once before any connection is created; the
    /// static constructor guarantees this before Open runs.
    /// </summary>
    static HubDb() => SQLitePCL.Batteries_V2.Init();

    private HubDb(SqliteConnection conn) => _conn = conn;

    /// <summary>
    /// A chave da base, guardada no cofre de segredos; na primeira vez gera-se uma nova (32 bytes
    /// aleatórios) e fica lá guardada.
    /// </summary>
    public static byte[] KeyFrom(SecretStore store)
    {
        ArgumentNullException.ThrowIfNull(store);
        // Once a key has been stored, it is reused on every start. Losing it from the store makes
        // the existing file unreadable.
        var adopted = store.Get("hub_db_key");
        if (adopted != null)
            return Convert.FromHexString(adopted);

        // A new random 32-byte key is created only when none is stored; it is saved before it is
        // returned, so the next start opens the same file.
        var chave = RandomNumberGenerator.GetBytes(32);
        store.Set(("hub_db_key", Convert.ToHexString(chave)));
        return chave;
    }

    /// <summary>Abre (e cria se preciso) a base encriptada, com WAL e o schema aplicado.</summary>
    public static HubDb Open(string path, byte[] key)
    {
        ArgumentNullException.ThrowIfNull(key);
        // Only a 32-byte key is accepted, the size KeyFrom generates.
        if (key.Length != 32) throw new ArgumentException("A chave do banco tem 32 bytes.", nameof(key));

        // Pooling is off, so disposing this connection really closes the file and no pooled handle
        // stays open with the key applied.
        var sb = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false };

        var conn = new SqliteConnection(sb.ToString());
        conn.Open();
        try
        {
            // A chave tem de ser o primeiro comando da ligação, antes de qualquer acesso à cifra.
            Exec(conn, "PRAGMA key = \"x'" + Convert.ToHexString(key) + "'\";");
            Exec(conn, "PRAGMA journal_mode = WAL; PRAGMA synchronous = NORMAL; PRAGMA temp_store = MEMORY; PRAGMA secure_delete = ON;");

            var db = new HubDb(conn);
            db.Migrate();
            return db;
        }
        catch
        {
            conn.Dispose();
            throw;
        }
    }

    private void Migrate()
    {
        // A fresh file reports user_version 0, so every migration step below runs on it.
        var v = Convert.ToInt32(Scalar("PRAGMA user_version;")!, CultureInfo.InvariantCulture);
        // Each step runs only when the stored version is below its number. CREATE ... IF NOT
        // EXISTS lets a step repeat harmlessly if a run stopped before user_version was written.
        if (v < 1)
            Exec(_conn, """
                CREATE TABLE IF NOT EXISTS meta (key TEXT PRIMARY KEY, value TEXT);
                CREATE TABLE IF NOT EXISTS roster (id INTEGER PRIMARY KEY CHECK (id = 1), version TEXT NOT NULL, json TEXT NOT NULL, fetched_at INTEGER NOT NULL);
                CREATE TABLE IF NOT EXISTS login_guard (
                  kind TEXT NOT NULL, user_id TEXT NOT NULL, cred_fp TEXT NOT NULL,
                  cloud_failed INTEGER NOT NULL, cloud_locked INTEGER,
                  failed INTEGER NOT NULL, locked_until INTEGER,
                  PRIMARY KEY (kind, user_id));
                CREATE TABLE IF NOT EXISTS sessions (
                  token_hash BLOB PRIMARY KEY, device_id TEXT NOT NULL, user_id TEXT NOT NULL, kind TEXT NOT NULL, cred_fp TEXT NOT NULL,
                  created_at INTEGER NOT NULL, last_used_at INTEGER NOT NULL, expires_at INTEGER, revoked_at INTEGER);
                CREATE INDEX IF NOT EXISTS sessions_device ON sessions (device_id) WHERE revoked_at IS NULL;
                CREATE TABLE IF NOT EXISTS mirror (module TEXT NOT NULL, name TEXT NOT NULL, json TEXT NOT NULL, PRIMARY KEY (module, name));
                CREATE TABLE IF NOT EXISTS mirror_state (module TEXT PRIMARY KEY, version INTEGER NOT NULL, generated_at TEXT NOT NULL, fetched_at INTEGER NOT NULL);
                """);
        if (v < 2)
            Exec(_conn, TablesSchema);
        // The version is written last, so a failure during the steps leaves the old number and the
        // steps run again on the next open.
        Exec(_conn, $"PRAGMA user_version = {SchemaVersion};");
    }

    /// <summary>As peças genéricas do módulo "tables" – espelho completo das tabelas + oplog das escritas.</summary>
    private const string TablesSchema = """
        CREATE TABLE IF NOT EXISTS tables_rows (module TEXT NOT NULL, tbl TEXT NOT NULL, id TEXT NOT NULL, json TEXT NOT NULL, PRIMARY KEY (module, tbl, id));
        CREATE TABLE IF NOT EXISTS tables_state (module TEXT PRIMARY KEY, version INTEGER NOT NULL, cloud_version INTEGER NOT NULL, loaded_at INTEGER NOT NULL);
        CREATE TABLE IF NOT EXISTS oplog (
          epoch INTEGER NOT NULL, seq INTEGER NOT NULL, op_id TEXT NOT NULL UNIQUE, at INTEGER NOT NULL,
          user_id TEXT NOT NULL, device_id TEXT NOT NULL, method TEXT NOT NULL, path TEXT NOT NULL, body TEXT NOT NULL,
          module TEXT NOT NULL, accounts TEXT NOT NULL, status TEXT NOT NULL DEFAULT 'pending', code TEXT, response TEXT,
          sent_at INTEGER, done_at INTEGER,
          PRIMARY KEY (epoch, seq));
        CREATE INDEX IF NOT EXISTS oplog_pending ON oplog (epoch, seq) WHERE status = 'pending';
        """;

    // --- Cache do utilizador (T5.5) ------------------------------------------------------------

    /// <summary>Um valor de meta (chave → valor), ou null se não existir.</summary>
    public string? Meta(string key) => Locked(() =>
    {
        using var cmd = Command("SELECT value FROM meta WHERE key = $k", ("$k", key));
        return cmd.ExecuteScalar() as string;
    });

    /// <summary>Define um valor de meta (null apaga).</summary>
    public void SetMeta(string key, string? value) => Locked(() =>
    {
        // A null value deletes the key instead of storing NULL, so Meta never tells apart a
        // missing key and a cleared one.
        using var cmd = value == null
            ? Command("DELETE FROM meta WHERE key = $k", ("$k", key))
            : Command("INSERT INTO meta (key, value) VALUES ($k, $v) "
                    + "ON CONFLICT (key) DO UPDATE SET value = excluded.value", ("$k", key), ("$v", value));
        cmd.ExecuteNonQuery();
    });

    /// <summary>O roster em cache (versão, JSON, quando o cloud confirmou por último), ou null.</summary>
    public (string Version, string Json, long FetchedAt)? Roster() => Locked<(string Version, string Json, long FetchedAt)?>(() =>
    {
        using var cmd = Command("SELECT version, json, fetched_at FROM roster WHERE id = 1");
        using var r = cmd.ExecuteReader();
        // The roster table holds at most one row, since its CHECK constraint allows only id 1.
        return r.Read() ? (r.GetString(0), r.GetString(1), r.GetInt64(2)) : null;
    });

    /// <summary>Guarda um roster validado e assinado (uma linha só).</summary>
    public void SaveRoster(string version, string json, long fetchedAt) => Locked(() =>
    {
        using var cmd = Command(
            "INSERT INTO roster (id, version, json, fetched_at) VALUES (1, $v, $j, $f) "
          + "ON CONFLICT (id) DO UPDATE SET version = excluded.version, json = excluded.json, fetched_at = excluded.fetched_at",
            ("$v", version), ("$j", json), ("$f", fetchedAt));
        cmd.ExecuteNonQuery();
    });

    /// <summary>O cloud confirmou que o roster está igual – renova a idade.</summary>
    public void TouchRoster(long fetchedAt) => Locked(() =>
    {
        // If no roster has been saved yet, this updates nothing.
        using var cmd = Command("UPDATE roster SET fetched_at = $f WHERE id = 1", ("$f", fetchedAt));
        cmd.ExecuteNonQuery();
    });

    /// <summary>A guarda do login de um utilizador, ou null se não houver.</summary>
    internal GuardRow? Guard(string kind, string userId) => Locked(() =>
    {
        using var cmd = Command("SELECT cred_fp, cloud_failed, cloud_locked, failed, locked_until FROM login_guard WHERE kind = $k AND user_id = $u",
            ("$k", kind), ("$u", userId));
        using var r = cmd.ExecuteReader();
        return r.Read()
            ? new GuardRow(r.GetString(0), r.GetInt32(1), r.IsDBNull(2) ? null : r.GetInt64(2), r.GetInt32(3), r.IsDBNull(4) ? null : r.GetInt64(4))
            : null;
    });

    /// <summary>Grava (ou atualiza) a guarda do login de um utilizador.</summary>
    internal void SaveGuard(string kind, string userId, GuardRow row) => Locked(() =>
    {
        using var cmd = Command(
            "INSERT INTO login_guard (kind, user_id, cred_fp, cloud_failed, cloud_locked, failed, locked_until) VALUES ($k, $u, $fp, $cf, $cl, $f, $l)\n"
          + "ON CONFLICT (kind, user_id) DO UPDATE SET cred_fp = excluded.cred_fp, cloud_failed = excluded.cloud_failed, cloud_locked = excluded.cloud_locked,\n"
          + "  failed = excluded.failed, locked_until = excluded.locked_until",
            ("$k", kind), ("$u", userId), ("$fp", row.CredFp), ("$cf", row.CloudFailed), ("$cl", row.CloudLocked), ("$f", row.Failed), ("$l", row.LockedUntil));
        cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// Um dispositivo, uma sessão ativa – abrir a seguir revoga as anteriores.
    /// </summary>
    internal void StartSession(SessionRow s) => Locked(() =>
    {
        // Revoking the device's earlier active sessions and inserting the new one happen in one
        // transaction, so a device never ends up with zero or two active sessions after a partial
        // failure.
        using var tx = _conn.BeginTransaction();
        using (var revoke = Command(
            "UPDATE sessions SET revoked_at = $now WHERE device_id = $d AND revoked_at IS NULL", ("$now", s.CreatedAt), ("$d", s.DeviceId)))
        { revoke.Transaction = tx; revoke.ExecuteNonQuery(); }
        using (var ins = Command(
            "INSERT INTO sessions (token_hash, device_id, user_id, kind, cred_fp, created_at, last_used_at, expires_at) "
          + "VALUES ($t, $d, $u, $k, $fp, $c, $c, $e)",
            ("$t", s.TokenHash), ("$d", s.DeviceId), ("$u", s.UserId), ("$k", s.Kind), ("$fp", s.CredFp), ("$c", s.CreatedAt), ("$e", s.ExpiresAt)))
        { ins.Transaction = tx; ins.ExecuteNonQuery(); }
        tx.Commit();
    });

    /// <summary>A sessão deste token, mesmo revogada ou expirada.</summary>
    internal SessionRow? Session(byte[] tokenHash) => Locked(() =>
    {
        using var cmd = Command(
            "SELECT token_hash, device_id, user_id, kind, cred_fp, created_at, last_used_at, expires_at, revoked_at "
          + "FROM sessions WHERE token_hash = $t", ("$t", tokenHash));
        using var r = cmd.ExecuteReader();
        return r.Read()
            ? new SessionRow((byte[])r[0], r.GetString(1), r.GetString(2), r.GetString(3), r.GetString(4), r.GetInt64(5), r.GetInt64(6),
                r.IsDBNull(7) ? null : r.GetInt64(7), r.IsDBNull(8) ? null : r.GetInt64(8))
            : null;
    });

    /// <summary>Sessões ativas (não revogadas).</summary>
    internal IReadOnlyList<SessionRow> ActiveSessions() => Locked(() =>
    {
        using var cmd = Command(
            "SELECT token_hash, device_id, user_id, kind, cred_fp, created_at, last_used_at, expires_at, revoked_at "
          + "FROM sessions WHERE revoked_at IS NULL");
        using var r = cmd.ExecuteReader();
        var list = new List<SessionRow>();
        while (r.Read())
            list.Add(new SessionRow((byte[])r[0], r.GetString(1), r.GetString(2), r.GetString(3), r.GetString(4),
                r.GetInt64(5), r.GetInt64(6), r.IsDBNull(7) ? null : r.GetInt64(7), null));
        return list;
    });

    /// <summary>Revoga uma sessão (T5.3 – logout, e a rejeição por roster novo ou utilizador apagado).</summary>
    internal void RevokeSession(byte[] tokenHash, long now) => Locked(() =>
    {
        // A session that is already revoked keeps its original revocation time.
        using var cmd = Command("UPDATE sessions SET revoked_at = $now WHERE token_hash = $t AND revoked_at IS NULL",
            ("$now", now), ("$t", tokenHash));
        cmd.ExecuteNonQuery();
    });

    /// <summary>Renova o último uso de uma sessão.</summary>
    internal void TouchSession(byte[] tokenHash, long now) => Locked(() =>
    {
        using var cmd = Command("UPDATE sessions SET last_used_at = $now WHERE token_hash = $t", ("$now", now), ("$t", tokenHash));
        cmd.ExecuteNonQuery();
    });

    /// <summary>Apaga o que está revogado há muito.</summary>
    internal void PurgeSessions(long olderThan) => Locked(() =>
    {
        // Only revoked sessions older than the cutoff are deleted; active sessions and expired but
        // unrevoked ones remain.
        using var cmd = Command("DELETE FROM sessions WHERE revoked_at IS NOT NULL AND revoked_at < $t", ("$t", olderThan));
        cmd.ExecuteNonQuery();
    });

    // --- Cache de montagem: o espelho do cloud ---------------------

    /// <summary>
    /// Substitui o espelho de um módulo de uma vez, de forma atómica: o cloud entregou uma revisão
    /// completa (`kind:"full"`, ou o snapshot de um resync), e uma a meio nunca fica visível.
    /// </summary>
    public void ReplaceMirror(string module, long version, string generatedAt,
        IReadOnlyDictionary<string, string> tables, long fetchedAt) => Locked(() =>
    {
        // The old rows are deleted and the new set is inserted inside one transaction, so readers
        // never see a half-replaced mirror. Table names missing from the new set disappear.
        using var tx = _conn.BeginTransaction();
        using (var cmd = Command("DELETE FROM mirror WHERE module = $m", ("$m", module)))
        { cmd.Transaction = tx; cmd.ExecuteNonQuery(); }

        foreach (var (name, json) in tables)
        {
            using var cmd = Command("INSERT INTO mirror (module, name, json) VALUES ($m, $n, $j)", ("$m", module), ("$n", name), ("$j", json));
            cmd.Transaction = tx;
            cmd.ExecuteNonQuery();
        }

        // The mirror state is upserted in the same transaction, so the version always matches the
        // stored tables.
        using (var cmd = Command(
            "INSERT INTO mirror_state (module, version, generated_at, fetched_at) VALUES ($m, $v, $g, $f) "
          + "ON CONFLICT (module) DO UPDATE SET version = excluded.version, generated_at = excluded.generated_at, fetched_at = excluded.fetched_at",
            ("$m", module), ("$v", version), ("$g", generatedAt), ("$f", fetchedAt)))
        { cmd.Transaction = tx; cmd.ExecuteNonQuery(); }

        tx.Commit();
    });

    /// <summary>Apaga o espelho e o estado de um módulo (T5.5: "limpar cache").</summary>
    public void ClearMirror(string module) => Locked(() =>
    {
        using var tx = _conn.BeginTransaction();
        // Both deletes share the one module parameter and commit together, so the rows and their
        // state are removed as a pair.
        foreach (var sql in ClearMirrorSql)
        {
            using var cmd = Command(sql, ("$m", module));
            cmd.Transaction = tx;
            cmd.ExecuteNonQuery();
        }
        tx.Commit();
    });

    /// <summary>Tudo o que se limpa do espelho de um módulo.</summary>
    private static readonly string[] ClearMirrorSql =
    [
        "DELETE FROM mirror WHERE module = $m",
        "DELETE FROM mirror_state WHERE module = $m",
    ];

    /// <summary>(versão, quando foi gerada no cloud, quando o conector a buscou) – ou null se o módulo nunca sincronizou.</summary>
    public (long Version, string GeneratedAt, long FetchedAt)? MirrorState(string module) => Locked<(long Version, string GeneratedAt, long FetchedAt)?>(() =>
    {
        using var cmd = Command("SELECT version, generated_at, fetched_at FROM mirror_state WHERE module = $m", ("$m", module));
        using var r = cmd.ExecuteReader();
        return r.Read() ? (r.GetInt64(0), r.GetString(1), r.GetInt64(2)) : null;
    });

    /// <summary>O JSON cru de uma tabela do espelho (padrão-S), ou null se não existir.</summary>
    public string? MirrorTable(string module, string name) => Locked(() =>
    {
        using var cmd = Command("SELECT json FROM mirror WHERE module = $m AND name = $n", ("$m", module), ("$n", name));
        return cmd.ExecuteScalar() as string;
    });

    /// <summary>Os nomes das tabelas espelhadas de um módulo (por ordem estável).</summary>
    public IReadOnlyList<string> MirrorTables(string module) => Locked(() =>
    {
        using var cmd = Command("SELECT name FROM mirror WHERE module = $m ORDER BY name", ("$m", module));
        using var r = cmd.ExecuteReader();
        var list = new List<string>();
        while (r.Read()) list.Add(r.GetString(0));
        return list;
    });

    // --- Espelho de tabelas completo, uma linha por registo (módulo "tables") -----------------

    /// <summary>(versão local, versão do cloud, quando se carregou o snapshot) – ou null se o módulo nunca carregou.</summary>
    public (long Version, long CloudVersion, long LoadedAt)? TablesState(string module) => Locked<(long Version, long CloudVersion, long LoadedAt)?>(() =>
    {
        using var cmd = Command("SELECT version, cloud_version, loaded_at FROM tables_state WHERE module = $m", ("$m", module));
        using var r = cmd.ExecuteReader();
        return r.Read() ? (r.GetInt64(0), r.GetInt64(1), r.GetInt64(2)) : null;
    });

    /// <summary>As linhas (tabela, id, JSON) de um módulo.</summary>
    public IReadOnlyList<(string Table, string RowId, string Json)> TablesRows(string module) => Locked(() =>
    {
        using var cmd = Command("SELECT tbl, id, json FROM tables_rows WHERE module = $m", ("$m", module));
        using var r = cmd.ExecuteReader();
        var list = new List<(string, string, string)>();
        while (r.Read()) list.Add((r.GetString(0), r.GetString(1), r.GetString(2)));
        return list;
    });

    /// <summary>
    /// Substitui o espelho completo de um módulo de uma vez (o `full` inicial, ou o snapshot de um
    /// resync): as linhas e o estado saem juntos – nunca se vê uma revisão a meio.
    /// </summary>
    public void ReplaceTablesRows(string module,
        IEnumerable<(string Table, string RowId, string? Json)> rows, long version, long cloudVersion, long loadedAt) =>
        Locked(() =>
        {
            using var tx = _conn.BeginTransaction();
            // A full replacement drops every row of the module first; rows missing from the
            // snapshot are removed rather than kept.
            Run(tx, "DELETE FROM tables_rows WHERE module = $m", ("$m", module));
            UpsertRows(tx, module, rows);
            // A full snapshot is the only path that sets loaded_at.
            SaveState(tx, module, version, cloudVersion, loadedAt);
            tx.Commit();
        });

    /// <summary>
    /// Aplica uma revisão OU grava uma escrita local – na MESMA transação das linhas, para a
    /// fronteira entre o que é espelho e o que é por enviar nunca ficar a meio.
    /// </summary>
    /// <param name="op">A escrita completa, quando há (`changes` com alguma coisa); null numa revisão do cloud.</param>
    /// <returns>A operação gravada, ou null se não havia.</returns>
    public HubOp? CommitTables(string module,
        IEnumerable<(string Table, string RowId, string? Json)> changes, long version, long cloudVersion,
        long epoch, HubOpDraft? op) => CommitMany(
            [new HubCommit(module, changes, version, cloudVersion)], epoch, op);

    /// <summary>
    /// Aplica as revisões de VÁRIOS módulos e grava a escrita a seguir — tudo na MESMA transação, para
    /// que uma escrita nunca fique activa sem a sua própria operação no oplog.
    /// </summary>
    public HubOp? CommitMany(IReadOnlyList<HubCommit> commits, long epoch, HubOpDraft? op = null) => Locked(() =>
    {
        // All module row changes, their state updates and the optional oplog insert commit or roll
        // back together, so applied local rows and their pending operation never diverge.
        using var tx = _conn.BeginTransaction();

        foreach (var c in commits)
        {
            // A null JSON means the row was deleted; any other value inserts the row or replaces
            // its JSON.
            foreach (var (table, rowId, json) in c.Changes)
            {
                if (json == null)
                    Run(tx, "DELETE FROM tables_rows WHERE module = $m AND tbl = $t AND id = $i",
                        ("$m", c.Module), ("$t", table), ("$i", rowId));
                else
                    Run(tx, "INSERT INTO tables_rows (module, tbl, id, json) VALUES ($m, $t, $i, $j) "
                          + "ON CONFLICT (module, tbl, id) DO UPDATE SET json = excluded.json",
                        ("$m", c.Module), ("$t", table), ("$i", rowId), ("$j", json));
            }
            // No loadedAt is passed here, so the snapshot time stays as it was and only the
            // version numbers move.
            SaveState(tx, c.Module, c.Version, c.CloudVersion);
        }

        HubOp? saved = null;
        if (op != null)
        {
            // Sequence numbers restart per epoch: the next seq is the highest already stored for
            // this epoch plus one, so the first operation of a fresh epoch gets 1 and one after
            // seq 7 gets 8. Reading and inserting inside the same transaction and under the lock
            // keeps two writes from taking the same (epoch, seq).
            using var seqC = Command("SELECT coalesce(max(seq), 0) + 1 FROM oplog WHERE epoch = $e", ("$e", epoch));
            seqC.Transaction = tx;
            var seq = Convert.ToInt64(seqC.ExecuteScalar(), CultureInfo.InvariantCulture);
            // Accounts are stored as one comma-joined string; PendingAccounts splits it back on
            // commas, so an account name must not itself contain a comma.
            var accounts = string.Join(',', op.Accounts);
            Run(tx, "INSERT INTO oplog (epoch, seq, op_id, at, user_id, device_id, method, path, body, module, accounts)\n"
                  + "VALUES ($e, $s, $o, $a, $u, $d, $me, $p, $b, $mo, $ac)",
                ("$e", epoch), ("$s", seq), ("$o", op.OpId), ("$a", op.At), ("$u", op.UserId), ("$d", op.DeviceId),
                ("$me", op.Method), ("$p", op.Path), ("$b", op.Body), ("$mo", op.Module), ("$ac", accounts));
            // The returned operation mirrors what was just inserted, with the status the column
            // default gives it and no code or response yet.
            saved = new HubOp(epoch, seq, op.OpId, op.At, op.UserId, op.DeviceId, op.Method, op.Path, op.Body,
                op.Module, accounts, "pending", null, null);
        }

        tx.Commit();
        return saved;
    });

    /// <summary>O oplog posterior a um cursor, por ordem de envio.</summary>
    public IReadOnlyList<HubOp> OpsAfter(long epoch, long afterSeq, int limit) => Locked(() =>
    {
        using var cmd = Command(
            "SELECT * FROM oplog WHERE epoch = $e AND seq > $s ORDER BY seq LIMIT $l", ("$e", epoch), ("$s", afterSeq), ("$l", limit));
        return ReadOps(cmd);
    });

    /// <summary>As épocas do cloud que ainda têm operações por confirmar, por ordem.</summary>
    public IReadOnlyList<long> PendingEpochs() => Locked(() =>
    {
        // Epochs come back in ascending order, so older epochs are handled first.
        using var cmd = Command("SELECT DISTINCT epoch FROM oplog WHERE status = 'pending' ORDER BY epoch");
        using var r = cmd.ExecuteReader();
        var list = new List<long>();
        while (r.Read()) list.Add(r.GetInt64(0));
        return list;
    });

    /// <summary>Todo o oplog, por ordem de envio (a UI diferencial).</summary>
    public IReadOnlyList<HubOp> AllOps() => Locked(() =>
    {
        using var cmd = Command("SELECT * FROM oplog ORDER BY epoch, seq");
        return ReadOps(cmd);
    });

    /// <summary>As operações rejeitadas, para a lista de revisão (T5.3).</summary>
    public IReadOnlyList<HubOp> RejectedOps() => Locked(() =>
    {
        using var cmd = Command("SELECT * FROM oplog WHERE status = 'rejected' ORDER BY epoch, seq");
        return ReadOps(cmd);
    });

    /// <summary>Quantas operações faltam confirmar (opcionalmente dum módulo).</summary>
    public int PendingOps(string? module = null) => Locked(() =>
    {
        using var cmd = module == null
            ? Command("SELECT count(*) FROM oplog WHERE status = 'pending'")
            : Command("SELECT count(*) FROM oplog WHERE status = 'pending' AND module = $m", ("$m", module));
        return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
    });

    /// <summary>
    /// Os projetos que têm escrita pendente à espera do cloud (opcionalmente dum módulo).
    /// </summary>
    public IReadOnlySet<string> PendingAccounts(string? module = null)
    {
        var s = new HashSet<string>(StringComparer.Ordinal);
        // The set is filled inside the lock and returned after it is released; duplicate accounts
        // across operations collapse into one entry, compared ordinally.
        Locked(() =>
        {
            using var cmd = module == null
                ? Command("SELECT accounts FROM oplog WHERE status = 'pending'")
                : Command("SELECT accounts FROM oplog WHERE status = 'pending' AND module = $m", ("$m", module));
            using var r = cmd.ExecuteReader();
            while (r.Read())
                foreach (var a in r.GetString(0).Split(',', StringSplitOptions.RemoveEmptyEntries)) s.Add(a);
        });
        return s;
    }

    /// <summary>
    /// As operações dos módulos indicados que o cloud ainda não tem. Com o cursor do cloud
    /// (`epoch`, `seq`): as posteriores a ele e as pendentes de épocas anteriores; sem cursor, as
    /// pendentes. As rejeitadas ficam sempre de fora.
    /// </summary>
    public IReadOnlyList<HubOp> OpsNotIn(long? epoch, long? seq, IReadOnlyCollection<string> modules)
    {
        return Locked(() =>
        {
            var gravou = epoch is { } && seq is { };
            // With a cloud cursor at epoch 5, seq 10: every operation of epoch 6 or later, epoch 5
            // operations from seq 11 on, and operations of epochs below 5 only while still
            // pending. Without a full cursor, only pending operations qualify.
            var cond = gravou ? "(epoch > $e OR (epoch = $e AND seq > $s) OR (epoch < $e AND status = 'pending'))" : "status = 'pending'";
            // Each module gets its own numbered parameter ($m0, $m1, ...) so the IN list is built
            // from placeholders and no module name is spliced into the SQL text.
            var names = modules.Select((_, n) => "$m" + n.ToString(CultureInfo.InvariantCulture)).ToList();
            // Both cursor parameters are always bound, with 0 when absent, because the SQL text
            // may name them even when the pending-only condition is chosen.
            var ps = new List<(string, object?)> { ("$e", epoch ?? 0), ("$s", seq ?? 0) };
            ps.AddRange(modules.Select((m, n) => (names[n], (object?)m)));
            using var cmd = Command(
                $"SELECT * FROM oplog WHERE status <> 'rejected' AND {cond} AND module IN ({string.Join(',', names)}) ORDER BY epoch, seq",
                [.. ps]);
            return ReadOps(cmd);
        });
    }

    /// <summary>Regista o resultado de uma operação (applied/rejected/conflict).</summary>
    public void MarkOp(long epoch, long seq, string status, string? code, string? response, long now) => Locked(() =>
    {
        // This sets the final outcome, code and response for a single (epoch, seq) and stamps
        // done_at; an unknown pair changes nothing.
        using var cmd = Command(
            "UPDATE oplog SET status = $st, code = $c, response = $r, done_at = $n WHERE epoch = $e AND seq = $s",
            ("$st", status), ("$c", code), ("$r", response), ("$n", now), ("$e", epoch), ("$s", seq));
        cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// O cloud confirmou até `through`: as operações pendentes dessa época até aí passam a aplicadas.
    /// </summary>
    public void MarkAppliedThrough(long epoch, long through, long now) => Locked(() =>
    {
        using var cmd = Command(
            "UPDATE oplog SET status = 'applied', done_at = $n WHERE epoch = $e AND seq <= $s AND status = 'pending'",
            ("$n", now), ("$e", epoch), ("$s", through));
        cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// Marca como enviadas as operações de uma época entre `fromSeq` e `toSeq` (inclusive).
    /// </summary>
    public void MarkSent(long epoch, long fromSeq, long toSeq, long now) => Locked(() =>
    {
        using var cmd = Command(
            "UPDATE oplog SET sent_at = $n WHERE epoch = $e AND seq BETWEEN $a AND $b",
            ("$n", now), ("$e", epoch), ("$a", fromSeq), ("$b", toSeq));
        cmd.ExecuteNonQuery();
    });

    private static List<HubOp> ReadOps(SqliteCommand cmd)
    {
        using var r = cmd.ExecuteReader();
        var list = new List<HubOp>();
        while (r.Read())
            list.Add(new HubOp(r.GetInt64(r.GetOrdinal("epoch")), r.GetInt64(r.GetOrdinal("seq")), r.GetString(r.GetOrdinal("op_id")),
                r.GetInt64(r.GetOrdinal("at")), r.GetString(r.GetOrdinal("user_id")), r.GetString(r.GetOrdinal("device_id")),
                r.GetString(r.GetOrdinal("method")), r.GetString(r.GetOrdinal("path")), r.GetString(r.GetOrdinal("body")),
                r.GetString(r.GetOrdinal("module")), r.GetString(r.GetOrdinal("accounts")), r.GetString(r.GetOrdinal("status")),
                r.IsDBNull(r.GetOrdinal("code")) ? null : r.GetString(r.GetOrdinal("code")),
                r.IsDBNull(r.GetOrdinal("response")) ? null : r.GetString(r.GetOrdinal("response"))));
        return list;
    }

    private void UpsertRows(SqliteTransaction tx, string module, IEnumerable<(string Table, string RowId, string Json)> rows)
    {
        // One prepared command is reused for every row and only the parameter values change, so
        // large snapshots avoid building a new command each time.
        using var cmd = Command(
            "INSERT INTO tables_rows (module, tbl, id, json) VALUES ($m, $t, $i, $j) "
          + "ON CONFLICT (module, tbl, id) DO UPDATE SET json = excluded.json");
        cmd.Transaction = tx;
        cmd.Parameters.AddWithValue("$m", module);
        var pT = cmd.Parameters.AddWithValue("$t", "");
        var pI = cmd.Parameters.AddWithValue("$i", "");
        var pJ = cmd.Parameters.AddWithValue("$j", "");
        foreach (var (table, rowId, json) in rows)
        {
            pT.Value = table;
            pI.Value = rowId;
            pJ.Value = json;
            cmd.ExecuteNonQuery();
        }
    }

    private void SaveState(SqliteTransaction tx, string module, long version, long cloudVersion, long? loadedAt = null)
    {
        // O loaded_at só avança em revisões completas; a escrita offline mexe no número e não no
        // snapshot. Sem valor, preserva-se o que estava (ou 0 num módulo estreante).
        if (loadedAt is { } loaded)
            Run(tx, "INSERT INTO tables_state (module, version, cloud_version, loaded_at) VALUES ($m, $v, $c, $l) "
                  + "ON CONFLICT (module) DO UPDATE SET version = excluded.version, cloud_version = excluded.cloud_version, loaded_at = excluded.loaded_at",
                ("$m", module), ("$v", version), ("$c", cloudVersion), ("$l", loaded));
        else
            Run(tx, "INSERT INTO tables_state (module, version, cloud_version, loaded_at) VALUES ($m, $v, $c, 0) "
                  + "ON CONFLICT (module) DO UPDATE SET version = excluded.version, cloud_version = excluded.cloud_version",
                ("$m", module), ("$v", version), ("$c", cloudVersion));
    }

    /// <summary>Apaga as linhas e o estado de um módulo (T5.5 – limpar cache).</summary>
    public void ClearTablesRows(string module) => Locked(() =>
    {
        using var tx = _conn.BeginTransaction();
        Run(tx, "DELETE FROM tables_rows WHERE module = $m", ("$m", module));
        Run(tx, "DELETE FROM tables_state WHERE module = $m", ("$m", module));
        tx.Commit();
    });

    private void Run(SqliteTransaction tx, string sql, params (string Name, object? Value)[] args)
    {
        using var cmd = Command(sql, args);
        cmd.Transaction = tx;
        cmd.ExecuteNonQuery();
    }

    private T Locked<T>(Func<T> f) { using (_lock.EnterScope()) return f(); }
    private void Locked(Action f) { using (_lock.EnterScope()) f(); }

    private SqliteCommand Command(string sql, params (string Name, object? Value)[] args)
    {
        var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in args)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd;
    }

    private object? Scalar(string sql)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        return cmd.ExecuteScalar();
    }

    private static void Exec(SqliteConnection conn, string sql)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Dispose takes the lock, so it waits for any call in progress before closing the connection.
    /// </summary>
    public void Dispose() { using (_lock.EnterScope()) _conn.Dispose(); }

    /// <summary>A guarda do login, na forma das colunas (kind continua à parte, que é parte da chave).</summary>
    internal sealed record GuardRow(string CredFp, int CloudFailed, long? CloudLocked, int Failed, long? LockedUntil);

    /// <summary>Uma sessão do login, na forma no disco.</summary>
    internal sealed record SessionRow(byte[] TokenHash, string DeviceId, string UserId, string Kind, string CredFp,
        long CreatedAt, long LastUsedAt, long? ExpiresAt, long? RevokedAt);
}
