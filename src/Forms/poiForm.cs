/*
 * Drives a point-list screen inside a host PoiActivity. It reads points from pois.xml, picks which
 * ones to show by weekday route, by group value or by a waiting flag, narrows them by the search
 * box and shows them through a PoiAdapter. OpenPage must run first, because it binds the list
 * view, the search box and the buttons that FillPois and the click handlers use. FillPois builds
 * poidata on a worker thread; then, on the UI thread, it drops duplicate ids, orders the rows into
 * SortedList and binds the list. A row tap stores the row's position and offers a menu. The menu's
 * handler starts a visit, a not-visit form, a custom info form, a map or a visit-time dialog,
 * mostly handing the chosen point to later screens through App.Current fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Linq;
using System.Threading;
using SolriRel.Tools.DataControls;
using SolriRel.Tools;
using SolriRel.Adapters.Poi;
using Android.Net;
using SolriRel.Forms.Visit;

namespace SolriRel.Forms
{
    /// <summary>
    /// Holds the screen's state between calls. One instance serves every event handler it wires, so
    /// fields such as SortedList, _tmp_selectedid, lat and lng carry data from one handler to the
    /// next. Dispose only releases the menu dialog, the adapter and poidata.
    /// </summary>
    public class poiForm : IDisposable
    {
        /// <summary>
        /// Only keeps the host activity; no view is touched until OpenPage runs.
        /// </summary>
        public poiForm(PoiActivity pactivity)
        {
            activity = pactivity;
        }

        private PoiActivity activity;
        /// <summary>
        /// Selects the rows FillPois loads. Values 1 to 7 match the wday column of route.xml: 1 is
        /// Monday and 7 is Sunday, taken from DayOfWeek with Sunday's 0 moved to 7. Value 8 loads
        /// every point that passes the group and search filters, and 9 loads points whose iswaiting
        /// flag is true.
        /// </summary>
        private int activeday;
        /// <summary>
        /// Nine labels offered when not in group mode. day_DlgClick turns the picked index k into
        /// activeday k + 1, so the eighth and ninth entries select modes 8 and 9.
        /// </summary>
        readonly string[] days = new string[] { Language.GET_MSG_PZT(), Language.GET_MSG_SAL(), Language.GET_MSG_CAR(), Language.GET_MSG_PER(), Language.GET_MSG_CUM(), Language.GET_MSG_CMT(), Language.GET_MSG_PAZ(), Language.GET_MSG_ALL(), Language.GET_MSG_YENINOKTA() };
        /// <summary>
        /// Distinct values of the group column, built by PrepareMnData. It stays null while the
        /// group field parameter is empty, and its indexes match the items of the group dialog.
        /// </summary>
        string[] mndata;
        string mnfield = "";
        /// <summary>
        /// Group value that mode 8 compares against when _ismanager is set and mnfield is not
        /// empty. It holds "|" until a group is picked. An empty value makes FillPois return
        /// without binding any list.
        /// </summary>
        string selectedfiltervalue = "|";
        /// <summary>
        /// The ordered list the adapter shows; list positions and _tmp_selectedid index into this
        /// list, not into poidata.
        /// </summary>
        List<DataPoi> SortedList = null;
        /// <summary>
        /// Rows gathered by the worker in load order. Mode 9 can add the same id twice; the UI step
        /// removes such repeats before sorting.
        /// </summary>
        List<DataPoi> poidata;
        PoiAdapter adapter_poi;
        ListView lst_poi;
        EditText edt_search;
        /// <summary>
        /// Position of the last tapped row in SortedList, read later by the menu, confirm and
        /// dismiss handlers.
        /// </summary>
        int _tmp_selectedid;
        /// <summary>
        /// Menu dialog of the last row tap. It is replaced on each tap and released by CallDispose
        /// or by the visit-commit dismiss handler.
        /// </summary>
        AlertDialog dlg = null;
        /// <summary>
        /// Whether OutPoiGPS holds a position for the tapped point; lat and lng hold that position
        /// only while this is true.
        /// </summary>
        bool _isgpsexists = false;
        /// <summary>
        /// Set once chiefmerchvisits.xml has any row and never cleared in this class, so it fixes
        /// the menu layout for every later tap.
        /// </summary>
        bool _ischief = false;
        double lat, lng;
        bool _ismanager = false;
        visitcommitForm visitcommitform;
        public SolriRel.Forms.Visit.notvisitForm notvisitform;
        /// <summary>
        /// Form ids from the mobileforms.xml rows with typ 2 and typ 4. A value of -1 means no such
        /// row or a read error; the row menu and the new-point button then show a warning instead
        /// of opening CustomActivity.
        /// </summary>
        int poi_customformid = -1;
        int poi_newpoiid = -1;
        /// <summary>
        /// Result of CheckDuty. When true, the new-point button and the row menu show a warning
        /// toast but still go on.
        /// </summary>
        bool _ismandatorydutyexists = false;
        public Button btnnewpoi;

        public void Dispose()
        {
            CallDispose();
        }

        /// <summary>
        /// Walks the public duties in duties.xml in file order and stops at the first one with no
        /// OutDuties row. The flag becomes true only if that first unrecorded duty is mandatory.
        /// For example, with public duties A recorded, B unrecorded and optional, and C unrecorded
        /// and mandatory, the loop stops at B and the flag stays false. Any error leaves the flag
        /// false, because it is reset before the try.
        /// </summary>
        public void CheckDuty()
        {
            try
            {
                _ismandatorydutyexists = false;

                using (TConnection conn = new TConnection())
                {
                    using (TQuery query1 = new TQuery(conn))
                    {
                        using (DataSet ds = Tools.DataTools.ConvertToDataSet("duties.xml"))
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                if (Convert.ToBoolean(ds.Tables[0].Rows[i]["ispublic"]))
                                {
                                    // The id goes through Convert.ToInt32 and then ToString, so
                                    // only a whole number reaches the SQL text.
                                    query1.Open("select dutyid from OutDuties  where dutyid = " + Convert.ToInt32(ds.Tables[0].Rows[i]["id"]).ToString());
                                    if (query1.NextRecord() == false)
                                    {
                                        if (Convert.ToBoolean(ds.Tables[0].Rows[i]["ismandatory"]))
                                        {
                                            _ismandatorydutyexists = true;
                                        }

                                        break;
                                    }
                                    else
                                    {
                                        query1.Close();
                                    }
                                }
                            }
                        }
                    }
                }

                // Forces a full collection once the connection, query and data set have been
                // released.
                GC.Collect(GC.MaxGeneration);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Releases the row menu dialog and the adapter and drops poidata. SortedList, the list
        /// view's binding and the child forms are left as they are. Called by Dispose and by the
        /// back button before the activity finishes.
        /// </summary>
        private void CallDispose()
        {
            if (this.dlg != null)
            {
                this.dlg.Dispose();
            }

            this.dlg = null;

            if (this.adapter_poi != null)
            {
                this.adapter_poi.Dispose();
            }

            this.adapter_poi = null;

            if (this.poidata != null)
            {
                for (int i = 0; i < poidata.Count; i++)
                {
                    if (poidata[i] != null)
                    {
                        poidata[i] = null;
                    }
                }

                this.poidata = null;
            }
        }

        /// <summary>
        /// Takes the id of the first mobileforms.xml row whose typ is 2; the second row-menu entry
        /// opens that form. No match, or any error, leaves poi_customformid unchanged: -1 unless an
        /// earlier call found one.
        /// </summary>
        private void GetPoiCustomFormId()
        {
            try
            {
                using (DataSet ds_files = Tools.DataTools.ConvertToDataSet("mobileforms.xml"))
                {
                    using (DataView dv_story = ds_files.Tables[0].DefaultView)
                    {
                        dv_story.RowFilter = " typ = 2";
                        if (dv_story.Count > 0)
                        {
                            poi_customformid = Convert.ToInt32(dv_story[0]["id"]);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same lookup for typ 4. The new-point button sends this id to CustomActivity both as an
        /// intent extra and as App.Current.poi_customformid.
        /// </summary>
        private void GetNewPoiCustomFormId()
        {
            try
            {
                using (DataSet ds_files = Tools.DataTools.ConvertToDataSet("mobileforms.xml"))
                {
                    using (DataView dv_story = ds_files.Tables[0].DefaultView)
                    {
                        dv_story.RowFilter = " typ = 4";
                        if (dv_story.Count > 0)
                        {
                            poi_newpoiid = Convert.ToInt32(dv_story[0]["id"]);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds mndata from the column named by the manager group parameter. Rows are sorted
        /// ascending on that column, DBNull values are skipped and each text is kept once, in
        /// first-seen order; for example, values B, A, B give mndata = [A, B]. An empty parameter
        /// leaves mndata untouched. A missing or empty pois.xml throws, and OpenPage catches that
        /// to leave group mode.
        /// </summary>
        private void PrepareMnData()
        {
            mnfield = Tools.Parameters.GetParamManagerGroupField();
            if (mnfield != "")
            {
                using (DataSet ds = Tools.DataTools.ConvertToDataSet("pois.xml"))
                {
                    if (ds == null)
                    {
                        throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                    }
                    if (ds.Tables.Count == 0)
                    {
                        throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                    }

                    List<string> template_group = new List<string>();

                    DataView dv = ds.Tables[0].DefaultView;
                    // Sorting first gives the dialog entries the column's order; IndexOf then only
                    // has to drop repeats.
                    dv.Sort = mnfield + " ASC ";

                    for (int i = 0; i < dv.Count; i++)
                    {
                        if (dv[i][mnfield] != System.DBNull.Value)
                        {
                            if (template_group.IndexOf(dv[i][mnfield].ToString()) == -1)
                            {
                                template_group.Add(dv[i][mnfield].ToString());
                            }
                        }
                    }

                    mndata = new string[template_group.Count];
                    for (int i = 0; i < template_group.Count; i++)
                    {
                        mndata[i] = template_group[i];
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the shown list from scratch. It unbinds and disposes the old adapter and drops
        /// poidata and SortedList, then fills poidata on a new thread under a modal progress
        /// dialog. The branch taken depends on activeday. The UI-thread step removes duplicate ids,
        /// orders by ordno and binds a new PoiAdapter. Errors in the clearing step are ignored;
        /// errors on the worker close the progress dialog and show their message as a toast.
        /// lst_poi and edt_search must already be set by OpenPage.
        /// </summary>
        public void FillPois()
        {
            try
            {
                if (this.poidata != null)
                {
                    for (int i = 0; i < poidata.Count; i++)
                    {
                        if (poidata[i] != null)
                        {
                            poidata[i] = null;
                        }
                    }

                    this.poidata = null;
                }

                // The list is unbound before the old adapter is disposed, so the view no longer
                // refers to it.
                lst_poi.Adapter = null;
                if (adapter_poi != null)
                {
                    adapter_poi.Dispose();
                }
                adapter_poi = null;
                if (this.SortedList != null)
                {
                    this.SortedList.Clear();
                }
                this.SortedList = null;
            }
            catch
            {
            }

            // A fresh list is set on the calling thread before the worker starts, so the worker
            // always appends to an empty list.
            this.poidata = new List<DataPoi>();

            // Shown as non-cancelable. Every worker path, including the early return and the
            // catch, dismisses it.
            ProgressDialog progressDialog = ProgressDialog.Show(activity, Tools.Messages.TXT_LOADING(), Tools.Messages.TXT_PLEASEWAIT(), false, false);
            new Thread(new ThreadStart(delegate
            {
                try
                {
                    using (DataSet ds = Tools.DataTools.ConvertToDataSet("pois.xml"))
                    {
                        if (ds == null)
                        {
                            throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                        }
                        if (ds.Tables.Count == 0)
                        {
                            throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                        }

                        // Values above 7 are the non-route modes; a value above 9 would add
                        // nothing and bind an empty list.
                        if (activeday > 7)
                        {
                            if (activeday == 8)
                            {
                                // With no group value there is nothing to show. The worker closes
                                // the dialog and returns before the UI step, so the list stays
                                // unbound after the clearing above.
                                if (string.IsNullOrEmpty(selectedfiltervalue) == true)
                                {
                                    if (progressDialog != null)
                                    {
                                        progressDialog.Dismiss();
                                        progressDialog.Dispose();
                                    }
                                    progressDialog = null;
                                    return;
                                }

                                using (TConnection conn = new TConnection())
                                {
                                    conn.Conn_Ac();

                                    // Sorting by description makes the row index i, stored as
                                    // ordno, produce alphabetical order in the final list.
                                    DataView dvpois = ds.Tables[0].DefaultView;

                                    dvpois.Sort = "description ASC";

                                    for (int i = 0; i < dvpois.Count; i++)
                                    {
                                        bool filter = false;

                                        // Skips a point id that is already added, so an id
                                        // repeated in pois.xml appears once.
                                        for (int j = 0; j < poidata.Count; j++)
                                        {
                                            if (poidata[j].id == Convert.ToInt32(dvpois[i]["id"]))
                                            {
                                                filter = true;
                                                break;
                                            }
                                        }

                                        if (filter == false)
                                        {
                                            // Group filtering applies only in manager mode with a
                                            // group column. The row's value must then equal
                                            // selectedfiltervalue exactly, compared as text.
                                            if (mnfield != "" && _ismanager)
                                            {
                                                filter = true;

                                                if (Convert.ToString(dvpois[i][mnfield]) == selectedfiltervalue)
                                                {
                                                    filter = false;
                                                }
                                            }

                                            if (filter == false)
                                            {
                                                // Search is a case-insensitive substring match on
                                                // description, using ToUpper on both sides. An empty
                                                // box lets every row through. For example, typing
                                                // "mar" matches "MARKET 2".
                                                if (this.edt_search.Text != "" && this.edt_search.Text != null)
                                                {
                                                    filter = true;

                                                    if (Convert.ToString(dvpois[i]["description"]).ToUpper().IndexOf(this.edt_search.Text.ToUpper()) != -1)
                                                    {
                                                        filter = false;
                                                    }
                                                }
                                            }

                                            if (filter == false)
                                            {
                                                // Mode 8 has no route hours, so each entry gets the
                                                // placeholder 00:00 times and its sorted index as
                                                // ordno. IsVisited is checked on the open connection
                                                // for every row added.
                                                poidata.Add(new DataPoi(Convert.ToInt32(dvpois[i]["id"]), Convert.ToString(dvpois[i]["description"]) + " [00:00-00:00]", VisitControl.IsVisited(Convert.ToInt32(dvpois[i]["id"]), conn), "00:00", "00:00", i));
                                            }
                                        }
                                    }

                                    conn.Conn_Kapa();
                                }
                            }
                            else if (activeday == 9)
                            {
                                using (TConnection conn = new TConnection())
                                {
                                    conn.Conn_Ac();

                                    // Mode 9 walks the table in file order, so ordno follows
                                    // pois.xml order.
                                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                    {
                                        bool filter = false;

                                        try
                                        {
                                            // A missing or unconvertible iswaiting value counts as
                                            // false, which skips the row.
                                            filter = Convert.ToBoolean(ds.Tables[0].Rows[i]["iswaiting"]);
                                        }
                                        catch
                                        {
                                        }

                                        if (filter == true)
                                        {
                                            // Here the flag means keep: a non-empty search turns
                                            // it off unless the description contains the text.
                                            if (this.edt_search.Text != "" && this.edt_search.Text != null)
                                            {
                                                filter = false;

                                                if (Convert.ToString(ds.Tables[0].Rows[i]["description"]).ToUpper().IndexOf(this.edt_search.Text.ToUpper()) != -1)
                                                {
                                                    filter = true;
                                                }
                                            }
                                        }

                                        if (filter == true)
                                        {
                                            poidata.Add(new DataPoi(Convert.ToInt32(ds.Tables[0].Rows[i]["id"]), Convert.ToString(ds.Tables[0].Rows[i]["description"]) + " [00:00-00:00]", VisitControl.IsVisited(Convert.ToInt32(ds.Tables[0].Rows[i]["id"]), conn), "00:00", "00:00", i));
                                        }
                                    }

                                    conn.Conn_Kapa();
                                }
                            }
                        }
                        else
                        {
                            // Route mode shows a point only if route.xml has a row with its
                            // customerid and a wday equal to activeday.
                            using (DataSet ds_files = Tools.DataTools.ConvertToDataSet("route.xml"))
                            {
                                if (ds_files == null)
                                {
                                    throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                                }
                                if (ds_files.Tables.Count == 0)
                                {
                                    throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                                }

                                using (DataView dv_story = ds_files.Tables[0].DefaultView)
                                {
                                    using (TConnection conn = new TConnection())
                                    {
                                        conn.Conn_Ac();

                                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                                        {
                                            // The RowFilter is reset for each point; the id passes
                                            // through Convert.ToInt32, so the filter text holds
                                            // only numbers. When a point has several route rows
                                            // for the day, only the first in view order supplies
                                            // the hours and ordno.
                                            dv_story.RowFilter = " customerid = " + Convert.ToInt32(ds.Tables[0].Rows[i]["id"]).ToString() + " and  wday = " + activeday.ToString();
                                            if (dv_story.Count > 0)
                                            {
                                                bool filter = false;

                                                // Keeps only the first route entry of a point
                                                // already present in poidata.
                                                for (int j = 0; j < poidata.Count; j++)
                                                {
                                                    if (poidata[j].id == Convert.ToInt32(ds.Tables[0].Rows[i]["id"]))
                                                    {
                                                        filter = true;
                                                        break;
                                                    }
                                                }

                                                if (filter == false)
                                                {
                                                    bool filter2 = false;
                                                    //TEKRARLANAN ROTA SATIRI VAR MI
                                                    for (int j = 0; j < poidata.Count; j++)
                                                    {
                                                        if (poidata[j].id == Convert.ToInt32(ds.Tables[0].Rows[i]["id"]))
                                                        {
                                                            filter2 = true;
                                                            break;
                                                        }
                                                    }

                                                    if (filter2 == false)
                                                    {
                                                        // Same case-insensitive description search as the
                                                        // other modes; a null or empty box keeps the row.
                                                        if (this.edt_search.Text != null)
                                                        {
                                                            if (this.edt_search.Text != "")
                                                            {
                                                                filter2 = true;

                                                                if (Convert.ToString(ds.Tables[0].Rows[i]["description"]).ToUpper().IndexOf(this.edt_search.Text.ToUpper()) != -1)
                                                                {
                                                                    filter2 = false;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (filter2 == false)
                                                    {
                                                        // The row text carries the route hours in brackets,
                                                        // for example "Shop [09:00-10:30]" when starthour is
                                                        // 09:00 and endhour is 10:30. The route row's RowID
                                                        // becomes ordno, so the list follows route order.
                                                        poidata.Add(new DataPoi(Convert.ToInt32(ds.Tables[0].Rows[i]["id"]), Convert.ToString(ds.Tables[0].Rows[i]["description"]) + " [" + dv_story[0]["starthour"].ToString() + "-" + dv_story[0]["endhour"].ToString() + "]", VisitControl.IsVisited(Convert.ToInt32(ds.Tables[0].Rows[i]["id"]), conn), dv_story[0]["starthour"].ToString(), dv_story[0]["endhour"].ToString(), Convert.ToInt32(dv_story[0]["RowID"])));
                                                    }
                                                }
                                            }
                                        }

                                        conn.Conn_Kapa();
                                    }
                                }
                            }
                        }
                    }

                    // Every step that touches poidata, SortedList and the list view after loading
                    // runs on the UI thread.
                    this.activity.RunOnUiThread(delegate
                    {
                        // Repeats full passes until one finds no two entries with the same id.
                        // Each hit removes the entry at j and breaks out of the inner scan. For
                        // example, ids [5, 3, 5] lose index 2 on the first pass, and the second
                        // pass finds nothing, which ends the loop.
                        bool wstart = true;
                        while (wstart)
                        {
                            wstart = false;

                            for (int i = 0; i < poidata.Count; i++)
                            {
                                for (int j = 0; j < poidata.Count; j++)
                                {
                                    if (j != i)
                                    {
                                        if (poidata[j].id == poidata[i].id)
                                        {
                                            poidata.RemoveAt(j);
                                            wstart = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // OrderBy is a stable sort, so entries with equal ordno keep their poidata
                        // order.
                        SortedList = this.poidata.OrderBy(o => o.ordno).ToList();

                        if (adapter_poi != null)
                        {
                            adapter_poi.Dispose();
                        }
                        adapter_poi = null;
                        adapter_poi = new PoiAdapter(this.activity, this.SortedList);
                        lst_poi.Adapter = adapter_poi;
                    });

                    // This dismissal runs on the worker right after the UI step is posted, so it
                    // does not wait for the list to be bound.
                    if (progressDialog != null)
                    {
                        progressDialog.Dismiss();
                        progressDialog.Dispose();
                    }
                    progressDialog = null;
                }
                catch (Exception ex)
                {
                    // On any worker failure, including the missing-file exceptions thrown above,
                    // the dialog is closed and the message is shown; this path does not rebind the
                    // list.
                    if (progressDialog != null)
                    {
                        progressDialog.Dismiss();
                        progressDialog.Dispose();
                    }
                    progressDialog = null;

                    this.activity.RunOnUiThread(delegate
                    {
                        Android.Widget.Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                    });
                }
            })).Start();
        }

        /// <summary>
        /// Sets up the screen and must run before any member that uses views. It inflates
        /// poilayout, binds lst_poi and edt_search, refreshes the duty flag, picks the starting
        /// mode and wires the buttons. Loading waits for activity.iscreated. The form ids are read
        /// only at the end, so the handlers see them once OpenPage returns.
        /// </summary>
        public void OpenPage()
        {
            this.activity.SetContentView(SolriRel.Resource.Layout.poilayout);
            lst_poi = this.activity.FindViewById<ListView>(SolriRel.Resource.Id.lstpoi);
            this.edt_search = this.activity.FindViewById<EditText>(SolriRel.Resource.Id.edt_search);

            CheckDuty();

            if (App.Current.themeid == 1)
            {
                this.activity.FindViewById<LinearLayout>(SolriRel.Resource.Id.ll00).SetBackgroundDrawable(this.activity.Resources.GetDrawable(Resource.Drawable.gri_arkaplan));
            }

            _ismanager = Tools.Parameters.IsManager();

            // A manager starts in group mode, day 8. The code falls back to today's weekday when
            // there are no groups or PrepareMnData throws or leaves mndata null.
            if (_ismanager)
            {
                activeday = 8;


                try
                {
                    PrepareMnData();

                    if (mndata == null)
                    {
                        _ismanager = false;
                        // DayOfWeek counts Sunday as 0, so Sunday becomes 7, matching the 1-to-7
                        // range used for wday in route.xml.
                        activeday = (int)DateTime.Today.DayOfWeek;
                        if (this.activeday == 0)
                        {
                            this.activeday = 7;
                        }
                    }
                    else if (mndata.Length == 0)
                    {
                        _ismanager = false;
                        activeday = (int)DateTime.Today.DayOfWeek;
                        if (this.activeday == 0)
                        {
                            this.activeday = 7;
                        }
                    }
                }
                catch
                {
                    _ismanager = false;
                    activeday = (int)DateTime.Today.DayOfWeek;
                    if (this.activeday == 0)
                    {
                        this.activeday = 7;
                    }
                }
            }
            else
            {
                activeday = (int)DateTime.Today.DayOfWeek;
                if (this.activeday == 0)
                {
                    this.activeday = 7;
                }
            }

            if (this.activity.iscreated)
            {
                FillPois();
            }

            // Removing before adding keeps a single ItemClick handler when OpenPage runs again on
            // the same list.
            lst_poi.ItemClick -= lst_poi_ItemClick;
            lst_poi.ItemClick += lst_poi_ItemClick;

            Button button1 = this.activity.FindViewById<Button>(SolriRel.Resource.Id.btn00);
            // Back button: releases the form's resources, writes cmnone as the crash command and
            // closes the activity.
            button1.Click += delegate(object sender1, EventArgs e1)
            {
                CallDispose();

                Tools.Parameters.WriteCrashCommand(SolriRel.Tools.enumCrashCommand.cmnone);
                this.activity.Finish();
            };

            button1 = this.activity.FindViewById<Button>(SolriRel.Resource.Id.btn01);
            button1.Click += delegate(object sender1, EventArgs e1)
            {
                // In group mode the dialog lists mndata; otherwise it lists the nine labels in
                // days. day_DlgClick reads the picked index the same way, by checking _ismanager.
                if (_ismanager && mndata != null)
                {
                    using (AlertDialog.Builder goster11 = new AlertDialog.Builder(this.activity))
                    {
                        goster11.SetTitle("");
                        goster11.SetItems(mndata, new EventHandler<DialogClickEventArgs>(day_DlgClick));
                        using (AlertDialog alert11 = goster11.Create())
                        {
                            alert11.Show();
                        }
                    }
                }
                else
                {
                    using (AlertDialog.Builder goster22 = new AlertDialog.Builder(this.activity))
                    {
                        goster22.SetTitle("");
                        goster22.SetItems(days, new EventHandler<DialogClickEventArgs>(day_DlgClick));
                        using (AlertDialog alert11 = goster22.Create())
                        {
                            alert11.Show();
                        }
                    }
                }
            };

            button1 = this.activity.FindViewById<Button>(SolriRel.Resource.Id.btn04);
            button1.Click += delegate(object s, EventArgs e)
            {
                // Refresh button: reloads with the current mode, group value and search text.
                FillPois();
            };

            button1 = this.activity.FindViewById<Button>(SolriRel.Resource.Id.btn06);
            btnnewpoi = button1;
            // New-point button. The duty warning does not block it; only a missing typ 4 form
            // stops the flow.
            btnnewpoi.Click += delegate(object sender1, EventArgs e1)
            {
                if (this._ismandatorydutyexists)
                {
                    this.activity.RunOnUiThread(delegate
                    {
                        this.activity.OnContentChanged();
                        Android.Widget.Toast.MakeText(activity, Messages.WARN_MANDATORYDUTYEXISTS2, ToastLength.Long).Show();
                    });
                }

                if (this.poi_newpoiid == -1)
                {
                    this.activity.RunOnUiThread(delegate
                    {
                        this.activity.OnContentChanged();
                        Android.Widget.Toast.MakeText(activity, Messages.WARN_NEWPOICUSTOMFORMNOTFOUND, ToastLength.Long).Show();
                    });
                    return;
                }

                ProgressDialog progressDialog = ProgressDialog.Show(activity, Tools.Messages.TXT_LOADING(), Tools.Messages.TXT_PLEASEWAIT(), false, false);

                // The worker fills the intent extras and the matching App.Current fields with
                // poiid -1 and empty descriptions. It then closes the progress dialog, opens
                // CustomActivity and finishes this activity.
                new Thread(new ThreadStart(delegate
                {
                    Intent myIntent = new Intent(activity, typeof(CustomActivity));
                    myIntent.PutExtra(Messages.INT_POIID, -1);
                    myIntent.PutExtra(Messages.INT_POIDESCRIPTION, "");
                    myIntent.PutExtra(Messages.INT_POICUSTOMFORMID, this.poi_newpoiid);
                    myIntent.PutExtra(Messages.INT_ISCUSTOMERINFO, true);
                    myIntent.PutExtra(Messages.INT_ISMERCHINFO, false);
                    myIntent.PutExtra(Messages.INT_CUSTOMFORMID, -1);
                    myIntent.PutExtra(Messages.INT_CUSTOMDESC, "");
                    myIntent.PutExtra(Messages.INT_ISCUSTOMMULTI, false);

                    App.Current.activepoi_id = -1;
                    App.Current.activepoi_description = "";
                    App.Current.poi_customformid = this.poi_newpoiid;
                    App.Current.iscustomerinfo = true;
                    App.Current.ismerchinfo = false;
                    App.Current.customid = -1;
                    App.Current.customdescription = "";
                    App.Current.iscustommulti = false;

                    if (progressDialog != null)
                    {
                        progressDialog.Dismiss();
                        progressDialog.Dispose();
                    }
                    progressDialog = null;

                    this.activity.StartActivity(myIntent);
                    this.activity.Finish();
                })).Start();
            };

            GetPoiCustomFormId();
            GetNewPoiCustomFormId();

            // Drops any visit-commit form left from an earlier use of the page.
            if (this.visitcommitform != null)
            {
                this.visitcommitform.Dispose();
            }
            this.visitcommitform = null;

            // Re-enables the new-point button each time the page is opened.
            if (this.btnnewpoi != null)
            {
                this.btnnewpoi.Clickable = true;
            }

            GC.Collect();
        }

        /// <summary>
        /// Builds the row menu for the tapped point; e.Position indexes SortedList, the list the
        /// adapter was built from. It sets _ischief when chiefmerchvisits.xml has rows and reads
        /// the point's stored position into lat and lng. It then offers two to four entries, and
        /// select_DlgClick relies on this same layout to map the indexes.
        /// </summary>
        void lst_poi_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _tmp_selectedid = e.Position;
            _isgpsexists = false;

            if (dlg != null)
            {
                dlg.Dispose();
            }
            dlg = null;

            using (AlertDialog.Builder goster = new AlertDialog.Builder(this.activity))
            {
                string[] mydata = null;

                try
                {
                    using (DataSet ds = Tools.DataTools.ConvertToDataSet("chiefmerchvisits.xml"))
                    {
                        if (ds == null)
                        {
                            throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                        }
                        if (ds.Tables.Count == 0)
                        {
                            throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                        }

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            _ischief = true;
                        }
                    }
                }
                catch
                {
                }

                using (TConnection conn = new TConnection())
                {
                    using (TQuery query1 = new TQuery(conn))
                    {
                        // Only the first OutPoiGPS row for the point is read.
                        query1.Open("select * from OutPoiGPS  where poiid = " + SortedList[_tmp_selectedid].id + "");
                        if (query1.NextRecord())
                        {
                            _isgpsexists = true;

                            lat = Convert.ToDouble(query1.GetValue("gpslat"));
                            lng = Convert.ToDouble(query1.GetValue("gpslong"));
                        }
                        query1.Close();
                    }

                    conn.Conn_Kapa();
                }

                // Layouts by index: a non-chief with a position gets visit, info and where;
                // without a position, visit and info. A chief with a position also gets visit info
                // at index 3; a chief without one gets visit info at index 2.
                if (_ischief == false)
                {
                    if (_isgpsexists)
                    {
                        mydata = new string[3] { Tools.Messages.TXT_VISIT(), Tools.Messages.TXT_POIINFO(), Tools.Messages.TXT_WHEREISPOI() };
                    }
                    else
                    {
                        mydata = new string[2] { Tools.Messages.TXT_VISIT(), Tools.Messages.TXT_POIINFO() };
                    }
                }
                else
                {
                    if (_isgpsexists)
                    {
                        mydata = new string[4] { Tools.Messages.TXT_VISIT(), Tools.Messages.TXT_POIINFO(), Tools.Messages.TXT_WHEREISPOI(), Tools.Messages.TXT_VISITINFO() };
                    }
                    else
                    {
                        mydata = new string[3] { Tools.Messages.TXT_VISIT(), Tools.Messages.TXT_POIINFO(), Tools.Messages.TXT_VISITINFO() };
                    }
                }

                goster.SetTitle(Tools.Messages.TXT_SELECTITEM);
                goster.SetItems(mydata, new EventHandler<DialogClickEventArgs>(select_DlgClick));
                dlg = goster.Create();
                dlg.Show();
            }
        }

        /// <summary>
        /// A Which of -1 is Android's positive-button value. Only the yes answer opens the
        /// not-visit form for the tapped point; the no answer does nothing.
        /// </summary>
        void CustomSorSave_DlgConfirmClick(object sender, DialogClickEventArgs e)
        {
            if (e.Which == -1)
            {
                App.Current.activepoi_id = SortedList[this._tmp_selectedid].id;
                App.Current.activepoi_description = SortedList[this._tmp_selectedid].description;

                if (this.notvisitform != null)
                {
                    this.notvisitform.Dispose();
                }
                this.notvisitform = null;

                this.notvisitform = new SolriRel.Forms.Visit.notvisitForm(this.activity, true);
                this.notvisitform.OpenPage();
            }
        }

        /// <summary>
        /// Runs the row-menu entry picked for SortedList[_tmp_selectedid]. Index 0 starts the visit
        /// flow after date, internet and distance checks, and 1 opens the typ 2 custom form. Index
        /// 2 is the map when a position exists, or the visit times for a chief without one; 3
        /// always shows the visit times. bstart chooses between the visit-commit form and the
        /// not-visit prompt.
        /// </summary>
        void select_DlgClick(object sender, DialogClickEventArgs e)
        {
            bool bstart = true;

            // The mandatory-duty toast is only a warning; handling goes on.
            if (this._ismandatorydutyexists)
            {
                this.activity.RunOnUiThread(delegate
                {
                    this.activity.OnContentChanged();
                    Android.Widget.Toast.MakeText(activity, Messages.WARN_MANDATORYDUTYEXISTS2, ToastLength.Long).Show();
                });
            }

            if (e.Which == 0)
            {
                // If the device date and time check fails, this entry does nothing.
                if (Tools.TransferControl.CheckSystemDateTimeIsExceptable(activity))
                {
                    // An INTRMH parameter makes a working connection a precondition of visiting.
                    if (Parameters.IsParamIndexExists("INTRMH") == true)
                    {
                        if (Tools.TransferControl.IsConnectionSuccess() == false)
                        {
                            this.activity.RunOnUiThread(delegate
                            {
                                this.activity.OnContentChanged();
                                Android.Widget.Toast.MakeText(activity, "INTERNET BAGLANTISI YOK!", ToastLength.Long).Show();
                            });

                            return;
                        }
                    }

                    // With a GPSAR_ parameter, the GPS service must be on, and a point with a
                    // stored position must be near the device.
                    if (Tools.Parameters.IsParamIndexExists("GPSAR_") == true)
                    {
                        if (Tools.Parameters.IsGpsServiceEnabled(activity, true) == true)
                        {
                            _isgpsexists = false;

                            // These locals hide the lat and lng fields, so this lookup leaves the
                            // item-click position untouched; only _isgpsexists is refreshed.
                            double lat = 0, lng = 0;

                            using (TConnection conn = new TConnection())
                            {
                                using (TQuery query1 = new TQuery(conn))
                                {
                                    query1.Open("select * from OutPoiGPS  where poiid = " + SortedList[this._tmp_selectedid].id + "");
                                    if (query1.NextRecord())
                                    {
                                        lat = Convert.ToDouble(query1.GetValue("gpslat"));
                                        lng = Convert.ToDouble(query1.GetValue("gpslong"));

                                        _isgpsexists = true;
                                    }
                                }
                            }

                            // A point without a stored position skips the distance check, and
                            // bstart stays true.
                            if (_isgpsexists)
                            {
                                bstart = false;

                                if (App.Current.lat != 0)
                                {
                                    // The limit is the three characters after the six-character
                                    // key; for a value such as GPSAR_150 it is 150. The distance
                                    // result is multiplied by 1000 before the comparison, and the
                                    // toast prints both numbers.
                                    int gpsltri = Convert.ToInt32(Parameters.IsParamIndexVal("GPSAR_").Substring(6, 3));
                                    double dist = Tools.TrackingHelper.distance(App.Current.lat, App.Current.lng, lat, lng, 'M') * 1000;

                                    this.activity.RunOnUiThread(delegate
                                    {
                                        this.activity.OnContentChanged();
                                        Android.Widget.Toast.MakeText(activity, "NOKTANIN " + dist.ToString() + "m YAKININDASINIZ! " + gpsltri + "m OLMALI!", ToastLength.Long).Show();
                                    });

                                    // Within the limit the visit goes ahead; otherwise bstart
                                    // stays false and the not-visit prompt appears instead.
                                    if (dist <= gpsltri)
                                    {
                                        bstart = true;
                                    }
                                    else
                                    {
                                        this.activity.RunOnUiThread(delegate
                                        {
                                            this.activity.OnContentChanged();
                                            Android.Widget.Toast.MakeText(activity, "NOKTANIN 200m YAKININDA OLMALISINI!" + dist.ToString(), ToastLength.Long).Show();
                                        });
                                    }
                                }
                                else
                                {
                                    // An App.Current.lat of 0 counts as having no current fix, and
                                    // the entry stops here after a toast.
                                    bstart = false;

                                    this.activity.RunOnUiThread(delegate
                                    {
                                        this.activity.OnContentChanged();
                                        Android.Widget.Toast.MakeText(activity, Language.GET_MSG_KONUMALINAMDI(), ToastLength.Long).Show();
                                    });

                                    return;
                                }
                            }
                        }
                        else
                        {
                            bstart = false;

                            this.activity.RunOnUiThread(delegate
                            {
                                Android.Widget.Toast.MakeText(activity, Language.GET_MSG_KONUMKAPTKR(), ToastLength.Long).Show();
                            });

                            return;
                        }
                    }

                    // visitcommitForm gets the point's description and route hours; the
                    // DismissEvent of its dialog decides the next screen from resultstatus.
                    if (bstart == true)
                    {
                        if (this.visitcommitform != null)
                        {
                            this.visitcommitform.Dispose();
                        }
                        this.visitcommitform = null;

                        this.visitcommitform = new visitcommitForm(activity, SortedList[this._tmp_selectedid].description, SortedList[this._tmp_selectedid].sdate, SortedList[this._tmp_selectedid].edate, true);

                        // On dismiss, resultstatus is read before the form is disposed, and the
                        // row menu dialog held in dlg is released too. Result 8 opens the
                        // not-visit form and 0 stays here. Result 1 starts a saved visit. Result 2
                        // opens VisitActivity with isvisitwithsaveoption false and without calling
                        // StartVisit.
                        this.visitcommitform.dlg.DismissEvent += delegate(object s1, EventArgs e1)
                        {
                            int _rs = visitcommitform.resultstatus;

                            dlg.Dispose();
                            dlg = null;

                            if (this.visitcommitform != null)
                            {
                                this.visitcommitform.Dispose();
                            }
                            this.visitcommitform = null;

                            if (_rs == 8)
                            {
                                App.Current.activepoi_id = SortedList[this._tmp_selectedid].id;
                                App.Current.activepoi_description = SortedList[this._tmp_selectedid].description;

                                if (this.notvisitform != null)
                                {
                                    this.notvisitform.Dispose();
                                }
                                this.notvisitform = null;

                                this.notvisitform = new SolriRel.Forms.Visit.notvisitForm(this.activity, true);
                                this.notvisitform.OpenPage();
                                return;
                            }
                            else if (_rs == 0)
                            {
                                return;
                            }
                            else if (_rs == 1)
                            {
                                // A manager may go on with GPS off; anyone else gets a toast and
                                // stays on this screen.
                                var gpson = Tools.Parameters.IsGpsServiceEnabled(activity, true);
                                if (gpson == false)
                                {
                                    if (_ismanager == true)
                                    {
                                        gpson = true;
                                    }
                                }
                                if (gpson == true)
                                {
                                    ProgressDialog progressDialog = ProgressDialog.Show(activity, Tools.Messages.TXT_LOADING(), Tools.Messages.TXT_PLEASEWAIT(), false, false);

                                    // The worker sets the visit state in App.Current and posts
                                    // StartVisit to the UI thread with the current coordinates. It
                                    // then closes the dialog, opens VisitActivity and finishes
                                    // this activity.
                                    new Thread(new ThreadStart(delegate
                                    {
                                        Intent myIntent = new Intent(activity, typeof(VisitActivity));

                                        App.Current.isfirstvisit = true;

                                        App.Current.activepoi_id = SortedList[this._tmp_selectedid].id;
                                        App.Current.activepoi_description = SortedList[this._tmp_selectedid].description;

                                        App.Current.poi_customformid = -1;
                                        App.Current.iscustomerinfo = false;
                                        App.Current.ismerchinfo = false;
                                        App.Current.customid = -1;
                                        App.Current.customdescription = "";
                                        App.Current.iscustommulti = false;
                                        App.Current.isvisitwithsaveoption = true;

                                        this.activity.RunOnUiThread(delegate
                                        {
                                            VisitControl.StartVisit(activity, App.Current.activepoi_id, App.Current.lat, App.Current.lng);
                                        });

                                        if (progressDialog != null)
                                        {
                                            progressDialog.Dismiss();
                                            progressDialog.Dispose();
                                        }
                                        progressDialog = null;

                                        this.activity.StartActivity(myIntent);
                                        this.activity.Finish();
                                    })).Start();
                                }
                                else
                                {
                                    this.activity.RunOnUiThread(delegate
                                    {
                                        Android.Widget.Toast.MakeText(activity, Language.GET_MSG_KONUMKAPTKR(), ToastLength.Long).Show();
                                    });
                                }
                            }
                            else if (_rs == 2)
                            {
                                Intent myIntent = new Intent(activity, typeof(VisitActivity));

                                App.Current.activepoi_id = SortedList[this._tmp_selectedid].id;
                                App.Current.activepoi_description = SortedList[this._tmp_selectedid].description;

                                App.Current.poi_customformid = -1;
                                App.Current.iscustomerinfo = false;
                                App.Current.ismerchinfo = false;
                                App.Current.customid = -1;
                                App.Current.customdescription = "";
                                App.Current.iscustommulti = false;
                                App.Current.isvisitwithsaveoption = false;

                                this.activity.StartActivity(myIntent);
                                this.activity.Finish();
                            }
                        };
                    }
                    else
                    {
                        // Reached when the distance check fails. Both buttons go to
                        // CustomSorSave_DlgConfirmClick, which acts only on yes, and
                        // SetCancelable(false) forces an answer.
                        using (AlertDialog.Builder builder = new AlertDialog.Builder(this.activity))
                        {
                            builder.SetCancelable(false);
                            builder.SetMessage("BOŞGEÇ KAYDI GİRMEK İSTER MİSİNİZ?").SetPositiveButton(Language.GET_MSG_EVET(), CustomSorSave_DlgConfirmClick).SetNegativeButton(Language.GET_MSG_HAYIR(), CustomSorSave_DlgConfirmClick).Show();
                        }
                    }
                }
            }
            else if (e.Which == 1)
            {
                // The intent carries no extras; CustomActivity gets the point, the form id and the
                // flags only through App.Current.
                if (poi_customformid != -1)
                {
                    Intent myIntent = new Intent(activity, typeof(CustomActivity));

                    App.Current.activepoi_id = SortedList[_tmp_selectedid].id;
                    App.Current.activepoi_description = SortedList[_tmp_selectedid].description;

                    App.Current.poi_customformid = this.poi_customformid;
                    App.Current.iscustomerinfo = true;
                    App.Current.ismerchinfo = false;
                    App.Current.customid = -1;
                    App.Current.customdescription = "";
                    App.Current.iscustommulti = false;
                    App.Current.isvisitwithsaveoption = true;

                    this.activity.StartActivity(myIntent);
                    this.activity.Finish();
                }
                else
                {
                    this.activity.RunOnUiThread(delegate
                    {
                        this.activity.OnContentChanged();
                        Android.Widget.Toast.MakeText(activity, Tools.Messages.WARN_POICUSTOMFORMNOTFOUND(), ToastLength.Long).Show();
                    });
                }
            }
            else if (e.Which == 2)
            {
                if (_ischief == false)
                {
                    if (_isgpsexists)
                    {
                        // The geo URI puts the stored position and the escaped description in its
                        // query. Commas become dots, so a culture with a comma decimal separator
                        // still yields 41.01 rather than 41,01.
                        Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse("geo:0,0?q=" + lat.ToString().Replace(",", ".") +
                                              "," + lng.ToString().Replace(",", ".") + " (" + System.Uri.EscapeDataString(SortedList[this._tmp_selectedid].description) + ")");
                        Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
                        this.activity.StartActivity(mapIntent);
                    }
                }
                else
                {
                    if (_isgpsexists)
                    {
                        Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse("geo:0,0?q=" + lat.ToString().Replace(",", ".") +
                                              "," + lng.ToString().Replace(",", ".") + " (" + System.Uri.EscapeDataString(SortedList[this._tmp_selectedid].description) + ")");
                        Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
                        this.activity.StartActivity(mapIntent);
                    }
                    else
                    {
                        // For a chief without a position, index 2 shows the visit times instead of
                        // a map.
                        bool visitexists = false;
                        try
                        {
                            using (System.Data.DataSet datasetz = Tools.DataTools.ConvertToDataSet("chiefmerchvisits.xml"))
                            {
                                if (datasetz == null)
                                {
                                    throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                                }
                                if (datasetz.Tables.Count == 0)
                                {
                                    throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                                }

                                // Only the first chiefmerchvisits.xml row for this point is shown,
                                // as sdate-edate in a plain dialog. A missing file or an
                                // unreadable row is swallowed and counts as no visit.
                                for (int i = 0; i < datasetz.Tables[0].Rows.Count; i++)
                                {
                                    if (Convert.ToInt32(datasetz.Tables[0].Rows[i]["poiid"]) == SortedList[this._tmp_selectedid].id)
                                    {
                                        visitexists = true;

                                        activity.RunOnUiThread(delegate
                                        {
                                            this.activity.RunOnUiThread(delegate
                                            {
                                                using (AlertDialog.Builder builder = new AlertDialog.Builder(this.activity))
                                                {
                                                    builder.SetMessage(datasetz.Tables[0].Rows[i]["sdate"].ToString() + "-" + datasetz.Tables[0].Rows[i]["edate"].ToString()).Show();
                                                }
                                            });
                                        });
                                        break;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        if (visitexists == false)
                        {
                            activity.RunOnUiThread(delegate
                            {
                                Android.Widget.Toast.MakeText(activity, "Ziyaret bilgisi yok!", ToastLength.Long).Show();
                            });
                        }
                    }
                }
            }
            else if (e.Which == 3)
            {
                bool visitexists = false;
                try
                {
                    using (System.Data.DataSet datasetz = Tools.DataTools.ConvertToDataSet("chiefmerchvisits.xml"))
                    {
                        if (datasetz == null)
                        {
                            throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                        }
                        if (datasetz.Tables.Count == 0)
                        {
                            throw new Exception(Tools.Messages.WARN_FILENOTFOUND());
                        }

                        // Same first-match search as index 2 uses for a chief without a position.
                        for (int i = 0; i < datasetz.Tables[0].Rows.Count; i++)
                        {
                            if (Convert.ToInt32(datasetz.Tables[0].Rows[i]["poiid"]) == SortedList[this._tmp_selectedid].id)
                            {
                                visitexists = true;

                                this.activity.RunOnUiThread(delegate
                                {
                                    using (AlertDialog.Builder builder = new AlertDialog.Builder(this.activity))
                                    {
                                        builder.SetMessage(datasetz.Tables[0].Rows[i]["sdate"].ToString() + "-" + datasetz.Tables[0].Rows[i]["edate"].ToString()).Show();
                                    }
                                });
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }

                // The fallback toast appears when no row matched or reading failed.
                if (visitexists == false)
                {
                    this.activity.RunOnUiThread(delegate
                    {
                        this.activity.OnContentChanged();
                        Android.Widget.Toast.MakeText(activity, "Ziyaret bilgisi yok!", ToastLength.Long).Show();
                    });
                }
            }
        }

        /// <summary>
        /// Handles both mode dialogs. In group mode the index picks an mndata value; otherwise it
        /// sets activeday to index + 1, so the third label gives 3 and the ninth gives 9. Either
        /// way, the list is then reloaded with the new choice.
        /// </summary>
        void day_DlgClick(object sender, DialogClickEventArgs e)
        {
            if (_ismanager == true)
            {
                selectedfiltervalue = mndata[e.Which];
            }
            else
            {
                this.activeday = e.Which + 1;
            }

            FillPois();
        }
    }
}
