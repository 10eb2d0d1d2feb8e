using System;
using System.Data;
using System.IO;
using System.Linq;
using Android.Host;
using Xunit;
using static SolriRel.Tests.FormTests;

namespace SolriRel.Tests
{
    public class GridTests
    {
        static void AddEntry(string product)
        {
            Do("tap poilist_btn_add");
            Do("type " + View("Ürün") + " " + product);
            Save();
            Assert.True(AndroidHost.WaitFor(() => AndroidHost.Command("screen").Contains("customplist")));
        }

        // A multi-entry form lists one row per saved entry; an entry can be deleted from its menu.
        [Fact]
        public void MultiEntryFormAddsListsAndDeletes()
        {
            TestHost.Start();
            try
            {
                OpenForm(3, "Rakip Aktivite", true);
                AddEntry("Süt");
                AddEntry("Ekmek");
                string screen = AndroidHost.Command("screen");
                Assert.Contains("customplist (2 rows)", screen);
                Assert.Contains("Süt/Anadolu Gıda/ (Gönderilmedi)", screen);
                Assert.Contains("Ekmek/Anadolu Gıda/ (Gönderilmedi)", screen);

                // The entries come in the database's order: the one not in row 0 stays.
                string kept = screen.Contains("\"1. Süt/") ? "Ekmek" : "Süt";
                Do("item customplist 0", "dialog 1");
                screen = AndroidHost.Command("screen");
                Assert.Contains("customplist (1 rows)", screen);
                Assert.Contains("1. " + kept + "/", screen);

                // A reload that fails (the form definitions are gone) leaves no stale row on the list.
                File.Delete(Path.Combine(TestHost.Personal, "mobileforms.xml"));
                Do("item customplist 0", "dialog 1");
                Assert.Contains("customplist (0 rows)", AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Only the second menu action has a caption (FRMMNU1 names a layout row that is missing):
        // the entry's menu offers it third, and it sets the field of its layout to 0.
        [Fact]
        public void MultiEntryMenuWithOnlyTheSecondAction()
        {
            TestHost.Start(p => File.WriteAllText(Path.Combine(p, "parameters.xml"), "<NewDataSet><parameters><param>FRMMNU1_0000003_0000999</param></parameters>" +
                "<parameters><param>FRMMNU2_0000003_0000301</param></parameters></NewDataSet>"));
            try
            {
                OpenForm(3, "Rakip Aktivite", true);
                AddEntry("Süt");
                Do("item customplist 0");
                Assert.Contains("2) FORCED", AndroidHost.Command("screen"));
                Do("dialog 2");
                Assert.Contains("1. 0/Anadolu Gıda/", AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Filter rows in another order (the barcode row first): each control starts from its own
        // field's value and writes back to it.
        [Fact]
        public void FilterRowsInAnotherOrder()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobilefilters.xml", t =>
            {
                DataRow barcode = t.Select("typ = 4")[0], first = t.NewRow();
                first.ItemArray = barcode.ItemArray;
                t.Rows.Remove(barcode);
                t.Rows.InsertAt(first, 0);
            }));
            try
            {
                OpenForm(2, "Raf Sayımı");
                Do("tap " + View("Filtre", 0));
                Do("type " + View("Ürün", 1) + " Ekm", "tap btnOk");
                Assert.Contains("(1 rows)", AndroidHost.Command("screen"));
                Do("tap " + View("Filtre", 0));
                Assert.Contains(View("Ürün", 1) + " = \"Ekm\"", AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }

        // Grid rows edited in place (a number through the keypad, a check box, a text, a sub-form)
        // are saved and come back when the form reopens.
        [Fact]
        public void GridRowsSaveAndReopen()
        {
            TestHost.Start();
            try
            {
                OpenForm(2, "Raf Sayımı");
                Keypad(View("Süt 1L", 3), "5");
                Assert.Contains(string.Format("{0:#,##0.00}TL", 122.5), AndroidHost.Command("screen"));
                Do("check " + View("Süt 1L", 5), "type " + View("Ekmek", 7) + " taze", "tap " + View("Yoğurt 500g", 9));
                Do("type " + View("Açıklama") + " alt form");
                Do("tap btnSave");
                Save();
                Assert.True(AndroidHost.WaitFor(() => !(AndroidHost.Top is CustomActivity)));
                Assert.Equal(new object[] { 5.0, true }, Row("dblval1, chkval1", 2, 201));
                Assert.Equal(new object[] { "alt form", 3L, 201L }, Row("strval1, masterkeyid, masterlayoutid", 7, 703));

                OpenForm(2, "Raf Sayımı");
                string screen = AndroidHost.Command("screen");
                Assert.Contains("= \"5\"", screen);
                Assert.Contains("[x]", screen);
                Assert.Contains("= \"taze\"", screen);
                // The LOCKCH box that came back checked can be unchecked.
                Do("check " + View("Süt 1L", 5));
                Assert.DoesNotContain("[x]", AndroidHost.Command("screen"));
                Do("tap " + View("Yoğurt 500g", 9));
                Assert.Contains("= \"alt form\"", AndroidHost.Command("screen"));
                // Cancelling the sub-form raises CancelEvent and DismissEvent: it closes once, no crash.
                Do("tap btnBack");
                Assert.Null(AndroidHost.Dialog);
            }
            finally { AndroidHost.Stop(); }
        }

        // A row shown again in another row's view (after a filter or a barcode) shows its own
        // values past a lookup column without a source, and its own saved LOCKT lock.
        [Fact]
        public void RecycledRowViewShowsItsOwnRow()
        {
            TestHost.Start(p => TestHost.Edit(p, "mobilefields.xml", t => t.Select("fieldnm = 'intval1'")[0]["sourcetable"] = ""));
            try
            {
                OpenForm(2, "Raf Sayımı");
                Keypad(View("Süt 1L", 3), "5");
                Do("check " + View("Süt 1L", 5), "check " + View("Ekmek", 6));
                Save();
                Assert.True(AndroidHost.WaitFor(() => !(AndroidHost.Top is CustomActivity)));

                // "Stokta" on by default: only Süt (Var checked) is shown at first.
                TestHost.Edit(TestHost.Personal, "mobilefilters.xml", t => t.Select("id = 2013")[0]["defaultvalue"] = "1");
                OpenForm(2, "Raf Sayımı");
                Do("type " + View("Süt 1L", 7) + " abc", "tap " + View("Barkod", 0), "scan 8690000000028");
                Assert.Contains(" " + View("Ekmek", 7) + " = \"\"", AndroidHost.Command("screen"));
                Do("type " + View("Ekmek", 7) + " x");
                Assert.Contains(" " + View("Ekmek", 7) + " = \"\"", AndroidHost.Command("screen"));
            }
            finally { AndroidHost.Stop(); }
        }

        // A mandatory row left unedited refuses the save; the filter and a scanned barcode narrow
        // the rows.
        [Fact]
        public void GridRulesFilterAndBarcode()
        {
            TestHost.Start();
            try
            {
                OpenForm(2, "Raf Sayımı");
                Do("type " + View("Ekmek", 7) + " taze");
                Save();
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Toasts.Contains("HATA!! " + Language.MSG_ZORALANDEGER[0])));

                // A row locked by its check box (LOCKT) clears what is typed into it.
                Do("check " + View("Ekmek", 6), "type " + View("Ekmek", 7) + " x");
                Assert.Contains(" " + View("Ekmek", 7) + " = \"\"", AndroidHost.Command("screen"));

                Do("tap " + View("Filtre", 0));
                Do("type " + View("Ürün", 1) + " Ekm", "tap btnOk");
                string screen = AndroidHost.Command("screen");
                Assert.Contains("(1 rows)", screen);
                Assert.Contains("\"Ekmek\"", screen);

                Do("tap " + View("Barkod", 0), "scan 8690000000035");
                screen = AndroidHost.Command("screen");
                Assert.Contains("(1 rows)", screen);
                Assert.Contains("\"Yoğurt 500g\"", screen);
            }
            finally { AndroidHost.Stop(); }
        }
    }
}
