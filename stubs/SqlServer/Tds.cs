/*
 * Serves a SQL Server client over TDS, one Session per TCP connection. Read joins packets until
 * the end-of-message bit is set. Handle answers prelogin, login, SQL batches, RPC calls,
 * transaction requests and attention. Send splits each reply into packets of at most 4088 payload
 * bytes. Reply builds the little-endian token stream and Rd parses RPC parameters, while
 * statements run on a SQLite connection that the session opens and disposes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    // A reply message being built: TDS tokens, little-endian.
    class Reply
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        long lastDone = -1;
        public string LastError;

        public Reply() { w = new BinaryWriter(ms); }
        public byte[] ToArray() { w.Flush(); return ms.ToArray(); }
        public void U8(int v) => w.Write((byte)v);
        public void U16(int v) => w.Write((ushort)v);
        public void I32(int v) => w.Write(v);
        public void Bytes(params byte[] b) => w.Write(b);
        public void BVar(string s) { U8(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        public void USVar(string s) { U16(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        public void Token(int tok, Reply body)
        {
            var b = body.ToArray();
            U8(tok); U16(b.Length); w.Write(b);
        }

        public void Env(int type, byte[] newValue, byte[] oldValue)
        {
            var b = new Reply();
            b.U8(type); b.Bytes(newValue); b.Bytes(oldValue);
            Token(0xE3, b);
        }

        public static byte[] BVarBytes(string s) { var r = new Reply(); r.BVar(s); return r.ToArray(); }

        public void Done(int tok, int status, int cur, long count)
        {
            w.Flush();
            lastDone = ms.Length;
            U8(tok); U16(status); U16(cur); w.Write(count);
        }

        // Ends a batch: the last statement's DONE loses MORE, or a final DONE is added.
        public void Finish(bool ok)
        {
            w.Flush();
            if (ok && lastDone >= 0 && lastDone == ms.Length - 13) ms.GetBuffer()[lastDone + 1] &= 0xFE;
            else Done(0xFD, ok ? 0 : 2, 0, 0);
        }

        public void Error(int number, int cls, string msg, int state = 1)
        {
            LastError = msg;
            var b = new Reply();
            b.I32(number); b.U8(state); b.U8(cls); b.USVar(msg); b.BVar("SqlServerStub"); b.BVar(""); b.I32(1);
            Token(0xAA, b);
        }

        public void ColMeta(string[] names, Wire[] ws)
        {
            U8(0x81); U16(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                I32(0); U16(9);
                switch (ws[i])
                {
                    case Wire.I4: Bytes(0x26, 4); break;
                    case Wire.I8: Bytes(0x26, 8); break;
                    case Wire.F8: Bytes(0x6D, 8); break;
                    case Wire.Dt: Bytes(0x6F, 8); break;
                    case Wire.Bit: Bytes(0x68, 1); break;
                    default: U8(0xE7); U16(8000); Bytes(Collation); break;
                }
                BVar(names[i]);
            }
        }

        public void Row(Wire[] ws, object[] vs)
        {
            U8(0xD1);
            for (int i = 0; i < ws.Length; i++)
            {
                object v = vs[i];
                if (v == null) { if (ws[i] == Wire.Str) U16(0xFFFF); else U8(0); continue; }
                switch (ws[i])
                {
                    case Wire.I4: U8(4); w.Write((int)v); break;
                    case Wire.I8: U8(8); w.Write((long)v); break;
                    case Wire.F8: U8(8); w.Write((double)v); break;
                    case Wire.Bit: U8(1); U8((bool)v ? 1 : 0); break;
                    case Wire.Dt:
                        var d = (DateTime)v;
                        U8(8);
                        I32((d.Date - new DateTime(1900, 1, 1)).Days);
                        w.Write((uint)Math.Min(25919999, Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
                        break;
                    default:
                        var s = (string)v;
                        // Strings longer than 4000 characters are cut off here, whereas SQL Server
                        // sends a long value in full.
                        var b = Encoding.Unicode.GetBytes(s.Length > 4000 ? s.Substring(0, 4000) : s);
                        U16(b.Length); w.Write(b);
                        break;
                }
            }
        }
    }

    // Reads a request payload.
    class Rd
    {
        readonly byte[] b;
        public int P;
        public Rd(byte[] buf, int pos) { b = buf; P = pos; }
        public bool More => P < b.Length;
        public int U8() => b[P++];
        public int U16() { P += 2; return BitConverter.ToUInt16(b, P - 2); }
        public int I32() { P += 4; return BitConverter.ToInt32(b, P - 4); }
        public long I64() { P += 8; return BitConverter.ToInt64(b, P - 8); }
        public byte[] Take(int n) { var r = new byte[n]; Array.Copy(b, P, r, 0, n); P += n; return r; }
        public string Str(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

        byte[] Var(int max)
        {
            if (max != 0xFFFF) { int n = U16(); return n == 0xFFFF ? null : Take(n); }
            if (I64() == -1) return null;
            var m = new MemoryStream();
            for (int n; (n = I32()) > 0;) m.Write(Take(n), 0, n);
            return m.ToArray();
        }

        // One parameter value (TYPE_INFO then data) as a value SQLite can bind.
        public object Value()
        {
            int t = U8(), scale = 0;
            switch (t)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    int max = U16(); P += 5;
                    var x = Var(max);
                    if (x == null) return DBNull.Value;
                    return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(x) : Encoding.GetEncoding(28591).GetString(x);
                case 0xA5: case 0xAD:
                    return (object)Var(U16()) ?? DBNull.Value;
                case 0x6A: case 0x6C:
                    P += 2; scale = U8(); break;
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                    P++; break;
                default: throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
            }
            int len = U8();
            if (len == 0) return DBNull.Value;
            var v = Take(len);
            switch (t)
            {
                case 0x26: return len == 1 ? v[0] : len == 2 ? BitConverter.ToInt16(v, 0) : len == 4 ? BitConverter.ToInt32(v, 0) : BitConverter.ToInt64(v, 0);
                case 0x68: return (long)v[0];
                case 0x6D: return len == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                case 0x6F:
                    var d = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3));
                    return d.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                default:
                    var bits = new int[4];
                    for (int i = 1; i < len && i < 13; i++) bits[(i - 1) / 4] |= v[i] << (8 * ((i - 1) % 4));
                    return (double)new decimal(bits[0], bits[1], bits[2], v[0] == 0, (byte)scale);
            }
        }
    }

    // One client connection with its own SQLite connection.
    class Session
    {
        static int nextSpid = 51;
        readonly TcpClient tcp;
        readonly int spid = Interlocked.Increment(ref nextSpid);
        NetworkStream ns;
        SqliteConnection db;
        bool inTx;
        long txId;

        public Session(TcpClient client) { tcp = client; }

        public void Run()
        {
            try
            {
                ns = tcp.GetStream();
                db = Db.Open();
                while (true)
                {
                    var msg = Read(out int type, out bool reset);
                    if (msg == null) break;
                    // A reset only rolls back an open transaction in this stub; SQL Server also
                    // clears the rest of the session state on reset.
                    if (reset && inTx) Rollback();
                    Reply r;
                    try { r = Handle(type, msg); }
                    catch (Exception e)
                    {
                        r = new Reply();
                        // Every failure is reported as error 50000 with severity 16, where SQL
                        // Server would send the number and severity of the specific error.
                        r.Error(50000, 16, e.Message);
                        r.Done(0xFD, 2, 0, 0);
                    }
                    Send(r.ToArray());
                }
            }
            catch (Exception) { }
            finally
            {
                db?.Dispose();
                tcp.Close();
            }
        }

        void Rollback()
        {
            try { Db.Exec(db, "ROLLBACK"); } catch { }
            inTx = false;
        }

        byte[] Read(out int type, out bool reset)
        {
            var m = new MemoryStream();
            var h = new byte[8];
            type = -1;
            reset = false;
            while (true)
            {
                if (!Fill(h)) return null;
                if (type < 0) { type = h[0]; reset = (h[1] & 0x08) != 0; }
                var p = new byte[(h[2] << 8 | h[3]) - 8];
                if (!Fill(p)) return null;
                m.Write(p, 0, p.Length);
                if ((h[1] & 1) != 0) return m.ToArray();
            }
        }

        bool Fill(byte[] b)
        {
            for (int o = 0, n; o < b.Length; o += n)
                if ((n = ns.Read(b, o, b.Length - o)) <= 0) return false;
            return true;
        }

        void Send(byte[] d)
        {
            int id = 1;
            for (int o = 0; o == 0 || o < d.Length; o += 4088)
            {
                int n = Math.Min(4088, d.Length - o);
                var pk = new byte[n + 8];
                pk[0] = 4;
                pk[1] = (byte)(o + n >= d.Length ? 1 : 0);
                pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8);
                pk[4] = (byte)(spid >> 8); pk[5] = (byte)spid; pk[6] = (byte)id++;
                Array.Copy(d, o, pk, 8, n);
                ns.Write(pk, 0, pk.Length);
            }
        }

        Reply Handle(int type, byte[] p)
        {
            var r = new Reply();
            int hl = type == 0x01 || type == 0x03 || type == 0x0E ? BitConverter.ToInt32(p, 0) : 0;
            switch (type)
            {
                case 0x12:
                    r.Bytes(0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 0x0F, 0, 0x07, 0xD0, 0, 0, 0x02);
                    break;
                // Any login is accepted without checking user or password, unlike SQL Server,
                // which refuses bad credentials.
                case 0x10:
                    string dbName = Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, 68), 2 * BitConverter.ToUInt16(p, 70));
                    r.Env(1, Reply.BVarBytes(dbName), Reply.BVarBytes("master"));
                    r.Env(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
                    var ack = new Reply();
                    ack.Bytes(0x01, 0x74, 0x00, 0x00, 0x04); ack.BVar("Microsoft SQL Server"); ack.Bytes(0x0F, 0x00, 0x07, 0xD0);
                    r.Token(0xAD, ack);
                    r.Env(4, Reply.BVarBytes("8000"), Reply.BVarBytes("4096"));
                    r.Done(0xFD, 0, 0, 0);
                    break;
                case 0x01:
                    string sql = Encoding.Unicode.GetString(p, hl, p.Length - hl);
                    r.Finish(Db.Define(sql) || Db.Run(db, Db.Prepare(sql), null, r, 0xFD));
                    break;
                case 0x03:
                    Rpc(new Rd(p, hl), r);
                    break;
                case 0x0E:
                    Transaction(new Rd(p, hl).U16(), r);
                    break;
                case 0x06:
                    r.Done(0xFD, 0x20, 0, 0);
                    break;
                default:
                    throw new NotSupportedException("message type 0x" + type.ToString("X2"));
            }
            return r;
        }

        void Rpc(Rd rd, Reply r)
        {
            int n = rd.U16();
            string name = n == 0xFFFF ? (rd.U16() == 10 ? "sp_executesql" : "#proc") : Db.ProcName(rd.Str(n));
            rd.U16();
            var args = new List<KeyValuePair<string, object>>();
            while (rd.More)
            {
                string pn = rd.Str(rd.U8()).TrimStart('@');
                rd.U8();
                args.Add(new KeyValuePair<string, object>(pn, rd.Value()));
            }
            var ps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<string> stmts;
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
            {
                stmts = Db.Prepare(args[0].Value as string ?? "");
                foreach (var a in args.Skip(2)) ps[a.Key] = a.Value;
            }
            else if (Db.Procs.TryGetValue(name, out var proc))
            {
                stmts = proc.Body;
                foreach (var a in proc.Params) ps[a.Key] = a.Value;
                foreach (var a in args) ps[a.Key] = a.Value;
            }
            else
            {
                r.Error(2812, 16, "Could not find stored procedure '" + name + "'.", 62);
                r.Done(0xFE, 2, 0, 0);
                return;
            }
            bool ok = Db.Run(db, stmts, ps, r, 0xFF);
            if (ok) { r.U8(0x79); r.I32(0); }
            r.Done(0xFE, ok ? 0 : 2, 0xE0, 0);
        }

        void Transaction(int request, Reply r)
        {
            var desc = new byte[9];
            desc[0] = 8;
            // Only begin (5), commit (7) and rollback (8) are handled, and any other request
            // throws; SQL Server also accepts further transaction requests, such as saving a
            // savepoint.
            if (request == 5)
            {
                try { Db.Exec(db, "BEGIN"); }
                catch (Exception e) { r.Error(50000, 16, e.Message); r.Done(0xFD, 2, 0, 0); return; }
                inTx = true;
                BitConverter.GetBytes(++txId).CopyTo(desc, 1);
                r.Env(8, desc, new byte[] { 0 });
            }
            else if (request == 7 || request == 8)
            {
                BitConverter.GetBytes(txId).CopyTo(desc, 1);
                if (request == 8) Rollback();
                else
                {
                    try { Db.Exec(db, "COMMIT"); inTx = false; }
                    catch (Exception e) { r.Error(50000, 16, e.Message); r.Done(0xFD, 2, 0, 0); return; }
                }
                r.Env(request == 7 ? 9 : 10, new byte[] { 0 }, desc);
            }
            else throw new NotSupportedException("transaction request " + request);
            r.Done(0xFD, 0, 0, 0);
        }
    }
}
