/*
 * Tests of data sync against a local HttpListener that TestHost.Serve starts over a folder of XML
 * files, with uploads written to that folder's upload subfolder. AddUnsentVisit seeds one unsent
 * OutVisit row. Count counts toasts that exactly match a text, so a test can wait for the nth
 * completion message. The tests then check the downloaded files, the issend flags and the uploaded
 * XML.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using Android.Content;
using Android.Host;
using SolriRel.Tools;
using Xunit;

namespace SolriRel.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// Toasts accumulate for the whole run, so a wait on a count of 1, then 2, is what tells
        /// the second sync's finish apart from the first.
        /// </summary>
        const string Done = "Veri aktarımı tamamlandı.";

        static void AddUnsentVisit()
        {
            // issend 0 marks the row as not sent yet, which the sync is expected to pick up.
            TestHost.Scalar("insert into OutVisit(wdate, poiid, iday, isvisitcomplete, issend) values('20240105', 1, 5, 1, 0)");
        }

        static int Count(string text)
        {
            return AndroidHost.Toasts.Count(t => t == text);
        }

        [Fact]
        public void SyncFromMainScreenDownloadsFilesAndSendsUnsentRowsOnce()
        {
            string folder = null;
            HttpListener server = null;
            // The server and folder are captured from the start lambda so that the finally block
            // can stop the server.
            TestHost.Start(p => server = TestHost.Serve(p, true, out folder));
            try
            {
                AddUnsentVisit();
                AndroidHost.Command("tap btnsync");
                Assert.True(AndroidHost.WaitFor(() => Count(Done) == 1 && AndroidHost.Top is MainActivity));

                // Every XML file offered by the server must arrive in the personal folder.
                foreach (string f in Directory.GetFiles(folder, "*.xml"))
                    Assert.True(File.Exists(Path.Combine(TestHost.Personal, Path.GetFileName(f))), f);
                // The flag is set to 1 only after a successful upload.
                Assert.Equal(1, Convert.ToInt32(TestHost.Scalar("select issend from OutVisit")));
                DataSet sent = new DataSet();
                sent.ReadXml(Path.Combine(folder, "upload", "OutVisit.xml"));
                Assert.Equal(1, Convert.ToInt32(sent.Tables[0].Rows.Cast<DataRow>().Single()["poiid"]));

                // A second sync sends nothing twice.
                AndroidHost.Command("tap btnsync");
                Assert.True(AndroidHost.WaitFor(() => Count(Done) == 2 && AndroidHost.Top is MainActivity));
                sent = new DataSet();
                sent.ReadXml(Path.Combine(folder, "upload", "OutVisit.xml"));
                // The second sync must leave exactly one row in the uploaded file.
                Assert.Single(sent.Tables[0].Rows);
            }
            finally
            {
                AndroidHost.Stop();
                // The null check covers a start that threw before the lambda assigned the server.
                server?.Stop();
            }
        }

        [Fact]
        public void FailedSyncKeepsRowsUnsentAndSaysWhy()
        {
            // Settings point at a free port with no listener, so the transfer fails.
            TestHost.Start(p => TestHost.WriteSettings(p, TestHost.FreePort()));
            try
            {
                AddUnsentVisit();
                AndroidHost.Command("tap btnsync");
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Toasts.Any(t => t.StartsWith("HATA!! Veri aktarımı yapılamadı")) && AndroidHost.Top is MainActivity));
                // The row stays unsent, so a later sync can retry it.
                Assert.Equal(0, Convert.ToInt32(TestHost.Scalar("select issend from OutVisit")));
            }
            finally { AndroidHost.Stop(); }
        }

        // After a visit ends (vtyp 1) the sync opens the point list; leaving it goes to the main
        // screen, not to the transfer screen whose back key does nothing.
        [Fact]
        public void VisitEndSyncGoesToPointList()
        {
            HttpListener server = null;
            TestHost.Start(p => server = TestHost.Serve(p, true, out _));
            try
            {
                AndroidHost.Run(() =>
                {
                    // TransferActivity is started directly with the extras that a visit's end
                    // passes, here vtyp 1.
                    Intent intt = new Intent(AndroidHost.Top, typeof(TransferActivity));
                    intt.PutExtra(Messages.INT_ISGETDEF, true);
                    intt.PutExtra(Messages.INT_VTYP, 1);
                    AndroidHost.Top.StartActivity(intt);
                });
                Assert.True(AndroidHost.WaitFor(() => Count(Done) == 1 && AndroidHost.Top is PoiActivity));
                // Leaving the point list reached through the sync must land on the main screen.
                AndroidHost.Command("tap btn00");
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is MainActivity));
            }
            finally
            {
                AndroidHost.Stop();
                server?.Stop();
            }
        }
    }
}
