using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Android.Host;
using SolriRel.Tools;
using Xunit;

namespace SolriRel.Tests
{
    public class VisitTests
    {
        // An unsent answer of the form at point 1.
        static void AddFormData(int formid)
        {
            TestHost.Scalar("insert into OutMobileData(uniqueid,poiid,keyid,formid,layoutid,masterlayoutid,masterkeyid,masterformid,issend) values('u1',1,1," + formid + ",1,-1,-1,-1,0)");
        }

        // Starts a visit at point 1 from the point list, as the person does, and waits until opened holds
        // (by default: the visit screen is on top); atStart runs once the database exists.
        static string StartVisit(Action<string> prepare, Action atStart = null, Func<bool> opened = null)
        {
            TestHost.Start(prepare);
            atStart?.Invoke();
            foreach (var c in new[] { "tap btnpoilist", "item lstpoi 0", "dialog 0", "tap btncommitvisit" })
                AndroidHost.Command(c);
            Assert.True(AndroidHost.WaitFor(opened ?? (() => AndroidHost.Top is VisitActivity)));
            return AndroidHost.Screen();
        }

        [Fact]
        public void VisitListsFormsAndSurveyAndEndingClosesIt()
        {
            HttpListener server = null;
            // Without the after-visit form (6) ending the visit closes it at once; the sync goes to
            // the stand-in server, which serves a copy of the data.
            string screen = StartVisit(p =>
            {
                TestHost.Edit(p, "mobileforms.xml", t => { foreach (DataRow r in t.Select("id = 6")) r.Delete(); });
                server = TestHost.Serve(p, false, out _);
            }, () => AddFormData(2));
            try
            {
                foreach (string s in new[] { "Mağaza Denetimi", "Raf Sayımı", "Rakip Aktivite", "Mağaza Anketi\"\\s+TextView txtvisitmark \"Anket" })
                    Assert.Matches(s, screen);
                // Survey 2 is for point 2 only; only form 2 has unsent data here.
                Assert.DoesNotContain("Rakip Anketi", screen);
                Assert.Single(Regex.Matches(screen, "✔"));
                Assert.Matches("Raf Sayımı\"\\s+TextView txtvisitmark \"✔", screen);

                // No fix yet: nothing is stored, and the fix is announced when it arrives.
                AndroidHost.Command("tap btnconfirmid");
                Assert.Null(TestHost.Scalar("select poiid from OutPoiGPS"));
                AndroidHost.Command("gps 41.5 29.5");
                Assert.Contains(Language.GET_MSG_KONUMGELDI(), AndroidHost.Toasts);
                AndroidHost.Command("tap btnconfirmid");
                Assert.Equal(41.5, Convert.ToDouble(TestHost.Scalar("select gpslat from OutPoiGPS where poiid = 1")));
                // A stored position is not replaced from the visit screen.
                AndroidHost.Command("gps 42.5 29.5");
                AndroidHost.Command("tap btnconfirmid");
                Assert.Equal(41.5, Convert.ToDouble(TestHost.Scalar("select gpslat from OutPoiGPS where poiid = 1")));

                AndroidHost.Command("tap btnendvisitid");
                AndroidHost.Command("button yes");
                // The visit is closed with the last fix, then the sync sends it and returns to the point list.
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is PoiActivity));
                Assert.Equal(42.5, Convert.ToDouble(TestHost.Scalar("select egpslat from OutVisit where poiid = 1 and isvisitcomplete = 1")));
                Assert.True(Convert.ToBoolean(TestHost.Scalar("select issend from OutVisit where poiid = 1 and isvisitcomplete = 1")));
            }
            finally { AndroidHost.Stop(); server?.Stop(); }
        }

        // FRMORD: a form opens only after the one above has data; FRMCHK_<id>: only when its query counts rows.
        [Fact]
        public void FormGates()
        {
            StartVisit(p => TestHost.Edit(p, "parameters.xml", t =>
            {
                foreach (string prm in new[] { "FRMORD", "FRMCHK_0000003_select count(*) as LN from OutDuties_Önce görevleri cevaplayınız!" })
                {
                    DataRow r = t.NewRow(); r["param"] = prm; t.Rows.Add(r);
                }
            }));
            try
            {
                AndroidHost.Command("gps 41.5 29.5");
                AndroidHost.Command("item listView1 2");
                Assert.Contains("Raf Sayımı FORMUNA GİRİŞ YAPMALISINIZ!", AndroidHost.Toasts);
                AddFormData(2);
                AndroidHost.Command("item listView1 2");
                Assert.Contains("Önce görevleri cevaplayınız!", AndroidHost.Toasts);
                Assert.True(AndroidHost.Top is VisitActivity);
            }
            finally { AndroidHost.Stop(); }
        }

        // A child after-visit form opens by itself on the first visit only.
        [Fact]
        public void FirstVisitFormOpensOnce()
        {
            StartVisit(p => TestHost.Edit(p, "mobileforms.xml", t => t.Select("id = 7")[0]["isaftervisit"] = true), null,
                () => AndroidHost.Top is CustomActivity && App.Current.customid == 7);
            try
            {
                AndroidHost.Run(() => AndroidHost.Top.StartActivity(typeof(VisitActivity)));
                Assert.False(AndroidHost.WaitFor(() => !(AndroidHost.Top is VisitActivity), 2000));
            }
            finally { AndroidHost.Stop(); }
        }

        // Ending the visit is refused while a mandatory part is missing, and allowed once it is done.
        [Theory]
        [InlineData("duty")]
        [InlineData("form")]
        [InlineData("gps")]
        [InlineData("multi")]     // the multiple-entry form 3 has no entry here
        [InlineData("location")]  // the location service is off
        public void EndOfVisitRefusals(string missing)
        {
            StartVisit(p =>
            {
                if (missing == "duty")  // mandatory store duty 3 also at point 1
                    TestHost.Edit(p, "dutypois.xml", t => { DataRow r = t.NewRow(); r["dutyid"] = 3; r["poiid"] = 1; t.Rows.Add(r); });
                if (missing == "form" || missing == "multi")
                    TestHost.Edit(p, "mobileforms.xml", t => t.Select(missing == "form" ? "id = 1" : "id = 3")[0]["ismandatory"] = true);
                if (missing == "gps")
                    TestHost.Edit(p, "parameters.xml", t => { DataRow r = t.NewRow(); r["param"] = "GPSONEXIT"; t.Rows.Add(r); });
            });
            try
            {
                AndroidHost.Command(missing == "location" ? "gps off" : "gps 41.5 29.5");
                AndroidHost.Command("tap btnendvisitid");
                Assert.Null(AndroidHost.Dialog);
                Assert.Contains(missing == "duty" ? Messages.WARN_MANDATORYDUTYEXISTS()
                    : missing == "form" ? Messages.WARN_MANDATORYFORMEXISTS + "Mağaza Denetimi"
                    : missing == "multi" ? Messages.WARN_MANDATORYFORMEXISTS + "Rakip Aktivite"
                    : missing == "location" ? Language.GET_MSG_KONUMKAPTKR() : Messages.WARN_GPSONEXIT, AndroidHost.Toasts);

                if (missing == "form" || missing == "multi")
                    AddFormData(missing == "form" ? 1 : 3);
                if (missing == "gps")
                    AndroidHost.Command("tap btnconfirmid");
                if (missing == "location")
                    AndroidHost.Command("gps 41.5 29.5");
                if (missing != "duty")
                {
                    AndroidHost.Command("tap btnendvisitid");
                    Assert.NotNull(AndroidHost.Dialog);
                }
            }
            finally { AndroidHost.Stop(); }
        }
    }
}
