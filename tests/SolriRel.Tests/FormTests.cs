using System;
using System.Data;
using System.Linq;
using Android.Host;
using Xunit;

namespace SolriRel.Tests
{
    public class FormTests
    {
        // Opens a form the way the visit screen does: App state set, then CustomActivity.
        internal static void OpenForm(int formid, string description, bool multi = false)
        {
            TestHost.Open<CustomActivity>(() =>
            {
                App.Current.activepoi_id = 1;
                App.Current.activepoi_description = "Merkez Market";
                App.Current.poi_customformid = -1;
                App.Current.iscustomerinfo = false;
                App.Current.ismerchinfo = false;
                App.Current.customid = formid;
                App.Current.customdescription = description;
                App.Current.iscustommulti = multi;
            });
            AndroidHost.Command("screen");
        }

        // The token of the view "after" lines below the first screen line holding "text" (a field
        // after its caption, a cell after its row's first cell), in the open dialog if there is one.
        internal static string View(string text, int after = 1)
        {
            var lines = AndroidHost.Command("screen").Split('\n');
            int i = Array.FindIndex(lines, Math.Max(0, Array.FindLastIndex(lines, l => l.StartsWith("-- dialog"))), l => l.Contains("\"" + text + "\""));
            Assert.True(i >= 0, text + " is not on the screen");
            return lines[i + after].Trim().Split(' ')[1];
        }

        internal static void Do(params string[] commands)
        {
            foreach (var c in commands)
            {
                string screen = AndroidHost.Command(c);
                Assert.False(screen.StartsWith("error:") || screen.Contains("crash:"), c + "\n" + screen);
            }
        }

        internal static void Keypad(string field, string digits)
        {
            Do("tap " + field);
            foreach (char c in digits) Do("tap keypad_" + (c == ',' || c == '.' ? "sep" : c.ToString()));
            Do("tap keypad_ok");
        }

        internal static void Save()
        {
            Do("tap btnSave", "button yes");
        }

        internal static object[] Row(string columns, int formid, int layoutid)
        {
            return TestHost.Row("select " + columns + " from OutMobileData where formid = " + formid + " and layoutid = " + layoutid);
        }

        // Puts more layouts on a form's tab (the table of mobileattlayouts.xml).
        static void AddLayouts(DataTable t, int formid, string tab, params int[] layoutids)
        {
            foreach (int l in layoutids)
            {
                DataRow r = t.NewRow(); r["mobileformid"] = formid; r["mobileformlayoutid"] = l; r["Tabname"] = tab; t.Rows.Add(r);
            }
        }

        // Every row saved under the condition, and those with rtyp 1 and issend 0.
        static object[] Rtyp1Unsent(string where)
        {
            return TestHost.Row("select count(*), sum(rtyp = 1 and not issend) from OutMobileData where " + where);
        }

