// SQL Server stand-in: the T-SQL tokenizer. Splits a batch into tokens, nests parenthesised
// parts as groups and splits the batch into statements.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    enum TK { Ident, QIdent, Var, Str, Num, Hex, Op, Comma, Dot, Semi, Group, Raw }

    sealed class Tok
    {
        public TK Kind;
        public string Text;          // identifier/variable name, string value, number text, operator, raw SQLite text
        public List<Tok> Kids;       // for groups: the tokens between the parentheses

        public Tok(TK kind, string text) { Kind = kind; Text = text; }
        public static Tok Group(List<Tok> kids) { return new Tok(TK.Group, "()") { Kids = kids }; }
        public static Tok Raw(string sql) { return new Tok(TK.Raw, sql); }

        public bool Is(string word) { return Kind == TK.Ident && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        public bool IsOp(string op) { return Kind == TK.Op && Text == op; }
        public bool IsName { get { return Kind == TK.QIdent || (Kind == TK.Ident && !Lexer.IsKeyword(Text)); } }
        public override string ToString() { return Kind == TK.Group ? "(...)" : Text; }
    }

    sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;
        public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }

    static class Lexer
    {
        /// <summary>
        /// SQL Server reserves many more words than this set, among them WHILE, RETURN, FETCH and
        /// OPEN. Here those words count as plain names, so IsName accepts them where SQL Server
        /// would demand brackets.
        /// </summary>
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "add", "all", "alter", "and", "any", "as", "asc", "begin", "between", "by", "case", "check", "clustered",
            "collate", "column", "commit", "constraint", "create", "cross", "database", "default", "delete", "desc",
            "distinct", "drop", "else", "end", "escape", "except", "exec", "execute", "exists", "foreign", "from",
            "full", "go", "group", "having", "identity", "if", "in", "index", "inner", "insert", "intersect", "into",
            "is", "join", "key", "left", "like", "nonclustered", "not", "null", "on", "or", "order", "outer",
            "percent", "primary", "print", "references", "right", "rollback", "save", "select", "set", "table",
            "then", "top", "tran", "transaction", "truncate", "union", "unique", "update", "use", "values", "view",
            "when", "where", "with", "declare"
        };

        public static bool IsKeyword(string word) { return Keywords.Contains(word); }

        static bool IdStart(char c) { return char.IsLetter(c) || c == '_' || c == '#'; }
        static bool IdPart(char c) { return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '@' || c == '$'; }

        public static List<Tok> Tokenize(string sql)
        {
            var list = new List<Tok>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (sql[i] == '/' && i + 1 < n && sql[i + 1] == '*') { depth++; i += 2; }
                        else if (sql[i] == '*' && i + 1 < n && sql[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                        else i++;
                    }
                    continue;
                }
                // The N prefix is skipped, so N'abc' gives the same Str token as 'abc'. SQL Server
                // types an N literal as nvarchar (Unicode) and a plain one as varchar in the
                // database code page.
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= n) throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.", 15);
                        if (sql[i] == '\'')
                        {
                            if (i + 1 < n && sql[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(sql[i++]);
                    }
                    list.Add(new Tok(TK.Str, sb.ToString()));
                    continue;
                }
                // Double-quoted text is always a quoted identifier here, as in SQL Server with
                // QUOTED_IDENTIFIER ON. With that option OFF, SQL Server reads it as a string
                // literal, which this tokenizer never does.
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= n) throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.", 15);
                        if (sql[i] == close)
                        {
                            if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(sql[i++]);
                    }
                    if (sb.Length == 0) throw new SqlError(1038, "An object or column name is missing or empty. For SELECT INTO statements, verify each column has a name. For other statements, look for empty alias names. Aliases defined as \"\" or [] are not allowed. Change the alias to a valid name.", 15);
                    list.Add(new Tok(TK.QIdent, sb.ToString()));
                    continue;
                }
                if (c == '@')
                {
                    int s = i++;
                    while (i < n && IdPart(sql[i])) i++;
                    list.Add(new Tok(TK.Var, sql.Substring(s, i - s)));
                    continue;
                }
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    int s = i;
                    i += 2;
                    while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    list.Add(new Tok(TK.Hex, sql.Substring(s + 2, i - s - 2)));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    int s = i;
                    while (i < n && char.IsDigit(sql[i])) i++;
                    if (i < n && sql[i] == '.') { i++; while (i < n && char.IsDigit(sql[i])) i++; }
                    if (i + 1 < n && (sql[i] == 'e' || sql[i] == 'E') && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '+' || sql[i + 1] == '-') && i + 2 < n && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(sql[i])) i++;
                    }
                    list.Add(new Tok(TK.Num, sql.Substring(s, i - s)));
                    continue;
                }
                if (IdStart(c))
                {
                    int s = i++;
                    while (i < n && IdPart(sql[i])) i++;
                    list.Add(new Tok(TK.Ident, sql.Substring(s, i - s)));
                    continue;
                }
                switch (c)
                {
                    case ',': list.Add(new Tok(TK.Comma, ",")); i++; continue;
                    case '.': list.Add(new Tok(TK.Dot, ".")); i++; continue;
                    case ';': list.Add(new Tok(TK.Semi, ";")); i++; continue;
                    case '(': list.Add(new Tok(TK.Op, "(")); i++; continue;
                    case ')': list.Add(new Tok(TK.Op, ")")); i++; continue;
                }
                if (i + 1 < n)
                {
                    string two = sql.Substring(i, 2);
                    if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "!<" || two == "!>")
                    {
                        list.Add(new Tok(TK.Op, two == "!<" ? ">=" : two == "!>" ? "<=" : two));
                        i += 2;
                        continue;
                    }
                }
                if ("+-*/%=<>&|^~".IndexOf(c) >= 0) { list.Add(new Tok(TK.Op, c.ToString())); i++; continue; }
                // A money constant such as $12.50, which SQL Server accepts, ends in this syntax
                // error here, because no branch above reads '$' at the start of a token.
                throw new SqlError(102, "Incorrect syntax near '" + c + "'.", 15);
            }
            int pos = 0;
            var tree = Nest(list, ref pos, false);
            return tree;
        }

        static List<Tok> Nest(List<Tok> flat, ref int pos, bool inGroup)
        {
            var res = new List<Tok>();
            while (pos < flat.Count)
            {
                Tok t = flat[pos++];
                if (t.IsOp("("))
                {
                    res.Add(Tok.Group(Nest(flat, ref pos, true)));
                    continue;
                }
                if (t.IsOp(")"))
                {
                    if (inGroup) return res;
                    throw new SqlError(102, "Incorrect syntax near ')'.", 15);
                }
                res.Add(t);
            }
            if (inGroup) throw new SqlError(102, "Incorrect syntax near '" + (flat.Count > 0 ? flat[flat.Count - 1].ToString() : "") + "'.", 15);
            return res;
        }

        static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "insert", "update", "delete", "create", "alter", "drop", "exec", "execute", "truncate",
            "begin", "commit", "rollback", "save", "use", "set", "print", "declare", "if", "go"
        };

        // Splits a batch into statements: at ';' and where a statement keyword begins a new statement.
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var stmts = new List<List<Tok>>();
            var cur = new List<Tok>();
            for (int i = 0; i < toks.Count; i++)
            {
                Tok t = toks[i];
                if (t.Kind == TK.Semi)
                {
                    if (cur.Count > 0) stmts.Add(cur);
                    cur = new List<Tok>();
                    continue;
                }
                if (cur.Count > 0 && t.Kind == TK.Ident && StatementStarts.Contains(t.Text) && StartsNew(cur, toks, i))
                {
                    stmts.Add(cur);
                    cur = new List<Tok>();
                }
                cur.Add(t);
            }
            if (cur.Count > 0) stmts.Add(cur);
            return stmts;
        }

        static bool StartsNew(List<Tok> cur, List<Tok> toks, int i)
        {
            Tok t = toks[i];
            Tok prev = cur[cur.Count - 1];
            Tok next = i + 1 < toks.Count ? toks[i + 1] : null;
            Tok first = cur[0];
            string w = t.Text.ToLowerInvariant();
            switch (w)
            {
                case "select":
                    if (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect") || prev.Is("as")) return false;
                    if (first.Is("insert"))
                    {
                        foreach (Tok c in cur) if (c.Is("values") || c.Is("select")) return true;
                        return false;
                    }
                    if (first.Is("create") && (cur.Count > 1 && cur[1].Is("view"))) return !prev.Is("as");
                    return true;
                case "set":
                    return !(first.Is("update") && !Contains(cur, "set"));
                case "alter":
                case "drop":
                case "add":
                    if (first.Is("alter") && next != null && (next.Is("column") || next.Is("constraint"))) return false;
                    return true;
                case "commit":
                case "rollback":
                case "save":
                case "begin":
                    return true;
                case "update":
                case "delete":
                case "insert":
                    // "on delete cascade" in a create table, "for update" elsewhere
                    if (prev.Is("on") || prev.Is("for")) return false;
                    return true;
                case "exec":
                case "execute":
                    if (first.Is("insert")) return false;
                    return true;
                case "index":
                case "table":
                case "view":
                case "database":
                    return false;
                default:
                    return true;
            }
        }

        static bool Contains(List<Tok> toks, string word)
        {
            foreach (Tok t in toks) if (t.Is(word)) return true;
            return false;
        }
    }
}
