using System;
using System.Collections.Generic;
using System.Data;
using Android.App;
using Android.Views;
using Android.Widget;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using SolriRel.Adapters.Custom;

namespace SolriRel.Forms.Visit
{
    /// <summary>
    /// A form the head office defines (mobileforms, mobileattlayouts, mobilelayouts). As a page it
    /// fills the activity (OpenPage); as a sub-form of a grid row it is shown in a dialog and keeps
    /// its values in that row (SaveOffline) until the parent form saves.
    /// </summary>
    public partial class customForm : IDisposable
    {
        CustomActivity activity;
        int customid;
        string _uniqueid;
        string customformtext = "";
        /// <summary>
        /// 1 point info, 2 merch info, 0 any other form. Every saved row carries it.
        /// </summary>
        public int rtyp;

        public List<ListContainer> createdlistdata;
        List<View> createdviews;
        List<TabHost.TabSpec> createdtabspecs;
        List<ListAdapter> createdlistadapters;

        /// <summary>
        /// Set only for a sub-form: the dialog it is shown in.
        /// </summary>
        public Dialog dlg;
        CustomListData mastercustomdata;
        int masterkeyid;

        ZXing.Mobile.MobileBarcodeScanner scanner;
        KeyPadDialog keypaddialog;
        filterForm filterdialog;

        EditText _activedateedit;
        EditText _startdate;
        EditText _enddate;
        DateTime _dtstart;
        DateTime _dtend;

        public TextView lblTotal;
        public bool istotal;
        public string totalformula;

        bool _isgpsok;
        bool _isgpscheck;
        bool _issaving;
        bool isbackballed;
        bool _isfilteropened;

        /// <summary>
        /// The page form. puniqueid is the entry's id ("" for single forms); pismulti is true when
        /// the multi-entry list opens it. Nothing is built until OpenPage.
        /// </summary>
        public customForm(CustomActivity pactivity, int pcustomid, string puniqueid, bool pismulti, string formtext)
        {
            activity = pactivity;
            customid = pcustomid;
            _uniqueid = puniqueid;
            customformtext = formtext;
            CreateLists();
            // A sub-form dialog and the grid total find the open form through form_custom, so an
            // entry opened from the list is registered there too.
            if (pismulti)
                activity.form_custom = this;
        }

        /// <summary>
        /// The sub-form of a grid row (a grid button "f:childformid"), shown in a dialog at once.
        /// Its saved values are found under the parent form's uniqueid and the row id; OK keeps the
        /// values in the row for the parent's save.
        /// </summary>
        public customForm(CustomActivity pactivity, int pchildformid, int pmasterkeyid, CustomListData pmaster)
        {
            activity = pactivity;
            customid = pchildformid;
            masterkeyid = pmasterkeyid;
            mastercustomdata = pmaster;
            _uniqueid = activity.form_custom != null ? activity.form_custom._uniqueid : "";
            CreateLists();

            dlg = new Dialog(activity, Resource.Style.dialog);
            dlg.SetContentView(Resource.Layout.custom_form);
            PrepareCustomScreen();
            dlg.FindViewById<Button>(Resource.Id.btnSave).Click += (s, e) =>
            {
                try
                {
                    SaveOffline();
                    dlg.Dismiss();
                }
                catch (Exception ex)
                {
                    Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                }
            };
            dlg.FindViewById<Button>(Resource.Id.btnBack).Click += (s, e) =>
            {
                dlg.Cancel();
            };
            dlg.Show();
        }

        void CreateLists()
        {
            createdlistdata = new List<ListContainer>();
            createdviews = new List<View>();
            createdtabspecs = new List<TabHost.TabSpec>();
            createdlistadapters = new List<ListAdapter>();
        }

        public void Dispose()
        {
            CallDispose();
        }

        /// <summary>
        /// Releases the dialogs, grid adapters and views the form holds. Safe to run more than
        /// once.
        /// </summary>
        public void CallDispose()
        {
            if (keypaddialog != null)
                keypaddialog.Dispose();
            keypaddialog = null;
            if (filterdialog != null)
                filterdialog.Dispose();
            filterdialog = null;
            scanner = null;
            if (createdlistadapters != null)
            {
                for (int i = 0; i < createdlistadapters.Count; i++)
                {
                    if (createdlistadapters[i] != null)
                        createdlistadapters[i].Dispose();
                }
                createdlistadapters.Clear();
            }
            if (createdviews != null)
            {
                for (int i = 0; i < createdviews.Count; i++)
                {
                    if (createdviews[i] != null)
                        createdviews[i].Dispose();
                }
                createdviews.Clear();
            }
            if (createdtabspecs != null)
                createdtabspecs.Clear();
            if (dlg != null)
                dlg.Dispose();
            dlg = null;
            lblTotal = null;
        }

