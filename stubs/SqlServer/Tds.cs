// SQL Server stand-in: the TDS protocol as Mono's System.Data.SqlClient speaks it. Pre-login
// (no encryption), LOGIN7, SQL batches, RPC sp_executesql, transaction-manager requests and
// attention; results as COLMETADATA/ROW/DONE tokens, errors as ERROR tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    sealed class OutCol
    {
        public string Name;
        public ColKind Kind;
        public byte Prec;
        public byte Scale;
        public bool Max;
    }

    sealed class TokenWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        public const string ServerName = "localhost";
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
        static readonly DateTime Base = new DateTime(1900, 1, 1);

        public byte[] ToArray() { return ms.ToArray(); }
        public void U8(int v) { ms.WriteByte((byte)v); }
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        public void U64(long v) { U32(v & 0xFFFFFFFFL); U32((long)((ulong)v >> 32)); }
        public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
        public void BVarChar(string s) { s = s ?? ""; U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s = s ?? ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void Done(byte token, int status, int curCmd, long count)
        {
            U8(token);
            U16(status);
            U16(curCmd);
            U64(count < 0 ? 0 : count);
        }

        public void Error(SqlError e, bool info = false)
        {
            var body = new TokenWriter();
            body.U32(e.Number);
            body.U8(1);
            body.U8(info ? 0 : e.Class);
            body.UsVarChar(e.Message);
            body.BVarChar(ServerName);
            body.BVarChar("");
            body.U32(1);
            var b = body.ToArray();
            U8(info ? 0xAB : 0xAA);
            U16(b.Length);
            Bytes(b);
        }

        public void Env(EnvChange e)
        {
            var body = new TokenWriter();
            body.U8(e.Type);
            if (e.NewValue != null || e.OldValue != null)
            {
                body.U8(e.NewValue?.Length ?? 0);
                if (e.NewValue != null) body.Bytes(e.NewValue);
                body.U8(e.OldValue?.Length ?? 0);
                if (e.OldValue != null) body.Bytes(e.OldValue);
            }
            else
            {
                body.BVarChar(e.NewText);
                body.BVarChar(e.OldText);
            }
            var b = body.ToArray();
            U8(0xE3);
            U16(b.Length);
            Bytes(b);
        }

        public void CollationEnv()
        {
            Env(new EnvChange { Type = 7, NewValue = Collation, OldValue = new byte[0] });
        }

        public void LoginAck(uint tdsVersion)
        {
            var body = new TokenWriter();
            body.U8(1);
            body.U8((int)(tdsVersion >> 24));
            body.U8((int)(tdsVersion >> 16));
            body.U8((int)(tdsVersion >> 8));
            body.U8((int)tdsVersion);
            body.BVarChar("Microsoft SQL Server");
            body.U8(15);
            body.U8(0);
            body.U8(0x07);
            body.U8(0xD0);
            var b = body.ToArray();
            U8(0xAD);
            U16(b.Length);
            Bytes(b);
        }

        // ---------- result sets ----------

        static readonly Regex Iso = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d+)?$", RegexOptions.Compiled);

        public static List<OutCol> Shape(Outcome o)
        {
            var res = new List<OutCol>();
            for (int i = 0; i < o.Names.Count; i++)
            {
                var c = new OutCol { Name = o.Names[i].StartsWith(Translator.NoName) ? "" : o.Names[i] };
                ColKind? k = TypeMap.FromDecl(o.Decls[i], out c.Prec, out c.Scale);
                if (k == null)
                {
                    bool text = false, real = false, integer = false, blob = false, iso = true, wide = false;
                    foreach (var row in o.Rows)
                    {
                        switch (row[i])
                        {
                            case string s: text = true; iso &= Iso.IsMatch(s); break;
                            case double _: real = true; break;
                            case long l: integer = true; wide |= l > int.MaxValue || l < int.MinValue; break;
                            case byte[] _: blob = true; break;
                        }
                    }
                    k = blob ? ColKind.VarBinary : text ? (iso && !real && !integer ? ColKind.DateTime : ColKind.NVarChar)
                        : real ? ColKind.Float : wide ? ColKind.BigInt : ColKind.Int;
                }
                c.Kind = k.Value;
                if (c.Kind == ColKind.NVarChar) c.Max = o.Rows.Any(r => r[i] != null && (Conv.Text(r[i]).Length > 4000));
                if (c.Kind == ColKind.VarBinary) c.Max = o.Rows.Any(r => r[i] is byte[] b && b.Length > 8000 || r[i] is string s && s.Length > 4000);
                res.Add(c);
            }
            return res;
        }

        public void ColMetadata(List<OutCol> cols)
        {
            U8(0x81);
            U16(cols.Count);
            foreach (var c in cols)
            {
                U32(0);
                // Every column is described as nullable with user type 0, whatever the source
                // column allows. SQL Server sets the nullable flag from the column's definition.
                U16(0x0001 | 0x0008);
                switch (c.Kind)
                {
                    case ColKind.Bit: U8(0x68); U8(1); break;
                    case ColKind.TinyInt: U8(0x26); U8(1); break;
                    case ColKind.SmallInt: U8(0x26); U8(2); break;
                    case ColKind.Int: U8(0x26); U8(4); break;
                    case ColKind.BigInt: U8(0x26); U8(8); break;
                    case ColKind.Float: U8(0x6D); U8(8); break;
                    // Decimals are always described and sent in 17 bytes, the widest form. SQL
                    // Server sizes them by precision (5, 9, 13 or 17 bytes).
                    case ColKind.Decimal: U8(0x6A); U8(17); U8(c.Prec); U8(c.Scale); break;
                    case ColKind.DateTime: U8(0x6F); U8(8); break;
                    case ColKind.NVarChar: U8(0xE7); U16(c.Max ? 0xFFFF : 8000); Bytes(Collation); break;
                    case ColKind.VarBinary: U8(0xA5); U16(c.Max ? 0xFFFF : 8000); break;
                }
                BVarChar(c.Name);
            }
        }

        public void Row(List<OutCol> cols, object[] row)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++) Value(cols[i], row[i]);
        }

        static long? ToLong(object v)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return (long)Math.Truncate(d);
                case string s:
                    if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long x)) return x;
                    if (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double y)) return (long)Math.Truncate(y);
                    if (s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
                    if (s.Trim().Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
                    return null;
            }
            return null;
        }

        static double? ToDouble(object v)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return d;
                case string s: return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double y) ? y : (double?)null;
            }
            return null;
        }

        void Value(OutCol c, object v)
        {
            switch (c.Kind)
            {
                case ColKind.Bit:
                {
                    long? l = ToLong(v);
                    if (l == null) { U8(0); break; }
                    U8(1);
                    U8(l.Value != 0 ? 1 : 0);
                    break;
                }
                case ColKind.TinyInt:
                case ColKind.SmallInt:
                case ColKind.Int:
                case ColKind.BigInt:
                {
                    long? l = ToLong(v);
                    if (l == null) { U8(0); break; }
                    int size = c.Kind == ColKind.TinyInt ? 1 : c.Kind == ColKind.SmallInt ? 2 : c.Kind == ColKind.Int ? 4 : 8;
                    U8(size);
                    for (int b = 0; b < size; b++) U8((int)(l.Value >> (8 * b)));
                    break;
                }
                case ColKind.Float:
                {
                    double? d = ToDouble(v);
                    if (d == null) { U8(0); break; }
                    U8(8);
                    Bytes(BitConverter.GetBytes(d.Value));
                    break;
                }
                case ColKind.Decimal:
                {
                    decimal m;
                    if (v is long l) m = l;
                    else if (v is double d) m = (decimal)d;
                    else if (v is string s && decimal.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal x)) m = x;
                    else { U8(0); break; }
                    m = Math.Round(m, c.Scale, MidpointRounding.AwayFromZero);
                    var mant = BigInteger.Abs(new BigInteger(m * (decimal)Math.Pow(10, c.Scale)));
                    U8(17);
                    U8(m < 0 ? 0 : 1);
                    var bytes = mant.ToByteArray();
                    for (int b = 0; b < 16; b++) U8(b < bytes.Length ? bytes[b] : 0);
                    break;
                }
                case ColKind.DateTime:
                {
                    DateTime? d = Conv.ToDate(v);
                    if (d == null) { U8(0); break; }
                    var span = d.Value - Base;
                    int days = (int)Math.Floor(span.TotalDays);
                    long ms = (long)Math.Round((d.Value - Base.AddDays(days)).TotalMilliseconds);
                    U8(8);
                    U32(days);
                    U32((long)Math.Round(ms * 0.3));
                    break;
                }
                case ColKind.NVarChar:
                {
                    string s = Conv.Text(v);
                    byte[] b = s == null ? null : Encoding.Unicode.GetBytes(s);
                    if (c.Max) Plp(b);
                    else if (b == null) U16(0xFFFF);
                    else { U16(b.Length); Bytes(b); }
                    break;
                }
                case ColKind.VarBinary:
                {
                    byte[] b = v is byte[] bb ? bb : v == null ? null : Encoding.UTF8.GetBytes(Conv.Text(v));
                    if (c.Max) Plp(b);
                    else if (b == null) U16(0xFFFF);
                    else { U16(b.Length); Bytes(b); }
                    break;
                }
            }
        }

        void Plp(byte[] b)
        {
            if (b == null) { U64(-1); return; }
            U64(b.Length);
            if (b.Length > 0) { U32(b.Length); Bytes(b); }
            U32(0);
        }
    }

    // reads the parts of a client message
    sealed class MsgReader
    {
        readonly byte[] d;
        public int Pos;
        public MsgReader(byte[] data) { d = data; }
        public bool More { get { return Pos < d.Length; } }
        public byte Peek { get { return d[Pos]; } }
        public byte U8() { return d[Pos++]; }
        public int U16() { int v = d[Pos] | d[Pos + 1] << 8; Pos += 2; return v; }
        public uint U32() { uint v = BitConverter.ToUInt32(d, Pos); Pos += 4; return v; }
        public ulong U64() { ulong v = BitConverter.ToUInt64(d, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(d, Pos, b, 0, n); Pos += n; return b; }
        public string Ucs2(int chars) { string s = Encoding.Unicode.GetString(d, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() { return Ucs2(U8()); }
        public string BVarByteText() { return Ucs2(U8() / 2); }     // transaction names come as a byte count

        public void SkipAllHeaders()
        {
            if (d.Length - Pos < 4) return;
            uint total = BitConverter.ToUInt32(d, Pos);
            // The ALL_HEADERS block, with its transaction descriptor, is skipped unread. The
            // session's own transaction state is used instead of the descriptor the client sends.
            if (total >= 4 && total <= d.Length - Pos) Pos += (int)total;
        }

        byte[] Plp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                uint n = U32();
                if (n == 0) break;
                ms.Write(d, Pos, (int)n);
                Pos += (int)n;
            }
            return ms.ToArray();
        }

        static readonly DateTime Base = new DateTime(1900, 1, 1);

        static long LE(byte[] b, int start, int n)
        {
            long v = 0;
            for (int i = n - 1; i >= 0; i--) v = v << 8 | b[start + i];
            return v;
        }

        static DateTime Date3(byte[] b, int at) { return new DateTime(1, 1, 1).AddDays(LE(b, at, 3)); }
        static TimeSpan Time(byte[] b, int at, int len, int scale)
        {
            long v = LE(b, at, len);
            for (int i = scale; i < 7; i++) v *= 10;
            return new TimeSpan(v);
        }

        // one typed value of an RPC parameter (TYPE_INFO and the value)
        public object TypedValue()
        {
            byte t = U8();
            switch (t)
            {
                case 0x1F: return null;
                case 0x30: return (long)U8();
                case 0x32: return (long)U8();
                case 0x34: return (long)(short)U16();
                case 0x38: return (long)(int)U32();
                case 0x7F: return (long)U64();
                case 0x3B: { float f = BitConverter.ToSingle(d, Pos); Pos += 4; return (double)f; }
                case 0x3E: { double f = BitConverter.ToDouble(d, Pos); Pos += 8; return f; }
                case 0x3D: return DateTimeValue(Bytes(8));
                case 0x3A: return DateTimeValue(Bytes(4));
                case 0x3C: return MoneyValue(Bytes(8));
                case 0x7A: return MoneyValue(Bytes(4));
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    U8();
                    int len = U8();
                    if (len == 0) return null;
                    var b = Bytes(len);
                    switch (t)
                    {
                        case 0x26: return LE(b, 0, len) << (64 - 8 * len) >> (64 - 8 * len);
                        case 0x68: return b[0] != 0 ? 1L : 0L;
                        case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        case 0x6E: return MoneyValue(b);
                        case 0x6F: return DateTimeValue(b);
                        default: return new Guid(b).ToString().ToUpperInvariant();
                    }
                }
                case 0x6A: case 0x6C:
                {
                    U8();
                    U8();
                    int scale = U8();
                    int len = U8();
                    if (len == 0) return null;
                    var b = Bytes(len);
                    var mag = new BigInteger(b.Skip(1).Concat(new byte[] { 0 }).ToArray());
                    decimal m = (decimal)mag;
                    for (int i = 0; i < scale; i++) m /= 10;
                    return b[0] == 0 ? -m : m;
                }
                case 0x28:
                {
                    int len = U8();
                    return len == 0 ? null : (object)Date3(Bytes(len), 0);
                }
                case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = U8();
                    int len = U8();
                    if (len == 0) return null;
                    var b = Bytes(len);
                    int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var time = Time(b, 0, tl, scale);
                    if (t == 0x29) return new DateTime(1900, 1, 1).Add(time);
                    return Date3(b, tl).Add(time);
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    bool text = t != 0xA5 && t != 0xAD;
                    if (text) Bytes(5);
                    byte[] b;
                    if (max == 0xFFFF) b = Plp();
                    else
                    {
                        int len = U16();
                        b = len == 0xFFFF ? null : Bytes(len);
                    }
                    if (b == null) return null;
                    if (!text) return b;
                    // Non-Unicode text is decoded as Latin-1, and the five collation bytes skipped
                    // above are ignored. SQL Server uses the code page of the collation the client
                    // names.
                    return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
                case 0x63: case 0x23: case 0x22:
                {
                    U32();
                    if (t != 0x22) Bytes(5);
                    int len = (int)U32();
                    if (len == -1) return null;
                    var b = Bytes(len);
                    return t == 0x22 ? b : t == 0x63 ? (object)Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            }
            throw new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter type 0x" + t.ToString("X2") + " is not supported by the stand-in.");
        }

        static DateTime DateTimeValue(byte[] b)
        {
            if (b.Length == 4) return Base.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
            int days = BitConverter.ToInt32(b, 0);
            uint ticks = BitConverter.ToUInt32(b, 4);
            return Base.AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
        }

        static decimal MoneyValue(byte[] b)
        {
            long v = b.Length == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
            return v / 10000m;
        }
    }

    // one client connection
    sealed class TdsSession
    {
        readonly Server server;
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly Ctx ctx = new Ctx();
        Login login;
        int packetSize = 4096;
        uint tdsVersion = 0x74000004;
        bool loggedIn;

        public TdsSession(Server server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
            ctx.Spid = server.NewSpid();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte[] msg = ReadMessage(out byte type, out byte status);
                    if (msg == null) break;
                    var tw = new TokenWriter();
                    // Both reset flags roll back an open transaction and restore the login's
                    // catalog here, including the flag that asks to keep the transaction. SQL
                    // Server keeps the transaction for that flag and also resets other session
                    // state.
                    if ((status & 0x18) != 0 && loggedIn)
                    {
                        if (Engine.Abandon(server, ctx)) server.Log("[" + ctx.Spid + "] connection reset rolled back an open transaction");
                        ctx.Cat = server.GetCatalog(loginCatalog) ?? ctx.Cat;
                        tw.Env(new EnvChange { Type = 18, NewValue = new byte[0], OldValue = new byte[0] });
                    }
                    switch (type)
                    {
                        case 0x12:
                            Send(0x04, PreLogin());
                            break;
                        case 0x10:
                            if (!Login7(msg, tw)) { Send(0x04, tw.ToArray()); return; }
                            break;
                        case 0x01:
                            if (!loggedIn) return;
                            Batch(msg, tw);
                            break;
                        case 0x03:
                            if (!loggedIn) return;
                            Rpc(msg, tw);
                            break;
                        case 0x0E:
                            if (!loggedIn) return;
                            TransactionManager(msg, tw);
                            break;
                        case 0x06:
                            // Attention is answered at once with a DONE carrying the attention
                            // bit. Each request runs to its end before the next message is read,
                            // so nothing is left to cancel. SQL Server stops the running request
                            // first.
                            tw.Done(0xFD, 0x20, 0, 0);
                            break;
                        default:
                            // Any other message type, bulk load among them, ends the connection
                            // without an error token.
                            server.Log("[" + ctx.Spid + "] unsupported TDS message type 0x" + type.ToString("X2"));
                            return;
                    }
                    if (type != 0x12) Send(0x04, tw.ToArray());
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (Exception e)
            {
                server.Log("[" + ctx.Spid + "] session error: " + e);
            }
            finally
            {
                if (Engine.Abandon(server, ctx)) server.Log("[" + ctx.Spid + "] connection closed with an open transaction: rolled back");
                client.Close();
            }
        }

        string loginCatalog;

        // ---------- packets ----------

        bool ReadExact(byte[] buf, int n)
        {
            int got = 0;
            while (got < n)
            {
                int r = stream.Read(buf, got, n - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            var hdr = new byte[8];
            type = 0;
            status = 0;
            bool firstPacket = true;
            while (true)
            {
                if (!ReadExact(hdr, 8)) return null;
                if (firstPacket) { type = hdr[0]; status = hdr[1]; firstPacket = false; }
                int len = hdr[2] << 8 | hdr[3];
                if (len < 8) return null;
                var body = new byte[len - 8];
                if (!ReadExact(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 0x01) != 0) break;
            }
            return ms.ToArray();
        }

        void Send(byte type, byte[] data)
        {
            int max = packetSize - 8;
            int pos = 0;
            byte id = 1;
            var buf = new MemoryStream();
            do
            {
                int n = Math.Min(max, data.Length - pos);
                bool last = pos + n >= data.Length;
                int len = n + 8;
                buf.WriteByte(type);
                buf.WriteByte((byte)(last ? 1 : 0));
                buf.WriteByte((byte)(len >> 8));
                buf.WriteByte((byte)len);
                buf.WriteByte((byte)(ctx.Spid >> 8));
                buf.WriteByte((byte)ctx.Spid);
                buf.WriteByte(id++);
                buf.WriteByte(0);
                buf.Write(data, pos, n);
                pos += n;
            }
            while (pos < data.Length);
            var all = buf.ToArray();
            stream.Write(all, 0, all.Length);
        }

        // ---------- pre-login and login ----------

        static byte[] PreLogin()
        {
            var opts = new List<(byte token, byte[] data)>
            {
                (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
                (0x01, new byte[] { 0x02 }),          // encryption not supported
                (0x02, new byte[] { 0x00 }),
                (0x03, new byte[0]),
                (0x04, new byte[] { 0x00 })
            };
            var tw = new TokenWriter();
            int offset = opts.Count * 5 + 1;
            foreach (var o in opts)
            {
                tw.U8(o.token);
                tw.U8(offset >> 8); tw.U8(offset);
                tw.U8(o.data.Length >> 8); tw.U8(o.data.Length);
                offset += o.data.Length;
            }
            tw.U8(0xFF);
            foreach (var o in opts) tw.Bytes(o.data);
            return tw.ToArray();
        }

        static string LoginString(byte[] m, int at)
        {
            int off = m[at] | m[at + 1] << 8;
            int cch = m[at + 2] | m[at + 3] << 8;
            if (cch == 0 || off + cch * 2 > m.Length) return "";
            return Encoding.Unicode.GetString(m, off, cch * 2);
        }

        bool Login7(byte[] m, TokenWriter tw)
        {
            tdsVersion = BitConverter.ToUInt32(m, 4);
            if (tdsVersion < 0x72000000) tdsVersion = 0x72090002;
            if (tdsVersion > 0x74000004) tdsVersion = 0x74000004;
            int requested = (int)BitConverter.ToUInt32(m, 8);
            string user = LoginString(m, 40);
            int pOff = m[44] | m[45] << 8, pLen = m[46] | m[47] << 8;
            var pw = new byte[pLen * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = m[pOff + i] ^ 0xA5;
                pw[i] = (byte)((b >> 4) | ((b & 0x0F) << 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string database = LoginString(m, 68);
            var lg = server.FindLogin(user);
            if (lg == null || lg.Password != password)
            {
                server.Log("[" + ctx.Spid + "] login failed for '" + user + "'");
                tw.Error(new SqlError(18456, "Login failed for user '" + user + "'.", 14));
                tw.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            string catalog = database != "" ? database : lg.DefaultDb;
            var cat = server.GetCatalog(catalog);
            if (cat == null)
            {
                server.Log("[" + ctx.Spid + "] login '" + user + "': no catalog '" + catalog + "'");
                tw.Error(new SqlError(4060, "Cannot open database \"" + catalog + "\" requested by the login. The login failed.", 11));
                tw.Error(new SqlError(18456, "Login failed for user '" + user + "'.", 14));
                tw.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            login = lg;
            loginCatalog = cat.Name;
            ctx.Cat = cat;
            ctx.Login = lg.Name;
            if (requested >= 512 && requested <= 32767) packetSize = requested;
            tw.Env(new EnvChange { Type = 1, NewText = cat.Name, OldText = "master" });
            tw.Error(new SqlError(5701, "Changed database context to '" + cat.Name + "'.", 0), true);
            tw.CollationEnv();
            tw.Env(new EnvChange { Type = 2, NewText = "us_english", OldText = "" });
            tw.LoginAck(tdsVersion);
            tw.Env(new EnvChange { Type = 4, NewText = packetSize.ToString(CultureInfo.InvariantCulture), OldText = "4096" });
            tw.Done(0xFD, 0, 0, 0);
            loggedIn = true;
            return true;
        }

        // ---------- requests ----------

        void Batch(byte[] m, TokenWriter tw)
        {
            var r = new MsgReader(m);
            if (tdsVersion >= 0x72000000) r.SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(m, r.Pos, m.Length - r.Pos);
            ctx.Params.Clear();
            var outs = Engine.ExecuteBatch(server, ctx, sql);
            Write(tw, outs, false);
        }

        void Write(TokenWriter tw, List<Outcome> outs, bool inProc)
        {
            for (int i = 0; i < outs.Count; i++)
            {
                var o = outs[i];
                bool last = i == outs.Count - 1 && !inProc;
                foreach (var e in o.Env) tw.Env(e);
                int status = last ? 0 : 1;
                if (o.Error != null)
                {
                    tw.Error(o.Error);
                    tw.Done(inProc ? (byte)0xFF : (byte)0xFD, status | 0x02, o.CurCmd, 0);
                    continue;
                }
                if (o.Names != null)
                {
                    var cols = TokenWriter.Shape(o);
                    tw.ColMetadata(cols);
                    foreach (var row in o.Rows) tw.Row(cols, row);
                }
                if (o.RowCount >= 0) status |= 0x10;
                tw.Done(inProc ? (byte)0xFF : (byte)0xFD, status, o.CurCmd, o.RowCount);
            }
            if (outs.Count == 0 && !inProc) tw.Done(0xFD, 0, 0, 0);
        }

        static readonly Dictionary<int, string> ProcIds = new Dictionary<int, string>
        {
            { 10, "sp_executesql" }, { 11, "sp_prepare" }, { 12, "sp_execute" }, { 13, "sp_prepexec" }, { 15, "sp_unprepare" }
        };

        void Rpc(byte[] m, TokenWriter tw)
        {
            var r = new MsgReader(m);
            if (tdsVersion >= 0x72000000) r.SkipAllHeaders();
            bool firstCall = true;
            while (r.More)
            {
                if (!firstCall)
                {
                    if (r.Peek == 0x80 || r.Peek == 0xFF) r.U8();
                    if (!r.More) break;
                }
                firstCall = false;
                int nameLen = r.U16();
                string proc;
                if (nameLen == 0xFFFF)
                {
                    int id = r.U16();
                    proc = ProcIds.TryGetValue(id, out string n) ? n : "proc#" + id;
                }
                else proc = r.Ucs2(nameLen);
                // The option flags are read and ignored, so options such as recompile have no
                // effect here.
                r.U16();
                var names = new List<string>();
                var values = new List<object>();
                List<Outcome> outs;
                try
                {
                    while (r.More && r.Peek != 0x80 && r.Peek != 0xFF)
                    {
                        names.Add(r.BVarChar());
                        // Each parameter's status byte is skipped, so output parameters never come
                        // back. The reply carries no RETURNVALUE tokens, unlike SQL Server, which
                        // returns output values after the call.
                        r.U8();
                        values.Add(r.TypedValue());
                    }
                    outs = Call(proc, names, values);
                }
                catch (SqlError e)
                {
                    r.Pos = m.Length;
                    outs = new List<Outcome> { new Outcome { Error = e } };
                }
                Write(tw, outs, true);
                bool failed = outs.Any(o => o.Error != null);
                if (!failed)
                {
                    // The return status is always 0. A procedure's own return value is not passed
                    // on.
                    tw.U8(0x79);
                    tw.U32(0);
                }
                tw.Done(0xFE, (r.More ? 1 : 0) | (failed ? 0x02 : 0), 0, 0);
            }
        }

        List<Outcome> Call(string proc, List<string> names, List<object> values)
        {
            ctx.Params.Clear();
            string p = proc.ToLowerInvariant();
            if (p.StartsWith("dbo.")) p = p.Substring(4);
            if (p == "sp_executesql")
            {
                if (values.Count == 0 || !(values[0] is string sql)) throw new SqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
                // The parameter declaration string in the second value is not read. Each parameter
                // keeps the type of the value the client sent, whereas SQL Server converts values
                // to the declared types.
                for (int i = 2; i < values.Count; i++)
                {
                    string n = names[i];
                    if (n != "" && !n.StartsWith("@")) n = "@" + n;
                    ctx.Params[n] = values[i];
                }
                return Engine.ExecuteBatch(server, ctx, sql);
            }
            var args = new List<object>();
            for (int i = 0; i < values.Count; i++) args.Add(values[i]);
            try
            {
                return new List<Outcome> { Engine.Exec(server, ctx, proc, args) };
            }
            catch (SqlError e)
            {
                return new List<Outcome> { new Outcome { Error = e } };
            }
        }

        void TransactionManager(byte[] m, TokenWriter tw)
        {
            var r = new MsgReader(m);
            if (tdsVersion >= 0x72000000) r.SkipAllHeaders();
            int req = r.U16();
            Outcome o;
            try
            {
                switch (req)
                {
                    case 5:
                        // The isolation level byte of the begin request is skipped, so the new
                        // transaction does not take that level as it would in SQL Server.
                        r.U8();
                        o = Engine.Begin(server, ctx, r.More ? r.BVarByteText() : "");
                        break;
                    case 7:
                    case 8:
                    {
                        string name = r.More ? r.BVarByteText() : "";
                        int flags = r.More ? r.U8() : 0;
                        o = req == 7 ? Engine.Commit(ctx) : Engine.Rollback(server, ctx, name);
                        if ((flags & 1) != 0)
                        {
                            r.U8();
                            var b = Engine.Begin(server, ctx, r.More ? r.BVarByteText() : "");
                            o.Env.AddRange(b.Env);
                        }
                        break;
                    }
                    case 9:
                    {
                        string name = r.BVarByteText();
                        o = Engine.ExecuteBatch(server, ctx, "SAVE TRANSACTION [" + name.Replace("]", "]]") + "]")[0];
                        break;
                    }
                    default:
                        // Only begin, commit, rollback and save requests are handled.
                        // Distributed-transaction requests, which SQL Server accepts, get this
                        // error.
                        throw new SqlError(8002, "Transaction manager request " + req + " is not supported by the stand-in.");
                }
            }
            catch (SqlError e)
            {
                o = new Outcome { Error = e };
            }
            Write(tw, new List<Outcome> { o }, false);
        }
    }
}