        // Each field type of the sample form is filled, saved and shown again when the form reopens.
        // Teslim Tarihi, a STARTDATE, starts as "-" (no date picked yet); Kampanya Var starts
        // checked (defval 1) and the check clears it.
        [Fact]
        public void FormSavesAndReopensAnswers()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobilelayouts.xml", t =>
            {
                DataRow r = t.Select("caption = 'Teslim Tarihi'")[0]; r["sourcetable"] = "-"; r["formatstr"] = "STARTDATE";
            }));
            try
            {
                OpenForm(1, "Mağaza Denetimi");
                Do("select " + View("Marka") + " 1", "type " + View("Yetkili") + " Ali Veli", "type " + View("Notlar") + " Raf düzenli");
                Keypad(View("Raf Sayısı"), "12");
                Do("date " + View("Teslim Tarihi") + " 2030-05-01", "check " + View("Kampanya Var"), "tap " + View("Detay", 0));
                Keypad(View("Fiyat"), "7");
                Keypad(View("Fiyat", 2), "5");
                Do("tap " + View("Ürün Barkodu"), "scan 8690000000011", "type " + View("Barkod Tekrar") + " 8690000000011");
                Save();
                Assert.True(AndroidHost.WaitFor(() => !(AndroidHost.Top is CustomActivity)));

                Assert.Equal(new object[] { "Ali Veli", 0L, false }, Row("strval1, rtyp, issend", 1, 102));
                Assert.Equal(new object[] { 2L, 12.0, 7.5 }, new[] { Row("intval1", 1, 101)[0], Row("dblval1", 1, 104)[0], Row("dblval2", 1, 107)[0] });
                Assert.Equal(new object[] { false, new DateTime(2030, 5, 1), "Raf düzenli" }, new[] { Row("chkval1", 1, 106)[0], Row("dtval1", 1, 105)[0], Row("notval", 1, 103)[0] });

                OpenForm(1, "Mağaza Denetimi");
                string screen = AndroidHost.Command("screen");
                Assert.Contains("= 1) Boğaziçi Süt", screen);
                Assert.Contains("\"Ali Veli\"", screen);
                Assert.Contains("\"01.05.2030\"", screen);
                Assert.Contains("[ ]", screen);
                Do("tap " + View("Detay", 0));
                Assert.Contains("= \"8690000000011\"", AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Point info answers carry rtyp 1 and issend 0 (the column order of the named INSERTs), for
        // each field type (with Marka, Raf Sayısı, Teslim Tarihi and Fiyat added: 1, 2, 4, 5, 6, 10).
        [Fact]
        public void PointInfoSavesWithItsRtyp()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobileattlayouts.xml", t => AddLayouts(t, 4, "Müşteri", 101, 104, 105, 107)));
            try
            {
                TestHost.Open<CustomActivity>(() =>
                {
                    App.Current.activepoi_id = 1;
                    App.Current.poi_customformid = 4;
                    App.Current.iscustomerinfo = true;
                    App.Current.ismerchinfo = false;
                });
                Assert.Contains("\"02161234567\"", AndroidHost.Command("screen"));
                Do("type " + View("Yetkili") + " Ayşe Kaya");
                Save();
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is PoiActivity));
                Assert.Equal(new object[] { "Ayşe Kaya", 1L, false }, Row("strval3, rtyp, issend", 4, 403));
                Assert.Equal(new object[] { "02161234567", 1L, false }, Row("strval1, rtyp, issend", 4, 401));
                Assert.Equal(new object[] { 8L, 8L }, Rtyp1Unsent("formid = 4"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Sub-form answers of a point info form with a grid carry rtyp 1 and issend 0 too, for
        // each field type the sub-form has (with Marka and Fiyat added: 1, 2, 4, 5, 6 and 10).
        [Fact]
        public void SubFormRowsSaveWithTheirRtyp()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobileattlayouts.xml", t => AddLayouts(t, 7, "Detay", 101, 107)));
            try
            {
                TestHost.Open<CustomActivity>(() =>
                {
                    App.Current.activepoi_id = 1;
                    App.Current.poi_customformid = 2;
                    App.Current.iscustomerinfo = true;
                    App.Current.ismerchinfo = false;
                });
                Keypad(View("Süt 1L", 3), "5");
                Do("check " + View("Süt 1L", 5), "tap " + View("Yoğurt 500g", 9), "tap btnSave");
                Save();
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is PoiActivity));
                Assert.Equal(new object[] { 6L, 6L }, Rtyp1Unsent("masterlayoutid = 201"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Six tab names: the sixth in descending order (Detay) shares the fifth container.
        [Fact]
        public void SixTabsOpen()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobileattlayouts.xml", t =>
            {
                foreach (var r in t.Select("mobileformlayoutid >= 109 and mobileformlayoutid <= 112")) r["Tabname"] = "Ek" + r["mobileformlayoutid"];
            }));
            try
            {
                OpenForm(1, "Mağaza Denetimi");
                Do("tap " + View("Detay", 0));
                Assert.Contains("\"Fiyat\"", AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }

        // The save is refused with the code's message while a FORCED field (here also the
        // multi-line Notlar) is empty or two CHECKSAME fields differ; NOSMLTODAY refuses a past
        // date. Marka's trigger ids are 3 and 13 here: its id 1 leaves Kampanya Var enabled.
        [Fact]
        public void SaveAndDateRulesRefuse()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobilelayouts.xml", t =>
            {
                t.Select("caption = 'Notlar'")[0]["isforced"] = "true";
                DataRow r = t.Select("unboundscript LIKE 'CHENB3|*'")[0]; r["unboundscript"] = r["unboundscript"].ToString().Replace("CHENB3|", "CHENB3,13|");
            }));
            try
            {
                OpenForm(1, "Mağaza Denetimi");
                Save();
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Toasts.Contains("HATA!! Yetkili" + Language.MSG_VERIGIRYAP[0])));
                Do("type " + View("Yetkili") + " Ali");
                Save();
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Toasts.Contains("HATA!! Notlar" + Language.MSG_VERIGIRYAP[0])));

                Do("select " + View("Marka") + " 2", "select " + View("Marka") + " 0", "check " + View("Kampanya Var"));
                Do("type " + View("Notlar") + " x", "tap " + View("Detay", 0));
                Do("type " + View("Ürün Barkodu") + " 8690000000011", "type " + View("Barkod Tekrar") + " 8690000000012");
                Save();
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Toasts.Contains("HATA!! " + Language.MSG_DEGERAYNIOLMALI[0] + ":Barkod Tekrar")));
                Assert.Null(Row("layoutid", 1, 8898));

                Do("tap " + View("Genel", 0));
                Do("date " + View("Teslim Tarihi") + " 2000-01-01");
                Assert.Contains(Tools.Messages.WARN_DATESMALLTODAY(), AndroidHost.Toasts);
                Assert.Contains(string.Format("\"{0:dd.MM.yyyy}\"", DateTime.Today), AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }
    }
}
