// TDS 7.4 encoding for the SQL Server stand-in (see Program.cs): reading request values, writing tokens.
using System;
using System.IO;
using System.Numerics;
using System.Text;

enum K { Int4, Int8, Float, Date, Bit, Str, Bin }

// Request reader: little-endian fields of a TDS message.
class Rd
{
    public byte[] B; public int P;
    public Rd(byte[] b) { B = b; }
    public bool More => P < B.Length;
    public byte U8() => B[P++];
    public int U16() { P += 2; return B[P - 2] | B[P - 1] << 8; }
    public int I32() { P += 4; return BitConverter.ToInt32(B, P - 4); }
    public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(B, P, r, 0, n); P += n; return r; }
    public string Ucs2(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

    // One parameter's TYPE_INFO and value; null for SQL NULL.
    public object Value(out K k)
    {
        byte t = U8();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
            {
                int max = U8(), n = U8();
                k = t == 0x26 ? (max == 8 ? K.Int8 : K.Int4) : t == 0x68 ? K.Bit : t == 0x6D ? K.Float : K.Date;
                if (n == 0) return null;
                var b = Bytes(n);
                if (t == 0x26) return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b);
                if (t == 0x68) return b[0] != 0;
                if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                return n == 4 ? Tds.Epoch.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                    : Tds.Epoch.AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                // DECIMAL and NUMERIC parameters are read as decimal, but an OUTPUT one goes back
                // typed as FLOAT, whereas SQL Server keeps the declared decimal type.
                U8(); U8(); int scale = U8(), n = U8(); k = K.Float;
                if (n == 0) return null;
                bool pos = U8() == 1;
                var m = (decimal)new BigInteger(Bytes(n - 1), true);
                for (int i = 0; i < scale; i++) m /= 10;
                return pos ? m : -m;
            }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD: // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
            {
                int max = U16(); bool bin = t == 0xA5 || t == 0xAD;
                if (!bin) P += 5; // collation
                k = bin ? K.Bin : K.Str;
                byte[] d;
                if (max == 0xFFFF) d = Plp();
                else { int n = U16(); d = n == 0xFFFF ? null : Bytes(n); }
                // VARCHAR, CHAR and TEXT bytes are always decoded with the code page set in
                // Tds.Ansi, ignoring the collation sent with the value, which SQL Server would
                // honour.
                return d == null ? null : bin ? d : (object)(t == 0xE7 || t == 0xEF ? Encoding.Unicode : Tds.Ansi).GetString(d);
            }
            case 0x23: case 0x63: case 0x22: // TEXT, NTEXT, IMAGE
            {
                I32(); if (t != 0x22) P += 5;
                int n = I32(); k = t == 0x22 ? K.Bin : K.Str;
                if (n == -1) return null;
                var d = Bytes(n);
                return t == 0x22 ? d : (object)(t == 0x63 ? Encoding.Unicode : Tds.Ansi).GetString(d);
            }
            case 0x24: { U8(); int n = U8(); k = K.Str; return n == 0 ? null : (object)new Guid(Bytes(n)).ToString(); }
            // Any other type, such as MONEY, DATETIME2, TIME, XML or a fixed-length integer, is
            // refused here, whereas SQL Server accepts them.
            default: throw new NotSupportedException("TDS type 0x" + t.ToString("X2") + " is not supported by the stand-in");
        }
    }

    byte[] Plp()
    {
        if (BitConverter.ToInt64(B, P) == -1) { P += 8; return null; }
        P += 8;
        var m = new MemoryStream();
        for (int n; (n = I32()) != 0;) m.Write(Bytes(n));
        return m.ToArray();
    }
}

// Token writer.
class W
{
    public MemoryStream M = new MemoryStream();
    public W B(int v) { M.WriteByte((byte)v); return this; }
    public W U16(int v) { B(v); return B(v >> 8); }
    public W I32(int v) { M.Write(BitConverter.GetBytes(v)); return this; }
    public W I64(long v) { M.Write(BitConverter.GetBytes(v)); return this; }
    public W Bytes(byte[] b) { M.Write(b); return this; }
    public W BStr(string s) { if (s.Length > 255) s = s.Substring(0, 255); B(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
    public W UsStr(string s) { U16(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => M.ToArray();

    public W TypeInfo(K k)
    {
        switch (k)
        {
            case K.Int4: return B(0x26).B(4);
            case K.Int8: return B(0x26).B(8);
            case K.Float: return B(0x6D).B(8);
            case K.Date: return B(0x6F).B(8);
            case K.Bit: return B(0x68).B(1);
            case K.Str: return B(0xE7).U16(0xFFFF).Bytes(Tds.Collation);
            default: return B(0xA5).U16(0xFFFF);
        }
    }

    public W Value(K k, object v)
    {
        if (v == null || v is DBNull) return k == K.Str || k == K.Bin ? I64(-1) : B(0);
        switch (k)
        {
            case K.Int4: return B(4).I32(Convert.ToInt32(v));
            case K.Int8: return B(8).I64(Convert.ToInt64(v));
            case K.Float: B(8); M.Write(BitConverter.GetBytes(Convert.ToDouble(v))); return this;
            case K.Bit: return B(1).B(Convert.ToBoolean(v) ? 1 : 0);
            case K.Date:
            {
                var d = v is DateTimeOffset o ? o.DateTime : Convert.ToDateTime(v);
                int days = (d.Date - Tds.Epoch).Days; long t = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (t >= 25920000) { days++; t = 0; }
                return B(8).I32(days).I32((int)(uint)t);
            }
            default:
            {
                var b = v as byte[] ?? Encoding.Unicode.GetBytes(v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                I64(b.Length);
                if (b.Length > 0) I32(b.Length).Bytes(b);
                return I32(0);
            }
        }
    }

    public W Done(int token, int status, int curCmd, long count) => B(token).U16(status).U16(curCmd).I64(count);

    public W Error(int number, string msg)
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        var e = new W().I32(number).B(1).B(16).UsStr(msg).BStr("SqlServer").BStr("").I32(1).ToArray();
        return B(0xAA).U16(e.Length).Bytes(e);
    }

    public W EnvChange(int type, byte[] nv, byte[] old)
    {
        var e = new W().B(type).Bytes(nv).Bytes(old).ToArray();
        return B(0xE3).U16(e.Length).Bytes(e);
    }
}

static class Tds
{
    public static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    // Chinese_PRC_CI_AS: LCID 0x0804, so the client encodes VARCHAR/TEXT values in code page 936.
    public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
    public static Encoding Ansi;

    /// <summary>
    /// Result columns are narrowed to seven wire types: strings as NVARCHAR(max), decimals as
    /// FLOAT, times as DATETIME. SQL Server sends each column's declared type and size.
    /// </summary>
    public static K KindOf(Type t) =>
        t == typeof(int) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(ushort) ? K.Int4
        : t == typeof(long) || t == typeof(uint) || t == typeof(ulong) ? K.Int8
        : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? K.Float
        : t == typeof(DateTime) || t == typeof(DateTimeOffset) ? K.Date
        : t == typeof(bool) ? K.Bit : t == typeof(byte[]) ? K.Bin : K.Str;
}
