// SQL Server stand-in: the server's state (logins, catalogs, transactions) and the execution of
// T-SQL batches on SQLite, one database file per catalog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    sealed class Login
    {
        public string Name;
        public string Password;
        public string DefaultDb;
    }

    sealed class EnvChange
    {
        public byte Type;
        public byte[] NewValue;
        public byte[] OldValue;
        public string NewText;
        public string OldText;
    }

    // what one statement gave back
    sealed class Outcome
    {
        public List<string> Names;
        public List<string> Decls;
        public List<object[]> Rows;
        public long RowCount = -1;
        public byte CurCmd;
        public SqlError Error;
        public List<EnvChange> Env = new List<EnvChange>();
    }

    // a session's state: its catalog, login, open transaction and the parameters of the current request
    sealed class Ctx
    {
        public Catalog Cat;
        public string Login;
        public Catalog TxCat;
        public string TxName;
        public long TxId;
        public int Spid;
        public Dictionary<string, object> Params = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    sealed class Catalog : ISchema
    {
        public readonly string Name;
        public readonly SqliteConnection Conn;
        public readonly object Sync = new object();
        public Ctx TxOwner;
        public int TxDepth;
        public readonly List<(string name, int replayMark)> Savepoints = new List<(string, int)>();
        // writes that other sessions made inside the open transaction: they are made again when it rolls back
        public readonly List<(Plan plan, Dictionary<string, object> values)> Replay = new List<(Plan, Dictionary<string, object>)>();
        readonly Server server;
        readonly Dictionary<string, List<ColDef>> cols = new Dictionary<string, List<ColDef>>(StringComparer.OrdinalIgnoreCase);

        public Catalog(Server server, string name, string path)
        {
            this.server = server;
            Name = name;
            Conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            Conn.Open();
            raw.sqlite3_db_config(Conn.Handle, 1013 /* SQLITE_DBCONFIG_DQS_DML */, 0, out int _);
            raw.sqlite3_db_config(Conn.Handle, 1014 /* SQLITE_DBCONFIG_DQS_DDL */, 0, out int _);
            Conv.Register(Conn);
            // The views' id columns hold the object's name, matched case-insensitively, where SQL
            // Server's sysobjects.id and syscolumns.id are integer object ids. type is only 'U'
            // for a table or 'V' for a view, and syscolumns.type holds SQLite's declared type text
            // where SQL Server has a tinyint type code.
            foreach (string sql in new[]
            {
                "PRAGMA journal_mode=WAL",
                "PRAGMA synchronous=NORMAL",
                "CREATE TEMP VIEW sysobjects AS SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS id, " +
                    "CASE type WHEN 'table' THEN 'U' ELSE 'V' END COLLATE NOCASE AS type, CASE type WHEN 'table' THEN 'U' ELSE 'V' END COLLATE NOCASE AS xtype " +
                    "FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%'",
                "CREATE TEMP VIEW syscolumns AS SELECT m.name COLLATE NOCASE AS id, p.name COLLATE NOCASE AS name, p.cid + 1 AS colid, p.type AS type " +
                    "FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite%'"
            })
            {
                Engine.Run(this, sql, null, null);
            }
        }

        public List<ColDef> Columns(string table)
        {
            if (cols.TryGetValue(table, out var list)) return list;
            var r = Engine.Run(this, "SELECT name, type, [notnull], dflt_value, pk FROM pragma_table_info(" + Engine.Lit(table) + ")", null, null);
            list = r.Rows.Count == 0 ? null : r.Rows.Select(x => new ColDef
            {
                Name = (string)x[0],
                Type = x[1] as string ?? "",
                NotNull = Convert.ToInt64(x[2]) != 0,
                Default = x[3] as string,
                Pk = (int)Convert.ToInt64(x[4])
            }).ToList();
            cols[table] = list;
            return list;
        }

        public void SchemaChanged() { cols.Clear(); }
        public string SysLogins() { return server.SysLogins(); }
        public string SysDatabases() { return server.SysDatabases(); }
    }

    sealed class Server
    {
        public readonly string DataDir;
        public readonly string Master;
        readonly string saPassword;
        readonly Dictionary<string, Login> logins = new Dictionary<string, Login>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Catalog> catalogs = new Dictionary<string, Catalog>(StringComparer.OrdinalIgnoreCase);
        long nextTx;
        int nextSpid = 51;
        public bool Verbose;

        public Server(string dataDir, string master, string saPassword)
        {
            DataDir = Path.GetFullPath(dataDir);
            Master = master;
            this.saPassword = saPassword;
            Directory.CreateDirectory(DataDir);
            string lf = Path.Combine(DataDir, "logins.tsv");
            if (File.Exists(lf))
            {
                foreach (string line in File.ReadAllLines(lf))
                {
                    var p = line.Split('\t');
                    if (p.Length >= 3) logins[p[0]] = new Login { Name = p[0], Password = p[1], DefaultDb = p[2] };
                }
            }
            logins["sa"] = new Login { Name = "sa", Password = saPassword, DefaultDb = master };
        }

        public int NewSpid() { return Interlocked.Increment(ref nextSpid); }
        public long NewTx() { return Interlocked.Increment(ref nextTx); }

        public Login FindLogin(string name)
        {
            lock (logins) return logins.TryGetValue(name ?? "", out var l) ? l : null;
        }

        public void AddLogin(string name, string password, string db)
        {
            lock (logins)
            {
                if (string.IsNullOrEmpty(name)) throw new SqlError(15007, "'' is not a valid login or you do not have permission.");
                if (logins.ContainsKey(name)) throw new SqlError(15025, "The server principal '" + name + "' already exists.");
                logins[name] = new Login { Name = name, Password = password ?? "", DefaultDb = string.IsNullOrEmpty(db) ? Master : db };
                File.WriteAllLines(Path.Combine(DataDir, "logins.tsv"),
                    logins.Values.Where(l => !l.Name.Equals("sa", StringComparison.OrdinalIgnoreCase)).Select(l => l.Name + "\t" + l.Password + "\t" + l.DefaultDb));
            }
        }

        static string FileName(string catalog)
        {
            var sb = new StringBuilder();
            foreach (char c in catalog.ToLowerInvariant())
                sb.Append(char.IsLetterOrDigit(c) && c < 128 || c == '_' || c == '-' ? c.ToString() : "%" + ((int)c).ToString("X4"));
            return sb + ".db";
        }

        static string CatalogName(string file)
        {
            string n = Path.GetFileNameWithoutExtension(file);
            var sb = new StringBuilder();
            for (int i = 0; i < n.Length; i++)
            {
                if (n[i] == '%' && i + 4 < n.Length) { sb.Append((char)Convert.ToInt32(n.Substring(i + 1, 4), 16)); i += 4; }
                else sb.Append(n[i]);
            }
            return sb.ToString();
        }

        public bool CatalogExists(string name) { return File.Exists(Path.Combine(DataDir, FileName(name))); }

        public Catalog GetCatalog(string name)
        {
            lock (catalogs)
            {
                if (catalogs.TryGetValue(name, out var c)) return c;
                string path = Path.Combine(DataDir, FileName(name));
                if (!File.Exists(path)) return null;
                c = new Catalog(this, name, path);
                catalogs[name] = c;
                return c;
            }
        }

        public Catalog CreateCatalog(string name)
        {
            lock (catalogs)
            {
                if (name.Equals("master", StringComparison.OrdinalIgnoreCase) || CatalogExists(name))
                    throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                string path = Path.Combine(DataDir, FileName(name));
                var c = new Catalog(this, name, path);
                catalogs[name] = c;
                return c;
            }
        }

        // a failed load leaves the data folder empty, so that the next start loads it again
        public void DropAll()
        {
            lock (catalogs)
            {
                foreach (var c in catalogs.Values) c.Conn.Close();
                catalogs.Clear();
                SqliteConnection.ClearAllPools();
                foreach (string f in Directory.GetFiles(DataDir))
                {
                    string n = Path.GetFileName(f);
                    if (n.EndsWith(".db") || n.EndsWith(".db-wal") || n.EndsWith(".db-shm") || n == "logins.tsv") File.Delete(f);
                }
            }
        }

        public List<string> CatalogNames()
        {
            return Directory.GetFiles(DataDir, "*.db").Select(CatalogName).OrderBy(n => n).ToList();
        }

        public string SysLogins()
        {
            List<Login> list;
            lock (logins) list = logins.Values.ToList();
            return string.Join(" UNION ALL ", list.Select(l => "SELECT " + Engine.Lit(l.Name) + " COLLATE NOCASE AS name, " + Engine.Lit(l.Name) +
                " COLLATE NOCASE AS loginname, " + Engine.Lit(l.DefaultDb) + " COLLATE NOCASE AS dbname"));
        }

        public string SysDatabases()
        {
            var names = new List<string> { "master" };
            names.AddRange(CatalogNames());
            int id = 0;
            // dbid here is the position in a list of master followed by the catalog files sorted
            // by name, so with catalogs b and a, master gets 1, a gets 2 and b gets 3, and a
            // catalog's id can shift when another is created. SQL Server gives master 1, tempdb 2,
            // model 3 and msdb 4, and gives user databases fixed ids from 5 on.
            return string.Join(" UNION ALL ", names.Select(n => "SELECT " + Engine.Lit(n) + " COLLATE NOCASE AS name, " + (++id) + " AS dbid"));
        }

        public void Log(string msg)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg);
        }
    }

    static class Engine
    {
        const int DeadlockWaitMs = 15000;

        public static string Lit(string s) { return s == null ? "NULL" : "'" + s.Replace("'", "''") + "'"; }

        // runs one SQLite statement; the caller holds the catalog's lock
        public static Outcome Run(Catalog cat, string sql, Dictionary<string, string> binds, Dictionary<string, object> values)
        {
            var db = cat.Conn.Handle;
            int rc = raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt, out string _);
            if (rc != raw.SQLITE_OK) throw Map(raw.sqlite3_errmsg(db).utf8_to_string());
            var o = new Outcome();
            if (stmt == null || stmt.IsInvalid) return o;
            using (stmt)
            {
                int np = raw.sqlite3_bind_parameter_count(stmt);
                for (int i = 1; i <= np; i++)
                {
                    string pn = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
                    object v = null;
                    if (pn != null && binds != null && binds.TryGetValue(pn, out string orig) && values != null) values.TryGetValue(orig, out v);
                    Bind(stmt, i, v);
                }
                int n = raw.sqlite3_column_count(stmt);
                if (n > 0)
                {
                    o.Names = new List<string>();
                    o.Decls = new List<string>();
                    o.Rows = new List<object[]>();
                    for (int i = 0; i < n; i++)
                    {
                        o.Names.Add(raw.sqlite3_column_name(stmt, i).utf8_to_string() ?? "");
                        o.Decls.Add(raw.sqlite3_column_decltype(stmt, i).utf8_to_string());
                    }
                }
                while (true)
                {
                    rc = raw.sqlite3_step(stmt);
                    if (rc == raw.SQLITE_DONE) break;
                    if (rc != raw.SQLITE_ROW) throw Map(raw.sqlite3_errmsg(db).utf8_to_string());
                    var row = new object[n];
                    for (int i = 0; i < n; i++)
                    {
                        switch (raw.sqlite3_column_type(stmt, i))
                        {
                            case raw.SQLITE_INTEGER: row[i] = raw.sqlite3_column_int64(stmt, i); break;
                            case raw.SQLITE_FLOAT: row[i] = raw.sqlite3_column_double(stmt, i); break;
                            case raw.SQLITE_TEXT: row[i] = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: row[i] = raw.sqlite3_column_blob(stmt, i).ToArray(); break;
                            default: row[i] = null; break;
                        }
                    }
                    o.Rows?.Add(row);
                }
                o.RowCount = n > 0 ? o.Rows.Count : raw.sqlite3_changes(db);
            }
            return o;
        }

        static void Bind(sqlite3_stmt stmt, int i, object v)
        {
            switch (v)
            {
                case null: raw.sqlite3_bind_null(stmt, i); break;
                case DBNull _: raw.sqlite3_bind_null(stmt, i); break;
                case string s: raw.sqlite3_bind_text(stmt, i, s); break;
                case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
                case int n: raw.sqlite3_bind_int64(stmt, i, n); break;
                case bool b: raw.sqlite3_bind_int64(stmt, i, b ? 1 : 0); break;
                case double d: raw.sqlite3_bind_double(stmt, i, d); break;
                // A decimal is bound as a double, so unlike SQL Server's exact decimal types, a
                // value with more than about 15 significant digits, such as 12345678901234567.89m,
                // comes back rounded.
                case decimal m: raw.sqlite3_bind_double(stmt, i, (double)m); break;
                case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
                case DateTime dt: raw.sqlite3_bind_text(stmt, i, dt.ToString(Conv.DateFormat, System.Globalization.CultureInfo.InvariantCulture)); break;
                default: raw.sqlite3_bind_text(stmt, i, Conv.Text(v)); break;
            }
        }

        // SQLite's message -> SQL Server's error
        public static SqlError Map(string msg)
        {
            msg = msg ?? "unknown error";
            string After(string prefix) { return msg.Substring(prefix.Length).Trim(); }
            string Last(string name) { int d = name.LastIndexOf('.'); return d >= 0 ? name.Substring(d + 1) : name; }
            if (msg.StartsWith("#"))
            {
                int e = msg.IndexOf('#', 1);
                if (e > 1 && int.TryParse(msg.Substring(1, e - 1), out int num)) return new SqlError(num, msg.Substring(e + 1));
            }
            if (msg.StartsWith("no such table:")) return new SqlError(208, "Invalid object name '" + After("no such table:").Replace("main.", "") + "'.");
            if (msg.StartsWith("no such view:")) return new SqlError(3701, "Cannot drop the view '" + After("no such view:").Replace("main.", "") + "', because it does not exist or you do not have permission.");
            if (msg.StartsWith("no such column:"))
            {
                string c = After("no such column:");
                if (c.Contains('.')) return new SqlError(4104, "The multi-part identifier \"" + c + "\" could not be bound.");
                return new SqlError(207, "Invalid column name '" + c + "'.");
            }
            if (msg.StartsWith("ambiguous column name:")) return new SqlError(209, "Ambiguous column name '" + Last(After("ambiguous column name:")) + "'.");
            if (msg.StartsWith("near \""))
            {
                int e = msg.IndexOf("\":", 6);
                return new SqlError(102, "Incorrect syntax near '" + (e > 6 ? msg.Substring(6, e - 6) : "") + "'.", 15);
            }
            if (msg.StartsWith("incomplete input")) return new SqlError(102, "Incorrect syntax near the end of the statement.", 15);
            if (msg.StartsWith("table ") && msg.EndsWith(" already exists") || msg.StartsWith("view ") && msg.EndsWith(" already exists"))
            {
                string name = msg.Substring(msg.IndexOf(' ') + 1);
                name = name.Substring(0, name.Length - " already exists".Length).Trim('"', '[', ']');
                return new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            }
            if (msg.StartsWith("index ") && msg.EndsWith(" already exists"))
                return new SqlError(1913, "The operation failed because an index or statistics with name '" + msg.Substring(6, msg.Length - 6 - " already exists".Length) + "' already exists.");
            if (msg.StartsWith("duplicate column name:"))
                return new SqlError(2705, "Column names in each table must be unique. Column name '" + After("duplicate column name:") + "' is specified more than once.");
            if (msg.StartsWith("UNIQUE constraint failed:"))
            {
                string c = After("UNIQUE constraint failed:");
                string t = c.Contains('.') ? c.Substring(0, c.IndexOf('.')) : c;
                // Every UNIQUE failure becomes error 2627 with a PRIMARY KEY text that names only
                // the table, even a duplicate in a unique index, for which SQL Server raises 2601.
                // SQL Server's message also names the constraint and the duplicate key value.
                return new SqlError(2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key in object 'dbo." + t + "'. The statement has been terminated.", 14);
            }
            if (msg.StartsWith("NOT NULL constraint failed:"))
            {
                string c = After("NOT NULL constraint failed:");
                int d = c.IndexOf('.');
                return new SqlError(515, "Cannot insert the value NULL into column '" + c.Substring(d + 1) + "', table '" + (d > 0 ? c.Substring(0, d) : "") + "'; column does not allow nulls. INSERT fails.");
            }
            if (msg.StartsWith("no such function:")) return new SqlError(195, "'" + After("no such function:") + "' is not a recognized built-in function name.", 15);
            // Any SQLite message not matched above keeps its own text under number 50000, which
            // SQL Server uses for user-raised errors rather than for engine errors.
            return new SqlError(50000, msg);
        }

        // ---------- batches ----------

        public static List<Outcome> ExecuteBatch(Server server, Ctx ctx, string sql)
        {
            var res = new List<Outcome>();
            List<List<Tok>> stmts;
            try
            {
                stmts = Lexer.Split(Lexer.Tokenize(sql));
            }
            catch (SqlError e)
            {
                res.Add(new Outcome { Error = e });
                Fail(server, sql, null, e);
                return res;
            }
            for (int i = 0; i < stmts.Count; i++)
            {
                var o = new Outcome();
                Plan plan = null;
                try
                {
                    o = Execute(server, ctx, stmts[i], i == 0, out plan);
                }
                catch (SqlError e)
                {
                    o.Error = e;
                }
                catch (Exception e)
                {
                    o.Error = new SqlError(50000, e.Message);
                }
                res.Add(o);
                if (o.Error != null)
                {
                    Fail(server, sql, plan, o.Error);
                    break;
                }
            }
            if (server.Verbose) server.Log("[" + ctx.Spid + "] " + sql.Replace("\n", " "));
            return res;
        }

        static void Fail(Server server, string sql, Plan plan, SqlError e)
        {
            server.Log("error " + e.Number + ": " + e.Message + "\n    T-SQL: " + sql.Replace("\n", " ") +
                (plan != null && plan.Sql.Count > 0 ? "\n    SQLite: " + string.Join("; ", plan.Sql) : ""));
        }

        static Outcome Execute(Server server, Ctx ctx, List<Tok> stmt, bool first, out Plan plan)
        {
            Catalog cat = ctx.Cat;
            plan = null;
            lock (cat.Sync)
            {
                plan = new Translator(cat, ctx.Params.Keys).Translate(stmt, first);
                switch (plan.Kind)
                {
                    case "sql":
                    case "alter":
                    {
                        var done = RunPlan(cat, plan, ctx.Params);
                        // Another session's statement runs inside the owner's open SQLite
                        // transaction, so it sees the owner's uncommitted rows and its own writes
                        // stay pending until the owner ends. On SQL Server, under the default READ
                        // COMMITTED level, it would be blocked by the owner's locks instead.
                        // Writes and schema changes are recorded so that a rollback can make them
                        // again; a statement with CurCmd 0xC1, the TDS code for SELECT, is not
                        // recorded.
                        if (cat.TxOwner != null && cat.TxOwner != ctx && (plan.Kind == "alter" || plan.CurCmd != 0xC1))
                            cat.Replay.Add((plan, new Dictionary<string, object>(ctx.Params, StringComparer.OrdinalIgnoreCase)));
                        return done;
                    }
                    case "noop":
                        return new Outcome();
                }
            }
            switch (plan.Kind)
            {
                case "createdb":
                    server.CreateCatalog(plan.Name);
                    return new Outcome();
                case "use":
                {
                    var c = server.GetCatalog(plan.Name);
                    if (c == null) throw new SqlError(911, "Database '" + plan.Name + "' does not exist. Make sure that the name is entered correctly.");
                    var o = new Outcome();
                    o.Env.Add(new EnvChange { Type = 1, NewText = c.Name, OldText = ctx.Cat.Name });
                    ctx.Cat = c;
                    return o;
                }
                case "exec":
                    return Exec(server, ctx, plan.Name, plan.Args);
                case "tran":
                {
                    string name = plan.Name;
                    if (plan.Args.Count > 0 && plan.Args[0] is ParamRef pr) name = Conv.Text(ctx.Params.TryGetValue(pr.Name, out var v) ? v : null);
                    switch (plan.TranOp)
                    {
                        case "begin": return Begin(server, ctx, name);
                        case "commit": return Commit(ctx);
                        case "rollback": return Rollback(server, ctx, name);
                        default: return Save(ctx, name);
                    }
                }
            }
            throw new SqlError(50000, "Unsupported statement.");
        }

        static Outcome RunPlan(Catalog cat, Plan plan, Dictionary<string, object> values)
        {
            if (plan.Kind == "alter")
            {
                try
                {
                    Alter(cat, plan);
                }
                finally
                {
                    cat.SchemaChanged();
                }
                return new Outcome();
            }
            Outcome last = null;
            try
            {
                foreach (string s in plan.Sql) last = Run(cat, s, plan.Binds, values);
            }
            finally
            {
                if (plan.SchemaChange) cat.SchemaChanged();
            }
            last = last ?? new Outcome();
            last.CurCmd = plan.CurCmd;
            if (!plan.CountRows) last.RowCount = -1;
            return last;
        }

        // after a rollback, the writes other sessions made meanwhile are made again, as they would
        // have stood on their own on SQL Server
        static void ReplayFrom(Server server, Catalog cat, int mark)
        {
            var list = cat.Replay.Skip(mark).ToList();
            cat.Replay.RemoveRange(mark, cat.Replay.Count - mark);
            foreach (var (plan, values) in list)
            {
                try
                {
                    RunPlan(cat, plan, values);
                }
                catch (SqlError e)
                {
                    server.Log("a write of another session, made again after a rollback, failed: " + e.Message + " (" + string.Join("; ", plan.Sql) + ")");
                }
            }
        }

        /// <summary>
        /// Only these four procedure names are known, and none stores anything except sp_addlogin's
        /// login. sp_adduser and sp_grantdbaccess only check that the login exists, and
        /// sp_addrolemember only checks that both arguments are given, so no database user or role
        /// membership exists afterwards. Any other procedure, system or user, fails with 2812 where
        /// SQL Server would run it.
        /// </summary>
        public static Outcome Exec(Server server, Ctx ctx, string proc, List<object> args)
        {
            string Arg(int i)
            {
                if (i >= args.Count) return null;
                object a = args[i];
                if (a is ParamRef pr) a = ctx.Params.TryGetValue(pr.Name, out var v) ? v : null;
                return Conv.Text(a);
            }
            switch (proc.ToLowerInvariant())
            {
                case "sp_addlogin":
                    server.AddLogin(Arg(0), Arg(1), Arg(2));
                    return new Outcome();
                case "sp_adduser":
                case "sp_grantdbaccess":
                    if (server.FindLogin(Arg(0)) == null) throw new SqlError(15007, "'" + Arg(0) + "' is not a valid login or you do not have permission.");
                    return new Outcome();
                case "sp_addrolemember":
                    if (Arg(0) == null || Arg(1) == null) throw new SqlError(201, "Procedure or function 'sp_addrolemember' expects parameter '@membername', which was not supplied.");
                    return new Outcome();
            }
            throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
        }

        // ---------- transactions: one writer per catalog; other sessions' statements run inside it ----------

        static byte[] TxBytes(long id) { return BitConverter.GetBytes(id); }

        /// <summary>
        /// A catalog takes one transaction at a time. A second session's BEGIN waits on the
        /// catalog's monitor for up to DeadlockWaitMs (15 s) and then fails with 1205 as a deadlock
        /// victim. SQL Server would run both transactions at once, block only on conflicting locks
        /// and raise 1205 only for a real deadlock cycle.
        /// </summary>
        public static Outcome Begin(Server server, Ctx ctx, string name)
        {
            var o = new Outcome();
            if (ctx.TxCat != null)
            {
                lock (ctx.TxCat.Sync) ctx.TxCat.TxDepth++;
                return o;
            }
            Catalog cat = ctx.Cat;
            lock (cat.Sync)
            {
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(DeadlockWaitMs);
                while (cat.TxOwner != null)
                {
                    int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0 || !Monitor.Wait(cat.Sync, left) && cat.TxOwner != null)
                        throw new SqlError(1205, "Transaction (Process ID " + ctx.Spid + ") was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.", 13);
                }
                Run(cat, "BEGIN", null, null);
                cat.TxOwner = ctx;
                cat.TxDepth = 1;
                cat.Savepoints.Clear();
                cat.Replay.Clear();
            }
            ctx.TxCat = cat;
            ctx.TxName = name;
            ctx.TxId = server.NewTx();
            o.Env.Add(new EnvChange { Type = 8, NewValue = TxBytes(ctx.TxId), OldValue = new byte[0] });
            return o;
        }

        public static Outcome Commit(Ctx ctx)
        {
            var o = new Outcome();
            Catalog cat = ctx.TxCat;
            if (cat == null) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            lock (cat.Sync)
            {
                if (--cat.TxDepth > 0) return o;
                try
                {
                    Run(cat, "COMMIT", null, null);
                }
                finally
                {
                    End(cat, ctx);
                }
            }
            o.Env.Add(new EnvChange { Type = 9, NewValue = new byte[0], OldValue = TxBytes(ctx.TxId) });
            return o;
        }

        public static Outcome Rollback(Server server, Ctx ctx, string name)
        {
            var o = new Outcome();
            Catalog cat = ctx.TxCat;
            if (cat == null) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            lock (cat.Sync)
            {
                int sp = string.IsNullOrEmpty(name) ? -1 : cat.Savepoints.FindLastIndex(x => x.name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (sp >= 0)
                {
                    Run(cat, "ROLLBACK TO " + Translator.Render(new List<Tok> { new Tok(TK.QIdent, name) }), null, null);
                    ReplayFrom(server, cat, cat.Savepoints[sp].replayMark);
                    return o;
                }
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(ctx.TxName) && !name.Equals(ctx.TxName, StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(6401, "Cannot roll back " + name + ". No transaction or savepoint of that name was found.");
                try
                {
                    if (raw.sqlite3_get_autocommit(cat.Conn.Handle) == 0) Run(cat, "ROLLBACK", null, null);
                    ReplayFrom(server, cat, 0);
                }
                finally
                {
                    End(cat, ctx);
                }
            }
            o.Env.Add(new EnvChange { Type = 10, NewValue = new byte[0], OldValue = TxBytes(ctx.TxId) });
            return o;
        }

        static Outcome Save(Ctx ctx, string name)
        {
            Catalog cat = ctx.TxCat;
            if (cat == null) throw new SqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
            if (string.IsNullOrEmpty(name)) throw new SqlError(102, "Incorrect syntax near 'save'.", 15);
            lock (cat.Sync)
            {
                Run(cat, "SAVEPOINT " + Translator.Render(new List<Tok> { new Tok(TK.QIdent, name) }), null, null);
                cat.Savepoints.Add((name, cat.Replay.Count));
            }
            return new Outcome();
        }

        static void End(Catalog cat, Ctx ctx)
        {
            cat.TxOwner = null;
            cat.TxDepth = 0;
            cat.Savepoints.Clear();
            cat.Replay.Clear();
            ctx.TxCat = null;
            ctx.TxName = null;
            Monitor.PulseAll(cat.Sync);
        }

        // the session ends or its connection is reset: an open transaction is rolled back
        public static bool Abandon(Server server, Ctx ctx)
        {
            if (ctx.TxCat == null) return false;
            try
            {
                Rollback(server, ctx, null);
            }
            catch (Exception)
            {
            }
            return true;
        }

        // ---------- alter table (SQLite rebuilds the table to change or drop a column) ----------

        static void Alter(Catalog cat, Plan plan)
        {
            string table = plan.Name;
            foreach (var op in plan.AlterOps)
            {
                if (op.Op == "add")
                {
                    Run(cat, "ALTER TABLE " + Q(table) + " ADD COLUMN " + op.Decl, null, null);
                    cat.SchemaChanged();
                    continue;
                }
                cat.SchemaChanged();
                var cols = cat.Columns(table);
                if (!cols.Any(c => c.Name.Equals(op.Column, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlError(4924, "ALTER TABLE " + (op.Op == "drop" ? "DROP" : "ALTER") + " COLUMN failed because column '" + op.Column + "' does not exist in table '" + table + "'.");
                Rebuild(cat, table, cols, op);
                cat.SchemaChanged();
            }
        }

        static string Q(string name) { return Translator.Render(new List<Tok> { new Tok(TK.QIdent, name) }); }

        /// <summary>
        /// Changing or dropping a column copies the table into a new one and renames it, unlike SQL
        /// Server's in-place ALTER. The new table keeps only the columns' types, NOT NULL,
        /// defaults, primary key and AUTOINCREMENT, plus indexes recreated from their SQL. Other
        /// parts of the old definition, such as CHECK or foreign key clauses, are not carried over.
        /// </summary>
        static void Rebuild(Catalog cat, string table, List<ColDef> cols, AlterOp op)
        {
            var created = Run(cat, "SELECT sql FROM sqlite_master WHERE type='table' AND name=" + Lit(table), null, null);
            bool autoinc = created.Rows.Count > 0 && ((created.Rows[0][0] as string) ?? "").IndexOf("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase) >= 0;
            var indexes = Run(cat, "SELECT sql FROM sqlite_master WHERE type='index' AND sql IS NOT NULL AND tbl_name=" + Lit(table), null, null)
                .Rows.Select(r => (string)r[0]).ToList();
            var pks = cols.Where(c => c.Pk > 0).OrderBy(c => c.Pk).ToList();
            var defs = new List<string>();
            var kept = new List<string>();
            foreach (var c in cols)
            {
                bool target = c.Name.Equals(op.Column, StringComparison.OrdinalIgnoreCase);
                if (target && op.Op == "drop") continue;
                kept.Add(Q(c.Name));
                if (target) { defs.Add(op.Decl); continue; }
                string d = Q(c.Name) + " " + c.Type;
                if (pks.Count == 1 && c.Pk > 0) d += " PRIMARY KEY" + (autoinc ? " AUTOINCREMENT" : "");
                if (TypeMap.IsText(c.Type)) d += " COLLATE NOCASE";
                if (c.NotNull) d += " NOT NULL";
                if (c.Default != null) d += " DEFAULT " + c.Default;
                defs.Add(d);
            }
            var keptPks = pks.Where(c => !(c.Name.Equals(op.Column, StringComparison.OrdinalIgnoreCase) && op.Op == "drop")).ToList();
            if (pks.Count > 1 && keptPks.Count > 0) defs.Add("PRIMARY KEY (" + string.Join(", ", keptPks.Select(c => Q(c.Name))) + ")");
            string tmp = Q(table + "__rebuild");
            Run(cat, "SAVEPOINT alter_rebuild", null, null);
            try
            {
                Run(cat, "PRAGMA legacy_alter_table=ON", null, null);
                Run(cat, "CREATE TABLE " + tmp + " (" + string.Join(", ", defs) + ")", null, null);
                string list = string.Join(", ", kept);
                Run(cat, "INSERT INTO " + tmp + " (" + list + ") SELECT " + list + " FROM " + Q(table), null, null);
                Run(cat, "DROP TABLE " + Q(table), null, null);
                Run(cat, "ALTER TABLE " + tmp + " RENAME TO " + Q(table), null, null);
                foreach (string ix in indexes)
                {
                    try { Run(cat, ix, null, null); } catch (SqlError) { }
                }
                Run(cat, "RELEASE alter_rebuild", null, null);
            }
            catch
            {
                Run(cat, "ROLLBACK TO alter_rebuild", null, null);
                Run(cat, "RELEASE alter_rebuild", null, null);
                throw;
            }
            finally
            {
                Run(cat, "PRAGMA legacy_alter_table=OFF", null, null);
            }
        }
    }
}
