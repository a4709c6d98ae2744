// SqlServer: a stand-in for SQL Server for this project's tests and site (SQL Server can't be had here).
// It listens on 127.0.0.1:TDS_PORT (default 14330), speaks TDS 7.4 as Mono's managed SqlClient uses it
// (no TLS), and forwards every SQL batch, sp_executesql and stored procedure call to MariaDB
// (MySqlConnector connection string TDS_MARIADB), rewriting only the T-SQL forms the project's SQL uses.
// Results, row counts, output parameters and errors come back from MariaDB as they are.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

static class Program
{
    public static string Db;
    public static ConcurrentDictionary<string, List<(string Name, bool Out)>> Procs = new ConcurrentDictionary<string, List<(string, bool)>>();

    static void Main()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Tds.Ansi = Encoding.GetEncoding(936);
        int port = int.Parse(Environment.GetEnvironmentVariable("TDS_PORT") ?? "14330");
        Db = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("TDS_MARIADB")
            ?? "Server=127.0.0.1;Port=3307;Database=telnera;User ID=telnera;Password=telnera")
        { AllowUserVariables = true, TreatTinyAsBoolean = false, ConvertZeroDateTime = true }.ConnectionString;
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var c = listener.AcceptTcpClient();
            new Thread(() => new Session(c).Run()) { IsBackground = true }.Start();
        }
    }

    // The T-SQL forms the project's SQL uses, in MariaDB's words.
    public static string Rewrite(string sql)
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        sql = Regex.Replace(sql, @"\bwith\s*\(\s*nolock\s*\)", "", I);
        sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "now()", I);
        sql = Regex.Replace(sql, @"\bdatediff\s*\(\s*(?:d|dd|day)\s*,\s*([^,()]+(?:\(\))?)\s*,\s*([^,()]+(?:\(\))?)\s*\)", "datediff($2,$1)", I);
        sql = Regex.Replace(sql, @"'%'\s*\+\s*(@\w+)\s*\+\s*'%'", "concat('%',$1,'%')", I);
        for (Match m; (m = Regex.Match(sql, @"\bselect\s+(?:distinct\s+)?(top\s+(\d+)\s+)", I)).Success;)
        {
            // select [distinct] top N ... → select [distinct] ... limit N, at the end of its statement or sub-query
            sql = sql.Remove(m.Groups[1].Index, m.Groups[1].Length);
            int at = m.Groups[1].Index, depth = 0;
            bool quoted = false;
            for (; at < sql.Length; at++)
            {
                char ch = sql[at];
                if (ch == '\'') quoted = !quoted;
                else if (quoted) continue;
                else if (ch == '(') depth++;
                else if (ch == ')' && depth-- == 0) break;
                else if (ch == ';' && depth == 0) break;
            }
            sql = sql.Insert(at, " limit " + m.Groups[2].Value + " ");
        }
        return sql;
    }
}

class Session
{
    readonly TcpClient client;
    readonly NetworkStream s;
    MySqlConnection db;
    int packetSize = 4096;
    class Param { public string Name; public bool Out; public K Kind; public object Value; }

    public Session(TcpClient c) { client = c; s = c.GetStream(); }