        /// <summary>
        /// The grid entry (type 7) whose list sits in the same layout as the bar holding the
        /// tapped filter or barcode button.
        /// </summary>
        ListContainer GetButtonGrid(object sender)
        {
            IViewParent bar = ((View)sender).Parent;
            for (int i = 0; i < createdlistdata.Count; i++)
            {
                if (createdlistdata[i].fieldtype == 7 && ((View)createdlistdata[i].dataobject).Parent == ((View)bar).Parent)
                    return createdlistdata[i];
            }
            return null;
        }

        /// <summary>
        /// Scans a code and shows the grid row whose barcode column (the button's Tag) holds it.
        /// </summary>
        void ButtonBarcode_Click(object sender, EventArgs e)
        {
            ListContainer grid = GetButtonGrid(sender);
            int brinx = Convert.ToInt32(((View)sender).Tag.ToString());
            if (grid == null || brinx == -1)
                return;

            if (scanner == null)
                scanner = new ZXing.Mobile.MobileBarcodeScanner(activity);
            scanner.UseCustomOverlay = false;
            if (App.Current.langinx == 0)
            {
                scanner.CameraUnsupportedMessage = "Kameranız bu işlem için uyumsuz!!!";
                scanner.TopText = "Kamerayı 6 cm uzaklıkta sabitleyiniz.";
                scanner.BottomText = "Barkod otomatik okuyuncaya kadar bekleyiniz.!";
            }
            scanner.Scan().ContinueWith(t =>
            {
                if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    HandleScanResult(t.Result, (ListView)grid.dataobject, brinx);
            });
        }

        /// <summary>
        /// Opens the filter dialog of the grid. The dialog writes into the adapter's filter values;
        /// on OK the rows are filtered again when it closes.
        /// </summary>
        void FilterButton_Click(object sender, EventArgs e)
        {
            if (_isfilteropened)
                return;
            ListContainer grid = GetButtonGrid(sender);
            if (grid == null)
                return;
            _isfilteropened = true;
            ListAdapter adapter = (ListAdapter)((ListView)grid.dataobject).Adapter;
            filterdialog = new filterForm(activity, grid.layoutid, adapter.filterfieldnms, adapter.filtervalues);
            filterdialog.dlg.DismissEvent += (s1, e1) =>
            {
                if (filterdialog != null && filterdialog.result)
                    adapter.FilterItems();
                ia(s1, e1);
            };
        }

        /// <summary>
        /// Records the first-visit confirmation (the CHK button's state, or "BRK" for a matched
        /// barcode) as an answer of this form, so the sync sends it with the visit.
        /// </summary>
        void AddFirstVisitButtonState(string state)
        {
            int layoutid = -1;
            for (int i = 0; i < createdlistdata.Count; i++)
            {
                if (createdlistdata[i].fieldtype == 20)
                {
                    string[] tg = ((View)createdlistdata[i].dataobject).Tag.ToString().Split('@');
                    if ((tg[0] == "CHK" && tg[3] == state) || tg[0] == state)
                        layoutid = createdlistdata[i].layoutid;
                }
            }
            using (TConnection conn = new TConnection())
            {
                conn.Conn_Ac();
                using (TQuery q = new TQuery(conn))
                {
                    q.Sp_Prepare("delete from OutMobileData where uniqueid = ? and poiid = ? and formid = ? and layoutid = ? and masterlayoutid = -1");
                    q.Sp_AddParameter("@uniqueid", DbType.String, 50, _uniqueid ?? "");
                    q.Sp_AddParameter("@poiid", DbType.Int32, App.Current.activepoi_id);
                    q.Sp_AddParameter("@formid", DbType.Int32, customid);
                    q.Sp_AddParameter("@layoutid", DbType.Int32, layoutid);
                    q.Sp_Execute();
                    q.Sp_ClearParameters();
                    q.Sp_Prepare("insert into OutMobileData values(?,?,-1,?,?,-1,-1,-1, -1,-1,-1,-1,-1, -1,-1,-1,-1,-1, 0,0,0, ?,'','', ?,?,?, '', ?, 0)");
                    q.Sp_AddParameter("@uniqueid", DbType.String, 50, _uniqueid ?? "");
                    q.Sp_AddParameter("@poiid", DbType.Int32, App.Current.activepoi_id);
                    q.Sp_AddParameter("@formid", DbType.Int32, customid);
                    q.Sp_AddParameter("@layoutid", DbType.Int32, layoutid);
                    q.Sp_AddParameter("@strval1", DbType.String, 50, state);
                    q.Sp_AddParameter("@dtval1", DbType.DateTime, DateTime.Now);
                    q.Sp_AddParameter("@dtval2", DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                    q.Sp_AddParameter("@dtval3", DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                    q.Sp_AddParameter("@rtyp", DbType.Int32, rtyp);
                    q.Sp_Execute();
                    q.Sp_ClearParameters();
                }
            }
        }
    }
}
