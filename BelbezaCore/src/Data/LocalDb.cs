using System.Globalization;
using Microsoft.Data.Sqlite;
using Belbeza.Core.Api;
using Belbeza.Core.Sales;

namespace Belbeza.Core.Data;

/// <summary>Local offline store: product catalog + outbox of pending sales (SQLite).</summary>
public sealed class LocalDb : IDisposable
{
    public const string FileName = "belbeza.db";
    // Não esquecer: o número da última migração aplicada.
    private const int SchemaVersion = 15;
    // The sale-search projection. Order is load-bearing: ReadProducts reads by index
    // (0..10) — always append new columns at the end.
    private const string ProductColumns =
        "id, code, gtin, description, price_cents, active, photo_id, category_id, sold_by_weight, " +
        "tare_grams, groupable";

    /// <summary>
    /// The only connection this instance uses. Every public method reaches it through RunAsync,
    /// while Open and Migrate use it directly before any caller holds the instance.
    /// </summary>
    private readonly SqliteConnection _conn;
    /// <summary>
    /// Starts with one free slot, so at most one unit of work touches _conn at a time. Transactions
    /// opened inside a RunAsync body therefore never interleave with another caller's statements.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    /// <summary>
    /// Initialises the SQLitePCL native provider once per process, before any SqliteConnection in
    /// this type can be created or opened.
    /// </summary>
    static LocalDb() => SQLitePCL.Batteries_V2.Init();

    private LocalDb(SqliteConnection conn) => _conn = conn;

