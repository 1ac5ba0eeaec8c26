// Stands in for Microsoft SQL Server in development and tests: a TDS 7.4 server on 127.0.0.1
// that runs the SQL it is sent on a temporary SQLite database.
// Usage: mono SqlServer.exe <port> <schema.sql> [<more.sql> ...]
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace SqlServerStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe <port> <schema.sql> [<more.sql> ...]");
                return 2;
            }
            foreach (var f in Directory.GetFiles(Path.GetTempPath(), "sqlserver-stub-*"))
            {
                var owner = Regex.Match(Path.GetFileName(f), @"^sqlserver-stub-(\d+)-");
                if (owner.Success && !Directory.Exists("/proc/" + owner.Groups[1].Value))
                    try { File.Delete(f); } catch { }
            }
            // Data lives in a temporary SQLite file deleted on exit or on SIGTERM, SIGINT or
            // SIGHUP, so unlike SQL Server nothing outlasts a restart.
            Db.File = Path.Combine(Path.GetTempPath(), "sqlserver-stub-" + Process.GetCurrentProcess().Id + "-" + Guid.NewGuid().ToString("N") + ".db");
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Db.Delete();
            new Thread(() =>
            {
                UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGHUP) });
                Db.Delete();
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
            TcpListener listener;
            try
            {
                using (var c = Db.Open())
                {
                    Db.Exec(c, "PRAGMA journal_mode=WAL");
                    foreach (var file in args.Skip(1))
                        foreach (var batch in Regex.Split(File.ReadAllText(file), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        {
                            string err = Db.Load(c, batch);
                            if (err != null) throw new Exception(file + ": " + err);
                        }
                }
                // Bound to loopback only, where SQL Server can accept remote connections.
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Db.Delete();
                return 1;
            }
            Console.WriteLine("listening 127.0.0.1:" + port);
            Console.Out.Flush();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
