// Stands in for Microsoft SQL Server: one client connection speaking TDS 7.4 (PRELOGIN without
// encryption, LOGIN7, SQL batches, sp_executesql RPC calls, attention) and answering with result
// sets, row counts and errors read from PostgreSQL through Npgsql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one TDS client connection. Run reads whole messages from the socket and dispatches
    /// each by message type to prelogin, login, SQL batch or RPC handling. Each handler writes its
    /// tokens into the shared in-memory writer w, and Send then flushes that writer as packets of
    /// the negotiated size. Login opens the PostgreSQL connection pg and loads the column-name map
    /// that result sets use, and Execute reopens pg whenever it is not open. Statements are
    /// translated by Dialect and run through Npgsql, and their rows, row counts and errors are
    /// encoded back as TDS tokens.
    /// </summary>
    class TdsSession
    {
        // SQL_Latin1_General_CP1_CI_AS
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime Day1 = new DateTime(1, 1, 1);
        static readonly DateTime Day1900 = new DateTime(1900, 1, 1);

        const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

        readonly TcpClient client;
        readonly NetworkStream net;
        readonly string pgBase;
        int packetSize = 4096;
        string database = "";
        NpgsqlConnection pg;
        // The schema script's column names as written (start.sh keeps the script as the comment of
        // schema dbo), for the columns a SELECT * hands back.
        Dictionary<string, string> created;
        MemoryStream outBuf = new MemoryStream();
        BinaryWriter w;

        public TdsSession(TcpClient client, string pgBase)
        {
            this.client = client;
            this.pgBase = pgBase;
            net = client.GetStream();
            w = new BinaryWriter(outBuf, Encoding.Unicode);
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] msg = ReadMessage(out type);
                    if (msg == null)
                        break;
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(msg)) return; break;
                        case 0x01: Batch(msg); break;
                        case 0x03: Rpc(msg); break;
                        // Attention is only acknowledged. Each request runs to completion before
                        // the next message is read, so nothing is cancelled, whereas SQL Server
                        // stops the request that is running.
                        case 0x06: Done(0xFD, DoneAttn, 0, 0); Send(); break;
                        // Transaction manager requests (type 0x0E), which SqlClient sends for
                        // BeginTransaction, Commit and Rollback, arrive here and get an error,
                        // whereas SQL Server carries them out.
                        default:
                            Error(50000, "The stand-in does not handle TDS message type 0x" + type.ToString("X2") + ".");
                            Done(0xFD, DoneError, 0, 0);
                            Send();
                            break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
            finally
            {
                if (pg != null) pg.Dispose();
                client.Close();
            }
        }

        // ---- packets ----

        byte[] ReadMessage(out byte type)
        {
            type = 0;
            var msg = new MemoryStream();
            var head = new byte[8];
            while (true)
            {
                if (!ReadFull(head, 8))
                    return null;
                type = head[0];
                int len = (head[2] << 8) | head[3];
                var body = new byte[len - 8];
                if (!ReadFull(body, body.Length))
                    return null;
                msg.Write(body, 0, body.Length);
                if ((head[1] & 0x01) != 0)
                    return msg.ToArray();
            }
        }

        bool ReadFull(byte[] buf, int n)
        {
            int got = 0;
            while (got < n)
            {
                int r = net.Read(buf, got, n - got);
                if (r <= 0) return false;
                got += r;
            }
            return true;
        }

        // Sends what the token writer holds as one tabular-result message split into packets.
        void Send()
        {
            byte[] data = outBuf.ToArray();
            outBuf.SetLength(0);
            int room = packetSize - 8;
            int pos = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(room, data.Length - pos);
                bool last = pos + n >= data.Length;
                var pkt = new byte[n + 8];
                pkt[0] = 0x04;
                pkt[1] = (byte)(last ? 0x01 : 0x00);
                pkt[2] = (byte)((n + 8) >> 8);
                pkt[3] = (byte)(n + 8);
                pkt[6] = id++;
                Buffer.BlockCopy(data, pos, pkt, 8, n);
                net.Write(pkt, 0, pkt.Length);
                pos += n;
            } while (pos < data.Length);
        }

        // ---- login ----

        void PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off), terminator.
            byte[][] values =
            {
                new byte[] { 12, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[] { 0, 0, 0, 0 },
                new byte[] { 0x00 },
            };
            // The ENCRYPTION option answers 0x02, not supported, so the session never switches to
            // TLS. SQL Server can encrypt the login or the whole connection, and a client that
            // requires encryption fails against this stub.
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                w.Write((byte)i);
                w.Write((byte)(offset >> 8)); w.Write((byte)offset);
                w.Write((byte)(values[i].Length >> 8)); w.Write((byte)values[i].Length);
                offset += values[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var v in values) w.Write(v);
            Send();
        }

        bool Login(byte[] m)
        {
            int requested = BitConverter.ToInt32(m, 8);
            if (requested >= 512 && requested <= 32767)
                packetSize = requested;
            database = UcsAt(m, 68);
            string user = UcsAt(m, 40);
            try
            {
                pg = OpenPg();
            }
            catch (Exception ex)
            {
                Error(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed. (" + ex.Message + ")", 11);
                Done(0xFD, DoneError, 0, 0);
                Send();
                return false;
            }
            EnvChange(1, database, "master");
            // collation
            w.Write((byte)0xE3); w.Write((ushort)(1 + 1 + Collation.Length + 1));
            w.Write((byte)7); w.Write((byte)Collation.Length); w.Write(Collation); w.Write((byte)0);
            // LOGINACK
            string prog = "Microsoft SQL Server";
            w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(prog);
            w.Write(new byte[] { 12, 0, 0x07, 0xD0 });
            EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
            Done(0xFD, 0, 0, 0);
            Send();
            return true;
        }

        NpgsqlConnection OpenPg()
        {
            var b = new NpgsqlConnectionStringBuilder(pgBase);
            b.Database = database.Length > 0 ? database : "postgres";
            var c = new NpgsqlConnection(b.ConnectionString);
            c.Open();
            using (var cmd = new NpgsqlCommand("SELECT obj_description(oid, 'pg_namespace') FROM pg_namespace WHERE nspname = 'dbo'", c))
                created = Dialect.CreatedColumns(cmd.ExecuteScalar() as string ?? "");
            return c;
        }

        static string UcsAt(byte[] m, int field)
        {
            int off = BitConverter.ToUInt16(m, field);
            int len = BitConverter.ToUInt16(m, field + 2);
            return Encoding.Unicode.GetString(m, off, len * 2);
        }

        // ---- requests ----

        static int SkipAllHeaders(byte[] m)
        {
            return (int)BitConverter.ToUInt32(m, 0);
        }

        void Batch(byte[] m)
        {
            int start = SkipAllHeaders(m);
            string text = Encoding.Unicode.GetString(m, start, m.Length - start);
            Execute(text, new List<NpgsqlParameter>(), false);
            Send();
        }

        void Rpc(byte[] m)
        {
            var r = new BinaryReader(new MemoryStream(m), Encoding.Unicode);
            r.BaseStream.Position = SkipAllHeaders(m);
            ushort nameLen = r.ReadUInt16();
            string proc;
            if (nameLen == 0xFFFF)
                proc = r.ReadUInt16() == 10 ? "sp_executesql" : "#proc";
            else
                proc = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
            r.ReadUInt16(); // option flags
            var values = new List<KeyValuePair<string, object>>();
            while (r.BaseStream.Position < m.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                // Parameter status flags are read and dropped, so an output parameter is passed in
                // only as an input and no value comes back for it. SQL Server instead returns
                // output values in RETURNVALUE tokens.
                r.ReadByte(); // status flags
                values.Add(new KeyValuePair<string, object>(name, ReadParamValue(r)));
            }
            // Only sp_executesql runs in this stub. Any other procedure name gets error 2812 even
            // if the procedure exists in the database, where SQL Server would execute it.
            if (!string.Equals(proc, "sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
            {
                Error(2812, "Could not find stored procedure '" + proc + "'.");
                Done(0xFE, DoneError, 0, 0);
                Send();
                return;
            }
            var pars = new List<NpgsqlParameter>();
            for (int i = 2; i < values.Count; i++)
                pars.Add(ToPg(values[i].Key, values[i].Value));
            Execute(Convert.ToString(values[0].Value), pars, true);
            Send();
        }

        static NpgsqlParameter ToPg(string name, object v)
        {
            var p = new NpgsqlParameter { ParameterName = name.TrimStart('@') };
            // Strings go as untyped text, so PostgreSQL reads them as the column or argument they
            // meet wants (an int column, a date...), as SQL Server converts them.
            if (v == null || v is string)
                p.NpgsqlDbType = NpgsqlDbType.Unknown;
            else if (v is int) p.NpgsqlDbType = NpgsqlDbType.Integer;
            else if (v is long) p.NpgsqlDbType = NpgsqlDbType.Bigint;
            else if (v is short || v is byte) { p.NpgsqlDbType = NpgsqlDbType.Smallint; v = Convert.ToInt16(v); }
            else if (v is decimal) p.NpgsqlDbType = NpgsqlDbType.Numeric;
            else if (v is double) p.NpgsqlDbType = NpgsqlDbType.Double;
            else if (v is float) p.NpgsqlDbType = NpgsqlDbType.Real;
            else if (v is bool) p.NpgsqlDbType = NpgsqlDbType.Boolean;
            else if (v is DateTime) p.NpgsqlDbType = NpgsqlDbType.Timestamp;
            else if (v is TimeSpan) p.NpgsqlDbType = NpgsqlDbType.Time;
            else if (v is byte[]) p.NpgsqlDbType = NpgsqlDbType.Bytea;
            else if (v is Guid) p.NpgsqlDbType = NpgsqlDbType.Uuid;
            p.Value = v ?? DBNull.Value;
            return p;
        }

        static object ReadParamValue(BinaryReader r)
        {
            byte t = r.ReadByte();
            int len;
            switch (t)
            {
                case 0x26: // INTN
                    r.ReadByte();
                    len = r.ReadByte();
                    if (len == 0) return null;
                    if (len == 1) return r.ReadByte();
                    if (len == 2) return r.ReadInt16();
                    if (len == 4) return r.ReadInt32();
                    return r.ReadInt64();
                case 0x68: // BITN
                    r.ReadByte();
                    len = r.ReadByte();
                    return len == 0 ? null : (object)(r.ReadByte() != 0);
                case 0x6D: // FLTN
                    r.ReadByte();
                    len = r.ReadByte();
                    if (len == 0) return null;
                    return len == 4 ? (object)r.ReadSingle() : r.ReadDouble();
                case 0x6A:
                case 0x6C: // DECIMALN / NUMERICN
                    {
                        r.ReadByte(); r.ReadByte();
                        byte scale = r.ReadByte();
                        len = r.ReadByte();
                        if (len == 0) return null;
                        bool positive = r.ReadByte() == 1;
                        var mag = new BigInteger(Concat(r.ReadBytes(len - 1), new byte[] { 0 }));
                        decimal d = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                        return positive ? d : -d;
                    }
                case 0x6E: // MONEYN
                    r.ReadByte();
                    len = r.ReadByte();
                    if (len == 0) return null;
                    if (len == 4) return r.ReadInt32() / 10000m;
                    {
                        long hi = r.ReadInt32();
                        long lo = r.ReadUInt32();
                        return ((hi << 32) | lo) / 10000m;
                    }
                case 0x6F: // DATETIMEN
                    r.ReadByte();
                    len = r.ReadByte();
                    if (len == 0) return null;
                    if (len == 4)
                        return Day1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                    {
                        int days = r.ReadInt32();
                        uint ticks = r.ReadUInt32();
                        return Day1900.AddDays(days).AddTicks((long)Math.Round(ticks * (10000000.0 / 300)));
                    }
                case 0x28: // DATEN
                    len = r.ReadByte();
                    return len == 0 ? null : (object)Day1.AddDays(Int24(r));
                case 0x29: // TIMEN
                    {
                        byte scale = r.ReadByte();
                        len = r.ReadByte();
                        if (len == 0) return null;
                        return new TimeSpan(TimeTicks(r, len, scale));
                    }
                case 0x2A: // DATETIME2N
                    {
                        byte scale = r.ReadByte();
                        len = r.ReadByte();
                        if (len == 0) return null;
                        long ticks = TimeTicks(r, len - 3, scale);
                        return Day1.AddDays(Int24(r)).AddTicks(ticks);
                    }
                case 0x24: // GUID
                    r.ReadByte();
                    len = r.ReadByte();
                    return len == 0 ? null : (object)new Guid(r.ReadBytes(16));
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR NCHAR VARCHAR CHAR
                case 0xA5: case 0xAD: // VARBINARY BINARY
                    {
                        ushort max = r.ReadUInt16();
                        bool text = t != 0xA5 && t != 0xAD;
                        if (text) r.ReadBytes(5);
                        byte[] data = max == 0xFFFF ? ReadPlp(r) : ReadUShortLen(r);
                        if (data == null) return null;
                        if (!text) return data;
                        return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.GetEncoding(1252).GetString(data);
                    }
                case 0x63: case 0x23: case 0x22: // NTEXT TEXT IMAGE
                    {
                        r.ReadInt32();
                        if (t != 0x22) r.ReadBytes(5);
                        int n = r.ReadInt32();
                        if (n == -1) return null;
                        byte[] data = r.ReadBytes(n);
                        if (t == 0x22) return data;
                        return t == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.GetEncoding(1252).GetString(data);
                    }
                default:
                    throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
            }
        }

        static byte[] ReadUShortLen(BinaryReader r)
        {
            ushort n = r.ReadUInt16();
            return n == 0xFFFF ? null : r.ReadBytes(n);
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == 0xFFFFFFFFFFFFFFFF) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = r.ReadInt32();
                if (chunk == 0) break;
                ms.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return ms.ToArray();
        }

        static int Int24(BinaryReader r)
        {
            byte[] b = r.ReadBytes(3);
            return b[0] | (b[1] << 8) | (b[2] << 16);
        }

        static long TimeTicks(BinaryReader r, int len, int scale)
        {
            byte[] b = r.ReadBytes(len);
            long v = 0;
            for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[i];
            for (int s = scale; s < 7; s++) v *= 10;
            return v;
        }

        static byte[] Concat(byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }

        // ---- running statements ----

        void Execute(string tsql, List<NpgsqlParameter> pars, bool rpc)
        {
            byte inner = rpc ? (byte)0xFF : (byte)0xFD;
            bool failed = false;
            string sql = tsql;
            try
            {
                if (pg == null || pg.FullState != ConnectionState.Open)
                {
                    if (pg != null) pg.Dispose();
                    pg = OpenPg();
                }
                sql = Dialect.Translate(tsql);
                var names = Dialect.SelectNames(tsql);
                int result = 0;
                using (var cmd = new NpgsqlCommand(sql, pg))
                {
                    foreach (var p in pars) cmd.Parameters.Add(p);
                    using (var reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                            {
                                int rows = ResultSet(reader, result < names.Count ? names[result] : null);
                                result++;
                                Done(inner, DoneMore | DoneCount, 0xC1, rows);
                            }
                        } while (reader.NextResult());
                    }
                    foreach (var st in cmd.Statements)
                    {
                        ushort cur = st.StatementType == Npgsql.StatementType.Insert ? (ushort)0xC3
                            : st.StatementType == Npgsql.StatementType.Delete ? (ushort)0xC4
                            : st.StatementType == Npgsql.StatementType.Update ? (ushort)0xC5 : (ushort)0;
                        if (cur != 0)
                            Done(inner, DoneMore | DoneCount, cur, (long)st.Rows);
                    }
                }
            }
            catch (PostgresException ex)
            {
                failed = true;
                // Every PostgreSQL failure is reported as error 50000 with the SQLSTATE in the
                // text. Code that tests SqlException.Number for SQL Server's own numbers, such as
                // 2627 for a duplicate key, sees 50000 instead.
                Error(50000, ex.MessageText + " (" + ex.SqlState + ")");
            }
            catch (Exception ex)
            {
                failed = true;
                Error(50000, ex.Message);
            }
            if (failed)
                Console.Error.WriteLine("failed [" + database + "]: " + sql);
            if (rpc)
            {
                w.Write((byte)0x79); w.Write(failed ? -6 : 0);
                Done(0xFE, failed ? DoneError : (byte)0, 0xE0, 0);
            }
            else
                Done(0xFD, failed ? DoneError : (byte)0, 0, 0);
        }

        enum Kind { Int, Bit, Float, Decimal, Date, DateTime, Time, Binary, Text }

        // Writes COLMETADATA and the rows of the current result; returns the row count. A column is
        // named as its SELECT wrote it (by position, else any item of the same name), a star's
        // columns as the schema script created them, and others as PostgreSQL names them.
        int ResultSet(NpgsqlDataReader reader, List<string> written)
        {
            int n = reader.FieldCount;
            var kinds = new Kind[n];
            var sizes = new int[n];
            var rows = new List<object[]>();
            for (int i = 0; i < n; i++)
            {
                Type ft = reader.GetFieldType(i);
                string tn = reader.GetDataTypeName(i);
                if (ft == typeof(int) || ft == typeof(short) || ft == typeof(long) || ft == typeof(byte))
                {
                    kinds[i] = Kind.Int;
                    sizes[i] = ft == typeof(long) ? 8 : ft == typeof(short) ? 2 : ft == typeof(byte) ? 1 : 4;
                }
                else if (ft == typeof(bool)) kinds[i] = Kind.Bit;
                else if (ft == typeof(double) || ft == typeof(float)) { kinds[i] = Kind.Float; sizes[i] = ft == typeof(float) ? 4 : 8; }
                else if (ft == typeof(decimal)) kinds[i] = Kind.Decimal;
                else if (ft == typeof(DateTime)) kinds[i] = tn.StartsWith("date", StringComparison.Ordinal) ? Kind.Date : Kind.DateTime;
                else if (ft == typeof(TimeSpan)) kinds[i] = Kind.Time;
                else if (ft == typeof(byte[])) kinds[i] = Kind.Binary;
                else kinds[i] = Kind.Text;
            }
            while (reader.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    if (v != null && kinds[i] == Kind.Text && !(v is string))
                        v = Convert.ToString(v, CultureInfo.InvariantCulture);
                    if (v != null && kinds[i] == Kind.Decimal)
                        sizes[i] = Math.Max(sizes[i], (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF);
                    if (v != null && kinds[i] == Kind.Text && ((string)v).Length > 4000) sizes[i] = -1;
                    if (v != null && kinds[i] == Kind.Binary && ((byte[])v).Length > 8000) sizes[i] = -1;
                    row[i] = v;
                }
                rows.Add(row);
            }

            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                w.Write(0u);          // user type
                // Every column is described as nullable, and types follow the PostgreSQL result
                // rather than the declared column: any decimal goes out as decimal(38, s), any
                // timestamp as datetime2(7), and any text as nvarchar(4000) or nvarchar(max). SQL
                // Server reports the declared type, so type names and schema tables differ from
                // it.
                w.Write((ushort)0x0009); // nullable, updatable unknown
                switch (kinds[i])
                {
                    case Kind.Int: w.Write((byte)0x26); w.Write((byte)sizes[i]); break;
                    case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write((byte)sizes[i]); break;
                    case Kind.Decimal: w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)sizes[i]); break;
                    case Kind.Date: w.Write((byte)0x28); break;
                    case Kind.DateTime: w.Write((byte)0x2A); w.Write((byte)7); break;
                    case Kind.Time: w.Write((byte)0x29); w.Write((byte)7); break;
                    case Kind.Binary: w.Write((byte)0xA5); w.Write(sizes[i] < 0 ? (ushort)0xFFFF : (ushort)8000); break;
                    default: w.Write((byte)0xE7); w.Write(sizes[i] < 0 ? (ushort)0xFFFF : (ushort)8000); w.Write(Collation); break;
                }
                string name = reader.GetName(i), shown = null;
                if (written != null)
                    shown = written.Count == n && string.Equals(written[i], name, StringComparison.OrdinalIgnoreCase) ? written[i]
                        : written.Find(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
                if (shown == null && (written == null || written.Contains("*")))
                    created.TryGetValue(name, out shown);
                BVarChar(shown ?? name);
            }
            foreach (var row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                    WriteValue(kinds[i], sizes[i], row[i]);
            }
            return rows.Count;
        }

        void WriteValue(Kind k, int size, object v)
        {
            switch (k)
            {
                case Kind.Int:
                    if (v == null) { w.Write((byte)0); return; }
                    w.Write((byte)size);
                    if (size == 8) w.Write(Convert.ToInt64(v));
                    else if (size == 2) w.Write(Convert.ToInt16(v));
                    else if (size == 1) w.Write(Convert.ToByte(v));
                    else w.Write(Convert.ToInt32(v));
                    return;
                case Kind.Bit:
                    if (v == null) { w.Write((byte)0); return; }
                    w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0));
                    return;
                case Kind.Float:
                    if (v == null) { w.Write((byte)0); return; }
                    w.Write((byte)size);
                    if (size == 4) w.Write(Convert.ToSingle(v)); else w.Write(Convert.ToDouble(v));
                    return;
                case Kind.Decimal:
                    {
                        if (v == null) { w.Write((byte)0); return; }
                        decimal d = (decimal)v;
                        int[] bits = decimal.GetBits(d);
                        int scale = (bits[3] >> 16) & 0xFF;
                        var mag = ((new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | new BigInteger((uint)bits[0]))
                            * BigInteger.Pow(10, size - scale);
                        byte[] b = mag.ToByteArray();
                        w.Write((byte)17);
                        w.Write((byte)(bits[3] < 0 ? 0 : 1));
                        var fixedBytes = new byte[16];
                        Buffer.BlockCopy(b, 0, fixedBytes, 0, Math.Min(16, b.Length));
                        w.Write(fixedBytes);
                        return;
                    }
                case Kind.Date:
                    if (v == null) { w.Write((byte)0); return; }
                    w.Write((byte)3); Write24((int)(((DateTime)v).Date - Day1).TotalDays);
                    return;
                case Kind.DateTime:
                    {
                        if (v == null) { w.Write((byte)0); return; }
                        DateTime dt = (DateTime)v;
                        w.Write((byte)8);
                        long t = dt.TimeOfDay.Ticks;
                        for (int i = 0; i < 5; i++) { w.Write((byte)t); t >>= 8; }
                        Write24((int)(dt.Date - Day1).TotalDays);
                        return;
                    }
                case Kind.Time:
                    {
                        if (v == null) { w.Write((byte)0); return; }
                        long t = ((TimeSpan)v).Ticks;
                        w.Write((byte)5);
                        for (int i = 0; i < 5; i++) { w.Write((byte)t); t >>= 8; }
                        return;
                    }
                case Kind.Binary:
                    {
                        byte[] b = (byte[])v;
                        if (size < 0) Plp(b);
                        else if (b == null) w.Write((ushort)0xFFFF);
                        else { w.Write((ushort)b.Length); w.Write(b); }
                        return;
                    }
                default:
                    {
                        byte[] b = v == null ? null : Encoding.Unicode.GetBytes((string)v);
                        if (size < 0) Plp(b);
                        else if (b == null) w.Write((ushort)0xFFFF);
                        else { w.Write((ushort)b.Length); w.Write(b); }
                        return;
                    }
            }
        }

        void Plp(byte[] b)
        {
            if (b == null) { w.Write(0xFFFFFFFFFFFFFFFFUL); return; }
            w.Write((ulong)b.Length);
            if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
            w.Write(0);
        }

        void Write24(int v)
        {
            w.Write((byte)v); w.Write((byte)(v >> 8)); w.Write((byte)(v >> 16));
        }

        // ---- tokens ----

        void BVarChar(string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        void EnvChange(byte type, string now, string old)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + now.Length * 2 + 1 + old.Length * 2));
            w.Write(type);
            BVarChar(now);
            BVarChar(old);
        }

        void Done(byte token, byte status, ushort curCmd, long rows)
        {
            w.Write(token);
            w.Write((ushort)status);
            w.Write(curCmd);
            w.Write(rows);
        }

        void Error(int number, string message, byte severity = 16)
        {
            string server = "SqlServerStandIn";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(number);
            w.Write((byte)1);
            w.Write(severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            BVarChar("");
            // State and line number are always 1 here, whatever statement failed, unlike SQL
            // Server, which reports the line of the failing statement.
            w.Write(1);
        }
    }
}
