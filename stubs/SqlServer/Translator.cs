// SQL Server stand-in: turns one T-SQL statement into SQLite. Covers only the T-SQL that the
// project's code and metadata send (TOP, brackets, isnull, getdate, len, string "+", bit literals,
// system catalog names, DDL, sp_addlogin and friends, transaction statements).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    sealed class ColDef
    {
        public string Name;
        public string Type;
        public bool NotNull;
        public string Default;
        public int Pk;
    }

    interface ISchema
    {
        List<ColDef> Columns(string table);      // null when there is no such table or view
        string SysLogins();                      // a SELECT giving master..syslogins
        string SysDatabases();                   // a SELECT giving master..sysdatabases
    }

    sealed class AlterOp
    {
        public string Op;       // add, alter, drop
        public string Column;
        public string Decl;     // SQLite column definition for add/alter
    }

    sealed class Plan
    {
        public string Kind = "sql";          // sql, exec, tran, use, createdb, alter, noop
        public List<string> Sql = new List<string>();
        public byte CurCmd;                   // TDS DONE CurCmd: 0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update
        public bool CountRows;
        public string Name;
        public string TranOp;
        public List<object> Args = new List<object>();
        public List<AlterOp> AlterOps = new List<AlterOp>();
        public Dictionary<string, string> Binds = new Dictionary<string, string>();   // @pN -> parameter name
        public bool SchemaChange;
    }

    sealed class Translator
    {
        public const string NoName = "__noname";

        readonly ISchema schema;
        readonly ICollection<string> paramNames;
        readonly Dictionary<string, string> paramMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Plan plan;
        List<string> stmtTables;

        public Translator(ISchema schema, ICollection<string> paramNames)
        {
            this.schema = schema;
            this.paramNames = paramNames ?? new string[0];
        }

        static SqlError Syntax(string near) { return new SqlError(102, "Incorrect syntax near '" + near + "'.", 15); }
        static SqlError SyntaxKw(string kw) { return new SqlError(156, "Incorrect syntax near the keyword '" + kw.ToLowerInvariant() + "'.", 15); }

        // string literals compare case-insensitively, as under SQL Server's default collation, also
        // against expressions that have no column collation (isnull(col,'') = 'X')
        [ThreadStatic] static bool collateStrings;

        public Plan Translate(List<Tok> stmt, bool firstInBatch)
        {
            Tok first = stmt[0];
            // SQLite's NOCASE folds only ASCII letters, so accented capitals and small letters
            // still differ, and it keeps trailing spaces significant. SQL Server's default
            // collation folds accented letters too and ignores trailing spaces in = comparisons.
            collateStrings = first.Kind == TK.Group || first.Is("select") || first.Is("insert") || first.Is("update") || first.Is("delete");
            try
            {
                return TranslateStatement(stmt, firstInBatch);
            }
            finally
            {
                collateStrings = false;
            }
        }

        Plan TranslateStatement(List<Tok> stmt, bool firstInBatch)
        {
            plan = new Plan();
            paramMap.Clear();
            stmtTables = new List<string>();
            CollectTables(stmt);
            Tok head = stmt[0];
            if (head.Kind == TK.Group || head.Is("select"))
            {
                Normalize(stmt);
                HandleQuery(stmt, true);
                Plus(stmt);
                plan.Sql.Add(Render(stmt));
                plan.CurCmd = 0xC1;
                plan.CountRows = true;
                return Done();
            }
            if (head.Kind != TK.Ident) throw Syntax(head.Text);
            switch (head.Text.ToLowerInvariant())
            {
                case "insert": Insert(stmt); break;
                case "update": Update(stmt); break;
                case "delete": Delete(stmt); break;
                case "create": Create(stmt); break;
                case "alter": Alter(stmt); break;
                case "drop": Drop(stmt); break;
                case "truncate":
                    // TRUNCATE TABLE becomes a plain DELETE, so a SQLite AUTOINCREMENT counter
                    // keeps counting past the old highest value. SQL Server's TRUNCATE resets the
                    // table's identity seed.
                    if (stmt.Count != 3 || !stmt[1].Is("table")) throw Syntax(head.Text);
                    plan.Sql.Add("DELETE FROM " + Name(stmt[2]));
                    break;
                case "exec":
                case "execute":
                    Exec(stmt, 1);
                    break;
                case "begin":
                case "commit":
                case "rollback":
                case "save":
                    Tran(stmt);
                    break;
                case "use":
                    if (stmt.Count != 2) throw Syntax(head.Text);
                    plan.Kind = "use";
                    plan.Name = stmt[1].Text;
                    break;
                case "set":
                case "print":
                    // SET options such as NOCOUNT, IDENTITY_INSERT or DATEFORMAT, and PRINT, have
                    // no effect here. SQL Server applies the option or sends the printed text to
                    // the client as an informational message.
                    plan.Kind = "noop";
                    break;
                default:
                    if (head.IsName && firstInBatch)
                    {
                        Exec(stmt, 0);
                        break;
                    }
                    if (Lexer.IsKeyword(head.Text)) throw SyntaxKw(head.Text);
                    throw new SqlError(2812, "Could not find stored procedure '" + head.Text + "'.", 16);
            }
            return Done();
        }

        Plan Done()
        {
            foreach (var kv in paramMap) plan.Binds[kv.Value] = kv.Key;
            return plan;
        }

        // ---------- table names used by a statement (for bit and date columns) ----------

        void CollectTables(List<Tok> seq)
        {
            foreach (Tok t in seq)
            {
                if (t.Kids != null) CollectTables(t.Kids);
                else if ((t.Kind == TK.Ident || t.Kind == TK.QIdent) && !stmtTables.Contains(t.Text, StringComparer.OrdinalIgnoreCase)
                         && !(t.Kind == TK.Ident && Lexer.IsKeyword(t.Text)) && schema.Columns(t.Text) != null)
                    stmtTables.Add(t.Text);
            }
        }

        ColDef FindColumn(string table, string col)
        {
            var cols = schema.Columns(table);
            if (cols == null) return null;
            return cols.FirstOrDefault(c => string.Equals(c.Name, col, StringComparison.OrdinalIgnoreCase));
        }

        bool IsBitColumn(string col)
        {
            foreach (string t in stmtTables)
            {
                ColDef c = FindColumn(t, col);
                if (c != null && TypeMap.IsBit(c.Type)) return true;
            }
            return false;
        }

        // ---------- pass 1: names, functions, parameters, literals ----------

        static readonly Dictionary<string, string> Renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "isnull", "ifnull" }, { "len", "tsql_len" }, { "charindex", "tsql_charindex" }, { "substring", "substr" },
            { "left", "tsql_left" }, { "right", "tsql_right" }, { "dateadd", "tsql_dateadd" }, { "datediff", "tsql_datediff" },
            { "datepart", "tsql_datepart" }, { "year", "tsql_year" }, { "month", "tsql_month" }, { "day", "tsql_day" },
            { "newid", "tsql_newid" }, { "isnumeric", "tsql_isnumeric" }, { "ceiling", "tsql_ceiling" }, { "str", "tsql_str" },
            { "datalength", "length" }
        };

        /// <summary>
        /// getdate(), CURRENT_TIMESTAMP and sysdatetime() all become this text value with
        /// millisecond digits. SQL Server returns typed datetime or datetime2 values with their own
        /// precision.
        /// </summary>
        const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
        const string UtcNow = "strftime('%Y-%m-%d %H:%M:%f','now')";

        void Normalize(List<Tok> seq)
        {
            // CASE ... END becomes one token holding its inner tokens
            for (int i = 0; i < seq.Count; i++)
            {
                if (!seq[i].Is("case")) continue;
                int depth = 0, j = i;
                for (; j < seq.Count; j++)
                {
                    if (seq[j].Is("case")) depth++;
                    else if (seq[j].Is("end") && --depth == 0) break;
                }
                if (j >= seq.Count) throw Syntax("case");
                var kids = seq.GetRange(i + 1, j - i - 1);
                seq.RemoveRange(i, j - i + 1);
                seq.Insert(i, new Tok(TK.Ident, "case") { Kids = kids });
            }
            for (int i = 0; i < seq.Count; i++)
            {
                Tok t = seq[i];
                Tok next = i + 1 < seq.Count ? seq[i + 1] : null;
                Tok prev = i > 0 ? seq[i - 1] : null;
                if (t.Kids != null)
                {
                    if (t.Kind == TK.Group && t.Kids.Count == 0 && prev != null && prev.Is("in")) throw Syntax(")");
                    Normalize(t.Kids);
                    continue;
                }
                switch (t.Kind)
                {
                    case TK.Var:
                        seq[i] = Param(t.Text);
                        break;
                    case TK.Str:
                        if ((t.Text.Equals("true", StringComparison.OrdinalIgnoreCase) || t.Text.Equals("false", StringComparison.OrdinalIgnoreCase)) && BitCompared(seq, i))
                            seq[i] = new Tok(TK.Num, t.Text.Equals("true", StringComparison.OrdinalIgnoreCase) ? "1" : "0");
                        break;
                    case TK.Ident:
                    case TK.QIdent:
                        if (t.Text.Equals("master", StringComparison.OrdinalIgnoreCase) && next != null && next.Kind == TK.Dot)
                        {
                            int k = i + 1;
                            int dots = 0;
                            while (k < seq.Count && (seq[k].Kind == TK.Dot || (seq[k].IsName && seq[k].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase))))
                            {
                                if (seq[k].Kind == TK.Dot) dots++;
                                k++;
                            }
                            if (dots == 2 && k < seq.Count && seq[k].IsName)
                            {
                                string obj = seq[k].Text.ToLowerInvariant();
                                string sub = obj == "syslogins" ? schema.SysLogins() : obj == "sysdatabases" ? schema.SysDatabases() : null;
                                if (sub == null) throw new SqlError(208, "Invalid object name 'master.." + seq[k].Text + "'.");
                                Tok after = k + 1 < seq.Count ? seq[k + 1] : null;
                                bool aliased = after != null && (after.Is("as") || after.IsName);
                                seq.RemoveRange(i, k - i + 1);
                                seq.Insert(i, Tok.Raw("(" + sub + ")" + (aliased ? "" : " AS " + obj)));
                            }
                            break;
                        }
                        if (t.IsName && t.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next != null && next.Kind == TK.Dot && (prev == null || prev.Kind != TK.Dot))
                        {
                            seq.RemoveRange(i, 2);
                            i--;
                            break;
                        }
                        if (t.Kind == TK.Ident && next != null && next.Kind == TK.Group)
                        {
                            Function(seq, i);
                            break;
                        }
                        if (t.Is("current_timestamp"))
                        {
                            seq[i] = Tok.Raw(Now);
                            break;
                        }
                        // Only these five locking hints are dropped, and they have no effect on
                        // SQLite's locking. Other table hints such as TABLOCK or XLOCK stay in the
                        // text, where SQLite rejects them as syntax.
                        if (t.Is("with") && next != null && next.Kind == TK.Group && next.Kids.Count > 0 && next.Kids.All(k => k.Kind == TK.Ident || k.Kind == TK.Comma)
                            && next.Kids.Any(k => k.Is("nolock") || k.Is("rowlock") || k.Is("updlock") || k.Is("readuncommitted") || k.Is("holdlock")))
                        {
                            seq.RemoveRange(i, 2);
                            i--;
                        }
                        break;
                }
            }
        }

        Tok Param(string name)
        {
            if (name.StartsWith("@@"))
            {
                switch (name.ToLowerInvariant())
                {
                    // last_insert_rowid() reports the rowid of the latest insert into any table,
                    // whether or not it has an identity column. SQL Server's @@IDENTITY is NULL
                    // when the last insert touched no table with an identity column.
                    case "@@identity": return Tok.Raw("last_insert_rowid()");
                    // changes() counts only rows changed by the last INSERT, UPDATE or DELETE, so
                    // after a SELECT it still holds the earlier count. SQL Server's @@ROWCOUNT is
                    // set by SELECT as well.
                    case "@@rowcount": return Tok.Raw("changes()");
                    // @@VERSION and @@SERVERNAME are fixed texts here, not the server's real build
                    // string and instance name.
                    case "@@version": return new Tok(TK.Str, "Microsoft SQL Server (stand-in on SQLite)");
                    case "@@servername": return new Tok(TK.Str, "localhost");
                }
                throw Syntax(name);
            }
            if (!paramNames.Contains(name)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
            if (!paramMap.TryGetValue(name, out string p))
            {
                p = "@p" + (paramMap.Count + 1);
                paramMap[name] = p;
            }
            return Tok.Raw(p);
        }

        // 'true'/'false' compared with a bit column
        bool BitCompared(List<Tok> seq, int i)
        {
            bool Cmp(Tok t) { return t != null && (t.IsOp("=") || t.IsOp("<>") || t.IsOp("!=")); }
            if (i >= 2 && Cmp(seq[i - 1]) && seq[i - 2].IsName) return IsBitColumn(seq[i - 2].Text);
            if (i + 2 < seq.Count && Cmp(seq[i + 1]) && seq[i + 2].IsName && !(i + 3 < seq.Count && seq[i + 3].Kind == TK.Dot))
                return IsBitColumn(seq[i + 2].Text);
            return false;
        }

        void Function(List<Tok> seq, int i)
        {
            Tok t = seq[i];
            Tok g = seq[i + 1];
            string name = t.Text.ToLowerInvariant();
            switch (name)
            {
                case "getdate":
                case "current_timestamp":
                case "sysdatetime":
                    seq.RemoveRange(i, 2);
                    seq.Insert(i, Tok.Raw(Now));
                    return;
                case "getutcdate":
                case "sysutcdatetime":
                    seq.RemoveRange(i, 2);
                    seq.Insert(i, Tok.Raw(UtcNow));
                    return;
                // Only the word object_name is removed, so the call yields its argument unchanged.
                // In SQL Server, OBJECT_NAME maps an object id to the object's name.
                case "object_name":
                    seq.RemoveAt(i);
                    return;
                case "cast":
                case "convert":
                    Convert(seq, i);
                    return;
            }
            // isnull becomes SQLite's ifnull, which returns the replacement as it is. SQL Server's
            // ISNULL converts it to the first argument's type, so a long replacement can be cut
            // short there. datalength becomes length, which counts characters of text, while
            // DATALENGTH counts bytes (two per character for nvarchar).
            if (Renames.TryGetValue(name, out string rn))
            {
                seq[i] = new Tok(TK.Ident, rn);
                if ((name == "dateadd" || name == "datediff" || name == "datepart") && g.Kids.Count > 0 && g.Kids[0].Kind == TK.Ident)
                    g.Kids[0] = new Tok(TK.Str, g.Kids[0].Text);
            }
        }

        // cast(x as t) / convert(t, x[, style]) -> SQLite cast or a stand-in conversion function
        void Convert(List<Tok> seq, int i)
        {
            var kids = seq[i + 1].Kids;
            List<Tok> expr;
            List<Tok> type;
            if (seq[i].Is("cast"))
            {
                int a = kids.FindLastIndex(k => k.Is("as"));
                if (a < 1) throw Syntax("cast");
                expr = kids.GetRange(0, a);
                type = kids.GetRange(a + 1, kids.Count - a - 1);
            }
            else
            {
                var parts = SplitCommas(kids);
                if (parts.Count < 2) throw Syntax("convert");
                type = parts[0];
                // A third style argument of CONVERT is never read, so formatting that SQL Server
                // selects by style is not applied here.
                expr = parts[1];
            }
            if (type.Count == 0 || type[0].Kind != TK.Ident && type[0].Kind != TK.QIdent) throw Syntax("as");
            string tn = type[0].Text.ToLowerInvariant();
            string fn;
            if (TypeMap.IsDate(tn)) fn = "tsql_dt";
            else if (TypeMap.IsBit(tn)) fn = "tsql_bit";
            else if (tn.Contains("int")) fn = "tsql_int";
            else if (tn.Contains("char") || tn.Contains("text") || tn == "sysname") fn = "tsql_str";
            else if (tn == "float" || tn == "real" || tn == "decimal" || tn == "numeric" || tn == "money") fn = "tsql_num";
            else fn = "";
            Normalize(expr);
            var g = Tok.Group(expr);
            seq.RemoveRange(i, 2);
            seq.Insert(i, g);
            if (fn != "") seq.Insert(i, new Tok(TK.Ident, fn));
        }

        static List<List<Tok>> SplitCommas(List<Tok> seq)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            foreach (Tok t in seq)
            {
                if (t.Kind == TK.Comma) { res.Add(cur); cur = new List<Tok>(); }
                else cur.Add(t);
            }
            res.Add(cur);
            return res;
        }

        // ---------- pass 2: queries (TOP, parenthesised union members, unnamed columns) ----------

        static bool IsSetOp(Tok t) { return t.Is("union") || t.Is("except") || t.Is("intersect"); }

        static bool IsQuery(List<Tok> kids)
        {
            if (kids.Count == 0) return false;
            if (kids[0].Is("select")) return true;
            return kids[0].Kind == TK.Group && IsQuery(kids[0].Kids) && (kids.Count == 1 || IsSetOp(kids[1]) || kids[1].Is("order"));
        }

        void ProcessGroups(List<Tok> seq)
        {
            foreach (Tok t in seq)
            {
                if (t.Kids == null) continue;
                if (t.Kind == TK.Group && IsQuery(t.Kids)) HandleQuery(t.Kids, false);
                else ProcessGroups(t.Kids);
            }
        }

        void HandleQuery(List<Tok> seq, bool topLevel)
        {
            ProcessGroups(seq);
            var members = new List<List<Tok>>();
            var seps = new List<List<Tok>>();
            var cur = new List<Tok>();
            for (int i = 0; i < seq.Count; i++)
            {
                if (IsSetOp(seq[i]))
                {
                    members.Add(cur);
                    cur = new List<Tok>();
                    var sep = new List<Tok> { seq[i] };
                    if (i + 1 < seq.Count && seq[i + 1].Is("all")) sep.Add(seq[++i]);
                    seps.Add(sep);
                    continue;
                }
                cur.Add(seq[i]);
            }
            members.Add(cur);
            bool compound = members.Count > 1;
            List<Tok> tail = new List<Tok>();
            var last = members[members.Count - 1];
            if (compound || (last.Count > 1 && last[0].Kind == TK.Group))
            {
                int ob = TopLevelIndex(last, "order");
                if (ob > 0)
                {
                    tail = last.GetRange(ob, last.Count - ob);
                    last.RemoveRange(ob, last.Count - ob);
                }
            }
            var result = new List<Tok>();
            for (int m = 0; m < members.Count; m++)
            {
                var mem = members[m];
                if (mem.Count == 0) throw SyntaxKw(m < seps.Count ? seps[m][0].Text : "select");
                if (mem.Count == 1 && mem[0].Kind == TK.Group)
                {
                    if (compound || topLevel || tail.Count > 0)
                        mem = new List<Tok> { new Tok(TK.Ident, "select"), new Tok(TK.Op, "*"), new Tok(TK.Ident, "from"), mem[0] };
                }
                else if (mem[0].Is("select"))
                {
                    string limit = ExtractTop(mem);
                    NameColumns(mem);
                    if (limit != null)
                    {
                        if (!compound)
                        {
                            mem.Add(Tok.Raw("LIMIT"));
                            mem.Add(Tok.Raw(limit));
                        }
                        else
                        {
                            mem.Add(Tok.Raw("LIMIT"));
                            mem.Add(Tok.Raw(limit));
                            mem = new List<Tok> { new Tok(TK.Ident, "select"), new Tok(TK.Op, "*"), new Tok(TK.Ident, "from"), Tok.Group(mem) };
                        }
                    }
                    else if (compound && TopLevelIndex(mem, "order") > 0)
                    {
                        mem = new List<Tok> { new Tok(TK.Ident, "select"), new Tok(TK.Op, "*"), new Tok(TK.Ident, "from"), Tok.Group(mem) };
                    }
                }
                else throw Syntax(mem[0].Text);
                result.AddRange(mem);
                if (m < seps.Count) result.AddRange(seps[m]);
            }
            result.AddRange(tail);
            seq.Clear();
            seq.AddRange(result);
        }

        static int TopLevelIndex(List<Tok> seq, string word)
        {
            for (int i = 0; i < seq.Count; i++) if (seq[i].Is(word)) return i;
            return -1;
        }

        static string ExtractTop(List<Tok> mem)
        {
            int i = 1;
            if (i < mem.Count && (mem[i].Is("distinct") || mem[i].Is("all"))) i++;
            if (i >= mem.Count || !mem[i].Is("top")) return null;
            if (i + 1 >= mem.Count) throw SyntaxKw("top");
            Tok n = mem[i + 1];
            string limit;
            if (n.Kind == TK.Num) limit = n.Text;
            else if (n.Kind == TK.Group && n.Kids.Count == 1 && (n.Kids[0].Kind == TK.Num || n.Kids[0].Kind == TK.Raw)) limit = n.Kids[0].Text;
            else throw Syntax(n.Text);
            int cnt = 2;
            if (i + cnt < mem.Count && mem[i + cnt].Is("percent")) throw new SqlError(102, "TOP PERCENT is not supported by the stand-in.", 15);
            // WITH TIES is dropped and only LIMIT remains, so rows tied with the last one on the
            // ORDER BY value are cut off. SQL Server returns them as well.
            if (i + cnt + 1 < mem.Count && mem[i + cnt].Is("with") && mem[i + cnt + 1].Is("ties")) cnt += 2;
            mem.RemoveRange(i, cnt);
            if (limit.Contains('.')) limit = ((long)Math.Ceiling(double.Parse(limit, CultureInfo.InvariantCulture))).ToString(CultureInfo.InvariantCulture);
            return limit;
        }

        static readonly string[] ListEnds = { "from", "into", "where", "group", "having", "order" };

        static void NameColumns(List<Tok> mem)
        {
            int start = 1;
            if (start < mem.Count && (mem[start].Is("distinct") || mem[start].Is("all"))) start++;
            int end = start;
            while (end < mem.Count && !ListEnds.Any(w => mem[end].Is(w))) end++;
            var items = new List<(int s, int e)>();
            int s0 = start;
            for (int i = start; i <= end; i++)
            {
                if (i == end || mem[i].Kind == TK.Comma)
                {
                    items.Add((s0, i));
                    s0 = i + 1;
                }
            }
            for (int k = items.Count - 1; k >= 0; k--)
            {
                var (s, e) = items[k];
                var item = mem.GetRange(s, e - s);
                if (item.Count == 0) throw new SqlError(102, "Incorrect syntax near ','.", 15);
                var fixedItem = NameItem(item);
                if (fixedItem != null)
                {
                    mem.RemoveRange(s, e - s);
                    mem.InsertRange(s, fixedItem);
                }
            }
        }

        static bool IsColumnRef(List<Tok> item)
        {
            if (item.Count == 0 || item.Count % 2 == 0) return false;
            for (int i = 0; i < item.Count; i++)
            {
                if (i % 2 == 0 ? !item[i].IsName : item[i].Kind != TK.Dot) return false;
            }
            return true;
        }

        static bool EndsExpression(Tok t)
        {
            switch (t.Kind)
            {
                case TK.QIdent: case TK.Str: case TK.Num: case TK.Group: case TK.Raw: case TK.Hex: return true;
                case TK.Ident: return t.Kids != null || !Lexer.IsKeyword(t.Text) || t.Is("null");
            }
            return false;
        }

        // returns the item with an alias added, or null when it needs none
        static List<Tok> NameItem(List<Tok> item)
        {
            Tok last = item[item.Count - 1];
            if (last.IsOp("*")) return null;
            if (item.Count > 2 && item[0].IsName && item[1].IsOp("="))
            {
                var res = item.GetRange(2, item.Count - 2);
                res.Add(new Tok(TK.Ident, "as"));
                res.Add(new Tok(TK.QIdent, item[0].Text));
                return res;
            }
            if (item.Count >= 3 && item[item.Count - 2].Is("as"))
            {
                if (last.Kind == TK.Str) item[item.Count - 1] = new Tok(TK.QIdent, last.Text);
                return item;
            }
            if (item.Count >= 2 && (last.IsName || last.Kind == TK.Str) && last.Kids == null && EndsExpression(item[item.Count - 2]) && item[item.Count - 2].Kind != TK.Dot)
            {
                if (last.Kind == TK.Str) item[item.Count - 1] = new Tok(TK.QIdent, last.Text);
                return item;
            }
            if (IsColumnRef(item)) return null;
            var res2 = new List<Tok>(item);
            res2.Add(new Tok(TK.Ident, "as"));
            if (item.Count == 1 && item[0].Kind == TK.Group && IsColumnRef(item[0].Kids))
                res2.Add(new Tok(TK.QIdent, item[0].Kids[item[0].Kids.Count - 1].Text));
            else
                res2.Add(new Tok(TK.QIdent, NoName));
            return res2;
        }

        // ---------- pass 3: "+" as SQL Server means it (text joins, numbers add) ----------

        void Plus(List<Tok> seq)
        {
            foreach (Tok t in seq) if (t.Kids != null) Plus(t.Kids);
            int i = 0;
            while (i < seq.Count)
            {
                int end = TermEnd(seq, i);
                if (end < 0) { i++; continue; }
                var terms = new List<(string op, int s, int e)> { (null, i, end) };
                while (end < seq.Count && seq[end].Kind == TK.Op && "+-*/%".Contains(seq[end].Text) && seq[end].Text.Length == 1)
                {
                    int e2 = TermEnd(seq, end + 1);
                    if (e2 < 0) break;
                    terms.Add((seq[end].Text, end + 1, e2));
                    end = e2;
                }
                if (terms.Any(x => x.op == "+"))
                {
                    string sql = Fold(seq, terms);
                    seq.RemoveRange(i, end - i);
                    seq.Insert(i, Tok.Raw(sql));
                    i++;
                }
                else i = end;
            }
        }

        // index after the term starting at i, or -1 when no term starts there
        static int TermEnd(List<Tok> seq, int i)
        {
            if (i >= seq.Count) return -1;
            Tok t = seq[i];
            switch (t.Kind)
            {
                case TK.Op:
                    if (t.Text == "-" || t.Text == "+" || t.Text == "~") return TermEnd(seq, i + 1);
                    return -1;
                case TK.Num: case TK.Str: case TK.Hex: case TK.Raw: case TK.Var: case TK.Group:
                    return i + 1;
                case TK.QIdent:
                case TK.Ident:
                    if (t.Kids != null) return i + 1;        // CASE
                    if (t.Kind == TK.Ident && Lexer.IsKeyword(t.Text))
                    {
                        if (t.Is("null")) return i + 1;
                        if ((t.Is("left") || t.Is("right")) && i + 1 < seq.Count && seq[i + 1].Kind == TK.Group) return i + 2;
                        return -1;
                    }
                    if (i + 1 < seq.Count && seq[i + 1].Kind == TK.Group && t.Kind == TK.Ident) return i + 2;
                    int j = i + 1;
                    while (j + 1 < seq.Count && seq[j].Kind == TK.Dot && (seq[j + 1].IsName || seq[j + 1].IsOp("*"))) j += 2;
                    return j;
            }
            return -1;
        }

        static bool IsTextLiteral(List<Tok> seq, int s, int e)
        {
            return e - s == 1 && seq[s].Kind == TK.Str && !double.TryParse(seq[s].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        static bool IsNumLiteral(List<Tok> seq, int s, int e)
        {
            return e - s == 1 && seq[s].Kind == TK.Num;
        }

        string Fold(List<Tok> seq, List<(string op, int s, int e)> terms)
        {
            // multiplicative runs bind first
            var products = new List<(string op, int s, int e)>();
            foreach (var t in terms)
            {
                if (t.op == "*" || t.op == "/" || t.op == "%")
                {
                    var p = products[products.Count - 1];
                    products[products.Count - 1] = (p.op, p.s, t.e);
                }
                else products.Add(t);
            }
            var p0 = products[0];
            string acc = Render(seq.GetRange(p0.s, p0.e - p0.s));
            bool accText = IsTextLiteral(seq, p0.s, p0.e);
            bool accNum = IsNumLiteral(seq, p0.s, p0.e);
            for (int k = 1; k < products.Count; k++)
            {
                var p = products[k];
                string r = Render(seq.GetRange(p.s, p.e - p.s));
                if (p.op == "-")
                {
                    acc = acc + " - " + r;
                    accText = false;
                    accNum = accNum && IsNumLiteral(seq, p.s, p.e);
                }
                else if (accText || IsTextLiteral(seq, p.s, p.e))
                {
                    acc = "(" + acc + " || " + r + ")";
                    accText = true;
                    accNum = false;
                }
                else if (accNum && IsNumLiteral(seq, p.s, p.e))
                {
                    acc = acc + " + " + r;
                }
                else
                {
                    acc = "tsql_add(" + acc + ", " + r + ")";
                    accNum = false;
                }
            }
            return "(" + acc + ")";
        }

        // ---------- statements ----------

        string Name(Tok t)
        {
            if (!t.IsName) throw t.Kind == TK.Ident ? SyntaxKw(t.Text) : Syntax(t.Text);
            return Quote(t.Text);
        }

        static string Quote(string name)
        {
            return name.IndexOf(']') >= 0 ? "\"" + name.Replace("\"", "\"\"") + "\"" : "[" + name + "]";
        }

        // "dbo.t", "[dbo].[t]", "t" starting at i; returns the name and moves i past it
        static string ObjectName(List<Tok> seq, ref int i)
        {
            if (i >= seq.Count || !seq[i].IsName) throw Syntax(i < seq.Count ? seq[i].Text : "");
            string name = seq[i++].Text;
            while (i + 1 < seq.Count && seq[i].Kind == TK.Dot && seq[i + 1].IsName)
            {
                name = seq[i + 1].Text;
                i += 2;
            }
            return name;
        }

        void Insert(List<Tok> stmt)
        {
            int i = 1;
            if (i < stmt.Count && stmt[i].Is("into")) i++;
            string table = ObjectName(stmt, ref i);
            List<string> cols = null;
            var rest = stmt.GetRange(i, stmt.Count - i);
            bool hadCols = rest.Count > 0 && rest[0].Kind == TK.Group && !IsQuery(rest[0].Kids);
            if (hadCols)
            {
                cols = new List<string>();
                foreach (var c in SplitCommas(rest[0].Kids))
                {
                    if (c.Count == 0) throw Syntax(",");
                    cols.Add(c[c.Count - 1].Text);
                }
                rest.RemoveAt(0);
            }
            var tcols = schema.Columns(table);
            if (cols == null && tcols != null) cols = tcols.Select(c => c.Name).ToList();
            Normalize(rest);
            if (rest.Count > 0 && rest[0].Is("values"))
            {
                ProcessGroups(rest);
                Plus(rest);
                for (int k = 1; k < rest.Count; k++)
                {
                    if (rest[k].Kind == TK.Comma) continue;
                    if (rest[k].Kind != TK.Group) throw Syntax(rest[k].Text);
                    rest[k] = Tok.Group(WrapValues(rest[k].Kids, table, cols));
                }
            }
            else if (rest.Count > 0 && (rest[0].Is("select") || rest[0].Kind == TK.Group))
            {
                HandleQuery(rest, true);
                Plus(rest);
            }
            else if (rest.Count == 2 && rest[0].Is("default") && rest[1].Is("values")) { }
            else throw Syntax(rest.Count > 0 ? rest[0].Text : table);
            plan.Sql.Add("INSERT INTO " + Quote(table) + (hadCols ? " (" + string.Join(", ", cols.Select(Quote)) + ")" : "") + " " + Render(rest));
            plan.CurCmd = 0xC3;
            plan.CountRows = true;
        }

        List<Tok> WrapValues(List<Tok> values, string table, List<string> cols)
        {
            var parts = SplitCommas(values);
            var res = new List<Tok>();
            for (int k = 0; k < parts.Count; k++)
            {
                if (k > 0) res.Add(new Tok(TK.Comma, ","));
                string col = cols != null && k < cols.Count ? cols[k] : null;
                res.AddRange(Wrap(parts[k], table, col));
            }
            return res;
        }

        // a value written into a bit or datetime column goes through the conversion SQL Server does
        List<Tok> Wrap(List<Tok> value, string table, string col)
        {
            ColDef c = col == null ? null : FindColumn(table, col);
            if (c == null || value.Count == 0) return value;
            if (value.Count == 1 && (value[0].Is("null") || value[0].Kind == TK.Num && !TypeMap.IsBit(c.Type) && !TypeMap.IsDate(c.Type))) return value;
            string fn = null;
            switch (TypeMap.FromDecl(c.Type, out byte _, out byte _))
            {
                case ColKind.Bit: fn = "tsql_bit"; break;
                case ColKind.DateTime: fn = "tsql_dt"; break;
                case ColKind.TinyInt: case ColKind.SmallInt: case ColKind.Int: case ColKind.BigInt: fn = "tsql_int"; break;
                case ColKind.Float: fn = "tsql_num"; break;
                case ColKind.Decimal: fn = "tsql_dec"; break;
            }
            if (fn == null) return value;
            return new List<Tok> { new Tok(TK.Ident, fn), Tok.Group(value) };
        }

        void Update(List<Tok> stmt)
        {
            int i = 1;
            if (i < stmt.Count && stmt[i].Is("top")) throw new SqlError(102, "UPDATE TOP is not supported by the stand-in.", 15);
            string table = ObjectName(stmt, ref i);
            if (i >= stmt.Count || !stmt[i].Is("set")) throw Syntax(table);
            var rest = stmt.GetRange(i + 1, stmt.Count - i - 1);
            Normalize(rest);
            ProcessGroups(rest);
            Plus(rest);
            int end = 0;
            while (end < rest.Count && !rest[end].Is("from") && !rest[end].Is("where")) end++;
            var assigns = SplitCommas(rest.GetRange(0, end));
            var outList = new List<Tok>();
            foreach (var a in assigns)
            {
                int eq = a.FindIndex(t => t.IsOp("="));
                if (eq < 1) throw Syntax(a.Count > 0 ? a[0].Text : "set");
                string col = a[eq - 1].Text;
                if (outList.Count > 0) outList.Add(new Tok(TK.Comma, ","));
                outList.Add(new Tok(TK.QIdent, col));
                outList.Add(new Tok(TK.Op, "="));
                outList.AddRange(Wrap(a.GetRange(eq + 1, a.Count - eq - 1), table, col));
            }
            outList.AddRange(rest.GetRange(end, rest.Count - end));
            plan.Sql.Add("UPDATE " + Quote(table) + " SET " + Render(outList));
            plan.CurCmd = 0xC5;
            plan.CountRows = true;
        }

        void Delete(List<Tok> stmt)
        {
            int i = 1;
            string limit = null;
            if (i < stmt.Count && stmt[i].Is("top"))
            {
                Tok n = i + 1 < stmt.Count ? stmt[i + 1] : null;
                if (n != null && n.Kind == TK.Group && n.Kids.Count == 1 && n.Kids[0].Kind == TK.Num) limit = n.Kids[0].Text;
                else if (n != null && n.Kind == TK.Num) limit = n.Text;
                else throw SyntaxKw("top");
                i += 2;
            }
            if (i < stmt.Count && stmt[i].Is("from")) i++;
            string table = ObjectName(stmt, ref i);
            var rest = stmt.GetRange(i, stmt.Count - i);
            if (rest.Count > 0 && !rest[0].Is("where")) throw Syntax(rest[0].Text);
            Normalize(rest);
            ProcessGroups(rest);
            Plus(rest);
            string where = Render(rest);
            if (limit != null)
                plan.Sql.Add("DELETE FROM " + Quote(table) + " WHERE rowid IN (SELECT rowid FROM " + Quote(table) + " " + where + " LIMIT " + limit + ")");
            else
                plan.Sql.Add("DELETE FROM " + Quote(table) + " " + where);
            plan.CurCmd = 0xC4;
            plan.CountRows = true;
        }

        void Create(List<Tok> stmt)
        {
            plan.SchemaChange = true;
            int i = 1;
            bool unique = false;
            while (i < stmt.Count && (stmt[i].Is("unique") || stmt[i].Is("clustered") || stmt[i].Is("nonclustered")))
            {
                if (stmt[i].Is("unique")) unique = true;
                i++;
            }
            if (i >= stmt.Count) throw SyntaxKw("create");
            Tok what = stmt[i++];
            if (what.Is("database"))
            {
                if (i >= stmt.Count || !stmt[i].IsName) throw Syntax("database");
                plan.Kind = "createdb";
                plan.Name = stmt[i].Text;
                return;
            }
            if (what.Is("table"))
            {
                string table = ObjectName(stmt, ref i);
                if (i >= stmt.Count || stmt[i].Kind != TK.Group) throw Syntax(table);
                var defs = new List<string>();
                var identity = new List<string>();
                var parts = SplitCommas(stmt[i].Kids);
                // an identity column becomes SQLite's auto-numbered key unless another key is declared
                var pk = parts.FirstOrDefault(p => p.Count > 0 && (p[0].Is("primary") || (p[0].Is("constraint") && p.Count > 2 && p[2].Is("primary"))));
                var ident = parts.FirstOrDefault(p => p.Count > 1 && p[0].IsName && p.Any(t => t.Is("identity")));
                List<Tok> pkCols = pk == null ? null : pk.FirstOrDefault(t => t.Kind == TK.Group)?.Kids;
                bool pkIsIdentity = ident != null && pkCols != null && SplitCommas(pkCols).Count == 1 && pkCols.Count > 0
                    && pkCols[0].Text.Equals(ident[0].Text, StringComparison.OrdinalIgnoreCase);
                foreach (var p in parts)
                {
                    if (p.Count == 0) throw Syntax(",");
                    if (p == pk && pkIsIdentity) continue;
                    if (p[0].Is("constraint") || p[0].Is("primary") || p[0].Is("unique") || p[0].Is("foreign") || p[0].Is("check"))
                        defs.Add(TableConstraint(p));
                    else if (p[0].Is("index")) continue;
                    else defs.Add(ColumnDecl(p, pk == null || pkIsIdentity));
                }
                plan.Sql.Add("CREATE TABLE " + Quote(table) + " (" + string.Join(", ", defs) + ")");
                return;
            }
            if (what.Is("view"))
            {
                string view = ObjectName(stmt, ref i);
                string cols = "";
                if (i < stmt.Count && stmt[i].Kind == TK.Group)
                {
                    cols = " (" + string.Join(", ", SplitCommas(stmt[i].Kids).Select(c => Quote(c[0].Text))) + ")";
                    i++;
                }
                if (i >= stmt.Count || !stmt[i].Is("as")) throw Syntax(view);
                var q = stmt.GetRange(i + 1, stmt.Count - i - 1);
                Normalize(q);
                HandleQuery(q, true);
                Plus(q);
                plan.Sql.Add("CREATE VIEW " + Quote(view) + cols + " AS " + Render(q));
                return;
            }
            if (what.Is("index"))
            {
                string idx = ObjectName(stmt, ref i);
                if (i >= stmt.Count || !stmt[i].Is("on")) throw Syntax(idx);
                i++;
                string table = ObjectName(stmt, ref i);
                if (i >= stmt.Count || stmt[i].Kind != TK.Group) throw Syntax(table);
                // CLUSTERED and NONCLUSTERED are read and ignored here. Nothing after the column
                // group, such as INCLUDE, WHERE or WITH options, reaches SQLite, while SQL Server
                // honours all of these.
                plan.Sql.Add("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Quote(idx) + " ON " + Quote(table) + " (" + Render(stmt[i].Kids) + ")");
                return;
            }
            throw new SqlError(102, "CREATE " + what.Text.ToUpperInvariant() + " is not supported by the stand-in.", 15);
        }

        string TableConstraint(List<Tok> p)
        {
            var res = new List<Tok>();
            for (int k = 0; k < p.Count; k++)
            {
                Tok t = p[k];
                if (t.Is("clustered") || t.Is("nonclustered")) continue;
                if (t.Is("with") && k + 1 < p.Count && p[k + 1].Kind == TK.Group) { k++; continue; }
                if (t.Is("on") && k + 1 < p.Count && (p[k + 1].Kind == TK.QIdent || p[k + 1].Is("primary"))) { k++; continue; }
                res.Add(t);
            }
            Normalize(res);
            return Render(res);
        }

        // one column definition: name, type and options -> SQLite column definition
        public string ColumnDecl(List<Tok> p, bool identityMayBeKey)
        {
            if (!p[0].IsName) throw p[0].Kind == TK.Ident ? SyntaxKw(p[0].Text) : Syntax(p[0].Text);
            string name = p[0].Text;
            int k = 1;
            if (k >= p.Count || (p[k].Kind != TK.Ident && p[k].Kind != TK.QIdent)) throw Syntax(name);
            string type = TypeDecl(p, ref k);
            var opts = new StringBuilder();
            bool identity = false, pk = false;
            string collate = TypeMap.IsText(type) ? "NOCASE" : null;
            for (; k < p.Count; k++)
            {
                Tok t = p[k];
                if (t.Is("identity"))
                {
                    identity = true;
                    // The seed and increment of IDENTITY(seed, increment) are skipped, so
                    // numbering follows SQLite's AUTOINCREMENT from 1 in steps of 1. When the
                    // column cannot become the key (identityMayBeKey false, as for ALTER TABLE
                    // ADD), IDENTITY has no effect at all.
                    if (k + 1 < p.Count && p[k + 1].Kind == TK.Group) k++;
                }
                else if (t.Is("not") && k + 1 < p.Count && p[k + 1].Is("null")) { opts.Append(" NOT NULL"); k++; }
                else if (t.Is("null")) opts.Append(" NULL");
                else if (t.Is("primary") && k + 1 < p.Count && p[k + 1].Is("key")) { pk = true; k++; }
                else if (t.Is("unique")) opts.Append(" UNIQUE");
                else if (t.Is("clustered") || t.Is("nonclustered") || t.Is("asc") || t.Is("desc") || t.Is("rowguidcol") || t.Is("sparse")) { }
                else if (t.Is("constraint") && k + 1 < p.Count) k++;
                else if (t.Is("collate") && k + 1 < p.Count)
                {
                    // Only case sensitivity is taken from the collation name; accent sensitivity
                    // and the code page are ignored. A case-insensitive collation maps to NOCASE,
                    // which folds only ASCII letters.
                    collate = p[k + 1].Text.IndexOf("_CS", StringComparison.OrdinalIgnoreCase) >= 0 ? "BINARY" : "NOCASE";
                    k++;
                }
                else if (t.Is("default") && k + 1 < p.Count)
                {
                    int e = k + 1;
                    if (p[e].IsOp("-") || p[e].IsOp("+")) e++;
                    if (e < p.Count && p[e].Kind == TK.Ident && e + 1 < p.Count && p[e + 1].Kind == TK.Group) e++;
                    var d = p.GetRange(k + 1, e - k);
                    Normalize(d);
                    Plus(d);
                    opts.Append(" DEFAULT (" + Render(d) + ")");
                    k = e;
                }
                else if (t.Is("references"))
                {
                    var r = p.GetRange(k, p.Count - k);
                    opts.Append(" " + Render(r));
                    break;
                }
                else if (t.Is("check") && k + 1 < p.Count && p[k + 1].Kind == TK.Group)
                {
                    var r = new List<Tok> { p[k + 1] };
                    Normalize(r);
                    opts.Append(" CHECK " + Render(r));
                    k++;
                }
                else throw Syntax(t.Text);
            }
            if (identity && identityMayBeKey) return Quote(name) + " INTEGER PRIMARY KEY AUTOINCREMENT" + opts;
            return Quote(name) + " " + type + (collate != null ? " COLLATE " + collate : "") + (pk ? " PRIMARY KEY" : "") + opts;
        }

        static string TypeDecl(List<Tok> p, ref int k)
        {
            string type = p[k++].Text.ToLowerInvariant();
            if (type == "sysname") return "nvarchar(128)";
            if (type == "double" && k < p.Count && p[k].Is("precision")) { k++; type = "float"; }
            if (!TypeMap.IsTypeName(type)) throw new SqlError(2715, "Column, parameter, or variable #" + (p.Count > 0 ? 1 : 0) + ": Cannot find data type " + p[k - 1].Text + ".");
            if (k < p.Count && p[k].Kind == TK.Group)
            {
                var args = SplitCommas(p[k].Kids).Select(a => a.Count == 1 && a[0].Is("max") ? "2147483647" : string.Concat(a.Select(x => x.Text))).ToList();
                type += "(" + string.Join(",", args) + ")";
                k++;
            }
            return type;
        }

        void Alter(List<Tok> stmt)
        {
            if (stmt.Count < 4 || !stmt[1].Is("table")) throw SyntaxKw("alter");
            int i = 2;
            string table = ObjectName(stmt, ref i);
            if (schema.Columns(table) == null) throw new SqlError(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
            plan.Kind = "alter";
            plan.Name = table;
            plan.SchemaChange = true;
            if (i >= stmt.Count) throw Syntax(table);
            Tok verb = stmt[i++];
            var rest = stmt.GetRange(i, stmt.Count - i);
            if (verb.Is("add"))
            {
                foreach (var p in SplitCommas(rest))
                {
                    if (p.Count == 0) throw Syntax(",");
                    // Constraints and defaults added by ALTER TABLE ... ADD are skipped without
                    // error, so SQLite never enforces them. SQL Server adds them to the table.
                    if (p[0].Is("constraint") || p[0].Is("primary") || p[0].Is("unique") || p[0].Is("foreign") || p[0].Is("check") || p[0].Is("default")) continue;
                    if (p[0].Is("column")) p.RemoveAt(0);
                    plan.AlterOps.Add(new AlterOp { Op = "add", Column = p[0].Text, Decl = ColumnDecl(p, false) });
                }
            }
            else if (verb.Is("alter") && rest.Count > 1 && rest[0].Is("column"))
            {
                var p = rest.GetRange(1, rest.Count - 1);
                plan.AlterOps.Add(new AlterOp { Op = "alter", Column = p[0].Text, Decl = ColumnDecl(p, false) });
            }
            else if (verb.Is("drop"))
            {
                // DROP CONSTRAINT succeeds here without changing anything, unlike SQL Server,
                // which removes the constraint.
                if (rest.Count > 0 && rest[0].Is("constraint")) { plan.Kind = "noop"; return; }
                if (rest.Count == 0 || !rest[0].Is("column")) throw Syntax(rest.Count > 0 ? rest[0].Text : "drop");
                foreach (var p in SplitCommas(rest.GetRange(1, rest.Count - 1)))
                {
                    if (p.Count != 1 || !p[0].IsName) throw Syntax(p.Count > 0 ? p[0].Text : ",");
                    plan.AlterOps.Add(new AlterOp { Op = "drop", Column = p[0].Text });
                }
            }
            else throw Syntax(verb.Text);
            if (plan.AlterOps.Count == 0) plan.Kind = "noop";
        }

        void Drop(List<Tok> stmt)
        {
            plan.SchemaChange = true;
            if (stmt.Count < 3) throw SyntaxKw("drop");
            Tok what = stmt[1];
            int i = 2;
            string ifExists = "";
            if (stmt[i].Is("if") && i + 1 < stmt.Count && stmt[i + 1].Is("exists")) { ifExists = "IF EXISTS "; i += 2; }
            if (what.Is("table") || what.Is("view"))
            {
                while (i < stmt.Count)
                {
                    string name = ObjectName(stmt, ref i);
                    plan.Sql.Add("DROP " + what.Text.ToUpperInvariant() + " " + ifExists + Quote(name));
                    if (i < stmt.Count && stmt[i].Kind == TK.Comma) i++;
                    else if (i < stmt.Count) throw Syntax(stmt[i].Text);
                }
                return;
            }
            if (what.Is("index"))
            {
                string name = ObjectName(stmt, ref i);
                plan.Sql.Add("DROP INDEX " + ifExists + Quote(name));
                return;
            }
            throw new SqlError(102, "DROP " + what.Text.ToUpperInvariant() + " is not supported by the stand-in.", 15);
        }

        void Exec(List<Tok> stmt, int i)
        {
            if (i >= stmt.Count) throw SyntaxKw("exec");
            plan.Kind = "exec";
            plan.Name = ObjectName(stmt, ref i);
            var rest = stmt.GetRange(i, stmt.Count - i);
            if (rest.Count == 0) return;
            foreach (var a in SplitCommas(rest))
            {
                var v = a;
                if (v.Count >= 3 && v[0].Kind == TK.Var && v[1].IsOp("=")) v = v.GetRange(2, v.Count - 2);
                if (v.Count == 1 && v[0].Kind == TK.Str) plan.Args.Add(v[0].Text);
                else if (v.Count == 1 && v[0].Kind == TK.Num) plan.Args.Add(v[0].Text);
                else if (v.Count == 1 && v[0].Is("null")) plan.Args.Add(null);
                else if (v.Count == 1 && v[0].Kind == TK.Var) plan.Args.Add(new ParamRef { Name = v[0].Text });
                else if (v.Count == 1 && v[0].IsName) plan.Args.Add(v[0].Text);
                else throw Syntax(v.Count > 0 ? v[0].Text : ",");
            }
        }

        void Tran(List<Tok> stmt)
        {
            plan.Kind = "tran";
            string op = stmt[0].Text.ToLowerInvariant();
            int i = 1;
            if (op == "begin" || op == "save")
            {
                if (i >= stmt.Count || !(stmt[i].Is("tran") || stmt[i].Is("transaction")))
                    throw new SqlError(102, "BEGIN ... END blocks are not supported by the stand-in.", 15);
                i++;
            }
            else if (i < stmt.Count && (stmt[i].Is("tran") || stmt[i].Is("transaction") || stmt[i].Is("work"))) i++;
            plan.TranOp = op;
            if (i < stmt.Count)
            {
                Tok n = stmt[i];
                if (n.Kind == TK.Var) plan.Args.Add(new ParamRef { Name = n.Text });
                else if (n.IsName) plan.Name = n.Text;
                else throw Syntax(n.Text);
                i++;
            }
            if (i < stmt.Count) throw Syntax(stmt[i].Text);
        }

        // ---------- rendering ----------

        public static string Render(List<Tok> seq)
        {
            var sb = new StringBuilder();
            Tok prev = null;
            for (int i = 0; i < seq.Count; i++)
            {
                Tok t = seq[i];
                if (prev != null && t.Kind != TK.Dot && prev.Kind != TK.Dot && t.Kind != TK.Comma) sb.Append(' ');
                sb.Append(RenderTok(t, i + 1 < seq.Count ? seq[i + 1] : null));
                prev = t;
            }
            return sb.ToString();
        }

        static string RenderTok(Tok t, Tok next)
        {
            switch (t.Kind)
            {
                case TK.Ident:
                    if (t.Kids != null) return "CASE " + Render(t.Kids) + " END";
                    if (Lexer.IsKeyword(t.Text) || TypeMap.IsTypeName(t.Text) || (next != null && next.Kind == TK.Group)) return t.Text;
                    return Quote(t.Text);
                case TK.QIdent: return Quote(t.Text);
                case TK.Str: return "'" + t.Text.Replace("'", "''") + "'" + (collateStrings ? " COLLATE NOCASE" : "");
                case TK.Hex: return "X'" + (t.Text.Length % 2 == 1 ? "0" : "") + t.Text + "'";
                case TK.Group: return "(" + Render(t.Kids) + ")";
                case TK.Var: return t.Text;
                default: return t.Text;
            }
        }
    }

    sealed class ParamRef { public string Name; }
}