    public void Run()
    {
        try
        {
            for (byte type; ReadMessage(out type, out var data);)
            {
                var w = new W();
                try
                {
                    switch (type)
                    {
                        case 0x12: Send(0x04, PreLogin()); continue;
                        case 0x10: Login(data, w); break;
                        case 0x01: { var r = new Rd(data); r.P = r.I32(); Batch(r.Ucs2((data.Length - r.P) / 2), w); break; }
                        case 0x03: Rpc(data, w); break;
                        case 0x06: w.Done(0xFD, 0x20, 0, 0); break; // attention: requests run to the end, so just acknowledge
                        // Transaction manager requests are only acknowledged, so no transaction is
                        // begun or ended on MariaDB, whereas SQL Server would begin, commit or
                        // roll one back.
                        default: w.Done(0xFD, 0, 0, 0); break;     // e.g. transaction manager requests: nothing to do
                    }
                }
                catch (Exception e)
                {
                    Program.Procs.Clear(); // a procedure may have changed: read its parameters again
                    // The error carries MariaDB's error number, or 50000 for anything else, not
                    // the number SQL Server would give.
                    w.Error(e is MySqlException me ? me.Number : 50000, e.Message).Done(0xFD, 0x02, 0, 0);
                }
                Send(0x04, w.ToArray());
            }
        }
        catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException) { }
        finally { db?.Dispose(); client.Dispose(); }
    }

    bool ReadMessage(out byte type, out byte[] data)
    {
        var m = new System.IO.MemoryStream();
        var h = new byte[8];
        type = 0; data = null;
        do
        {
            if (!Fill(h)) return false;
            type = h[0];
            var p = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(p)) return false;
            m.Write(p);
        } while ((h[1] & 1) == 0);
        data = m.ToArray();
        return true;
    }

    bool Fill(byte[] b)
    {
        for (int o = 0, n; o < b.Length; o += n)
            if ((n = s.Read(b, o, b.Length - o)) == 0) return false;
        return true;
    }

    void Send(byte type, byte[] payload)
    {
        int off = 0, id = 1;
        do
        {
            int n = Math.Min(packetSize - 8, payload.Length - off);
            bool last = off + n >= payload.Length;
            s.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 });
            s.Write(payload, off, n);
            off += n;
        } while (off < payload.Length);
    }

    static byte[] PreLogin()
    {
        // VERSION 11.0, ENCRYPTION = NOT_SUP (2), INSTOPT = 0 (instance ok), MARS = 0
        var w = new W();
        w.B(0).U16(0x1500).U16(6).B(1).U16(0x1B00).U16(1).B(2).U16(0x1C00).U16(1).B(4).U16(0x1D00).U16(1).B(0xFF);
        w.B(11).B(0).B(0x0C).B(0x38).B(0).B(0).B(2).B(0).B(0);
        return w.ToArray();
    }

    /// <summary>
    /// Any user name and password are accepted, and only the packet size and database name are
    /// read; SQL Server checks the credentials and refuses a bad login.
    /// </summary>
    void Login(byte[] d, W w)
    {
        var r = new Rd(d);
        r.P = 8; packetSize = Math.Clamp(r.I32(), 512, 32767);
        r.P = 68; int off = r.U16(), len = r.U16();
        string database = Encoding.Unicode.GetString(d, off, len * 2);
        db = new MySqlConnection(Program.Db);
        db.Open();
        if (database.Length > 0 && !database.Equals(db.Database, StringComparison.OrdinalIgnoreCase)) db.ChangeDatabase(database);
        w.EnvChange(1, new W().BStr(db.Database).ToArray(), new W().BStr("master").ToArray());
        w.EnvChange(7, new W().B(5).Bytes(Tds.Collation).ToArray(), new byte[] { 0 });
        var ack = new W().B(1).B(0x74).B(0).B(0).B(4).BStr("Microsoft SQL Server").B(11).B(0).B(0x0C).B(0x38).ToArray();
        w.B(0xAD).U16(ack.Length).Bytes(ack);
        w.EnvChange(4, new W().BStr(packetSize.ToString()).ToArray(), new W().BStr("4096").ToArray());
        w.Done(0xFD, 0, 0, 0);
    }

    void Batch(string sql, W w)
    {
        long n = Results(new MySqlCommand(Program.Rewrite(sql), db), w, 0xFD);
        w.Done(0xFD, n < 0 ? 0 : 0x10, 0, Math.Max(n, 0));
    }

    // Sends each result set (COLMETADATA, ROWs, done token with its row count); answers the rows affected.
    long Results(MySqlCommand cmd, W w, int done)
    {
        using var r = cmd.ExecuteReader();
        do
        {
            if (r.FieldCount == 0) continue;
            var ks = new K[r.FieldCount];
            w.B(0x81).U16(ks.Length);
            for (int i = 0; i < ks.Length; i++)
                w.I32(0).U16(1).TypeInfo(ks[i] = Tds.KindOf(r.GetFieldType(i))).BStr(r.GetName(i));
            long rows = 0;
            var v = new object[ks.Length];
            for (; r.Read(); rows++)
            {
                r.GetValues(v);
                w.B(0xD1);
                for (int i = 0; i < ks.Length; i++) w.Value(ks[i], v[i]);
            }
            w.Done(done, 0x11, 0xC1, rows);
        } while (r.NextResult());
        return r.RecordsAffected;
    }

    void Rpc(byte[] d, W w)
    {
        var r = new Rd(d);
        r.P = r.I32(); // ALL_HEADERS
        int nameLen = r.U16();
        string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Ucs2(nameLen);
        r.U16(); // option flags
        var ps = new List<Param>();
        while (r.More && r.B[r.P] < 0x80)
        {
            var p = new Param { Name = r.Ucs2(r.U8()) };
            p.Out = (r.U8() & 1) != 0;
            p.Value = r.Value(out p.Kind);
            ps.Add(p);
        }
        proc = proc.Replace("[", "").Replace("]", "");
        proc = proc.Substring(proc.LastIndexOf('.') + 1);
        var outs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        long n;
        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var cmd = new MySqlCommand(Program.Rewrite((string)ps[0].Value), db);
            foreach (var p in ps.Skip(2)) cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
            n = Results(cmd, w, 0xFF);
        }
        else
        {
            // CALL proc(...) with the caller's parameters matched by name; OUT/INOUT ones through user variables
            var list = Program.Procs.GetOrAdd(proc.ToLowerInvariant(), ProcParams);
            var extra = ps.FirstOrDefault(p => !list.Any(x => p.Name.TrimStart('@').Equals(x.Name, StringComparison.OrdinalIgnoreCase)));
            if (list.Count > 0 && extra != null) throw new ArgumentException(extra.Name + " is not a parameter for procedure " + proc + ".");
            var cmd = new MySqlCommand("", db);
            var sql = new StringBuilder();
            var args = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                var p = ps.FirstOrDefault(x => x.Name.TrimStart('@').Equals(list[i].Name, StringComparison.OrdinalIgnoreCase));
                // A parameter the caller leaves out is passed as NULL, whereas SQL Server would
                // use the parameter's declared default or refuse the call.
                cmd.Parameters.AddWithValue("@p" + i, p?.Value ?? DBNull.Value);
                if (!list[i].Out) { args.Add("@p" + i); continue; }
                sql.Append("SET @_tds_" + list[i].Name + "=@p" + i + ";");
                args.Add("@_tds_" + list[i].Name);
            }
            cmd.CommandText = sql + "CALL `" + proc + "`(" + string.Join(",", args) + ")";
            n = Results(cmd, w, 0xFF);
            var o = list.Where(x => x.Out).ToList();
            if (o.Count > 0)
                using (var rd = new MySqlCommand("SELECT " + string.Join(",", o.Select(x => "@_tds_" + x.Name)), db).ExecuteReader())
                {
                    rd.Read();
                    for (int i = 0; i < o.Count; i++) outs["@" + o[i].Name] = rd.GetValue(i);
                }
        }
        if (n >= 0) w.Done(0xFF, 0x11, 0, n);
        // The return status is always 0, whereas SQL Server sends the value the procedure
        // returned.
        w.B(0x79).I32(0);
        int ordinal = 0;
        foreach (var p in ps)
        {
            ordinal++;
            if (!p.Out) continue;
            // Under sp_executesql no output values are collected, so an OUTPUT parameter comes
            // back with the value that was sent, whereas SQL Server returns what the statement
            // assigned.
            var v = outs.TryGetValue(p.Name.StartsWith("@") ? p.Name : "@" + p.Name, out var x) ? x : p.Value;
            w.B(0xAC).U16(ordinal - 1).BStr(p.Name).B(1).I32(0).U16(1).TypeInfo(p.Kind).Value(p.Kind, v);
        }
        w.Done(0xFE, 0, 0, 0);
    }

    List<(string Name, bool Out)> ProcParams(string proc)
    {
        var cmd = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA=DATABASE()"
            + " AND SPECIFIC_NAME=@n AND ROUTINE_TYPE='PROCEDURE' AND ORDINAL_POSITION>0 ORDER BY ORDINAL_POSITION", db);
        cmd.Parameters.AddWithValue("@n", proc);
        var list = new List<(string, bool)>();
        using (var r = cmd.ExecuteReader())
            while (r.Read()) list.Add((r.GetString(0), r.GetString(1) != "IN"));
        return list;
    }
}
