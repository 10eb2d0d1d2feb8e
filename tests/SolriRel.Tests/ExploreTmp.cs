using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Host;
using Xunit;
using static SolriRel.Tests.FormTests;

namespace SolriRel.Tests
{
    public class ExploreTmp
    {
        static string log = "/tmp/forms/explore.txt";
        static void L(string s) { File.AppendAllText(log, s + "\n=========\n"); }
        [Fact]
        public void Explore()
        {
            File.WriteAllText(log, "");
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string folder = Path.Combine(Path.GetTempPath(), "srv" + Guid.NewGuid().ToString("N"));
            HttpListener server = null;
            TestHost.Start(p =>
            {
                Directory.CreateDirectory(folder);
                foreach (string f in Directory.GetFiles(p, "*.xml")) File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
                server = SolriRel.Server.Program.Start(port, folder);
                File.WriteAllText(Path.Combine(p, "settings.xml"), "<NewDataSet><settings><url>127.0.0.1:" + port + "</url></settings></NewDataSet>");
            });
            try
            {
                AndroidHost.Command("gps 41.0 29.0");
                AndroidHost.Run(() =>
                {
                    App.Current.activepoi_id = -1;
                    App.Current.poi_customformid = 5;
                    App.Current.iscustomerinfo = true;
                    App.Current.ismerchinfo = false;
                    AndroidHost.Top.StartActivity(typeof(CustomActivity));
                });
                L(AndroidHost.Command("screen"));
                L(AndroidHost.Command("type " + View("Ünvan") + " Yeni Bakkal"));
                L(AndroidHost.Command("tap " + View("Konum Al", 0)));
                L(AndroidHost.Command("back"));
                L(AndroidHost.Command("tap btnSave"));
                L(AndroidHost.Command("button yes"));
                AndroidHost.WaitFor(() => false, 5000);
                L(AndroidHost.Command("screen"));
                L(string.Join("\n", Directory.GetFiles(folder, "*", SearchOption.AllDirectories)));
                using (var conn = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(TestHost.Personal, "agent.db3")))
                { conn.Open(); using (var cmd = new Mono.Data.Sqlite.SqliteCommand("select poiid, layoutid, strval1, rtyp, issend from OutMobileData union all select poiid, gpslat, gpslong, issend, 0 from OutPoiGPS", conn)) using (var r = cmd.ExecuteReader()) while (r.Read()) { var v = new object[r.FieldCount]; r.GetValues(v); L(string.Join("|", v)); } }
            }
            finally { AndroidHost.Stop(); server?.Stop(); }
        }
    }
}
