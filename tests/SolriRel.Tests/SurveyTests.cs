/*
 * Helpers that open a visit or survey screen and find controls by parsing the text dump from
 * AndroidHost.Screen, plus tests that answer surveys through those handles. OpenVisit and the
 * tests set App.Current fields inside the lambda given to TestHost.Open, before the activity is
 * shown. Row and Answer turn visible texts into the list index or control handle that the next
 * command needs. Results are then checked in OutSurvey and OutPhotos or in the toasts a command
 * returns.
 */
using System.Text.RegularExpressions;
using Android.Host;
using Xunit;

namespace SolriRel.Tests
{
    public class SurveyTests
    {
        // The visit screen of point 1 as the point list leaves it (with the save option and a fix).
        internal static void OpenVisit()
        {
            // OpenVisit starts the host itself, so callers must not call TestHost.Start again.
            TestHost.Start();
            AndroidHost.SetLocation(41.0, 29.0);
            TestHost.Open<VisitActivity>(() =>
            {
                App.Current.activepoi_id = 1;
                App.Current.activepoi_description = "Merkez Market";
                App.Current.isvisitwithsaveoption = true;
            });
        }

        // The index of the list row showing text, as "screen" numbers the rows.
        internal static string Row(string text)
        {
            // A text seen before any numbered line yields null, as does a text that never appears.
            string row = null;
            foreach (string line in AndroidHost.Screen().Split('\n'))
            {
                // Each "[n]" line updates the current index, so a text on a following line belongs
                // to the last number seen. For lines "[0] …", "[1] …", "\"Mağaza Anketi\"" the
                // result is "1".
                Match m = Regex.Match(line, @"^\s*\[(\d+)\]");
                if (m.Success) row = m.Groups[1].Value;
                // The quotes make this an exact match on the whole shown text, not on a part of
                // it.
                if (line.Contains("\"" + text + "\"")) return row;
            }
            return null;
        }

        // The handle of the answer's check box, or of the text box next to it.
        static string Answer(string text, bool box = false)
        {
            // Escaping keeps regex characters in an answer literal.
            string quoted = Regex.Escape("\"" + text + "\"");
            // Without box, it matches a line like CheckBox #12 [x] "Evet" and returns #12. With
            // box, it matches the quoted text followed by a line starting EditText #n, the text
            // box under that answer.
            string pattern = box ? quoted + @"\s*\n\s*EditText (#\d+)" : @"CheckBox (#\d+) \[.\] " + quoted;
            // When nothing matches, Groups[1].Value is the empty string, so the command receives
            // no handle.
            return Regex.Match(AndroidHost.Screen(), pattern).Groups[1].Value;
        }

        static void OpenSurvey()
        {
            OpenVisit();
            AndroidHost.Command("item listView1 " + Row("Mağaza Anketi"));
            // The first question being visible proves the survey opened.
            Assert.Contains("\"Ürünlerimiz rafta var mı?\"", AndroidHost.Screen());
        }

        [Fact]
        public void SurveyAnsweredInTheVisitIsSavedToOutSurvey()
        {
            OpenSurvey();
            try
            {
                AndroidHost.Command("check " + Answer("Evet"));
                // Each btnProceed moves to the next page, after the current page's answers are
                // given.
                AndroidHost.Command("tap btnProceed");
                AndroidHost.Command("check " + Answer("Çay"));
                AndroidHost.Command("type " + Answer("Çay", true) + " 5");
                AndroidHost.Command("tap btnProceed");
                AndroidHost.Command("tap btnCamera");
                AndroidHost.Command("check " + Answer("Düzenli"));
                AndroidHost.Command("tap btnProceed");
                AndroidHost.Command("type edtNot Raflar temiz");
                AndroidHost.Command("tap btnOk");
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Screen().Contains("listView1")));

