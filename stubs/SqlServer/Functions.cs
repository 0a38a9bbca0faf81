// SQL Server stand-in: SQL Server's types and the conversions and functions it applies, registered
// on every SQLite connection as tsql_* functions (string "+", len, dates, bit conversion).
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Imitates SQL Server's type names, conversions and built-in functions inside SQLite: TypeMap
    /// sorts declared column types into ColKind, and Register installs Conv's conversions on a
    /// connection as tsql_* functions, all marked deterministic except tsql_newid. Failures are
    /// thrown as exceptions whose message has the form "#number#text".
    /// </summary>
    enum ColKind { Bit, TinyInt, SmallInt, Int, BigInt, Float, Decimal, DateTime, NVarChar, VarBinary }

    static class TypeMap
    {
        static readonly HashSet<string> TypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "int", "integer", "bigint", "smallint", "tinyint", "bit", "nvarchar", "varchar", "nchar", "char",
            "ntext", "text", "datetime", "datetime2", "smalldatetime", "date", "time", "decimal", "numeric", "money",
            "smallmoney", "float", "real", "varbinary", "binary", "image", "uniqueidentifier", "xml", "sysname"
        };

        public static bool IsTypeName(string s) { return TypeNames.Contains(s); }

        static string L(string t) { return (t ?? "").ToLowerInvariant(); }
        public static bool IsBit(string t) { t = L(t); return t.StartsWith("bit") || t.StartsWith("bool"); }
        public static bool IsDate(string t) { t = L(t); return t.Contains("date") || t.StartsWith("time"); }
        public static bool IsText(string t)
        {
            t = L(t);
            return t.Contains("char") || t.Contains("text") || t.Contains("xml") || t.Contains("uniqueidentifier") || t.Contains("sysname");
        }

        // the SQL Server type of a declared column type; null when the declaration says nothing
        public static ColKind? FromDecl(string decl, out byte prec, out byte scale)
        {
            prec = 18;
            scale = 0;
            string d = L(decl);
            if (d == "") return null;
            if (d.Contains("bigint")) return ColKind.BigInt;
            if (d.Contains("smallint")) return ColKind.SmallInt;
            if (d.Contains("tinyint")) return ColKind.TinyInt;
            if (d.Contains("int")) return ColKind.Int;
            if (IsBit(d)) return ColKind.Bit;
            if (IsDate(d)) return ColKind.DateTime;
            if (d.Contains("money")) { prec = 19; scale = 4; return ColKind.Decimal; }
            if (d.Contains("decimal") || d.Contains("numeric"))
            {
                int a = d.IndexOf('('), b = d.IndexOf(')');
                if (a > 0 && b > a)
                {
                    var parts = d.Substring(a + 1, b - a - 1).Split(',');
                    byte.TryParse(parts[0].Trim(), out prec);
                    if (parts.Length > 1) byte.TryParse(parts[1].Trim(), out scale);
                    if (prec == 0 || prec > 38) prec = 18;
                    if (scale > prec) scale = prec;
                }
                return ColKind.Decimal;
            }
            if (d.Contains("float") || d.Contains("real") || d.Contains("double")) return ColKind.Float;
            if (d.Contains("binary") || d.Contains("image") || d.Contains("blob")) return ColKind.VarBinary;
            if (IsText(d) || d.Contains("clob")) return ColKind.NVarChar;
            return null;
        }
    }

    static class Conv
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly string[] IsoFormats =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.FFF"
        };
        static readonly DateTime Base = new DateTime(1900, 1, 1);

        // a date and time written as text, read the way SQL Server (us_english) reads it
        public static bool TryDate(string s, out DateTime d)
        {
            s = s.Trim();
            if (s == "") { d = Base; return true; }
            if (DateTime.TryParseExact(s, IsoFormats, Inv, DateTimeStyles.None, out d)) return true;
            return DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out d);
        }

        public static DateTime? ToDate(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case string s: return TryDate(s, out DateTime d) ? d : (DateTime?)null;
                case long l: return Base.AddDays(l);
                case double x: return Base.AddDays(x);
                case DateTime dt: return dt;
            }
            return null;
        }

        public static string Text(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case string s: return s;
                case long l: return l.ToString(Inv);
                // Doubles are written with round-trip precision and datetimes as yyyy-MM-dd
                // HH:mm:ss.fff. SQL Server's default conversion to text keeps at most six
                // significant float digits and writes a datetime as "Mon dd yyyy hh:miAM".
                case double x: return x.ToString("R", Inv);
                case byte[] b: return "0x" + Convert.ToHexString(b);
                case bool b: return b ? "1" : "0";
                case DateTime dt: return dt.ToString(DateFormat, Inv);
                case decimal m: return m.ToString(Inv);
            }
            return Convert.ToString(v, Inv);
        }

        public static Exception Fail(int number, string msg) { return new Exception("#" + number + "#" + msg); }

        static Exception ConvFail(object v, string type)
        {
            return Fail(245, "Conversion failed when converting the nvarchar value '" + Text(v) + "' to data type " + type + ".");
        }

        // a number from text as SQL Server converts it for arithmetic
        static object Number(object v, string type)
        {
            if (v is string s)
            {
                s = s.Trim();
                if (long.TryParse(s, NumberStyles.Integer, Inv, out long l)) return l;
                if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d;
                throw ConvFail(v, type);
            }
            if (v is byte[]) throw ConvFail(v, type);
            return v;
        }

        public static object Add(object a, object b)
        {
            if (a == null || a is DBNull || b == null || b is DBNull) return null;
            if (a is string sa && b is string sb) return sa + sb;
            if (a is byte[] ba && b is byte[] bb)
            {
                var r = new byte[ba.Length + bb.Length];
                ba.CopyTo(r, 0);
                bb.CopyTo(r, ba.Length);
                return r;
            }
            // Number also accepts text holding a fraction, so '1.5' + 1 gives the double 2.5,
            // where SQL Server fails converting '1.5' to int. An overflowing sum of two longs also
            // becomes a double here, where SQL Server raises an arithmetic overflow error.
            a = Number(a, "int");
            b = Number(b, "int");
            if (a is long la && b is long lb)
            {
                try { return checked(la + lb); } catch (OverflowException) { return (double)la + lb; }
            }
            return System.Convert.ToDouble(a, Inv) + System.Convert.ToDouble(b, Inv);
        }

        public static object Bit(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case long l: return l != 0 ? 1L : 0L;
                case double d: return d != 0 ? 1L : 0L;
                case string s:
                    s = s.Trim();
                    if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                    if (s.Equals("false", StringComparison.OrdinalIgnoreCase) || s == "") return 0L;
                    if (double.TryParse(s, NumberStyles.Float, Inv, out double x)) return x != 0 ? 1L : 0L;
                    throw ConvFail(v, "bit");
            }
            throw ConvFail(v, "bit");
        }

        public static object Dt(object v)
        {
            if (v == null || v is DBNull) return null;
            DateTime? d = ToDate(v);
            if (d == null) throw Fail(241, "Conversion failed when converting date and/or time from character string.");
            return d.Value.ToString(DateFormat, Inv);
        }

        // text converted the way SQL Server converts it for an int, float or decimal column
        public static object Int(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is string s)
            {
                s = s.Trim();
                if (s == "") return 0L;
                if (long.TryParse(s, NumberStyles.Integer, Inv, out long l)) return l;
                throw ConvFail(v, "int");
            }
            object n = Number(v, "int");
            return n is double d ? (long)Math.Truncate(d) : n;
        }

        public static object Num(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is string s && s.Trim() == "") return 0.0;
            object n = Number(v, "float");
            return System.Convert.ToDouble(n, Inv);
        }

        public static object Dec(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is string s && !double.TryParse(s.Trim(), NumberStyles.Float, Inv, out _))
                throw Fail(8114, "Error converting data type nvarchar to numeric.");
            // The result stays a long or double with all of its digits. SQL Server's CAST to
            // decimal, which defaults to decimal(18,0), rounds the value to the target scale.
            object n = Number(v, "numeric");
            return n;
        }

        static DateTime NeedDate(object v)
        {
            DateTime? d = ToDate(v);
            if (d == null) throw Fail(241, "Conversion failed when converting date and/or time from character string.");
            return d.Value;
        }

        static string Unit(string u)
        {
            switch ((u ?? "").ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
            }
            throw Fail(155, "'" + u + "' is not a recognized datepart option.");
        }

        public static object DateAdd(string unit, object n, object d)
        {
            if (n == null || n is DBNull || d == null || d is DBNull) return null;
            DateTime t = NeedDate(d);
            double k = System.Convert.ToDouble(Number(n, "int"), Inv);
            int ik = (int)Math.Truncate(k);
            switch (Unit(unit))
            {
                case "year": t = t.AddYears(ik); break;
                case "quarter": t = t.AddMonths(3 * ik); break;
                case "month": t = t.AddMonths(ik); break;
                case "week": t = t.AddDays(7 * ik); break;
                case "hour": t = t.AddHours(ik); break;
                case "minute": t = t.AddMinutes(ik); break;
                case "second": t = t.AddSeconds(ik); break;
                case "millisecond": t = t.AddMilliseconds(ik); break;
                default: t = t.AddDays(ik); break;
            }
            // The result is text in DateFormat, so 2024-01-31 plus one month gives "2024-02-29
            // 00:00:00.000". SQL Server's DATEADD returns a datetime value, not a string.
            return t.ToString(DateFormat, Inv);
        }

        public static object DateDiff(string unit, object a, object b)
        {
            if (a == null || a is DBNull || b == null || b is DBNull) return null;
            DateTime x = NeedDate(a), y = NeedDate(b);
            switch (Unit(unit))
            {
                case "year": return (long)(y.Year - x.Year);
                case "quarter": return (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3);
                case "month": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                case "week": return (long)Math.Floor((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7);
                case "hour": return (long)(Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                case "millisecond": return (long)(y - x).TotalMilliseconds;
                default: return (long)(y.Date - x.Date).TotalDays;
            }
        }

        static long Trunc(DateTime d, long unit) { return d.Ticks - d.Ticks % unit; }

        public static object DatePart(string unit, object d)
        {
            if (d == null || d is DBNull) return null;
            DateTime t = NeedDate(d);
            switch (Unit(unit))
            {
                case "year": return (long)t.Year;
                case "quarter": return (long)((t.Month - 1) / 3 + 1);
                case "month": return (long)t.Month;
                case "dayofyear": return (long)t.DayOfYear;
                case "week": return (long)(CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(t, CalendarWeekRule.FirstDay, DayOfWeek.Sunday));
                case "weekday": return (long)t.DayOfWeek + 1;
                case "hour": return (long)t.Hour;
                case "minute": return (long)t.Minute;
                case "second": return (long)t.Second;
                case "millisecond": return (long)t.Millisecond;
                default: return (long)t.Day;
            }
        }

        public static void Register(SqliteConnection c)
        {
            c.CreateFunction<object, object, object>("tsql_add", Add, true);
            c.CreateFunction<object, object>("tsql_bit", Bit, true);
            c.CreateFunction<object, object>("tsql_dt", Dt, true);
            c.CreateFunction<object, object>("tsql_int", Int, true);
            c.CreateFunction<object, object>("tsql_num", Num, true);
            c.CreateFunction<object, object>("tsql_dec", Dec, true);
            c.CreateFunction<object, object>("tsql_str", v => Text(v), true);
            c.CreateFunction<object, object>("tsql_len", v => v == null || v is DBNull ? null : (object)(long)Text(v).TrimEnd(' ').Length, true);
            c.CreateFunction<object, object, object>("tsql_charindex", (f, s) => CharIndex(f, s, 1L), true);
            c.CreateFunction<object, object, object, object>("tsql_charindex", CharIndex, true);
            c.CreateFunction<object, object, object>("tsql_left", (s, n) => Left(s, n, true), true);
            c.CreateFunction<object, object, object>("tsql_right", (s, n) => Left(s, n, false), true);
            c.CreateFunction<string, object, object, object>("tsql_dateadd", DateAdd, true);
            c.CreateFunction<string, object, object, object>("tsql_datediff", DateDiff, true);
            c.CreateFunction<string, object, object>("tsql_datepart", DatePart, true);
            c.CreateFunction<object, object>("tsql_year", d => DatePart("year", d), true);
            c.CreateFunction<object, object>("tsql_month", d => DatePart("month", d), true);
            c.CreateFunction<object, object>("tsql_day", d => DatePart("day", d), true);
            c.CreateFunction<object>("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            // Only text that double.TryParse accepts counts as numeric here, so '$' gives 0. SQL
            // Server's ISNUMERIC also accepts currency symbols and gives 1 for '$'.
            c.CreateFunction<object, object>("tsql_isnumeric", v => v is long || v is double || (v is string s && double.TryParse(s, NumberStyles.Float, Inv, out _)) ? 1L : 0L, true);
            // The result is always a double. SQL Server's CEILING returns the type of its
            // argument, so an int argument stays an int.
            c.CreateFunction<object, object>("tsql_ceiling", v => v == null || v is DBNull ? null : (object)Math.Ceiling(System.Convert.ToDouble(Number(v, "float"), Inv)), true);
        }

        static object CharIndex(object find, object s, object start)
        {
            if (find == null || find is DBNull || s == null || s is DBNull) return null;
            string f = Text(find), t = Text(s);
            long st = start == null || start is DBNull ? 1 : System.Convert.ToInt64(Number(start, "int"), Inv);
            if (st < 1) st = 1;
            if (st > t.Length || f.Length == 0) return 0L;
            return (long)(t.IndexOf(f, (int)st - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }

        static object Left(object s, object n, bool left)
        {
            if (s == null || s is DBNull || n == null || n is DBNull) return null;
            string t = Text(s);
            long k = System.Convert.ToInt64(Number(n, "int"), Inv);
            if (k < 0) throw Fail(536, "Invalid length parameter passed to the " + (left ? "left" : "right") + " function.");
            if (k >= t.Length) return t;
            return left ? t.Substring(0, (int)k) : t.Substring(t.Length - (int)k);
        }
    }
}
