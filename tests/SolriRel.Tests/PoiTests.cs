/*
 * Tests of the point list, each driven through the simulated Android host. Every test calls
 * TestHost.Start, sometimes with a lambda that first writes parameters.xml or edits pois.xml in
 * the personal folder. It then sends text commands through AndroidHost.Command and checks the
 * screen dump each command returns, the toasts, App.Current, or database rows read with
 * TestHost.Scalar. AndroidHost.Stop sits in every finally block, so a failing assert still shuts
 * the host down before the next test starts.
 */
using System;
using System.Data;
using System.IO;
using Android.Host;
using Xunit;

namespace SolriRel.Tests
{
    public class PoiTests
    {
        // From the main screen: the list on Wednesday (route day 3), the second point, visit.
        [Fact]
        public void VisitStartsFromTheDayList()
        {
            TestHost.Start();
            try
            {
                // The fix is set before the list opens; the visit row checked at the end stores
                // its latitude as sgpslat = 41.
                AndroidHost.SetLocation(41.0, 29.0);
                AndroidHost.Command("tap btnpoilist");
                AndroidHost.Command("tap btn01");
                // Picking entry 2 of the day dialog is what selects route day 3, and the command's
                // returned dump already holds that day's list.
                string screen = AndroidHost.Command("dialog 2");
                Assert.Contains("Yıldız Bakkal [10:30-11:30]", screen);
                Assert.Contains("Deniz Süpermarket [13:00-14:00]", screen);

                AndroidHost.Command("item lstpoi 1");
                screen = AndroidHost.Command("dialog 0");
                // The commit hours match the Yıldız Bakkal line of the list, and the assert below
                // expects point id 2 to become active.
                Assert.Contains("txtcommithours \"10:30 - 11:30\"", screen);
                AndroidHost.Command("tap btncommitvisit");

                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is VisitActivity));
                Assert.Equal(2, App.Current.activepoi_id);
                // Polled through WaitFor, not read once, because the visit row may be written
                // after the activity switch. It must be a single open visit (isvisitcomplete = 0)
                // for point 2.
                Assert.True(AndroidHost.WaitFor(() => Convert.ToInt32(TestHost.Scalar("select count(*) from OutVisit where poiid = 2 and isvisitcomplete = 0 and sgpslat = 41")) == 1));
            }
            finally { AndroidHost.Stop(); }
        }

        // GPSAR_100: 133 m from the stored position of the point is refused (a not-visited entry
        // is offered instead of the visit dialog), 56 m is let through.
        [Fact]
        public void RadiusCheckRefusesAFarPosition()
        {
            TestHost.Start(p => File.WriteAllText(Path.Combine(p, "parameters.xml"),
                "<NewDataSet><parameters><param>GPSAR_100</param></parameters></NewDataSet>"));
            try
            {
                // This stored position of point 1 is the one the radius check measures from.
                TestHost.Scalar("insert into OutPoiGPS (poiid, gpslat, gpslong, issend) values (1, 41.0, 29.0, 0)");
                // 0.0012 degrees of latitude is about 133 m, beyond the 100 m that GPSAR_100
                // allows.
                AndroidHost.SetLocation(41.0012, 29.0);
                AndroidHost.Command("tap btnpoilist");
                AndroidHost.Command("item lstpoi 0");
                string screen = AndroidHost.Command("dialog 0");
                Assert.Contains("BOŞGEÇ KAYDI", screen);
                Assert.DoesNotContain("btncommitvisit", screen);
                // The toast gives the measured distance, so its prefix pins the computed 133.
                Assert.Contains(AndroidHost.Toasts, t => t.StartsWith("NOKTANIN 133"));

                // Declining the not-visited offer leaves the list open, so the same row can be
                // tried again.
                AndroidHost.Command("button no");
                // 0.0005 degrees of latitude is about 56 m, inside the 100 m radius.
                AndroidHost.SetLocation(41.0005, 29.0);
                AndroidHost.Command("item lstpoi 0");
                Assert.Contains("btncommitvisit", AndroidHost.Command("dialog 0"));
            }
            finally { AndroidHost.Stop(); }
        }

        // A manager whose group column pois.xml lacks gets the weekday list and can pick a day.
        [Fact]
        public void ManagerWithoutTheGroupColumnPicksADay()
        {
            // MNGRPFLD_bolge names a column that pois.xml does not have.
            TestHost.Start(p => File.WriteAllText(Path.Combine(p, "parameters.xml"),
                "<NewDataSet><parameters><param>ISMANAGER</param></parameters><parameters><param>MNGRPFLD_bolge</param></parameters></NewDataSet>"));
            try
            {
                AndroidHost.Command("tap btnpoilist");
                AndroidHost.Command("tap btn01");
                // Even without the group column, the day dialog appears and entry 2 still lists
                // the day's points.
                Assert.Contains("Yıldız Bakkal [10:30-11:30]", AndroidHost.Command("dialog 2"));
            }
            finally { AndroidHost.Stop(); }
        }

        // A manager picking the group whose value is empty text: the loading dialog goes away.
        [Fact]
        public void ManagerPicksAnEmptyGroup()
        {
            TestHost.Start(p =>
            {
                File.WriteAllText(Path.Combine(p, "parameters.xml"),
                    "<NewDataSet><parameters><param>ISMANAGER</param></parameters><parameters><param>MNGRPFLD_region</param></parameters></NewDataSet>");
                // Every AVRUPA row gets an empty region, so one group offered to the manager has
                // empty text as its value.
                TestHost.Edit(p, "pois.xml", t => { foreach (DataRow r in t.Select("region = 'AVRUPA'")) r["region"] = ""; });
            });
            try
            {
                AndroidHost.Command("tap btnpoilist");
                AndroidHost.Command("tap btn01");
                AndroidHost.Command("dialog 0");
                // The test fails if the loading dialog is never dismissed after that group is
                // picked.
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Dialog == null));
            }
            finally { AndroidHost.Stop(); }
        }

        // "Not visited" in the visit dialog opens the reason page; saving stores the reason with
        // its description and returns to the list.
        [Fact]
        public void NotVisitedStoresTheReason()
        {
            TestHost.Start();
            try
            {
                AndroidHost.SetLocation(41.0, 29.0);
                AndroidHost.Command("tap btnpoilist");
                AndroidHost.Command("item lstpoi 0");
                AndroidHost.Command("dialog 0");
                AndroidHost.Command("tap btncommitnotvisit");
                // Spinner position 1 is stored as notvisitreasonid 2 (see the assert below).
                AndroidHost.Command("select notvisit_spinner 1");
                AndroidHost.Command("type notvisit_edt_desc Yetkili izinde");
                string screen = AndroidHost.Command("tap notvisit_btn_save");

                // The dump returned by the save tap already shows the point list.
                Assert.Contains("lstpoi", screen);
                Assert.Equal(2, Convert.ToInt32(TestHost.Scalar("select notvisitreasonid from OutNotVisitReason where poiid = 1")));
                Assert.Equal("Yetkili izinde", TestHost.Scalar("select description from OutNotVisitReason where poiid = 1"));
            }
            finally { AndroidHost.Stop(); }
        }
    }
}
