using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Android.Host;
using Mono.Data.Sqlite;
using Xunit;

// The host has one UI thread and the app keeps static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolriRel.Tests
{
    /// <summary>Starts the app in the Android host stand-in on a fresh Personal folder holding the sample data.</summary>
    public static class TestHost
    {
        public static string Personal { get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); } }

        public static void Start(Action<string> prepare = null)
        {
            string personal = Personal;
            if (!Path.GetFullPath(personal).StartsWith("/tmp/"))
                throw new InvalidOperationException("Tests wipe the Personal folder: run them with HOME=$(mktemp -d), not " + personal);
            AndroidHost.Stop();
            foreach (var d in Directory.GetDirectories(personal)) Directory.Delete(d, true);
            foreach (var f in Directory.GetFiles(personal)) File.Delete(f);
            foreach (var f in Directory.GetFiles(Path.Combine(RepoRoot(), "stubs", "server", "data"), "*.xml"))
                File.Copy(f, Path.Combine(personal, Path.GetFileName(f)));
            prepare?.Invoke(personal);
            AndroidHost.Start(typeof(SolriRel.App).Assembly);
        }

        // Sets the app's state on the UI thread, starts activity T from the top one and waits for it.
        public static void Open<T>(Action set)
        {
            AndroidHost.Run(() =>
            {
                set();
                AndroidHost.Top.StartActivity(typeof(T));
            });
            Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is T));
        }

        // The first row of a query (or a statement run) on the Personal folder's agent.db3; null when there is none.
        public static object[] Row(string sql)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(Personal, "agent.db3")))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return null;
                    object[] v = new object[r.FieldCount];
                    r.GetValues(v);
                    return v;
                }
            }
        }

        // A prepare step's edit of the test's own copy of a data file (its first table), saved with its schema.
        public static void Edit(string personal, string file, Action<DataTable> edit)
        {
            string path = Path.Combine(personal, file);
            using (DataSet ds = new DataSet())
            {
                ds.ReadXml(path);
                edit(ds.Tables[0]);
                ds.WriteXml(path, XmlWriteMode.WriteSchema);
            }
        }

        public static object Scalar(string sql)
        {
            return Row(sql)?[0];
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void WriteSettings(string personal, int port)
        {
            File.WriteAllText(Path.Combine(personal, "settings.xml"),
                "<NewDataSet><settings><url>127.0.0.1:" + port + "</url></settings></NewDataSet>");
        }

        // The sample data goes to the stand-in server's own folder (moved, so it can only come back
        // through the sync, or copied); settings.xml names the server.
        public static HttpListener Serve(string personal, bool move, out string folder)
        {
            folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "solrirel-server-" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (string f in Directory.GetFiles(personal, "*.xml"))
                if (move) File.Move(f, Path.Combine(folder, Path.GetFileName(f)));
                else File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
            int port = FreePort();
            HttpListener server = SolriRel.Server.Program.Start(port, folder);
            WriteSettings(personal, port);
            return server;
        }

        // The folder holding SolriRel.csproj, above the test assembly (or, when built elsewhere, above this source file).
        static string RepoRoot([CallerFilePath] string source = "")
        {
            foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(source) })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "SolriRel.csproj"))) return dir.FullName;
            throw new InvalidOperationException("no SolriRel.csproj above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
