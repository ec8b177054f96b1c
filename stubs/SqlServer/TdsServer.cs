// Stand-in for Microsoft SQL Server: the network side. A TDS 7.4 server on 127.0.0.1 that the app's own
// System.Data.SqlClient connects to without TLS (PRELOGIN answers "encryption not supported"): LOGIN7 (any
// user and password; its Initial Catalog is the connection's catalog), SQL batches and RPC sp_executesql,
// answered with COLMETADATA/ROW/DONE tokens, failures with ERROR tokens. Written from the MS-TDS document.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>The SQL Server stand-in: serves both catalogs of a data folder on 127.0.0.1.</summary>
    public sealed class TdsServer : IDisposable
    {
        readonly SqlEngine engine;
        readonly int requestedPort;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        volatile bool stopping;

        /// <param name="dataDir">Folder of INTGRADO.db and LORDATRO.db (created from the schema files if missing).</param>
        /// <param name="port">TCP port; 0 picks a free one (see <see cref="Port"/> after <see cref="Start"/>).</param>
        public TdsServer(string dataDir, int port = 0)
        {
            engine = new SqlEngine(dataDir);
            requestedPort = port;
        }

        public int Port { get; private set; }
        public string DataDirectory => engine.DataDirectory;

        /// <summary>Creates the catalogs if needed and starts listening; returns at once.</summary>
        public void Start()
        {
            engine.EnsureCreated();
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        /// <summary>Runs T-SQL on a catalog as the server's administrator would (the same rewriting as for the app).</summary>
        public QueryResult Exec(string catalog, string sql) => engine.Exec(catalog, sql);

        /// <summary>Drops both catalogs and recreates them, empty, from the schema files.</summary>
        public void Reset() => engine.Reset();

        public void Dispose()
        {
            stopping = true;
            listener?.Stop();
            lock (clients) { foreach (var c in clients) c.Dispose(); clients.Clear(); }
        }

        void AcceptLoop()
        {
            while (!stopping)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (Exception) { if (stopping) return; continue; }
                c.NoDelay = true;
                lock (clients) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true, Name = "tds-client" }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            try { new TdsConnection(c.GetStream(), engine).Run(); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine("SQL Server stand-in: " + e); }
            finally { lock (clients) clients.Remove(c); c.Dispose(); }
        }
    }

    /// <summary>One client connection: reads TDS messages, answers them.</summary>
    sealed class TdsConnection
    {
        const byte Tabular = 0x04;
        readonly Stream net;
        readonly SqlEngine engine;
        int packetSize = 4096;
        byte packetId;
        SqlSession session;

        public TdsConnection(Stream net, SqlEngine engine) { this.net = net; this.engine = engine; }

        public void Run()
        {
            while (true)
            {
                var msg = ReadMessage(out byte type, out byte status);
                if (msg == null) return;
                var w = new TokenWriter();
                switch (type)
                {
                    case 0x12: Send(Prelogin()); continue;
                    case 0x10:
                        bool ok = Login(msg, w);
                        Send(w.ToArray());
                        if (!ok) return;
                        continue;
                    case 0x01:
                    case 0x03:
                        if (session == null) return;
                        // Only the last identity value is cleared before the reset is
                        // acknowledged; a real server's connection reset also drops temporary
                        // tables, restores SET options and returns to the login's database.
                        if ((status & 0x18) != 0) { session.ScopeIdentity = null; w.EnvChange(18, "", ""); } // pooled connection reset
                        if (type == 0x01) Batch(msg, w); else Rpc(msg, w);
                        break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); break; // attention: the answer was already sent whole
                    default:
                        // Bulk load, transaction manager and other message types get error 50000
                        // here and nothing is carried out, where a real server would act on them.
                        w.Error(50000, $"TDS message type 0x{type:X2} is not supported by the SQL Server stand-in.");
                        w.Done(0xFD, 0x02, 0, 0);
                        break;
                }
                Send(w.ToArray());
            }
        }

        // ---- transport ----

        byte[] ReadMessage(out byte type, out byte status)
        {
            type = status = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadFull(header, first)) return null;
                if (first) { type = header[0]; status = header[1]; first = false; }
                int len = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
                var data = new byte[Math.Max(0, len - 8)];
                if (!ReadFull(data, false)) return null;
                body.Write(data);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        bool ReadFull(byte[] buf, bool eofOk)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = net.Read(buf, got, buf.Length - got);
                if (n <= 0) { if (got == 0 && eofOk) return false; throw new EndOfStreamException(); }
                got += n;
            }
            return true;
        }

        void Send(byte[] payload)
        {
            int max = packetSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                var p = new byte[n + 8];
                p[0] = Tabular;
                p[1] = (byte)(off + n >= payload.Length ? 0x01 : 0x00);
                BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)(n + 8));
                // Only the packet number is set after the length: bytes 4–5 (SPID) and 7 stay
                // zero, where a real server puts its session id in bytes 4–5.
                p[6] = ++packetId;
                Buffer.BlockCopy(payload, off, p, 8, n);
                net.Write(p, 0, p.Length);
                off += n;
            } while (off < payload.Length);
            net.Flush();
        }

        // ---- login ----

        static byte[] Prelogin()
        {
            // VERSION 15.0.2000, ENCRYPTION = NOT_SUP, INSTOPT = 0 (instance matches), MARS = off.
            var opts = new (byte Token, byte[] Data)[]
            {
                (0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (0x01, new byte[] { 0x02 }), (0x02, new byte[] { 0 }), (0x04, new byte[] { 0 })
            };
            var ms = new MemoryStream();
            int offset = opts.Length * 5 + 1;
            foreach (var o in opts)
            {
                ms.WriteByte(o.Token);
                ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
                ms.WriteByte(0); ms.WriteByte((byte)o.Data.Length);
                offset += o.Data.Length;
            }
            ms.WriteByte(0xFF);
            foreach (var o in opts) ms.Write(o.Data);
            return ms.ToArray();
        }

        bool Login(byte[] m, TokenWriter w)
        {
            int requested = BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(8));
            int ib = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(68)), cch = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(70));
            // A login that names no database lands in INTGRADO, while a real server opens the
            // login's default database; the TDS version the client asks for is not checked either.
            string db = cch == 0 ? "INTGRADO" : Encoding.Unicode.GetString(m, ib, cch * 2);
            var catalog = SqlEngine.CanonicalCatalog(db);
            if (catalog == null)
            {
                w.Error(4060, $"Cannot open database \"{db}\" requested by the login. The login failed.", 11);
                w.Done(0xFD, 0x02, 0, 0);
                return false;
            }
            session = new SqlSession { Catalog = catalog };
            int size = requested <= 0 ? 4096 : Math.Clamp(requested, 512, 32767);
            w.EnvChange(1, catalog, "master");
            w.U8(0xE3); w.U16(8); w.U8(7); w.U8(5); w.Raw(TokenWriter.Collation); w.U8(0); // collation
            w.EnvChange(2, "us_english", "");
            w.EnvChange(4, size.ToString(), "4096");
            const string prog = "Microsoft SQL Server";
            w.U8(0xAD); w.U16(1 + 4 + 1 + prog.Length * 2 + 4);
            w.U8(1); w.Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // SQL_TSQL, TDS 7.4
            w.BVarChar(prog); w.Raw(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Done(0xFD, 0, 0, 0);
            packetSize = size; // the answer goes in packets of the old size (Send runs after); later ones in the new
            return true;
        }

        // ---- requests ----

        static int AfterAllHeaders(byte[] m) =>
            m.Length >= 4 && BinaryPrimitives.ReadInt32LittleEndian(m) is int total && total >= 4 && total <= m.Length ? total : 0;

        void Batch(byte[] m, TokenWriter w)
        {
            int pos = AfterAllHeaders(m);
            WriteResults(w, engine.ExecuteBatch(session, Encoding.Unicode.GetString(m, pos, m.Length - pos), null), false);
        }

        void Rpc(byte[] m, TokenWriter w)
        {
            List<StatementResult> results;
            try
            {
                var r = new TdsReader(m, AfterAllHeaders(m));
                int nameLen = r.U16();
                // Of the procedure ids, only 10 maps to sp_executesql; any other id, such as 13
                // for sp_prepexec, gives an empty name and so error 2812, where a real server runs
                // it.
                string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Str(nameLen);
                r.U16(); // option flags
                var values = new List<(string Name, object Value)>();
                while (!r.End && r.Peek != 0xFF && r.Peek != 0xFE) // (0xFF/0xFE: a further RPC in the batch; not sent by the app)
                {
                    string name = r.Str(r.U8());
                    r.U8(); // status flags
                    var ti = r.TypeInfo();
                    values.Add((name, r.Value(ti)));
                }
                string bare = proc.Replace("[", "").Replace("]", "");
                if (!bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && !bare.EndsWith(".sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new SqlStandInException(2812, $"Could not find stored procedure '{proc}'.");
                var pars = new Dictionary<string, object>();
                // The declaration list in values[1] is skipped, so each parameter keeps the type
                // it was sent with, whereas a real server converts it to the type declared there.
                for (int i = 2; i < values.Count; i++) pars[values[i].Name] = values[i].Value;
                results = engine.ExecuteBatch(session, values.Count > 0 ? values[0].Value as string : "", pars);
            }
            catch (Exception e)
            {
                results = new List<StatementResult> { new StatementResult { ErrorNumber = (e as SqlStandInException)?.Number ?? 8009, ErrorMessage = e.Message } };
            }
            WriteResults(w, results, true);
        }

        static void WriteResults(TokenWriter w, List<StatementResult> results, bool rpc)
        {
            int done = rpc ? 0xFF : 0xFD;
            bool failed = false;
            for (int i = 0; i < results.Count; i++)
            {
                var r = results[i];
                // Writing stops at the first error result; a real server often runs on past a
                // statement error of severity 16 and returns the later results as well.
                if (r.ErrorMessage != null) { w.Error(r.ErrorNumber, r.ErrorMessage); failed = true; break; }
                if (r.Columns != null)
                {
                    w.ColMetadata(r.Columns);
                    foreach (var row in r.Rows) w.Row(r.Columns, row);
                }
                bool more = rpc || i < results.Count - 1;
                w.Done(done, (r.RecordsAffected >= 0 ? 0x10 : 0) | (more ? 0x01 : 0), r.Command, Math.Max(0, r.RecordsAffected));
            }
            if (rpc)
            {
                // The return status is always 0 and no RETURNVALUE tokens are sent, so output
                // parameters get no values back as they would from a real server.
                if (!failed) { w.U8(0x79); w.I32(0); } // RETURNSTATUS
                w.Done(0xFE, failed ? 0x02 : 0, 0, 0);
            }
            else if (failed || results.Count == 0) w.Done(0xFD, failed ? 0x02 : 0, 0, 0);
        }
    }

    /// <summary>Reads the values of an RPC request (MS-TDS TYPE_INFO and TYPE_VARBYTE).</summary>
    sealed class TdsReader
    {
        readonly byte[] b;
        int pos;
        public TdsReader(byte[] b, int pos) { this.b = b; this.pos = pos; }
        public bool End => pos >= b.Length;
        public byte Peek => b[pos];
        public byte U8() => b[pos++];
        public int U16() { int v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(pos)); pos += 2; return v; }
        public int I32() { int v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(pos)); pos += 4; return v; }
        public byte[] Bytes(int n) { var r = b.AsSpan(pos, n).ToArray(); pos += n; return r; }
        public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        public sealed class Info { public byte Type; public int Fixed = -1, LenSize; public byte Scale; }

        public Info TypeInfo()
        {
            var t = new Info { Type = U8() };
            switch (t.Type)
            {
                case 0x1F: t.Fixed = 0; break;                                   // NULL
                case 0x30: case 0x32: t.Fixed = 1; break;                        // tinyint, bit
                case 0x34: t.Fixed = 2; break;                                   // smallint
                case 0x38: case 0x3A: case 0x3B: case 0x7A: t.Fixed = 4; break;  // int, smalldatetime, real, smallmoney
                case 0x3C: case 0x3D: case 0x3E: case 0x7F: t.Fixed = 8; break;  // money, datetime, float, bigint
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: U8(); t.LenSize = 1; break; // guid, intn, bitn, fltn, moneyn, datetimn
                case 0x6A: case 0x6C: U8(); U8(); t.Scale = U8(); t.LenSize = 1; break; // decimal, numeric
                case 0xA5: case 0xAD: t.LenSize = U16() == 0xFFFF ? 8 : 2; break;        // varbinary, binary
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.LenSize = U16() == 0xFFFF ? 8 : 2; Bytes(5); break; // (n)varchar, (n)char
                case 0x22: I32(); t.LenSize = 4; break;                          // image
                case 0x23: case 0x63: I32(); Bytes(5); t.LenSize = 4; break;     // text, ntext
                default: throw new SqlStandInException(8009, $"Parameter type 0x{t.Type:X2} is not supported by the SQL Server stand-in.");
            }
            return t;
        }

        public object Value(Info t)
        {
            byte[] v;
            if (t.Fixed >= 0) v = Bytes(t.Fixed);
            else if (t.LenSize == 1) { int n = U8(); if (n == 0) return null; v = Bytes(n); }
            else if (t.LenSize == 2) { int n = U16(); if (n == 0xFFFF) return null; v = Bytes(n); }
            else if (t.LenSize == 4) { int n = I32(); if (n == -1) return null; v = Bytes(n); }
            else
            {
                ulong total = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(pos)); pos += 8;
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
                v = ms.ToArray();
            }
            switch (t.Type)
            {
                case 0x1F: return null;
                case 0x32: case 0x68: return v[0] != 0;
                case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                    return v.Length switch { 1 => (long)v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
                case 0x3B: case 0x3E: case 0x6D: return v.Length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
                case 0x3C: case 0x7A: case 0x6E:
                    return (v.Length == 4 ? BitConverter.ToInt32(v) : ((long)BitConverter.ToInt32(v) << 32) | BitConverter.ToUInt32(v, 4)) / 10000m;
                case 0x3A: case 0x3D: case 0x6F:
                    return v.Length == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                case 0x6A: case 0x6C:
                    decimal m = (decimal)new BigInteger(v.AsSpan(1), isUnsigned: true);
                    for (int i = 0; i < t.Scale; i++) m /= 10;
                    return v[0] == 0 ? -m : m;
                case 0x24: return new Guid(v);
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(v);
                case 0xA7: case 0xAF: case 0x23: return Encoding.Latin1.GetString(v);
                default: return v;
            }
        }
    }

    /// <summary>Builds a TDS token stream (little-endian, UCS-2 text).</summary>
    sealed class TokenWriter
    {
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        readonly MemoryStream ms = new MemoryStream();
        public byte[] ToArray() => ms.ToArray();
        public void U8(int v) => ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); ms.Write(s); }
        public void I64(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); ms.Write(s); }
        public void Raw(byte[] b) => ms.Write(b);
        public void BVarChar(string s) { U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            U8(0xE3); U16(3 + 2 * (newValue.Length + oldValue.Length)); U8(type);
            BVarChar(newValue); BVarChar(oldValue);
        }

        public void Done(int token, int status, int command, long rows) { U8(token); U16(status); U16(command); I64(rows); }

        public void Error(int number, string message, int severity = 16)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            const string server = "LordaTroSqlStandIn";
            // Severity defaults to 16, the state is always 1 and the line number (the last I32) is
            // always 1; a real server reports the state and the line of the failing statement.
            U8(0xAA); U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            I32(number); U8(1); U8(severity);
            U16(message.Length); Raw(Encoding.Unicode.GetBytes(message));
            BVarChar(server); BVarChar(""); I32(1);
        }

        public void ColMetadata(List<SqlColumn> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (var c in cols)
            {
                // Every column is reported nullable with user type 0, whatever the column's own
                // NOT NULL; a real server reports each column's nullability.
                I32(0); U16(0x0001); // user type; flags: nullable
                switch (c.Kind)
                {
                    case SqlKind.Int: U8(0x26); U8(4); break;
                    case SqlKind.BigInt: U8(0x26); U8(8); break;
                    case SqlKind.Bit: U8(0x68); U8(1); break;
                    case SqlKind.Decimal: U8(0x6A); U8(DecimalSize(c.Precision)); U8(c.Precision); U8(c.Scale); break;
                    case SqlKind.Float: U8(0x6D); U8(8); break;
                    case SqlKind.Real: U8(0x6D); U8(4); break;
                    case SqlKind.DateTime: U8(0x6F); U8(8); break;
                    // Non-max text columns are always declared as 8000 bytes (4000 characters),
                    // not with the column's own length as a real server sends.
                    case SqlKind.NVarChar: U8(0xE7); U16(c.Max ? 0xFFFF : 8000); Raw(Collation); break;
                    default: U8(0xA5); U16(0xFFFF); break;
                }
                BVarChar(c.Name);
            }
        }

        static int DecimalSize(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;

        public void Row(List<SqlColumn> cols, object[] row)
        {
            U8(0xD1);
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i]; object v = row[i];
                if (v == null)
                {
                    if (c.Max || c.Kind == SqlKind.VarBinary) I64(-1);
                    else if (c.Kind == SqlKind.NVarChar) U16(0xFFFF);
                    else U8(0);
                    continue;
                }
                switch (c.Kind)
                {
                    case SqlKind.Int: U8(4); I32((int)v); break;
                    case SqlKind.BigInt: U8(8); I64((long)v); break;
                    case SqlKind.Bit: U8(1); U8((bool)v ? 1 : 0); break;
                    case SqlKind.Decimal:
                        {
                            int size = DecimalSize(c.Precision);
                            decimal m = (decimal)v;
                            for (int k = 0; k < c.Scale; k++) m *= 10;
                            var mag = new BigInteger(Math.Abs(decimal.Truncate(m))).ToByteArray(isUnsigned: true);
                            U8(size); U8(m < 0 ? 0 : 1);
                            var buf = new byte[size - 1];
                            Array.Copy(mag, buf, Math.Min(mag.Length, buf.Length));
                            Raw(buf);
                            break;
                        }
                    case SqlKind.Float: U8(8); I64(BitConverter.DoubleToInt64Bits((double)v)); break;
                    case SqlKind.Real: U8(4); I32(BitConverter.SingleToInt32Bits((float)v)); break;
                    case SqlKind.DateTime:
                        {
                            var d = (DateTime)v;
                            int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                            long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                            if (ticks >= 300L * 86400) { days++; ticks = 0; }
                            U8(8); I32(days); I32((int)(uint)ticks);
                            break;
                        }
                    case SqlKind.NVarChar:
                        {
                            var bytes = Encoding.Unicode.GetBytes((string)v);
                            if (c.Max) Plp(bytes); else { U16(bytes.Length); Raw(bytes); }
                            break;
                        }
                    default: Plp((byte[])v); break;
                }
            }
        }

        void Plp(byte[] bytes)
        {
            I64(bytes.Length);
            if (bytes.Length > 0) { I32(bytes.Length); Raw(bytes); }
            I32(0);
        }
    }
}
