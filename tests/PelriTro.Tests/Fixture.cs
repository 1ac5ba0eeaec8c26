/*
 * Starts the database and services processes the tests need, each on a loopback port found free at
 * startup, and writes Servidor.xml and Web.config so the application's code connects to them. It
 * also builds HTTP contexts in-process, so a Manager can be created as a page would create it,
 * carrying cookies from one page to the next. One StandIns is shared by every test class in the
 * "StandIns" collection and is disposed after the last of them, which kills both processes.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;

using System.Net.Sockets;
using System.Web;
using System.Web.SessionState;
using PelriTro.Common;
using Xunit;

namespace PelriTro.Tests
{
    /// <summary>
    /// Starts SQL Server's stand-in (schema and seed) and the services' stand-in on free loopback
    /// ports, points Servidor.xml and the service settings at them, and plays the page's part.
    /// </summary>
    public class StandIns : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly Process m_Sql, m_Services;

        public StandIns()
        {
            int sqlPort = FreePort(), servicesPort = FreePort();
            // Start blocks until the program prints its first line; the arguments pass the port
            // and the schema, seed and service data files.
            m_Sql = Start("SqlServer.exe", sqlPort + " schema.sql Data/seed.sql");
            m_Services = Start("Services.exe", servicesPort + " Data/services.json");

            File.WriteAllText(Path.Combine(Dir, "Servidor.xml"), "<Servidores><Servidor DataSource=\"127.0.0.1," + sqlPort +
                "\" InitialCatalog=\"PelriTro\" UserId=\"sa\" UserPassword=\"sa\" /></Servidores>");
            // Every service host key points at the same services process, and WorkStationID and
            // ID_Store are fixed, so all tests run as the same workstation and store.
            File.WriteAllText(Path.Combine(Dir, "Web.config"), "<configuration><appSettings>" +
                "<add key=\"WorkStationID\" value=\"01-0001\" /><add key=\"ID_Store\" value=\"1\" />" +
                string.Concat(new[] { "CRMHost", "CRMHostV10", "LocalServiceHost", "GoFlashHost", "LicenseHost" }
                    .Select(key => "<add key=\"" + key + "\" value=\"http://127.0.0.1:" + servicesPort + "\" />")) +
                "</appSettings></configuration>");

            // Marks the AppDomain as a hosted ASP.NET application for Mono's System.Web, with the
            // test output directory as its physical root and "/" as its virtual root, so
            // HttpContext can be used outside a web server.
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            AppDomain.CurrentDomain.SetData(".appPath", Dir);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        /// <summary>
        /// Port 0 makes the OS pick an unused loopback port; the listener is stopped right away so
        /// the child process can bind that port.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process Start(string program, string args)
        {
            Process process = Process.Start(new ProcessStartInfo("mono", program + " " + args)
                { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true });
            // A null line means the process closed its output before announcing that it was
            // listening.
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("listening"))
                throw new InvalidOperationException(program + " did not start: " + line);
            return process;
        }

        /// <summary>
        /// A request of the page, carrying the cookies the previous page's response set, with its
        /// session; returns the Manager the page builds on it.
        /// </summary>
        public static Manager Page(HttpContext previous = null)
        {
            // Each call makes a new request with a new, empty in-process session; only cookies
            // carry over from the previous context. Request cookies are copied first and response
            // cookies second, so a cookie the previous page set replaces one of the same name it
            // had received. Setting HttpContext.Current makes this the context later code sees,
            // until the next Page call.
            HttpContext context = new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""),
                new HttpResponse(new StringWriter()));
            if (previous != null)
            {
                foreach (string name in previous.Request.Cookies.AllKeys)
                    context.Request.Cookies.Set(previous.Request.Cookies[name]);
                foreach (string name in previous.Response.Cookies.AllKeys)
                    context.Request.Cookies.Set(previous.Response.Cookies[name]);
            }
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return new Manager(context);
        }

        /// <summary>
        /// The page after a login of the given user.
        /// </summary>
        public static Manager Login(string user)
        {
            Manager login = Page();
            // The cookie written on the first page's context reaches the returned page through
            // Page(previous), as a browser would send it back.
            Cookie.SetCookie(user, login.Context);
            return Page(login.Context);
        }

        public void Dispose()
        {
            m_Sql.Kill();
            m_Services.Kill();
        }
    }

    /// <summary>
    /// The class stays empty; the attribute and interface tell xUnit to create one StandIns for the
    /// whole collection.
    /// </summary>
    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
