// Stand-in for Microsoft SQL Server: the storage and T-SQL side. Each catalog (INTGRADO, LORDATRO) is a
// SQLite file (Microsoft.Data.Sqlite) made from Schema/<CATALOG>.sql; the T-SQL the app sends is rewritten
// into SQLite's dialect (only the constructs the app uses) and the rows come back typed as SQL Server
// types them, from the columns' declared types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    /// <summary>
    /// Runs T-SQL batches against one SQLite file per catalog. Each batch is lexed into tokens and
    /// split at ';'. Before SQLite runs a statement, its parameter names, catalog prefixes,
    /// TRUNCATE and date CASTs are rewritten. Result columns are typed from their declared types
    /// or, for expressions, from the values returned. Triggers made at creation, together with the
    /// tds_dt and tds_bit functions registered on every connection, store dates and bits in a
    /// single text or integer form. Creating, resetting and running batches all happen under one
    /// lock, and each batch gets its own connection.
    /// </summary>
    public enum SqlKind { Int, BigInt, Bit, Decimal, Float, Real, DateTime, NVarChar, VarBinary }

    /// <summary>A result column with the SQL Server type it is sent as.</summary>
    public sealed class SqlColumn
    {
        public string Name;
        public SqlKind Kind;
        public byte Precision, Scale;
        public bool Max; // nvarchar(max) / varbinary(max): sent as PLP
    }

    /// <summary>What one statement of a batch gave: a rowset, a row count, or an error (then it is the last).</summary>
    public sealed class StatementResult
    {
        public List<SqlColumn> Columns;            // null when the statement returns no rowset
        public List<object[]> Rows = new List<object[]>(); // int, long, bool, decimal, double, float, DateTime, string, byte[]; null = NULL
        public int RecordsAffected = -1;           // -1: no count (as for TRUNCATE)
        public ushort Command;                     // TDS CurCmd: 0xC1 SELECT, 0xC3 INSERT, 0xC4 DELETE, 0xC5 UPDATE
        public int ErrorNumber;
        public string ErrorMessage;
    }

    /// <summary>One client connection's state: its catalog and the identity its last INSERT made.</summary>
    public sealed class SqlSession
    {
        public string Catalog;
        public long? ScopeIdentity;
    }

    public sealed class SqlStandInException : Exception
    {
        public int Number { get; }
        public SqlStandInException(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>The result of <see cref="TdsServer.Exec"/>: the first rowset and the rows changed.</summary>
    public sealed class QueryResult
    {
        readonly List<StatementResult> results;
        internal QueryResult(List<StatementResult> results)
        {
            this.results = results;
            var set = results.FirstOrDefault(r => r.Columns != null);
            Columns = set?.Columns.Select(c => c.Name).ToList() ?? new List<string>();
            Rows = set?.Rows.Select(r => r.Select(v => v ?? DBNull.Value).ToArray()).ToList() ?? new List<object[]>();
            var counts = results.Where(r => r.Columns == null && r.RecordsAffected >= 0).ToList();
            RecordsAffected = counts.Count == 0 ? -1 : counts.Sum(r => r.RecordsAffected);
        }
        /// <summary>Column names of the first rowset (empty when the batch returned none).</summary>
        public List<string> Columns { get; }
        /// <summary>Rows of the first rowset, values as SqlClient reads them (NULL = DBNull.Value).</summary>
        public List<object[]> Rows { get; }
        /// <summary>Rows changed by the batch's INSERT/UPDATE/DELETE statements; -1 when there were none.</summary>
        public int RecordsAffected { get; }

        /// <summary>The text --exec prints: a header line and a tab-separated line per row, or the row count.</summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var r in results)
            {
                if (r.Columns != null)
                {
                    sb.AppendLine(string.Join("\t", r.Columns.Select(c => c.Name)));
                    foreach (var row in r.Rows) sb.AppendLine(string.Join("\t", row.Select(Show)));
                }
                else if (r.RecordsAffected >= 0) sb.AppendLine($"({r.RecordsAffected} rows affected)");
            }
            return sb.ToString();
        }

        static string Show(object v) => v switch
        {
            null => "NULL",
            bool b => b ? "1" : "0",
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            double d => d.ToString("R", CultureInfo.InvariantCulture),
            float f => f.ToString("R", CultureInfo.InvariantCulture),
            byte[] b => "0x" + Convert.ToHexString(b),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString()
        };
    }

    public sealed class SqlEngine
    {
        public static readonly string[] CatalogNames = { "INTGRADO", "LORDATRO" };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);
        readonly object gate = new object();

        public string DataDirectory { get; }

        public SqlEngine(string dataDir) { DataDirectory = Path.GetFullPath(dataDir); }

        public static string CanonicalCatalog(string name) =>
            CatalogNames.FirstOrDefault(c => c.Equals((name ?? "").Trim().Trim('[', ']'), StringComparison.OrdinalIgnoreCase));

        static string SchemaDirectory
        {
            get
            {
                var loc = typeof(SqlEngine).Assembly.Location;
                return Path.Combine(string.IsNullOrEmpty(loc) ? AppContext.BaseDirectory : Path.GetDirectoryName(loc), "Schema");
            }
        }

        string DbPath(string catalog) => Path.Combine(DataDirectory, catalog + ".db");

        /// <summary>Creates the catalogs' files from the schema files when they are not there yet.</summary>
        public void EnsureCreated()
        {
            lock (gate)
            {
                Directory.CreateDirectory(DataDirectory);
                foreach (var c in CatalogNames) if (!File.Exists(DbPath(c))) Create(c);
            }
        }

        /// <summary>Drops both catalogs and makes them anew, empty, from the schema files.</summary>
        public void Reset()
        {
            lock (gate)
            {
                Directory.CreateDirectory(DataDirectory);
                foreach (var c in CatalogNames)
                {
                    File.Delete(DbPath(c));
                    File.Delete(DbPath(c) + "-journal");
                    Create(c);
                }
            }
        }

        void Create(string catalog)
        {
            string path = DbPath(catalog), tmp = path + ".new";
            File.Delete(tmp);
            using (var db = Open(tmp, null))
            {
                Run(db, "PRAGMA journal_mode=OFF");
                // SQLite takes only numbers in a type's parentheses: (max) is kept as (-1).
                var schema = File.ReadAllText(Path.Combine(SchemaDirectory, catalog + ".sql"));
                Run(db, System.Text.RegularExpressions.Regex.Replace(schema, @"\(\s*max\s*\)", "(-1)", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                // 'True'/'False' into bit columns and date strings into datetime columns are stored as SQL Server
                // would convert them (1/0, 'yyyy-MM-dd HH:mm:ss[.fff]'), whether they come as literals or parameters.
                var tables = new List<string>();
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite%'";
                    using var rd = cmd.ExecuteReader();
                    while (rd.Read()) tables.Add(rd.GetString(0));
                }
                foreach (var t in tables)
                {
                    var cols = TableInfo(db, "main", t)
                        .Select(c => (c.Name, Fn: BaseType(c.Type) switch { "bit" => "tds_bit", "datetime" or "date" or "smalldatetime" => "tds_dt", _ => null }))
                        .Where(c => c.Fn != null).ToList();
                    if (cols.Count == 0) continue;
                    string upd = $"UPDATE \"{t}\" SET {string.Join(",", cols.Select(c => $"\"{c.Name}\"={c.Fn}(\"{c.Name}\")"))} WHERE rowid=NEW.rowid;";
                    Run(db, $"CREATE TRIGGER \"{t}_tds_ins\" AFTER INSERT ON \"{t}\" BEGIN {upd} END;" +
                            $"CREATE TRIGGER \"{t}_tds_upd\" AFTER UPDATE OF {string.Join(",", cols.Select(c => $"\"{c.Name}\""))} ON \"{t}\" BEGIN {upd} END;");
                }
            }
            File.Move(tmp, path, true);
        }

        SqliteConnection Open(string path, SqlSession session)
        {
            var db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            db.Open();
            db.CreateFunction<object, object>("tds_dt", v => IsNull(v) ? null : FormatDate(ToDate(v)), true);
            db.CreateFunction<object, object>("tds_bit", v => IsNull(v) ? null : (ToBit(v) ? 1L : 0L), true);
            db.CreateFunction<object>("SCOPE_IDENTITY", () => session?.ScopeIdentity);
            Run(db, "PRAGMA synchronous=OFF");
            return db;
        }

        static void Run(SqliteConnection db, string sql)
        {
            using var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        static List<(string Name, string Type, bool Pk)> TableInfo(SqliteConnection db, string schema, string table)
        {
            var list = new List<(string, string, bool)>();
            using var cmd = db.CreateCommand();
            cmd.CommandText = $"PRAGMA \"{schema}\".table_info(\"{table.Replace("\"", "\"\"")}\")";
            using var rd = cmd.ExecuteReader();
            while (rd.Read()) list.Add((rd.GetString(1), rd.GetString(2), rd.GetInt64(5) > 0));
            return list;
        }

        // The IDENTITY column: a lone INTEGER PRIMARY KEY (SQLite's rowid).
        static string IdentityColumn(List<(string Name, string Type, bool Pk)> cols) =>
            cols.Count(c => c.Pk) == 1 && cols.First(c => c.Pk).Type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase)
                ? cols.First(c => c.Pk).Name : null;

        /// <summary>Runs an administrator's T-SQL on a catalog; throws <see cref="SqlStandInException"/> on failure.</summary>
        public QueryResult Exec(string catalog, string sql)
        {
            var cat = CanonicalCatalog(catalog) ?? throw new ArgumentException($"Unknown catalog '{catalog}' (INTGRADO or LORDATRO).");
            EnsureCreated();
            var results = ExecuteBatch(new SqlSession { Catalog = cat }, sql, null);
            var err = results.FirstOrDefault(r => r.ErrorMessage != null);
            if (err != null) throw new SqlStandInException(err.ErrorNumber, err.ErrorMessage);
            return new QueryResult(results);
        }

        /// <summary>Runs a T-SQL batch statement by statement; an error ends the batch and is its last result.</summary>
        public List<StatementResult> ExecuteBatch(SqlSession session, string sql, IDictionary<string, object> parameters)
        {
            var results = new List<StatementResult>();
            lock (gate)
            {
                session.ScopeIdentity = null; // SCOPE_IDENTITY() is per batch / per sp_executesql
                using var db = Open(DbPath(session.Catalog), session);
                if (session.Catalog == "LORDATRO") Run(db, $"ATTACH DATABASE '{DbPath("INTGRADO").Replace("'", "''")}' AS \"INTGRADO\";" + FleetView);
                // Statements are split only at ';'. Two statements with no semicolon between them
                // reach SQLite as one command text, whereas SQL Server runs a batch whose
                // statements have no separators.
                foreach (var stmt in Split(Lex(sql ?? "")))
                {
                    try { results.Add(RunStatement(db, session, stmt, parameters)); }
                    catch (Exception e)
                    {
                        results.Add(new StatementResult { ErrorNumber = ErrorNumber(e), ErrorMessage = e.Message });
                        break;
                    }
                }
            }
            return results;
        }

        // LordaTro_FLOTA is, on the company's server, LORDATRO's view of INTGRADO's ADN_FLOTAS (PLACA = FLOTA, CODIGO = ID,
        // NUMERO_UNIDAD = DETALLE, ID_UNIDAD = REF_PLACA): one fleet, whichever name a statement uses. SQLite keeps a view
        // over another file for one connection only, so each LORDATRO connection attaches INTGRADO and makes it.
        const string FleetView =
            "CREATE TEMP VIEW LordaTro_FLOTA AS SELECT NULL AS ID_COMPANIA, ID AS CODIGO, NULL AS ID_TIPO, REF_PLACA AS ID_UNIDAD, DETALLE AS NUMERO_UNIDAD," +
            " RESPONSABLE, FLOTA AS PLACA, NULL AS ANO, NULL AS MODELO, NULL AS FECHA_COMPRA, NULL AS ID_RUTA, NULL AS CAPACIDAD, NULL AS MARCA FROM INTGRADO.ADN_FLOTAS;" +
            "CREATE TEMP TRIGGER LordaTro_FLOTA_ins INSTEAD OF INSERT ON LordaTro_FLOTA BEGIN INSERT INTO ADN_FLOTAS (ID,FLOTA,DETALLE,REF_PLACA,RESPONSABLE)" +
            " VALUES (IFNULL(NEW.CODIGO,0),NEW.PLACA,NEW.NUMERO_UNIDAD,IFNULL(NEW.ID_UNIDAD,0),NEW.RESPONSABLE); END;" +
            "CREATE TEMP TRIGGER LordaTro_FLOTA_upd INSTEAD OF UPDATE ON LordaTro_FLOTA BEGIN UPDATE ADN_FLOTAS SET ID=IFNULL(NEW.CODIGO,0),FLOTA=NEW.PLACA," +
            "DETALLE=NEW.NUMERO_UNIDAD,REF_PLACA=IFNULL(NEW.ID_UNIDAD,0),RESPONSABLE=NEW.RESPONSABLE WHERE ID=OLD.CODIGO AND FLOTA IS OLD.PLACA; END;" +
            "CREATE TEMP TRIGGER LordaTro_FLOTA_del INSTEAD OF DELETE ON LordaTro_FLOTA BEGIN DELETE FROM ADN_FLOTAS WHERE ID=OLD.CODIGO AND FLOTA IS OLD.PLACA; END;";

        static int ErrorNumber(Exception e)
        {
            if (e is SqlStandInException s) return s.Number;
            string m = e.Message;
            if (m.Contains("Conversion failed")) return m.Contains("date and/or time") ? 241 : 245;
            if (m.Contains("no such table")) return 208;
            if (m.Contains("no such column") || m.Contains("has no column")) return 207;
            if (m.Contains("syntax error") || m.Contains("incomplete input")) return 102;
            if (m.Contains("NOT NULL constraint")) return 515;
            if (m.Contains("UNIQUE constraint")) return 2627;
            if (m.Contains("Must add values")) return 137;
            // Any SQLite error not matched above is reported as 50000. That is the number SQL
            // Server uses for user-raised errors, not the number SQL Server would give for the
            // same failure.
            return 50000;
        }

        StatementResult RunStatement(SqliteConnection db, SqlSession s, List<Tok> t, IDictionary<string, object> pars)
        {
            string other = null; // another catalog named as Catalog.dbo.Table
            // Parameters: the spelling of the names sent (T-SQL names are case-insensitive); all must be sent.
            for (int i = 0; i < t.Count; i++)
                if (t[i].K == TK.Word && t[i].Text.StartsWith("@") && !t[i].Text.StartsWith("@@"))
                {
                    var key = pars?.Keys.FirstOrDefault(k => k.Equals(t[i].Text, StringComparison.OrdinalIgnoreCase))
                        ?? throw new SqlStandInException(137, $"Must declare the scalar variable \"{t[i].Text}\".");
                    t[i] = new Tok(TK.Word, key);
                }
            // Catalog.dbo.Table and dbo.Table.
            for (int i = 0; i + 2 < t.Count; i++)
            {
                if (!IsName(t[i]) || !IsDot(t[i + 1]) || (i > 0 && IsDot(t[i - 1]))) continue;
                if (i + 4 < t.Count && IsName(t[i + 2]) && Is(t[i + 2], "dbo") && IsDot(t[i + 3]) && IsName(t[i + 4]))
                {
                    var cat = CanonicalCatalog(Name(t[i]));
                    if (cat == s.Catalog) { t.RemoveRange(i, 4); continue; }
                    if (cat != null) { other = cat; t[i] = new Tok(TK.Word, cat); }
                    t.RemoveRange(i + 2, 2);
                }
                else if (Is(t[i], "dbo") && IsName(t[i + 2])) t.RemoveRange(i, 2);
            }
            int first = Next(t, -1);
            string verb = first >= 0 ? t[first].Text.ToUpperInvariant() : "";
            // TRUNCATE TABLE x -> DELETE FROM x (and the identity starts again).
            string truncated = null;
            if (verb == "TRUNCATE")
            {
                int tb = Next(t, first);
                if (tb >= 0 && Is(t[tb], "TABLE"))
                {
                    t[first] = new Tok(TK.Word, "DELETE");
                    t[tb] = new Tok(TK.Word, "FROM");
                    int n = Next(t, tb);
                    if (n >= 0) truncated = Name(t[n]);
                }
            }
            // CAST(x AS DateTime) -> tds_dt(x): the date as SQL Server reads it, in the stored form.
            for (int i = 0; i < t.Count; i++)
            {
                if (!Is(t[i], "CAST")) continue;
                int open = Next(t, i), depth = 0, asAt = -1, close = -1;
                if (open < 0 || t[open].Text != "(") continue;
                for (int j = open; j < t.Count && close < 0; j++)
                {
                    if (t[j].K != TK.Punct && t[j].K != TK.Word) continue;
                    if (t[j].Text == "(") depth++;
                    else if (t[j].Text == ")") { if (--depth == 0) close = j; }
                    else if (depth == 1 && Is(t[j], "AS")) asAt = j;
                }
                int ty = asAt < 0 ? -1 : Next(t, asAt);
                if (close < 0 || ty < 0 || BaseType(Name(t[ty])) is not ("datetime" or "date" or "smalldatetime" or "datetime2")) continue;
                t.RemoveRange(asAt, close - asAt);
                t[i] = new Tok(TK.Word, "tds_dt");
            }
            string attached = null;
            // (a LORDATRO connection has INTGRADO attached already, for the fleet)
            if (other != null && s.Catalog != "LORDATRO") { Run(db, $"ATTACH DATABASE '{DbPath(other).Replace("'", "''")}' AS \"{other}\""); attached = other; }
            try
            {
                // INSERT [INTO] T VALUES(...) with no column list: the values go to the non-identity columns.
                string insSchema = null, insTable = null;
                if (verb == "INSERT")
                {
                    int n = Next(t, first);
                    if (n >= 0 && Is(t[n], "INTO")) n = Next(t, n);
                    if (n >= 0 && IsName(t[n]))
                    {
                        insSchema = "main"; insTable = Name(t[n]);
                        if (n + 2 < t.Count && IsDot(t[n + 1]) && IsName(t[n + 2])) { insSchema = insTable; insTable = Name(t[n + 2]); n += 2; }
                        int v = Next(t, n);
                        if (v >= 0 && Is(t[v], "VALUES"))
                        {
                            var cols = TableInfo(db, insSchema, insTable);
                            var id = IdentityColumn(cols);
                            if (id != null)
                                t.Insert(v, new Tok(TK.Word, "(" + string.Join(",", cols.Where(c => c.Name != id).Select(c => $"\"{c.Name}\"")) + ") "));
                        }
                    }
                }
                string sql = string.Concat(t.Select(x => x.Text));
                var r = new StatementResult();
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // Decimal parameters are bound as double. Digits beyond about 15 significant
                    // figures can therefore be lost here, while SQL Server keeps a decimal
                    // parameter exact.
                    if (pars != null) foreach (var p in pars) cmd.Parameters.AddWithValue(p.Key, ToDbValue(p.Value));
                    using var rd = cmd.ExecuteReader();
                    if (rd.FieldCount == 0)
                    {
                        r.Command = verb switch { "INSERT" => (ushort)0xC3, "DELETE" => (ushort)0xC4, "UPDATE" => (ushort)0xC5, _ => (ushort)0 };
                        r.RecordsAffected = r.Command == 0 ? -1 : rd.RecordsAffected;
                    }
                    else
                    {
                        int n = rd.FieldCount;
                        while (rd.Read()) { var row = new object[n]; rd.GetValues(row); r.Rows.Add(row); }
                        var decl = DeclaredTypes(db, sql, n);
                        r.Columns = new List<SqlColumn>();
                        for (int c = 0; c < n; c++)
                        {
                            var col = ColumnType(rd.GetName(c), decl[c], r.Rows, c);
                            r.Columns.Add(col);
                            foreach (var row in r.Rows) row[c] = ToClr(row[c], col);
                        }
                        r.Command = 0xC1;
                        r.RecordsAffected = r.Rows.Count;
                    }
                }
                if (truncated != null)
                    try { Run(db, $"DELETE FROM sqlite_sequence WHERE name = '{truncated.Replace("'", "''")}' COLLATE NOCASE"); } catch (SqliteException) { }
                if (insTable != null && r.RecordsAffected > 0 && IdentityColumn(TableInfo(db, insSchema, insTable)) != null)
                {
                    using var cmd = db.CreateCommand();
                    cmd.CommandText = "SELECT last_insert_rowid()";
                    s.ScopeIdentity = (long)cmd.ExecuteScalar();
                }
                return r;
            }
            finally
            {
                if (attached != null) Run(db, $"DETACH DATABASE \"{attached}\"");
            }
        }

        // The declared type of each result column (sqlite3_column_decltype: the full text, e.g. decimal(18,2));
        // null for an expression.
        static string[] DeclaredTypes(SqliteConnection db, string sql, int n)
        {
            var res = new string[n];
            if (raw.sqlite3_prepare_v2(db.Handle, sql, out sqlite3_stmt st, out string _) == raw.SQLITE_OK && st != null)
                using (st)
                    for (int i = 0; i < Math.Min(n, raw.sqlite3_column_count(st)); i++)
                        res[i] = raw.sqlite3_column_decltype(st, i).utf8_to_string();
            return res;
        }

        static string BaseType(string decl)
        {
            var d = (decl ?? "").Trim().ToLowerInvariant();
            int p = d.IndexOf('(');
            return (p < 0 ? d : d.Substring(0, p)).Trim();
        }

        static SqlColumn ColumnType(string name, string decl, List<object[]> rows, int c)
        {
            var col = new SqlColumn { Name = name };
            string d = (decl ?? "").ToLowerInvariant(), args = d.Contains('(') ? d.Substring(d.IndexOf('(') + 1).TrimEnd(')', ' ') : "";
            // Types are folded into fewer kinds than SQL Server sends. smallint and tinyint go out
            // as int, and date and smalldatetime go out as datetime. varchar, char and text go out
            // as nvarchar, where SQL Server sends each as its own type.
            switch (BaseType(decl))
            {
                case "int": case "integer": case "smallint": case "tinyint":
                    col.Kind = rows.Any(r => r[c] is long l && (l > int.MaxValue || l < int.MinValue)) ? SqlKind.BigInt : SqlKind.Int; break;
                case "bigint": col.Kind = SqlKind.BigInt; break;
                case "bit": col.Kind = SqlKind.Bit; break;
                case "decimal": case "numeric":
                    col.Kind = SqlKind.Decimal;
                    var a = args.Split(',');
                    col.Precision = byte.TryParse(a[0].Trim(), out var p) ? p : (byte)18;
                    col.Scale = a.Length > 1 && byte.TryParse(a[1].Trim(), out var sc) ? sc : (byte)0;
                    break;
                case "float": case "double": col.Kind = SqlKind.Float; break;
                case "real": col.Kind = SqlKind.Real; break;
                case "datetime": case "date": case "smalldatetime": case "datetime2": col.Kind = SqlKind.DateTime; break;
                case "nvarchar": case "varchar": case "nchar": case "char": case "text": case "ntext":
                    col.Kind = SqlKind.NVarChar; col.Max = args.Trim() is "max" or "-1" || BaseType(decl).EndsWith("text"); break;
                case "image": case "varbinary": case "binary": case "blob": col.Kind = SqlKind.VarBinary; col.Max = true; break;
                default: // an expression: typed from its values, as SQL Server types it from its operands
                    var vals = rows.Select(r => r[c]).Where(v => !IsNull(v)).ToList();
                    if (name.Equals("SCOPE_IDENTITY()", StringComparison.OrdinalIgnoreCase)) { col.Kind = SqlKind.Decimal; col.Precision = 38; col.Name = ""; }
                    else if (vals.Any(v => v is string)) col.Kind = SqlKind.NVarChar;
                    else if (vals.Any(v => v is byte[])) { col.Kind = SqlKind.VarBinary; col.Max = true; }
                    else if (vals.Any(v => v is double)) col.Kind = SqlKind.Float;
                    else col.Kind = vals.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? SqlKind.BigInt : SqlKind.Int;
                    break;
            }
            if (col.Kind == SqlKind.NVarChar && rows.Any(r => r[c] is string s && s.Length > 4000)) col.Max = true;
            if (col.Name.Length > 128) col.Name = col.Name.Substring(0, 128);
            return col;
        }

        static bool IsNull(object v) => v == null || v is DBNull;

        // A stored SQLite value as SqlClient would read the column's SQL Server type.
        static object ToClr(object v, SqlColumn col)
        {
            if (IsNull(v)) return null;
            switch (col.Kind)
            {
                case SqlKind.Int:
                    long l = ToLong(v, "int");
                    if (l > int.MaxValue || l < int.MinValue) throw new SqlStandInException(8115, "Arithmetic overflow error converting expression to data type int.");
                    return (int)l;
                case SqlKind.BigInt: return ToLong(v, "bigint");
                case SqlKind.Bit: return ToBit(v);
                case SqlKind.Decimal:
                    decimal m;
                    try { m = v is long i ? i : v is double dd ? (decimal)dd : decimal.Parse((string)v, NumberStyles.Float, Inv); }
                    catch (Exception) { throw new SqlStandInException(8114, $"Error converting data type {Kind(v)} to numeric."); }
                    m = Math.Round(m, col.Scale, MidpointRounding.AwayFromZero);
                    int whole = col.Precision - col.Scale;
                    if (whole < 29 && Math.Abs(m) >= Pow10(whole)) throw new SqlStandInException(8115, "Arithmetic overflow error converting to data type numeric.");
                    return m;
                case SqlKind.Float: return ToDouble(v, "float");
                case SqlKind.Real: return (float)ToDouble(v, "real");
                // Datetime values come back with whatever milliseconds were stored. SQL Server's
                // datetime keeps only steps of .000, .003 and .007 seconds, so it would round a
                // value such as .005 that this returns unchanged.
                case SqlKind.DateTime: return ToDate(v);
                case SqlKind.NVarChar:
                    return v switch { string s => s, double d => d.ToString("R", Inv), byte[] b => "0x" + Convert.ToHexString(b), _ => Convert.ToString(v, Inv) };
                default: return v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
            }
        }

        static decimal Pow10(int n) { decimal r = 1; while (n-- > 0) r *= 10; return r; }

        static string Kind(object v) => v is string ? "nvarchar" : v is double ? "float" : v is long ? "bigint" : "varbinary";

        static long ToLong(object v, string type)
        {
            if (v is long l) return l;
            if (v is double d) return (long)Math.Truncate(d);
            if (v is string s && long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out l)) return l;
            throw new SqlStandInException(245, $"Conversion failed when converting the {Kind(v)} value '{v}' to data type {type}.");
        }

        static double ToDouble(object v, string type)
        {
            if (v is double d) return d;
            if (v is long l) return l;
            if (v is string s && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d)) return d;
            throw new SqlStandInException(8114, $"Error converting data type {Kind(v)} to {type}.");
        }

        internal static bool ToBit(object v)
        {
            switch (v)
            {
                case bool b: return b;
                case long l: return l != 0;
                case double d: return d != 0;
                case string s:
                    s = s.Trim();
                    if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                    if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                    if (double.TryParse(s, NumberStyles.Float, Inv, out var n)) return n != 0;
                    break;
            }
            throw new SqlStandInException(245, $"Conversion failed when converting the {Kind(v)} value '{v}' to data type bit.");
        }

        // The date strings SQL Server (us_english, mdy) reads the same whatever the login's language.
        static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.FFFFFFF",
            "M/d/yyyy", "M/d/yyyy H:mm:ss", "M/d/yyyy h:mm:ss tt"
        };

        // A value given for a datetime column: the strings above, or a number of days since 1900-01-01.
        internal static DateTime ToDate(object v)
        {
            switch (v)
            {
                case DateTime dt: return dt;
                case long l: return SqlEpoch.AddDays(l);
                case double d: return SqlEpoch.AddDays(d);
                case string s:
                    s = s.Trim();
                    if (s.Length == 0) return SqlEpoch;
                    if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out var r)) return r;
                    // Only the formats listed in DateFormats are read. Other strings SQL Server
                    // accepts for datetime, such as those with month names like 'Jan 1 2020', fail
                    // here with error 241.
                    break;
            }
            throw new SqlStandInException(241, "Conversion failed when converting date and/or time from character string.");
        }

        // The stored form of a datetime: sorts and compares as text.
        internal static string FormatDate(DateTime d) =>
            d.ToString(d.Ticks % TimeSpan.TicksPerSecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", Inv);

        // A parameter value (from the TDS request) as SQLite binds it.
        static object ToDbValue(object v) => v switch
        {
            null => DBNull.Value,
            bool b => b ? 1L : 0L,
            byte or short or int or long => Convert.ToInt64(v),
            float or double => Convert.ToDouble(v),
            decimal m => (double)m,
            DateTime d => FormatDate(d),
            Guid g => g.ToString(),
            _ => v
        };

        // ---- T-SQL tokens ----

        enum TK { Space, Str, Quoted, Word, Num, Punct }

        readonly struct Tok
        {
            public readonly TK K; public readonly string Text;
            public Tok(TK k, string text) { K = k; Text = text; }
        }

        static bool IsName(Tok t) => t.K == TK.Quoted || (t.K == TK.Word && !t.Text.StartsWith("@"));
        static bool IsDot(Tok t) => t.K == TK.Punct && t.Text == ".";
        static string Name(Tok t) => t.K == TK.Quoted ? t.Text.Substring(1, t.Text.Length - 2) : t.Text;
        static bool Is(Tok t, string word) => (t.K == TK.Word || t.K == TK.Quoted) && Name(t).Equals(word, StringComparison.OrdinalIgnoreCase);
        static int Next(List<Tok> t, int i) { for (i++; i < t.Count; i++) if (t[i].K != TK.Space) return i; return -1; }

        static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            char At(int k) => k < s.Length ? s[k] : '\0';
            while (i < s.Length)
            {
                int st = i; char c = s[i]; TK k;
                if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; k = TK.Space; }
                else if (c == '-' && At(i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; k = TK.Space; }
                else if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? s.Length : e + 2; k = TK.Space; }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    char end = c == '[' ? ']' : c;
                    for (i++; i < s.Length; i++)
                        if (s[i] == end) { if (At(i + 1) == end) i++; else { i++; break; } }
                    k = c == '\'' ? TK.Str : TK.Quoted;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++;
                    k = TK.Word;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(i + 1))))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if ((At(i) == 'e' || At(i) == 'E') && (char.IsDigit(At(i + 1)) || ((At(i + 1) == '+' || At(i + 1) == '-') && char.IsDigit(At(i + 2)))))
                        for (i += 2; i < s.Length && char.IsDigit(s[i]); i++) { }
                    k = TK.Num;
                }
                else { i++; k = TK.Punct; }
                list.Add(new Tok(k, s.Substring(st, i - st)));
            }
            return list;
        }

        // Statements of a batch, split at ';'.
        static IEnumerable<List<Tok>> Split(List<Tok> all)
        {
            var cur = new List<Tok>();
            foreach (var t in all)
            {
                if (t.K == TK.Punct && t.Text == ";")
                {
                    if (cur.Any(x => x.K != TK.Space)) yield return cur;
                    cur = new List<Tok>();
                }
                else cur.Add(t);
            }
            if (cur.Any(x => x.K != TK.Space)) yield return cur;
        }
    }
}
