/*
 * Builds the duty list page: it reads duty definitions from duties.xml, filters them by mode,
 * marks those that already have a row in the OutDuties table, and binds the result to a ListView.
 * OpenPage sets the layout, fills the list, and wires the exit button and item clicks. A click
 * hands the chosen duty id to a dutyForm, which takes over the page. The data list and the adapter
 * are rebuilt together on each fill, so a list position matches the same index in data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using System.Data;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using SolriRel.Adapters.Custom;
using Mono.Data.Sqlite;


namespace SolriRel.Forms
{
    /// <summary>
    /// Lists duties from duties.xml, either the public ones or those for the current store. Duties
    /// already answered in OutDuties get "(*)" in front.
    /// </summary>
    public class dutylistForm : IDisposable
    {
        /// <summary>
        /// True selects public duties; false selects non-public duties, filtered by the store
        /// assignments in dutypois.xml.
        /// </summary>
        bool _ispublic;
        /// <summary>
        /// Only passed on to each dutyForm; the filtering in FillDuties reads
        /// App.Current.activepoi_id instead.
        /// </summary>
        int poiid;
        DutyActivity activity;
        /// <summary>
        /// Entries backing the adapter; position i in the ListView is data[i], which lst_ItemClick
        /// relies on to find the duty id.
        /// </summary>
        List<SolriRel.Adapters.Custom.LookupData> data;
        ArrayAdapter<LookupData> adapter;
        ListView lst;
        /// <summary>
        /// The duty page opened from this list, kept so it can be disposed before a new one is made
        /// or when the list is shown again.
        /// </summary>
        dutyForm dutyfrm;

        /// <summary>
        /// Edit and delete labels, read from Messages when the instance is created.
        /// </summary>
        readonly string[] selectitems =
        {
            Messages.TXT_EDIT(),
            Messages.TXT_DELETE()
        };


        /// <summary>
        /// Only stores its arguments; nothing is shown until OpenPage is called.
        /// </summary>
        public dutylistForm(DutyActivity pactivity, bool pispublic, int ppoiid)
        {
            activity = pactivity;
            _ispublic = pispublic;
            poiid = ppoiid;
        }

        public void Dispose()
        {
            CallDispose();
        }

        /// <summary>
        /// Releases the adapter and drops the list entries; a later FillDuties builds both again.
        /// </summary>
        private void CallDispose()
        {
            if (adapter != null)
                adapter.Dispose();
            adapter = null;
            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i] != null)
                        data[i] = null;
                }
                data = null;
            }
        }

        /// <summary>
        /// Any exception, including a missing or empty duties.xml, ends the load early and is shown
        /// as a long toast, and the adapter is not replaced in that case.
        /// </summary>
        private void FillDuties()
        {
            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i] != null)
                        data[i] = null;
                }
                data = null;
            }
            System.GC.Collect(System.GC.MaxGeneration);
            data = new List<LookupData>();
            // The last argument makes the dialog non-cancelable, so the user cannot dismiss it
            // while the load runs.
            ProgressDialog prg = ProgressDialog.Show(activity, Messages.TXT_LOADING(), Messages.TXT_PLEASEWAIT(), false, false);
            try
            {
                using (TConnection conn = new TConnection())
                {
                    using (TQuery q = new TQuery(conn))
                    {
                        // Only the first table of duties.xml is read; each row needs id,
                        // description and ispublic columns.
                        using (DataSet dschk = DataTools.ConvertToDataSet("duties.xml"))
                        {
                            if (dschk == null)
                                throw new Exception(Messages.WARN_FILENOTFOUND());
                            if (dschk.Tables.Count == 0)
                                throw new Exception(Messages.WARN_FILENOTFOUND());
                            // Public mode: only rows with ispublic true, answered at any point.
                            if (_ispublic)
                            {
                                // This branch issues commands on sqlConn directly instead of
                                // through TQuery.Open, which would open the connection itself, so
                                // the connection must be opened here first.
                                conn.Conn_Ac();
                                for (int i = 0; i < dschk.Tables[0].Rows.Count; i++)
                                {
                                    if (Convert.ToBoolean(dschk.Tables[0].Rows[i]["ispublic"]))
                                    {
                                        string fillstr = "";
                                        using (SqliteCommand cmd = conn.sqlConn.CreateCommand())
                                        {
                                            // ExecuteScalar returns null for an empty result, so
                                            // any row for this duty id, whatever its poiid, turns
                                            // a description X into the label (*)X.
                                            cmd.CommandText = "select dutyid from OutDuties where dutyid = ?";
                                            cmd.Parameters.Add("@dutyid", DbType.Int32).Value = Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]);
                                            if (cmd.ExecuteScalar() != null)
                                                fillstr = "(*)";
                                        }
                                        data.Add(new LookupData(Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]), fillstr + Convert.ToString(dschk.Tables[0].Rows[i]["description"])));
                                    }
                                }
                            }
                            else
                            {
                                // dutypois.xml links duties to stores through its dutyid and poiid
                                // columns.
                                using (DataSet dsdutypoi = DataTools.ConvertToDataSet("dutypois.xml"))
                                {
                                    for (int i = 0; i < dschk.Tables[0].Rows.Count; i++)
                                    {
                                        if (Convert.ToBoolean(dschk.Tables[0].Rows[i]["ispublic"]) == false)
                                        {
                                            // With no table in dutypois.xml, the else branch below
                                            // lists every non-public duty and checks answers for
                                            // the active store.
                                            if (dsdutypoi.Tables.Count > 0)
                                            {
                                                // Set when any assignment row names this duty,
                                                // whatever its store.
                                                bool bulundu = false;
                                                for (int j = 0; j < dsdutypoi.Tables[0].Rows.Count; j++)
                                                {
                                                    if (dsdutypoi.Tables[0].Rows[j]["dutyid"].ToString() == dschk.Tables[0].Rows[i]["id"].ToString())
                                                    {
                                                        bulundu = true;
                                                        // Example: a duty 7 with rows (7, store 3) and (7,
                                                        // store 5) is listed only when the active store is 3
                                                        // or 5; the break after adding keeps a second
                                                        // matching row from adding it twice.
                                                        if ( App.Current.activepoi_id == Convert.ToInt32(dsdutypoi.Tables[0].Rows[j]["poiid"]))
                                                        {
                                                            string fillstr = "";
                                                            // Unlike the public branch, the answer check is
                                                            // limited to the active store; OutDuties keys its
                                                            // rows by duty and store.
                                                            q.Open("select dutyid from OutDuties " +
                                                                " where dutyid = " + Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]).ToString() + 
                                                                "  and poiid = " + App.Current.activepoi_id.ToString()??"");
                                                            if (q.NextRecord())
                                                            {
                                                                fillstr = "(*)";
                                                            }
                                                            q.Close();
                                                            data.Add(new LookupData(Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]), fillstr + Convert.ToString(dschk.Tables[0].Rows[i]["description"])));
                                                            break;
                                                        }
                                                    }
                                                }
                                                // A duty with no assignment row at all is listed for
                                                // every store.
                                                if (bulundu == false)
                                                {
                                                    string fillstr = "";
                                                    q.Open("select dutyid from OutDuties " +
                                                        " where dutyid = " + Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]).ToString() +
                                                        "  and poiid = " + App.Current.activepoi_id.ToString() ?? "");
                                                    if (q.NextRecord())
                                                    {
                                                        fillstr = "(*)";
                                                    }
                                                    q.Close();
                                                    data.Add(new LookupData(Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]), fillstr + Convert.ToString(dschk.Tables[0].Rows[i]["description"])));
                                                }
                                            }
                                            else
                                            {
                                                string fillstr = "";
                                                q.Open("select dutyid from OutDuties " +
                                                    " where dutyid = " + Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]).ToString() +
                                                    "  and poiid = " + App.Current.activepoi_id.ToString() ?? "");
                                                if (q.NextRecord())
                                                {
                                                    fillstr = "(*)";
                                                }
                                                q.Close();
                                                data.Add(new LookupData(Convert.ToInt32(dschk.Tables[0].Rows[i]["id"]), fillstr + Convert.ToString(dschk.Tables[0].Rows[i]["description"])));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The adapter is replaced on the UI thread, since Android views may only be
                // changed there.
                activity.RunOnUiThread(() =>
                {
                    if (adapter != null)
                        adapter.Dispose();
                    adapter = null;
                    // ArrayAdapter shows each entry through its ToString.
                    adapter = new ArrayAdapter<LookupData>(activity, 2130903043, data);
                    lst.Adapter = (ArrayAdapter)adapter;
                });
            }
            catch (Exception e)
            {
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, e.Message, ToastLength.Long).Show();
                });
            }
            // Placed outside the try so the dialog is closed after both success and failure.
            if (prg != null)
            {
                prg.Dismiss();
                prg.Dispose();
            }
            prg = null;
        }

        /// <summary>
        /// Each call sets the layout again and reloads the duties, so the page can be reopened on
        /// the same instance.
        /// </summary>
        public void OpenPage()
        {
            // This must come before the FindViewById calls, and lst must be found before
            // FillDuties because FillDuties assigns lst.Adapter.
            activity.SetContentView(Resource.Layout.dutylistform);

            lst = activity.FindViewById<ListView>(Resource.Id.lst);
            FillDuties();

            // Removing the handler before adding it keeps a repeated OpenPage from attaching
            // lst_ItemClick twice to the same view.
            lst.ItemClick -= new EventHandler<AdapterView.ItemClickEventArgs>(lst_ItemClick);
            lst.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lst_ItemClick);

            using (Button btncikis = activity.FindViewById<Button>(Resource.Id.btncikis))
            {
                btncikis.Click += delegate(object sender1, EventArgs e1)
                {
                    // Public mode just closes the activity; store mode first starts VisitActivity
                    // and then closes this one.
                    if (_ispublic )
                    {
                        activity.Finish();
                    }
                    else
                    {
                        Intent oldform = new Intent(activity, typeof(VisitActivity));
                        activity.StartActivity(oldform);
                        activity.Finish();
                    }
                };
            }
            using (Button btnsend = activity.FindViewById<Button>(Resource.Id.btnsend))
            {
                // The send button is hidden on this page.
                btnsend.Visibility = ViewStates.Gone;
            }
            // A dutyForm left from an earlier click is released now that the list is showing
            // again.
            if (dutyfrm != null)
                dutyfrm.Dispose();
            dutyfrm = null;
            System.GC.Collect(System.GC.MaxGeneration);
        }

        private void lst_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
                // Position -1 means no row; any other value indexes data, whose Id stays the plain
                // duty id even when the label carries (*).
                if (e.Position > -1)
                {
                    if (dutyfrm != null)
                        dutyfrm.Dispose();
                    dutyfrm = null;
                    // The new form gets the same mode and poiid this list was made with, and it
                    // replaces the page in its OpenPage.
                    dutyfrm = new dutyForm(activity, data[e.Position].Id, _ispublic, poiid);
                    dutyfrm.OpenPage();
                }
        }
    }
}
