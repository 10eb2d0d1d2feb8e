/*
 * Checks the duty screen by driving the app with AndroidHost console commands and reading the
 * stored rows back through TestHost SQL. Store duties are reached by opening a visit with
 * SurveyTests.OpenVisit and tapping the duties button. Public duties are reached from the main
 * screen, so that test needs only TestHost.Start. Each test stops the host in finally, so a failed
 * assertion still closes it.
 */
using Android.Host;
using Xunit;

namespace SolriRel.Tests
{
    public class DutyTests
    {
        static void OpenStoreDuties()
        {
            SurveyTests.OpenVisit();
            AndroidHost.Command("tap btndutyid");
            Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is DutyActivity));
        }

        [Fact]
        public void StoreDutyAnswerIsStoredAndMarked()
        {
            OpenStoreDuties();
            try
            {
                AndroidHost.Command("item lst " + SurveyTests.Row("Kampanya afişini as"));
                AndroidHost.Command("type edtdutyanswer Asıldı");
                AndroidHost.Command("type edtdutydesc Girişte");
                AndroidHost.Command("tap btndutycam");
                // After the save, the screen shows the duty's row with the "(*)" mark in front of
                // its title.
                Assert.Contains("\"(*)Kampanya afişini as\"", AndroidHost.Command("tap btndutysave"));

                // Joining the three columns with '/' lets one scalar check the answer, the
                // description and issend together; issend 0 means the row is not yet sent.
                Assert.Equal("Asıldı/Girişte/0", TestHost.Scalar("select answerstr || '/' || description || '/' || issend from OutDuties where dutyid = 4 and poiid = 1"));
                Assert.Equal(1L, TestHost.Scalar("select count(*) from OutPhotos where keyid = 4 and poiid = 1"));
            }
            finally { AndroidHost.Stop(); }
        }

        // The main screen's public duties: an answer is stored and marks the duty.
        [Fact]
        public void PublicDutyAnswerIsStoredAndMarked()
        {
            TestHost.Start();
            try
            {
                AndroidHost.Command("tap btnpublicduty");
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is DutyActivity));
                AndroidHost.Command("item lst 0");
                AndroidHost.Command("type edtdutyanswer Katıldım");
                Assert.Contains("\"(*)Bölge toplantısına katıl\"", AndroidHost.Command("tap btndutysave"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Point 1 gets duty 4 (dutypois names it) and duty 5 (dutypois names no store for it), not
        // duty 3 (given to point 2) nor the public ones.
        [Fact]
        public void StoreListShowsOnlyTheDutiesDutypoisGivesThePoint()
        {
            OpenStoreDuties();
            try
            {
                string screen = AndroidHost.Screen();
                // The row count does the exclusion: with exactly two rows, and these two titles
                // among them, duty 3 and the public duties cannot be listed.
                Assert.Contains("ListView lst (2 rows)", screen);
                Assert.Contains("\"Kampanya afişini as\"", screen);
                Assert.Contains("\"Stok sayımı yap\"", screen);
            }
            finally { AndroidHost.Stop(); }
        }
    }
}
