// Stand-in for SQL Server, so that the EL station's System.Data.SqlClient code runs here: a TDS
// server on 127.0.0.1:1433 that answers PRELOGIN (no encryption), LOGIN7 (any user and password;
// the login's database becomes the current one), SQL batches, RPC sp_executesql with parameters and
// attention, and hands the SQL to SQLite. Each database is a SQLite file <name>.db in the data
// folder; the statement text is translated only as far as the station's SQL needs: [brackets],
// db.dbo.table and dbo.table names, N'...', getdate(). CREATE DATABASE and USE are done here. A failing
// statement comes back as an ERROR token, so the client throws SqlException.
// Usage: SqlServerStandIn <data folder> [script.sql ...]; each script is GO-separated and runs at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
    const byte TokenDone = 0xFD, TokenDoneProc = 0xFE, TokenDoneInProc = 0xFF;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const int PacketSize = 4096;

    static string dataDir;

    static void Main(string[] args)
    {
        dataDir = Path.GetFullPath(args[0]);
        Directory.CreateDirectory(dataDir);
        var scriptSession = new Session(dataDir);
        foreach (string path in args.Skip(1))
        {
            foreach (string batch in Regex.Split(File.ReadAllText(path), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim() == "") continue;
                Result result = scriptSession.Execute(batch, null);
                if (result.Error != null) throw new InvalidOperationException(path + ": " + result.Error + "\n" + batch);
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433, data in " + dataDir);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            var session = new Session(dataDir);
            try
            {
                while (ReadMessage(stream, out byte type, out byte[] payload))
                {
                    var w = new TokenWriter();
                    try
                    {
                        switch (type)
                        {
                            case 0x12: WritePrelogin(w); break;
                            case 0x10: Login(session, payload, w); break;
                            case 0x01:
                                int headers = BitConverter.ToInt32(payload, 0);
                                WriteResult(w, session.Execute(Encoding.Unicode.GetString(payload, headers, payload.Length - headers), null), false);
                                break;
                            case 0x03: Rpc(session, payload, w); break;
                            case 0x06: w.Done(TokenDone, DoneAttention, 0); break;
                            default:
                                w.Error("Request type 0x" + type.ToString("X2") + " is not supported.");
                                w.Done(TokenDone, DoneError, 0);
                                break;
                        }
                    }
                    catch (Exception ex) when (!(ex is IOException))
                    {
                        w = new TokenWriter();
                        w.Error(ex.Message);
                        w.Done(TokenDone, DoneError, 0);
                    }
                    SendMessage(stream, w.ToArray());
                }
            }
            catch (IOException)
            {
            }
        }
    }

    static bool ReadMessage(Stream stream, out byte type, out byte[] payload)
    {
        var body = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadExactly(stream, header)) { payload = null; return false; }
            type = header[0];
            var data = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadExactly(stream, data)) { payload = null; return false; }
            body.Write(data, 0, data.Length);
            if ((header[1] & 0x01) != 0) break;
        }
        payload = body.ToArray();
        return true;
    }

    static bool ReadExactly(Stream stream, byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    static void SendMessage(Stream stream, byte[] message)
    {
        byte packetId = 1;
        int offset = 0;
        do
        {
            int n = Math.Min(PacketSize - 8, message.Length - offset);
            bool last = offset + n == message.Length;
            var packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = packetId++;
            Array.Copy(message, offset, packet, 8, n);
            stream.Write(packet, 0, packet.Length);
            offset += n;
        } while (offset < message.Length);
    }

    static void WritePrelogin(TokenWriter w)
    {
        // VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, THREADID, MARS (off).
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Byte((byte)i);
            w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
            w.Byte(0); w.Byte((byte)options[i].Length);
            offset += options[i].Length;
        }
        w.Byte(0xFF);
        foreach (byte[] option in options) w.Bytes(option);
    }

    static void Login(Session session, byte[] p, TokenWriter w)
    {
        uint tdsVersion = BitConverter.ToUInt32(p, 4);
        int ib = BitConverter.ToUInt16(p, 68), cch = BitConverter.ToUInt16(p, 70);
        // SQL Server falls back to the login's default database when the login names none; this
        // stub always takes master.
        string database = cch == 0 ? "master" : Encoding.Unicode.GetString(p, ib, cch * 2);
        if (!session.Exists(database))
        {
            w.Error("Cannot open database \"" + database + "\" requested by the login. The login failed.", 4060);
            w.Done(TokenDone, DoneError, 0);
            return;
        }
        string old = session.Database;
        session.Database = database;
        w.EnvChange(1, database, old);
        w.Byte(0xE3); w.UShort(8); w.Byte(7); w.Byte(5); w.Bytes(TokenWriter.Collation); w.Byte(0);
        // The packet size is fixed at 4096 and the size the client asks for in its login is
        // ignored, whereas SQL Server grants the requested size.
        w.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        var ack = new TokenWriter();
        ack.Byte(1);
        ack.Byte((byte)(tdsVersion >> 24)); ack.Byte((byte)(tdsVersion >> 16)); ack.Byte((byte)(tdsVersion >> 8)); ack.Byte((byte)tdsVersion);
        ack.BVarChar("SQL Server stand-in");
        ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Byte(0xAD); w.UShort(ack.Length); w.Bytes(ack.ToArray());
        w.Done(TokenDone, 0, 0);
    }

    static void Rpc(Session session, byte[] p, TokenWriter w)
    {
        int pos = BitConverter.ToInt32(p, 0);
        int nameLength = BitConverter.ToUInt16(p, pos); pos += 2;
        string procedure;
        if (nameLength == 0xFFFF)
        {
            procedure = BitConverter.ToUInt16(p, pos) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(p, pos);
            pos += 2;
        }
        else
        {
            procedure = Encoding.Unicode.GetString(p, pos, nameLength * 2);
            pos += nameLength * 2;
        }
        pos += 2;
        // Only sp_executesql is run. Any other procedure, by name or by special ID, gets error
        // 2812 here, though SQL Server runs procedures such as sp_prepexec.
        if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            w.Error("Could not find stored procedure '" + procedure + "'.", 2812);
            w.Done(TokenDoneProc, DoneError, 0);
            return;
        }
        var values = new List<KeyValuePair<string, object>>();
        while (pos < p.Length && p[pos] != 0x80 && p[pos] != 0xFF)
        {
            int n = p[pos++];
            string name = Encoding.Unicode.GetString(p, pos, n * 2);
            pos += n * 2 + 1;
            values.Add(new KeyValuePair<string, object>(name, ReadValue(p, ref pos)));
        }
        // The first two are the statement and its parameter declarations; the rest are bound by name.
        WriteResult(w, session.Execute((string)values[0].Value, values.Skip(2).ToList()), true);
    }

    static object ReadValue(byte[] p, ref int pos)
    {
        byte type = p[pos++];
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                int max = BitConverter.ToUInt16(p, pos);
                pos += 7;
                byte[] data;
                if (max == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(p, pos);
                    pos += 8;
                    if (total == ulong.MaxValue) return null;
                    var plp = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(p, pos)) != 0; pos += chunk)
                    {
                        pos += 4;
                        plp.Write(p, pos, chunk);
                    }
                    pos += 4;
                    data = plp.ToArray();
                }
                else
                {
                    int length = BitConverter.ToUInt16(p, pos);
                    pos += 2;
                    if (length == 0xFFFF) return null;
                    data = p.Skip(pos).Take(length).ToArray();
                    pos += length;
                }
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.UTF8.GetString(data);
            case 0x26:
                pos++;
                int size = p[pos++];
                long value = 0;
                for (int i = size - 1; i >= 0; i--) value = value << 8 | p[pos + i];
                if (size > 0 && size < 8 && (p[pos + size - 1] & 0x80) != 0) value -= 1L << (size * 8);
                pos += size;
                return size == 0 ? null : (object)value;
            default:
                // Only string and integer parameters are read. SQL Server also takes datetime,
                // decimal, bit, float and binary ones, which here fail the whole call with an
                // error.
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
        }
    }

    static void WriteResult(TokenWriter w, Result result, bool rpc)
    {
        byte done = rpc ? TokenDoneInProc : TokenDone;
        if (result.NewDatabase != null) w.EnvChange(1, result.NewDatabase, result.OldDatabase);
        if (result.Error != null)
        {
            w.Error(result.Error);
            w.Done(rpc ? TokenDoneProc : TokenDone, DoneError, 0);
            return;
        }
        foreach (ResultSet set in result.Sets)
        {
            ColumnType[] types = set.Types();
            w.Byte(0x81); w.UShort(types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                w.Bytes(new byte[4]); w.UShort(0x0001);
                types[i].WriteInfo(w);
                w.BVarChar(set.Names[i]);
            }
            foreach (object[] row in set.Rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < types.Length; i++) types[i].WriteValue(w, row[i]);
            }
            w.Done(done, DoneMore | DoneCount, set.Rows.Count);
        }
        if (rpc)
        {
            if (result.Affected >= 0) w.Done(TokenDoneInProc, DoneMore | DoneCount, result.Affected);
            w.Byte(0x79); w.Int(0);
            w.Done(TokenDoneProc, 0, 0);
        }
        else
        {
            w.Done(TokenDone, result.Affected >= 0 ? DoneCount : (ushort)0, Math.Max(result.Affected, 0));
        }
    }
}