                // Four rows: one each for Evet, Çay, Düzenli and the typed note.
                Assert.Equal(4, (long)TestHost.Scalar("select count(*) from OutSurvey where surveyid = 1 and poiid = 1 and issend = 0"));
                // The 5 typed next to Çay is stored as the answer's amount.
                Assert.Equal(1, (long)TestHost.Scalar("select count(*) from OutSurvey where surveyqwid = 201 and wamount = 5"));
                Assert.Equal(1, (long)TestHost.Scalar("select count(*) from OutSurvey where surveyqwid = 401 and wtxt = 'Raflar temiz'"));
                Assert.Equal(1, (long)TestHost.Scalar("select count(*) from OutPhotos where keyid = 3 and formid = 1"));

                // Opened again, the saved answers come back.
                AndroidHost.Command("item listView1 " + Row("Mağaza Anketi"));
                // Reopened, the checked state comes back from the saved rows.
                Assert.Contains("[x] \"Evet\"", AndroidHost.Screen());
            }
            finally { AndroidHost.Stop(); }
        }

        [Fact]
        public void UnansweredMandatoryQuestionBlocksNextAndSave()
        {
            OpenSurvey();
            try
            {
                // The command's output carries the toast lines, and the asserts below check that
                // the first question stays shown.
                Assert.Contains("toast: Seçim yapmalısınız!", AndroidHost.Command("tap btnProceed"));
                Assert.Contains("\"Ürünlerimiz rafta var mı?\"", AndroidHost.Screen());
                // Saving is refused too, and the count below shows that nothing was written.
                Assert.Contains("toast: Cevaplanmamış Anket soruları mevcut!", AndroidHost.Command("tap btnOk"));
                Assert.Equal(0, (long)TestHost.Scalar("select count(*) from OutSurvey"));
            }
            finally { AndroidHost.Stop(); }
        }

        // The question's image cannot be fetched (no server): the question still shows and its
        // answer is saved; tapping the image only says so.
        [Fact]
        public void QuestionImageWithoutServer()
        {
            // A free port with no listener makes the image fetch fail.
            TestHost.Start(p => TestHost.WriteSettings(p, TestHost.FreePort()));
            try
            {
                TestHost.Open<VisitActivity>(() =>
                {
                    App.Current.activepoi_id = 2;
                    App.Current.isvisitwithsaveoption = true;
                });
                AndroidHost.Command("item listView1 " + Row("Rakip Anketi"));
                // "1/1" shows that the survey has a single question and that it is on screen
                // despite the failed image.
                Assert.Contains("lblThree \"1/1\"", AndroidHost.Command("type edtNot Kampanya var"));
                // The dump would carry a "crash:" line if the tap threw.
                Assert.DoesNotContain("crash:", AndroidHost.Command("tap ib1"));
                AndroidHost.Command("tap btnOk");
                // Polled, because the answer row may be written after the tap returns.
                Assert.True(AndroidHost.WaitFor(() => "Kampanya var".Equals(TestHost.Scalar("select wtxt from OutSurvey where surveyid = 2 and poiid = 2"))));
            }
            finally { AndroidHost.Stop(); }
        }

        // On its own screen (SurveyActivity): "Hayır" (which unchecks "Evet", one choice at a time)
        // jumps to OrdNo 4, and prior goes back to OrdNo 1.
        [Fact]
        public void JumpGoesToGoQNoAndPriorReturnsToWhereFrom()
        {
            TestHost.Start();
            try
            {
                TestHost.Open<SurveyActivity>(() =>
                {
                    App.Current.activepoi_id = 1;
                    App.Current.customid = 1;
                });
                AndroidHost.Command("check " + Answer("Evet"));
                // After this check only "Hayır" stays selected; that choice drives the jump.
                AndroidHost.Command("check " + Answer("Hayır"));
                string screen = AndroidHost.Command("tap btnnext");
                Assert.Contains("\"Notunuz\"", screen);
                // "4/4" shows that the jump skipped questions 2 and 3.
                Assert.Contains("txtique \"4/4\"", screen);
                screen = AndroidHost.Command("tap btnprior");
                Assert.Contains("\"Ürünlerimiz rafta var mı?\"", screen);
                // Back returns to 1/4, the question jumped from, and not to 3/4.
                Assert.Contains("txtique \"1/4\"", screen);
            }
            finally { AndroidHost.Stop(); }
        }
    }
}