    /// <summary>
    /// Callers must dispose the returned instance, which owns the connection. If Migrate throws,
    /// the already-opened connection is not disposed here.
    /// </summary>
    public static LocalDb Open(string path, byte[] key)
    {
        ArgumentNullException.ThrowIfNull(key);
        // With pooling off, disposing _conn closes the database file instead of returning the
        // connection to a pool.
        var csb = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false };
        var conn = new SqliteConnection(csb.ToString());
        conn.Open();
        Exec(conn, $"PRAGMA key = \"x'{Convert.ToHexString(key)}'\";");
        // WAL journaling and NORMAL sync apply to this connection for the rest of its life.
        // Temporary tables and indexes stay in memory.
        Exec(conn, "PRAGMA journal_mode = WAL; PRAGMA synchronous = NORMAL; PRAGMA foreign_keys = ON; PRAGMA temp_store = MEMORY;");
        var db = new LocalDb(conn);
        db.Migrate();
        return db;
    }

    /// <summary>
    /// Each block runs only when the stored version is below its number, so a new file
    /// (user_version 0) runs every step and a file at, for example, 5 runs steps 6 through 15. The
    /// version is written once, at the end, outside any transaction. If a step fails, the version
    /// stays old and the steps rerun on the next open, which is why each one is guarded with IF NOT
    /// EXISTS, a column check, or an idempotent update.
    /// </summary>
    private void Migrate()
    {
        // user_version is 0 in a freshly created file, so the first branch builds the base schema.
        var version = Convert.ToInt32(Scalar(_conn, "PRAGMA user_version;"), CultureInfo.InvariantCulture);
        if (version < 1)
        {
            Exec(_conn, """
CREATE TABLE IF NOT EXISTS products (
  id TEXT PRIMARY KEY, code TEXT NOT NULL, gtin TEXT, description TEXT NOT NULL,
  price_cents INTEGER, active INTEGER NOT NULL, search TEXT NOT NULL, updated_at TEXT NOT NULL);
CREATE INDEX IF NOT EXISTS products_gtin ON products (gtin);
CREATE INDEX IF NOT EXISTS products_code ON products (code);
CREATE TABLE IF NOT EXISTS sync_state (collection TEXT PRIMARY KEY, cursor TEXT, synced_at INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS sale_outbox (
  request_id TEXT PRIMARY KEY, payload TEXT NOT NULL, total_cents INTEGER NOT NULL, items_count INTEGER NOT NULL,
  summary TEXT NOT NULL, created_at INTEGER NOT NULL, error TEXT, operator TEXT);
""");
        }
        // The column check lets this step rerun after a partial migration. Deleting the products
        // cursor makes SyncCursorAsync return null, so the next product sync starts with no cursor
        // and can fill the new column for existing rows.
        if (version < 2)
        {
            if (Convert.ToInt32(Scalar(_conn, "SELECT count(*) FROM pragma_table_info('products') WHERE name = 'photo_id';"), CultureInfo.InvariantCulture) == 0)
                Exec(_conn, "ALTER TABLE products ADD COLUMN photo_id TEXT;");
            Exec(_conn, "DELETE FROM sync_state WHERE collection = 'products';");
        }
        if (version < 3)
        {
            // Step 3 drops the products cursor as well, inside the script below, so category_id
            // gets filled on the next sync.
            if (!HasColumn("products", "category_id")) Exec(_conn, "ALTER TABLE products ADD COLUMN category_id TEXT;");
            Exec(_conn, """
CREATE INDEX IF NOT EXISTS products_category ON products (category_id);
CREATE TABLE IF NOT EXISTS categories (id TEXT PRIMARY KEY, parent_id TEXT, name TEXT NOT NULL, position INTEGER NOT NULL, ord INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS promotions (id TEXT PRIMARY KEY, name TEXT NOT NULL, starts_at TEXT NOT NULL, ends_at TEXT NOT NULL, ord INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS promotion_items (
  campaign_id TEXT NOT NULL, product_id TEXT NOT NULL, kind TEXT NOT NULL, value INTEGER NOT NULL,
  PRIMARY KEY (campaign_id, product_id));
DELETE FROM sync_state WHERE collection = 'products';
""");
        }
        if (version < 4)
        {
            // Clearing the promotions cursor makes the next promotions sync differ from the stored
            // signature, so weekdays get loaded.
            if (!HasColumn("promotions", "weekdays")) Exec(_conn, "ALTER TABLE promotions ADD COLUMN weekdays TEXT;");
            Exec(_conn, "DELETE FROM sync_state WHERE collection = 'promotions';");
        }
        if (version < 5)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS payment_methods (id TEXT PRIMARY KEY, name TEXT NOT NULL, base TEXT NOT NULL, active INTEGER NOT NULL, position INTEGER NOT NULL, ord INTEGER NOT NULL);");
        if (version < 6)
        {
            // Both columns default to 0 so existing rows stay valid under NOT NULL. The cursor
            // reset that follows lets sync supply the real values.
            if (!HasColumn("products", "sold_by_weight")) Exec(_conn, "ALTER TABLE products ADD COLUMN sold_by_weight INTEGER NOT NULL DEFAULT 0;");
            if (!HasColumn("products", "tare_grams")) Exec(_conn, "ALTER TABLE products ADD COLUMN tare_grams INTEGER NOT NULL DEFAULT 0;");
            Exec(_conn, "DELETE FROM sync_state WHERE collection = 'products';");
        }
        if (version < 7)
        {
            if (!HasColumn("categories", "color")) Exec(_conn, "ALTER TABLE categories ADD COLUMN color TEXT;");
        }
        if (version < 8)
        {
            // Existing rows default to groupable = 1 until the reset cursor brings the synced
            // value.
            if (!HasColumn("products", "groupable")) Exec(_conn, "ALTER TABLE products ADD COLUMN groupable INTEGER NOT NULL DEFAULT 1;");
            Exec(_conn, "DELETE FROM sync_state WHERE collection = 'products';");
        }
        // Clears the error on outbox rows whose stored error equals one of these six messages.
        // PendingOutboxAsync selects only rows with a NULL error, so those sales become pending
        // again. The first four values come from ApiMessages.Of with the given code and status, so
        // they must match the text stored when the error was recorded.
        if (version < 9)
        {
            using var cmd = _conn.CreateCommand();
            cmd.CommandText = "UPDATE sale_outbox SET error = NULL WHERE error IN ($a, $b, $c, $d, $e, $f)";
            cmd.Parameters.AddWithValue("$a", ApiMessages.Of("operator_required", 401));
            cmd.Parameters.AddWithValue("$b", ApiMessages.Of("unauthenticated", 401));
            cmd.Parameters.AddWithValue("$c", ApiMessages.Of("device_blocked", 403));
            cmd.Parameters.AddWithValue("$d", ApiMessages.Of("http_401", 401));
            cmd.Parameters.AddWithValue("$e", "A data e a hora do computador estão erradas.");
            cmd.Parameters.AddWithValue("$f", "Conexão segura recusada. Confira a data e a hora do computador e a rede.");
            cmd.ExecuteNonQuery();
        }
        // Each per-line menu table allows a single row, because the CHECK accepts only id 1. Saves
        // therefore overwrite that row instead of adding new ones.
        if (version < 10)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS pizza_catalog (id INTEGER PRIMARY KEY CHECK (id = 1), etag TEXT, payload TEXT NOT NULL, synced_at INTEGER NOT NULL);");
        if (version < 11)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS acai_catalog (id INTEGER PRIMARY KEY CHECK (id = 1), etag TEXT, payload TEXT NOT NULL, synced_at INTEGER NOT NULL);");
        if (version < 12)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS sorvete_catalog (id INTEGER PRIMARY KEY CHECK (id = 1), etag TEXT, payload TEXT NOT NULL, synced_at INTEGER NOT NULL);");
        if (version < 13)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS burger_catalog (id INTEGER PRIMARY KEY CHECK (id = 1), etag TEXT, payload TEXT NOT NULL, synced_at INTEGER NOT NULL);");
        // Unlike the catalog tables, view_cache holds any number of rows, one per key.
        if (version < 14)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS view_cache (key TEXT PRIMARY KEY, payload TEXT NOT NULL, saved_at INTEGER NOT NULL);");
        if (version < 15)
            Exec(_conn, "CREATE TABLE IF NOT EXISTS observations_catalog (id INTEGER PRIMARY KEY CHECK (id = 1), version TEXT NOT NULL, payload TEXT NOT NULL, synced_at INTEGER NOT NULL);");

        Exec(_conn, $"PRAGMA user_version = {SchemaVersion};");
    }

    /// <summary>
    /// Returns null when no observations row has been saved yet or after DeleteObservationsAsync.
    /// </summary>
    public Task<string?> ObservationsAsync() => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT payload FROM observations_catalog WHERE id = 1";
        return cmd.ExecuteScalar() as string;
    });

    /// <summary>
    /// Upserts the single row, so repeated saves replace version and payload and restamp synced_at
    /// with the current UTC time in Unix milliseconds.
    /// </summary>
    public Task SaveObservationsAsync(string version, string payload) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "INSERT INTO observations_catalog (id, version, payload, synced_at) VALUES (1, $v, $p, $at)\n" +
                          "ON CONFLICT(id) DO UPDATE SET version = excluded.version, payload = excluded.payload, synced_at = excluded.synced_at";
        cmd.Parameters.AddWithValue("$v", version);
        cmd.Parameters.AddWithValue("$p", payload);
        cmd.Parameters.AddWithValue("$at", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        return cmd.ExecuteNonQuery();
    });

    public Task DeleteObservationsAsync() => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "DELETE FROM observations_catalog";
        return cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// savedAt is stored exactly as the caller passes it. Unlike the catalog saves, this method
    /// does not stamp the time itself.
    /// </summary>
    public Task SaveViewAsync(string key, string payload, long savedAt) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "INSERT INTO view_cache (key, payload, saved_at) VALUES ($k, $p, $t) ON CONFLICT (key) DO UPDATE SET payload = excluded.payload, saved_at = excluded.saved_at";
        cmd.Parameters.AddWithValue("$k", key);
        cmd.Parameters.AddWithValue("$p", payload);
        cmd.Parameters.AddWithValue("$t", savedAt);
        return cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// Returns null when the key has no row. Otherwise it returns the stored payload with the
    /// caller-supplied savedAt from SaveViewAsync.
    /// </summary>
    public Task<(string Payload, long SavedAt)?> ViewAsync(string key) => RunAsync<(string Payload, long SavedAt)?>(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT payload, saved_at FROM view_cache WHERE key = $k";
        cmd.Parameters.AddWithValue("$k", key);
        using var reader = cmd.ExecuteReader();
        return !reader.Read() ? null : (reader.GetString(0), reader.GetInt64(1));
    });

    /// <summary>
    /// Rows come back in the order ReplacePaymentMethodsAsync received them, because ord is that
    /// list index. active counts as true only when it is exactly 1.
    /// </summary>
    public Task<List<PaymentMethodConfig>> PaymentMethodsAsync() => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT id, name, base, active, position FROM payment_methods ORDER BY ord";
        using var reader = cmd.ExecuteReader();
        var list = new List<PaymentMethodConfig>();
        while (reader.Read())
            list.Add(new PaymentMethodConfig(reader.GetString(0), reader.GetString(1), reader.GetString(2),
                reader.GetInt64(3) == 1, reader.GetInt32(4)));
        return list;
    });

    /// <summary>
    /// Delete and inserts share one transaction, so readers never see a half-filled table. If any
    /// insert throws, the transaction is disposed without Commit and the old rows stay. With INSERT
    /// OR REPLACE, a duplicate id keeps the later row and its index. For example, rows [A, B, A]
    /// leave B at ord 1 and A at ord 2, so reads return B, then A.
    /// </summary>
    public Task ReplacePaymentMethodsAsync(IReadOnlyList<PaymentMethodConfig> rows) => RunAsync(() =>
    {
        using var tx = _conn.BeginTransaction();
        using (var delete = _conn.CreateCommand())
        {
            delete.Transaction = tx;
            delete.CommandText = "DELETE FROM payment_methods";
            delete.ExecuteNonQuery();
        }
        using var cmd = _conn.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandText = "INSERT OR REPLACE INTO payment_methods (id, name, base, active, position, ord) VALUES ($id, $name, $base, $active, $pos, $ord)";
        // The parameters are created once and only their values change inside the loop, so one
        // prepared command serves every row.
        var pId = cmd.Parameters.Add("$id", SqliteType.Text);
        var pName = cmd.Parameters.Add("$name", SqliteType.Text);
        var pBase = cmd.Parameters.Add("$base", SqliteType.Text);
        var pActive = cmd.Parameters.Add("$active", SqliteType.Integer);
        var pPos = cmd.Parameters.Add("$pos", SqliteType.Integer);
        var pOrd = cmd.Parameters.Add("$ord", SqliteType.Integer);
        for (var i = 0; i < rows.Count; i++)
        {
            pId.Value = rows[i].Id;
            pName.Value = rows[i].Name;
            pBase.Value = rows[i].Base;
            pActive.Value = rows[i].Active ? 1 : 0;
            pPos.Value = rows[i].Position;
            pOrd.Value = i;
            cmd.ExecuteNonQuery();
        }
        tx.Commit();
        return 0;
    });

    private bool HasColumn(string table, string column)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT count(*) FROM pragma_table_info($t) WHERE name = $c";
        cmd.Parameters.AddWithValue("$t", table);
        cmd.Parameters.AddWithValue("$c", column);
        return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
    }

    /// <summary>
    /// An empty normalized string matches every row. Otherwise a row matches when search contains
    /// normalized as a substring, or when gtin or code equals raw exactly. A category filter
    /// includes products in that category and in its direct children only, one level down. Active
    /// rows sort first, then by search text, and at most limit rows come back.
    /// </summary>
    public Task<List<LocalProduct>> SearchProductsAsync(string normalized, string raw, bool onlyActive, int limit, string? category = null, bool withPrice = false) =>
        RunAsync(() =>
        {
            using var cmd = _conn.CreateCommand();
            // "Com preço" (POS / table order) keeps only products a sale can price.
            cmd.CommandText = "SELECT " + ProductColumns + " FROM products\n" +
                              " WHERE ($q = '' OR search LIKE '%' || $q || '%' OR gtin = $raw OR code = $raw)\n" +
                              "   AND ($only = 0 OR active = 1)\n" +
                              "   AND ($price = 0 OR price_cents IS NOT NULL)\n" +
                              "   AND ($cat IS NULL OR category_id = $cat\n" +
                              "        OR category_id IN (SELECT id FROM categories WHERE parent_id = $cat))\n" +
                              " ORDER BY active DESC, search LIMIT $limit";
            cmd.Parameters.AddWithValue("$q", normalized);
            cmd.Parameters.AddWithValue("$raw", raw);
            cmd.Parameters.AddWithValue("$only", onlyActive ? 1 : 0);
            cmd.Parameters.AddWithValue("$price", withPrice ? 1 : 0);
            // Passing DBNull makes "$cat IS NULL" true, which turns the category filter off.
            cmd.Parameters.AddWithValue("$cat", (object?)category ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$limit", limit);
            return ReadProducts(cmd);
        });

    /// <summary>Products weighed at the till: active, priced, and flagged sold by weight.</summary>
    public Task<List<LocalProduct>> WeighedProductsAsync() => RunAsync(() =>
    {
        // The condition price_cents > 0 also drops rows whose price is NULL or zero.
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT " + ProductColumns + " FROM products WHERE sold_by_weight = 1 AND active = 1 AND price_cents > 0 ORDER BY search";
        return ReadProducts(cmd);
    });

    public Task<LocalProduct?> ProductByCodeAsync(string code) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        // A match on either gtin or code counts. If several rows match, whichever SQLite returns
        // first is used, and the result is null when none do.
        cmd.CommandText = "SELECT " + ProductColumns + " FROM products WHERE gtin = $c OR code = $c LIMIT 1";
        cmd.Parameters.AddWithValue("$c", code);
        return ReadProducts(cmd).FirstOrDefault();
    });

    /// <summary>
    /// Returns only the ids that exist, in no order tied to the input. An empty collection returns
    /// at once, because "IN ()" would not be valid SQL.
    /// </summary>
    public Task<List<LocalProduct>> ProductsByIdsAsync(IReadOnlyCollection<string> ids) => RunAsync(() =>
    {
        if (ids.Count == 0) return new List<LocalProduct>();
        using var cmd = _conn.CreateCommand();
        // Select is lazy, so each parameter is added when string.Join below enumerates it, before
        // the command runs. For example, three ids give "$p0,$p1,$p2".
        var ps = ids.Select((id, i) => { cmd.Parameters.AddWithValue($"$p{i}", id); return $"$p{i}"; });
        cmd.CommandText = $"SELECT {ProductColumns} FROM products WHERE id IN ({string.Join(',', ps)})";
        return ReadProducts(cmd);
    });

    public Task<int> ProductCountAsync() => RunAsync(() =>
        Convert.ToInt32(Scalar(_conn, "SELECT count(*) FROM products"), CultureInfo.InvariantCulture));

    /// <summary>
    /// Upserts, deletes and the cursor update commit together, so the stored cursor never moves
    /// past rows that were not written. Deletes run after upserts, so an id present in both lists
    /// ends up removed. A null collection skips the cursor update. On an exception, the whole batch
    /// rolls back when the transaction is disposed.
    /// </summary>
    public Task ApplyProductChangesAsync(IEnumerable<(LocalProduct product, string search, string updatedAt)> upserts,
        IEnumerable<string> deletes, string? collection, string? cursor) => RunAsync(() =>
    {
        using var tx = _conn.BeginTransaction();
        using (var cmd = _conn.CreateCommand())
        {
            cmd.Transaction = tx;
            // On conflict, every column except id is overwritten, so an upsert fully replaces a
            // product row.
            cmd.CommandText = "INSERT INTO products (id, code, gtin, description, price_cents, active, search, updated_at, photo_id, category_id, sold_by_weight, tare_grams, groupable)\n" +
                              "VALUES ($id, $code, $gtin, $desc, $price, $active, $search, $at, $photo, $cat, $weight, $tare, $group)\n" +
                              "ON CONFLICT(id) DO UPDATE SET code = excluded.code, gtin = excluded.gtin, description = excluded.description,\n" +
                              "  price_cents = excluded.price_cents, active = excluded.active, search = excluded.search, updated_at = excluded.updated_at,\n" +
                              "  photo_id = excluded.photo_id, category_id = excluded.category_id, sold_by_weight = excluded.sold_by_weight, tare_grams = excluded.tare_grams,\n" +
                              "  groupable = excluded.groupable";
            var pId = cmd.Parameters.Add("$id", SqliteType.Text);
            var pCode = cmd.Parameters.Add("$code", SqliteType.Text);
            var pGtin = cmd.Parameters.Add("$gtin", SqliteType.Text);
            var pDesc = cmd.Parameters.Add("$desc", SqliteType.Text);
            var pPrice = cmd.Parameters.Add("$price", SqliteType.Integer);
            var pActive = cmd.Parameters.Add("$active", SqliteType.Integer);
            var pSearch = cmd.Parameters.Add("$search", SqliteType.Text);
            var pAt = cmd.Parameters.Add("$at", SqliteType.Text);
            var pPhoto = cmd.Parameters.Add("$photo", SqliteType.Text);
            var pCat = cmd.Parameters.Add("$cat", SqliteType.Text);
            var pWeight = cmd.Parameters.Add("$weight", SqliteType.Integer);
            var pTare = cmd.Parameters.Add("$tare", SqliteType.Integer);
            var pGroup = cmd.Parameters.Add("$group", SqliteType.Integer);
            foreach (var (p, search, at) in upserts)
            {
                // Nullable product fields are written as DBNull, because a null parameter value
                // would not bind as SQL NULL.
                pId.Value = p.Id; pCode.Value = p.Code; pGtin.Value = (object?)p.Gtin ?? DBNull.Value; pDesc.Value = p.Description;
                pPrice.Value = (object?)p.PriceCents ?? DBNull.Value; pActive.Value = p.Active ? 1 : 0; pSearch.Value = search; pAt.Value = at;
                pPhoto.Value = (object?)p.PhotoId ?? DBNull.Value; pCat.Value = (object?)p.CategoryId ?? DBNull.Value;
                pWeight.Value = p.SoldByWeight ? 1 : 0; pTare.Value = p.TareGrams; pGroup.Value = p.Groupable ? 1 : 0;
                cmd.ExecuteNonQuery();
            }
        }
        using (var del = _conn.CreateCommand())
        {
            del.Transaction = tx;
            del.CommandText = "DELETE FROM products WHERE id = $id";
            var pDel = del.Parameters.Add("$id", SqliteType.Text);
            foreach (var d in deletes)
            {
                pDel.Value = d;
                del.ExecuteNonQuery();
            }
        }
        if (collection is not null)
        {
            using var cur = _conn.CreateCommand();
            cur.Transaction = tx;
            // A null cursor is stored as NULL, and SyncCursorAsync then returns null for that
            // collection.
            cur.CommandText = "INSERT INTO sync_state (collection, cursor, synced_at) VALUES ($c, $cur, $at) ON CONFLICT(collection) DO UPDATE SET cursor = excluded.cursor, synced_at = excluded.synced_at";
            cur.Parameters.AddWithValue("$c", collection);
            cur.Parameters.AddWithValue("$cur", (object?)cursor ?? DBNull.Value);
            cur.Parameters.AddWithValue("$at", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            cur.ExecuteNonQuery();
        }
        tx.Commit();
        return 0;
    });

    /// <summary>
    /// Returns null both when the collection has no row and when its stored cursor is NULL.
    /// </summary>
    public Task<string?> SyncCursorAsync(string collection) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT cursor FROM sync_state WHERE collection = $c";
        cmd.Parameters.AddWithValue("$c", collection);
        return cmd.ExecuteScalar() as string;
    });

    /// <summary>
    /// Order follows the list last given to ReplaceCategoriesAsync. parent_id and color are NULL
    /// for root or uncoloured categories and come back as null.
    /// </summary>
    public Task<List<ProductCategorySync>> CategoriesAsync() => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "SELECT id, parent_id, name, position, color FROM categories ORDER BY ord";
        using var reader = cmd.ExecuteReader();
        var list = new List<ProductCategorySync>();
        while (reader.Read())
            list.Add(new ProductCategorySync(reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1),
                reader.GetString(2), reader.GetInt32(3), reader.IsDBNull(4) ? null : reader.GetString(4)));
        return list;
    });

    /// <summary>
    /// Same clear-and-refill pattern as payment methods: one transaction, ord set to the list
    /// index, and the later row kept when an id repeats.
    /// </summary>
    public Task ReplaceCategoriesAsync(IReadOnlyList<ProductCategorySync> rows) => RunAsync(() =>
    {
        using var tx = _conn.BeginTransaction();
        using (var delete = _conn.CreateCommand())
        {
            delete.Transaction = tx;
            delete.CommandText = "DELETE FROM categories";
            delete.ExecuteNonQuery();
        }
        using var cmd = _conn.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandText = "INSERT OR REPLACE INTO categories (id, parent_id, name, position, ord, color) VALUES ($id, $parent, $name, $pos, $ord, $color)";
        var pId = cmd.Parameters.Add("$id", SqliteType.Text);
        var pParent = cmd.Parameters.Add("$parent", SqliteType.Text);
        var pName = cmd.Parameters.Add("$name", SqliteType.Text);
        var pPos = cmd.Parameters.Add("$pos", SqliteType.Integer);
        var pOrd = cmd.Parameters.Add("$ord", SqliteType.Integer);
        var pColor = cmd.Parameters.Add("$color", SqliteType.Text);
        for (var i = 0; i < rows.Count; i++)
        {
            pId.Value = rows[i].Id;
            pParent.Value = (object?)rows[i].ParentId ?? DBNull.Value;
            pName.Value = rows[i].Name;
            pPos.Value = rows[i].Position;
            pOrd.Value = i;
            pColor.Value = (object?)rows[i].Color ?? DBNull.Value;
            cmd.ExecuteNonQuery();
        }
        tx.Commit();
        return 0;
    });

    /// <summary>
    /// Loads every promotion item first, grouped by campaign_id, then attaches each group to its
    /// promotion in ord order. A promotion with no items gets an empty list. Items whose
    /// campaign_id matches no promotion are dropped. Stored weekdays such as "1,3,5" parse to [1,
    /// 3, 5], and NULL gives null.
    /// </summary>
    public Task<List<LivePromotion>> PromotionsAsync() => RunAsync(() =>
    {
        var items = new Dictionary<string, List<PromotionItemInput>>(StringComparer.Ordinal);
        using (var cmd = _conn.CreateCommand())
        {
            cmd.CommandText = "SELECT campaign_id, product_id, kind, value FROM promotion_items";
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // Creates the list for a campaign on its first item, then appends to it on later
                // rows.
                if (!items.TryGetValue(reader.GetString(0), out var list)) items[reader.GetString(0)] = list = new();
                list.Add(new PromotionItemInput(reader.GetString(1), reader.GetString(2), reader.GetInt64(3)));
            }
        }
        using var cmd2 = _conn.CreateCommand();
        cmd2.CommandText = "SELECT id, name, starts_at, ends_at, weekdays FROM promotions ORDER BY ord";
        using var reader2 = cmd2.ExecuteReader();
        var promotions = new List<LivePromotion>();
        while (reader2.Read())
            promotions.Add(new LivePromotion(reader2.GetString(0), reader2.GetString(1), reader2.GetString(2), reader2.GetString(3),
                items.GetValueOrDefault(reader2.GetString(0)) ?? new(),
                reader2.IsDBNull(4) ? null : reader2.GetString(4).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(d => int.Parse(d, CultureInfo.InvariantCulture)).ToList()));
        return promotions;
    });

    /// <summary>
    /// Items are deleted before promotions, and both are refilled in one transaction along with the
    /// promotions cursor. Storing signature as that cursor lets a later sync compare it, through
    /// SyncCursorAsync("promotions"), with a new signature.
    /// </summary>
    public Task ReplacePromotionsAsync(IReadOnlyList<LivePromotion> campaigns, string signature) => RunAsync(() =>
    {
        using var tx = _conn.BeginTransaction();
        using (var delete = _conn.CreateCommand())
        {
            delete.Transaction = tx;
            delete.CommandText = "DELETE FROM promotion_items; DELETE FROM promotions;";
            delete.ExecuteNonQuery();
        }
        using var cmd = _conn.CreateCommand();
        using var itemCmd = _conn.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandText = "INSERT OR REPLACE INTO promotions (id, name, starts_at, ends_at, ord, weekdays) VALUES ($id, $name, $start, $end, $ord, $days)";
        var pId = cmd.Parameters.Add("$id", SqliteType.Text);
        var pName = cmd.Parameters.Add("$name", SqliteType.Text);
        var pStart = cmd.Parameters.Add("$start", SqliteType.Text);
        var pEnd = cmd.Parameters.Add("$end", SqliteType.Text);
        var pOrd = cmd.Parameters.Add("$ord", SqliteType.Integer);
        var pDays = cmd.Parameters.Add("$days", SqliteType.Text);
        itemCmd.Transaction = tx;
        itemCmd.CommandText = "INSERT OR REPLACE INTO promotion_items (campaign_id, product_id, kind, value) VALUES ($c, $p, $k, $v)";
        var pc = itemCmd.Parameters.Add("$c", SqliteType.Text);
        var pp = itemCmd.Parameters.Add("$p", SqliteType.Text);
        var pk = itemCmd.Parameters.Add("$k", SqliteType.Text);
        var pv = itemCmd.Parameters.Add("$v", SqliteType.Integer);
        for (var i = 0; i < campaigns.Count; i++)
        {
            var p = campaigns[i];
            pId.Value = p.Id; pName.Value = p.Name; pStart.Value = p.StartsAt; pEnd.Value = p.EndsAt; pOrd.Value = i;
            // Weekdays that Promotions.IsEveryDay accepts are stored as NULL. Others are sorted
            // and comma-joined, so [5, 1, 3] becomes "1,3,5", the form PromotionsAsync splits
            // back.
            pDays.Value = Promotions.IsEveryDay(p.Weekdays) ? DBNull.Value : string.Join(',', p.Weekdays.Order());
            cmd.ExecuteNonQuery();
            foreach (var item in p.Items)
            {
                // Rows with the same campaign and product collide on the primary key, and INSERT
                // OR REPLACE keeps the last one.
                pc.Value = p.Id; pp.Value = item.ProductId; pk.Value = item.Kind; pv.Value = item.Value;
                itemCmd.ExecuteNonQuery();
            }
        }
        using (var sync = _conn.CreateCommand())
        {
            sync.Transaction = tx;
            sync.CommandText = "INSERT INTO sync_state (collection, cursor, synced_at) VALUES ('promotions', $cur, $at) ON CONFLICT(collection) DO UPDATE SET cursor = excluded.cursor, synced_at = excluded.synced_at";
            sync.Parameters.AddWithValue("$cur", signature);
            sync.Parameters.AddWithValue("$at", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            sync.ExecuteNonQuery();
        }
        tx.Commit();
        return 0;
    });

    /// <summary>Stored catalogs store the payload exactly as given, together with its ETag.</summary>
    public Task<(string Payload, string? ETag)?> PizzaCatalogAsync() => MenuCatalogAsync(ComposedLine.Pizza);

    /// <summary>
    /// Pizza shares the generic menu methods, which resolve to pizza_catalog through MenuTable.
    /// </summary>
    public Task SavePizzaCatalogAsync(string payload, string? etag) => SaveMenuCatalogAsync(ComposedLine.Pizza, payload, etag);

    public Task DeletePizzaCatalogAsync() => DeleteMenuCatalogAsync(ComposedLine.Pizza);

    /// <summary>The local cache is per menu surface. Pizza keeps the original table; açaí, sorvete
    /// and burger have their own tables and ETags.</summary>
    private static string MenuTable(ComposedLine line)
        => line.IsAcai ? "acai_catalog"
         : line.IsSorvete ? "sorvete_catalog"
         : line.IsBurger ? "burger_catalog"
         : "pizza_catalog";

    /// <summary>
    /// The table name is spliced into the SQL text, but MenuTable returns only one of four fixed
    /// names. Returns null when the table has no row, and a NULL etag comes back as null.
    /// </summary>
    public Task<(string Payload, string? ETag)?> MenuCatalogAsync(ComposedLine line) => RunAsync<(string Payload, string? ETag)?>(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = $"SELECT payload, etag FROM {MenuTable(line)} WHERE id = 1";
        using var reader = cmd.ExecuteReader();
        return !reader.Read() ? null : (reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1));
    });

    /// <summary>
    /// Upserts the single id 1 row. The payload and etag are stored as given, and synced_at takes
    /// the current UTC time in milliseconds.
    /// </summary>
    public Task SaveMenuCatalogAsync(ComposedLine line, string payload, string? etag) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = $"INSERT INTO {MenuTable(line)} (id, etag, payload, synced_at) VALUES (1, $etag, $payload, $at)\n" +
                          "ON CONFLICT(id) DO UPDATE SET etag = excluded.etag, payload = excluded.payload, synced_at = excluded.synced_at";
        cmd.Parameters.AddWithValue("$etag", (object?)etag ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$payload", payload);
        cmd.Parameters.AddWithValue("$at", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        return cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// Clears the line's table, so the next MenuCatalogAsync returns null.
    /// </summary>
    public Task DeleteMenuCatalogAsync(ComposedLine line) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = $"DELETE FROM {MenuTable(line)}";
        return cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// A new request_id inserts the whole row. A repeat updates only payload and error, so total,
    /// item count, summary, created_at and operator keep their first values. Resaving with a null
    /// Error clears a stored error and makes the sale pending again.
    /// </summary>
    public Task SaveOutboxAsync(OutboxSale s) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "INSERT INTO sale_outbox (request_id, payload, total_cents, items_count, summary, created_at, error, operator)\n" +
                          "VALUES ($id, $payload, $total, $items, $summary, $at, $error, $op)\n" +
                          "ON CONFLICT(request_id) DO UPDATE SET payload = excluded.payload, error = excluded.error";
        cmd.Parameters.AddWithValue("$id", s.RequestId);
        cmd.Parameters.AddWithValue("$payload", s.Payload);
        cmd.Parameters.AddWithValue("$total", s.TotalCents);
        cmd.Parameters.AddWithValue("$items", s.ItemsCount);
        cmd.Parameters.AddWithValue("$summary", s.Summary);
        cmd.Parameters.AddWithValue("$at", s.CreatedAt);
        cmd.Parameters.AddWithValue("$error", (object?)s.Error ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$op", (object?)s.Operator ?? DBNull.Value);
        return cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// Includes rows that have an error, oldest first. With no $op in the SQL, null is passed and
    /// no parameter is bound.
    /// </summary>
    public Task<List<OutboxSale>> OutboxAsync() => RunAsync(() => ReadOutbox("SELECT * FROM sale_outbox ORDER BY created_at", null));

    /// <summary>
    /// Pending means no recorded error. Rows saved without an operator are returned for any op, and
    /// rows with an operator only for that op.
    /// </summary>
    public Task<List<OutboxSale>> PendingOutboxAsync(string op) => RunAsync(() =>
        ReadOutbox("SELECT * FROM sale_outbox WHERE error IS NULL AND (operator IS NULL OR operator = $op) ORDER BY created_at", op));

    public Task<int> OutboxCountAsync() => RunAsync(() =>
        Convert.ToInt32(Scalar(_conn, "SELECT count(*) FROM sale_outbox"), CultureInfo.InvariantCulture));

    /// <summary>
    /// Counts pending rows for every operator, unlike PendingOutboxAsync, which filters by
    /// operator.
    /// </summary>
    public Task<int> PendingOutboxCountAsync() => RunAsync(() =>
        Convert.ToInt32(Scalar(_conn, "SELECT count(*) FROM sale_outbox WHERE error IS NULL"), CultureInfo.InvariantCulture));

    /// <summary>
    /// Passing null clears the error, which returns the sale to the pending set.
    /// </summary>
    public Task SetOutboxErrorAsync(string requestId, string? error) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "UPDATE sale_outbox SET error = $e WHERE request_id = $id";
        cmd.Parameters.AddWithValue("$e", (object?)error ?? DBNull.Value);
        cmd.Parameters.AddWithValue("$id", requestId);
        return cmd.ExecuteNonQuery();
    });

    public Task DeleteOutboxAsync(string requestId) => RunAsync(() =>
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "DELETE FROM sale_outbox WHERE request_id = $id";
        cmd.Parameters.AddWithValue("$id", requestId);
        return cmd.ExecuteNonQuery();
    });

    /// <summary>
    /// SELECT * is read by column name through GetOrdinal, so the column order the migrations
    /// produced does not matter here, unlike ReadProducts.
    /// </summary>
    private List<OutboxSale> ReadOutbox(string sql, string? op)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        if (op is not null) cmd.Parameters.AddWithValue("$op", op);
        using var reader = cmd.ExecuteReader();
        var list = new List<OutboxSale>();
        while (reader.Read())
            list.Add(new OutboxSale(
                reader.GetString(reader.GetOrdinal("request_id")),
                reader.GetString(reader.GetOrdinal("payload")),
                reader.GetInt64(reader.GetOrdinal("total_cents")),
                reader.GetInt32(reader.GetOrdinal("items_count")),
                reader.GetString(reader.GetOrdinal("summary")),
                reader.GetInt64(reader.GetOrdinal("created_at")),
                reader.IsDBNull(reader.GetOrdinal("error")) ? null : reader.GetString(reader.GetOrdinal("error")),
                reader.IsDBNull(reader.GetOrdinal("operator")) ? null : reader.GetString(reader.GetOrdinal("operator"))));
        return list;
    }

    /// <summary>Reads ProductColumns (in order) into LocalProduct.</summary>
    private static List<LocalProduct> ReadProducts(SqliteCommand cmd)
    {
        // Reads by position, matching ProductColumns. Index 4 (price) may be NULL, and indexes 5,
        // 8 and 10 count as true only when they are 1.
        using var reader = cmd.ExecuteReader();
        var list = new List<LocalProduct>();
        while (reader.Read())
            list.Add(new LocalProduct(reader.GetString(0), reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2),
                reader.GetString(3), reader.IsDBNull(4) ? null : reader.GetInt64(4), reader.GetInt64(5) == 1,
                reader.IsDBNull(6) ? null : reader.GetString(6), reader.IsDBNull(7) ? null : reader.GetString(7),
                reader.GetInt64(8) == 1, (int)reader.GetInt64(9), reader.GetInt64(10) == 1));
        return list;
    }

    /// <summary>
    /// Waits for the gate, runs work on the thread pool and releases the gate in finally, so an
    /// exception thrown by work still frees the slot and reaches the caller through the task.
    /// </summary>
    private async Task<T> RunAsync<T>(Func<T> work)
    {
        await _gate.WaitAsync().ConfigureAwait(false);
        try { return await Task.Run(work).ConfigureAwait(false); }
        finally { _gate.Release(); }
    }

    private static void Exec(SqliteConnection conn, string sql)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    private static object? Scalar(SqliteConnection conn, string sql)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Closes the connection, then frees the semaphore. Calls made after Dispose will fail on one
    /// of the two.
    /// </summary>
    public void Dispose()
    {
        _conn.Dispose();
        _gate.Dispose();
    }
}