class ResultSet
{
    public string[] Names;
    public string[] DeclaredTypes;
    public List<object[]> Rows = new List<object[]>();

    /// <summary>The TDS type of each column, from its declared type, else from its first value.</summary>
    public ColumnType[] Types()
    {
        var types = new ColumnType[Names.Length];
        for (int i = 0; i < types.Length; i++)
        {
            string declared = (DeclaredTypes[i] ?? "").ToLowerInvariant();
            if (declared == "integer" && Rows.Any(r => r[i] is long l && (l > int.MaxValue || l < int.MinValue))) declared = "bigint";
            int scale = declared != "decimal" && declared != "numeric" ? 0 :
                Rows.Where(r => !(r[i] is DBNull)).Select(r => (decimal.GetBits(ColumnType.ToDecimal(r[i]))[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
            // A bit column, which SQL Server sends as bit, falls through to nvarchar here. Every
            // string column also reports a length of 8000 instead of its declared one.
            types[i] =
                declared.Contains("char") || declared.Contains("text") ? new ColumnType(0xE7, 0) :
                declared == "tinyint" ? new ColumnType(0x26, 1) :
                declared == "smallint" ? new ColumnType(0x26, 2) :
                declared == "bigint" ? new ColumnType(0x26, 8) :
                declared == "int" || declared == "integer" ? new ColumnType(0x26, 4) :
                declared == "decimal" || declared == "numeric" ? new ColumnType(0x6A, 17, scale) :
                declared.StartsWith("date") ? new ColumnType(0x6F, 8) :
                declared == "float" || declared == "real" ? new ColumnType(0x6D, 8) :
                new ColumnType(0xE7, 0);
        }
        return types;
    }
}

class ColumnType
{
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    readonly byte tds;
    readonly byte length;
    readonly int scale;

    public ColumnType(byte tds, byte length, int scale = 0)
    {
        this.tds = tds;
        this.length = length;
        this.scale = scale;
    }

    public static decimal ToDecimal(object value)
    {
        return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
    }

    public void WriteInfo(TokenWriter w)
    {
        w.Byte(tds);
        if (tds == 0xE7) { w.UShort(8000); w.Bytes(TokenWriter.Collation); }
        else if (tds == 0x6A) { w.Byte(length); w.Byte(38); w.Byte((byte)scale); }
        else w.Byte(length);
    }

    public void WriteValue(TokenWriter w, object value)
    {
        bool isNull = value == null || value is DBNull;
        switch (tds)
        {
            case 0xE7:
                if (isNull) { w.UShort(0xFFFF); return; }
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.UShort(text.Length); w.Bytes(text);
                return;
            case 0x26:
                if (isNull) { w.Byte(0); return; }
                long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                w.Byte(length);
                for (int i = 0; i < length; i++) w.Byte((byte)(number >> (8 * i)));
                return;
            case 0x6A:
                if (isNull) { w.Byte(0); return; }
                decimal d = Math.Round(ToDecimal(value), scale);
                byte[] magnitude = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, scale)).ToByteArray();
                w.Byte(17); w.Byte((byte)(d < 0 ? 0 : 1));
                for (int i = 0; i < 16; i++) w.Byte(i < magnitude.Length ? magnitude[i] : (byte)0);
                return;
            case 0x6F:
                if (isNull) { w.Byte(0); return; }
                DateTime t = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                w.Byte(8); w.Int((t.Date - Epoch).Days); w.Int((int)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                return;
            default:
                if (isNull) { w.Byte(0); return; }
                w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                return;
        }
    }
}

class Result
{
    public List<ResultSet> Sets = new List<ResultSet>();
    public int Affected = -1;
    public string Error;
    public string NewDatabase;
    public string OldDatabase;
}

/// <summary>One client's connection state: the current database. Statements run one at a time.</summary>
class Session
{
    static readonly object Gate = new object();
    readonly string dataDir;
    public string Database = "master";

    public Session(string dataDir)
    {
        this.dataDir = dataDir;
    }

    string FileOf(string database)
    {
        return Path.Combine(dataDir, database.ToLowerInvariant() + ".db");
    }

    public bool Exists(string database)
    {
        return database.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(FileOf(database));
    }

    public Result Execute(string sql, List<KeyValuePair<string, object>> parameters)
    {
        var result = new Result();
        Match m = Regex.Match(Regex.Replace(sql, "--[^\n]*", ""), @"^\s*(CREATE\s+DATABASE|USE)\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
        lock (Gate)
        {
            if (m.Success)
            {
                string name = m.Groups[2].Value;
                bool use = m.Groups[1].Value.ToUpperInvariant() == "USE";
                if (use != Exists(name)) result.Error = use ? "Database '" + name + "' does not exist." : "Database '" + name + "' already exists.";
                else if (!use) File.WriteAllBytes(FileOf(name), new byte[0]);
                else { result.OldDatabase = Database; result.NewDatabase = Database = name; }
                return result;
            }
            try
            {
                // Each statement gets its own SQLite connection, so a transaction left open at the
                // end of a batch is rolled back when that connection closes. SQL Server keeps it
                // open on the connection until it is committed.
                using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = FileOf(Database), Pooling = false, DefaultTimeout = 30 }.ToString()))
                {
                    connection.Open();
                    foreach (string file in Directory.GetFiles(dataDir, "*.db"))
                    {
                        string name = Path.GetFileNameWithoutExtension(file);
                        if (name == Database.ToLowerInvariant()) continue;
                        using (var attach = connection.CreateCommand())
                        {
                            attach.CommandText = "ATTACH DATABASE $file AS \"" + name + "\"";
                            attach.Parameters.AddWithValue("$file", file);
                            attach.ExecuteNonQuery();
                        }
                    }
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = Translate(sql, Database);
                        foreach (var parameter in parameters ?? new List<KeyValuePair<string, object>>())
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                        using (var reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount == 0) continue;
                                var set = new ResultSet { Names = new string[reader.FieldCount], DeclaredTypes = new string[reader.FieldCount] };
                                while (reader.Read())
                                {
                                    if (set.Rows.Count == 0) Describe(reader, set);
                                    var row = new object[reader.FieldCount];
                                    reader.GetValues(row);
                                    set.Rows.Add(row);
                                }
                                if (set.Rows.Count == 0) Describe(reader, set);
                                result.Sets.Add(set);
                            } while (reader.NextResult());
                            result.Affected = reader.RecordsAffected;
                        }
                    }
                }
            }
            catch (SqliteException ex)
            {
                result.Error = ex.Message;
            }
        }
        return result;
    }

    /// <summary>Names and types of the columns; a column with no declared type takes its first value's.</summary>
    static void Describe(SqliteDataReader reader, ResultSet set)
    {
        for (int i = 0; i < reader.FieldCount; i++)
        {
            set.Names[i] = reader.GetName(i);
            set.DeclaredTypes[i] = reader.GetDataTypeName(i);
        }
    }

    /// <summary>Translates T-SQL names, N'...' and getdate() into SQLite's, outside string literals.</summary>
    static string Translate(string sql, string database)
    {
        string[] parts = Regex.Split(sql, @"('(?:[^']|'')*')");
        for (int i = 0; i < parts.Length; i += 2)
        {
            string s = Regex.Replace(parts[i], @"\[(\w+)\]", "$1");
            s = Regex.Replace(s, @"\b(\w+)\.dbo\.(\w+)", m =>
                (m.Groups[1].Value.Equals(database, StringComparison.OrdinalIgnoreCase) ? "main" : m.Groups[1].Value) + "." + m.Groups[2].Value, RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\bdbo\.(\w+)", "$1", RegexOptions.IgnoreCase);
            if (i + 1 < parts.Length) s = Regex.Replace(s, @"(?<!\w)N$", "");
            parts[i] = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
        }
        return string.Concat(parts);
    }
}

class TokenWriter
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream buffer = new MemoryStream();

    public int Length => (int)buffer.Length;
    public byte[] ToArray() => buffer.ToArray();
    public void Byte(byte b) => buffer.WriteByte(b);
    public void Bytes(byte[] bytes) => buffer.Write(bytes, 0, bytes.Length);
    public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
    public void Int(int v) => Bytes(BitConverter.GetBytes(v));

    public void BVarChar(string s)
    {
        Byte((byte)s.Length);
        Bytes(Encoding.Unicode.GetBytes(s));
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Byte(0xE3);
        UShort(3 + 2 * (newValue.Length + oldValue.Length));
        Byte(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    public void Error(string message, int number = 50000)
    {
        var body = new TokenWriter();
        body.Int(number); body.Byte(1); body.Byte(16);
        body.UShort(message.Length); body.Bytes(Encoding.Unicode.GetBytes(message));
        body.BVarChar("SqlServerStandIn"); body.BVarChar(""); body.Int(1);
        Byte(0xAA); UShort(body.Length); Bytes(body.ToArray());
    }

    public void Done(byte token, ushort status, long rows)
    {
        Byte(token); UShort(status); UShort(0);
        Bytes(BitConverter.GetBytes(rows));
    }
}
