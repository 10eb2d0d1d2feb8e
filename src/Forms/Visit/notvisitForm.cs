/*
 * Lets the user choose a not-visit reason and enter a description for the active location (poiid),
 * stored in OutNotVisitReason. OpenPage sets the layout and wires the back and save buttons, then
 * FillInfo fills the spinner from notvisit.xml and restores a stored choice. Save replaces the
 * stored row in one transaction. Both buttons then reopen the owner form, found through
 * PoiActivity or VisitActivity according to ispoi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.Web;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SolriRel.Tools;
using SolriRel.Adapters.CustomList;
using SolriRel.Adapters.Custom;
using SolriRel.Tools.DataControls;

namespace SolriRel.Forms.Visit
{
    public class notvisitForm : Java.Lang.Object
    {
        private Activity activity;
        private ArrayAdapter<LookupData> adapter;
        private Spinner spn;
        private EditText edt;
        /// <summary>
        /// Reasons in spinner order; Save picks the chosen reason by the spinner's item id.
        /// </summary>
        private List<LookupData> lstdata = new List<LookupData>();
        /// <summary>
        /// Chooses which activity type the buttons cast activity to when returning.
        /// </summary>
        private bool ispoi;
        public notvisitForm(Activity pactivity, bool pispoi)
        {
            ispoi = pispoi;
            activity = pactivity;
        }
        /// <summary>
        /// Releases the spinner adapter and drops the reason list before the base Java object is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (adapter != null)
                adapter.Dispose();
            adapter = null;
            lstdata = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Any failure shows a toast and leaves the page up, possibly with a partly filled spinner.
        /// </summary>
        private void FillInfo()
        {
           try
            {
                edt = activity.FindViewById<EditText>(Resource.Id.notvisit_edt_desc);
                spn = activity.FindViewById<Spinner>(Resource.Id.notvisit_spinner);
                using (DataSet lookups = DataTools.ConvertToDataSet("notvisit.xml"))
                {
                    if (lookups == null)
                        throw (new Exception(Messages.WARN_FILENOTFOUND()));

                    if (lookups.Tables.Count == 0)
                        throw (new Exception(Messages.WARN_FILENOTFOUND()));

                    using (DataView view = lookups.Tables[0].DefaultView)
                    {
                        if (view.Count > 0)
                        {
                            // Adds every row of the first table, in default view order, as id and
                            // description.
                            for (int i = 0; i < view.Count; i++)
                            {
                                lstdata.Add(new LookupData(Convert.ToInt32(view[i]["id"]), view[i]["description"].ToString()));

                            }
                        }
                    }
                }
                adapter = new ArrayAdapter<LookupData>(activity,
                                                         Resource.Layout.spinneritemproperty, lstdata);
                spn.Adapter = adapter;
                // Restores stored rows for the location: each row selects its reason if present
                // and sets the text, so with several rows the last one wins.
                using (TConnection con = new TConnection())
                {
                    using (TQuery t_ = new TQuery(con))
                    {
                        t_.Open("select * from OutNotVisitReason " +
                                "  where poiid = " + App.Current.activepoi_id.ToString());
                        bool keepRecords = t_.NextRecord();
                        while (keepRecords)
                        {
                            for (int i = 0; i < lstdata.Count; i++)
                            {
                                if (lstdata[i].Id == Convert.ToInt32(t_.GetValue("notvisitreasonid")))
                                {
                                    spn.SetSelection(i, true);
                                    break;
                                }
                            }
                            edt.Text = Convert.ToString(t_.GetValue("description"));
                            keepRecords = t_.NextRecord();
                        }

                    }
                }
            }
           catch (Exception ex)
           {
               activity.RunOnUiThread(new System.Action(() =>
               {
                   activity.OnContentChanged();
                   Toast.MakeText(activity, "HATA!! " + ex.Message, ToastLength.Short).Show();
               }));
           }
        }
        /// <summary>
        /// Replaces the location's reason: the delete runs before the insert, so at most one row
        /// per poiid remains. Both run in one transaction, so a failed insert keeps the old row.
        /// </summary>
        private void Save()
        {
            using (TConnection con = new TConnection())
            {
                // Called before sqlConn is used to begin the transaction.
                con.Conn_Ac();
                using (var tr = con.sqlConn.BeginTransaction())
                using (TQuery t_ = new TQuery(con))
                {
                    t_.Execute("delete from OutNotVisitReason " +
                               "  where  poiid = " + App.Current.activepoi_id.ToString());
                    t_.Sp_Prepare("insert into OutNotVisitReason(poiid,notvisitreasonid,wdate,description)" +
                                  "values(?,?,?,?)");
                    t_.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                    // For an ArrayAdapter the item id equals the position, so this picks the
                    // reason shown in the spinner.
                    t_.Sp_AddParameter("@notvisitreasonid", System.Data.DbType.Int32, lstdata[Convert.ToInt32(spn.SelectedItemId)].Id);
                    t_.Sp_AddParameter("@wdate", DbType.DateTime, DateTime.Now);
                    // The description parameter is sized to 2000 characters.
                    t_.Sp_AddParameter("@description", DbType.String, 2000, edt.Text);
                    t_.Sp_Execute();
                    t_.Sp_ClearParameters();
                    tr.Commit();
  }
            }

        }
        public void OpenPage()
        {
            activity.SetContentView(Resource.Layout.notvisit);
            if (App.Current.themeid == 1)
            {
                LinearLayout ll = activity.FindViewById<LinearLayout>(Resource.Id.backgroundOrange);
                ll.SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.logo));
            }
            // Back returns without saving; for a visit the visit menu is also refilled.
            activity.FindViewById<Button>(Resource.Id.notvisit_btn_back).Click += new EventHandler((sender1, e1) =>
            {
                if (ispoi)
                {
                         ((PoiActivity)activity).frm.OpenPage();
                }
                else
                    {
                        ((VisitActivity)activity).form_visit.OpenPage();
                        ((VisitActivity)activity).form_visit.FillVisitMenu();
                    }
            });
            activity.FindViewById<Button>(Resource.Id.notvisit_btn_save).Click += new EventHandler((sender1, e1) =>
            {
                // When saving fails the page stays open and the error is shown as a toast.
                try
                {
                    Save();
                    if (ispoi)
                      {
                          ((PoiActivity)activity).frm.OpenPage();
                      }
                    else
                    {
                        ((VisitActivity)activity).form_visit.OpenPage();
                        ((VisitActivity)activity).form_visit.FillVisitMenu();
                    }
                }
                catch (Exception ex)
                {
                    activity.RunOnUiThread(new System.Action(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, "HATA!! " + ex.Message, ToastLength.Short).Show();
                    }));
                }
            });
            // Runs after SetContentView because it looks up the spinner and text box in the new
            // layout.
            FillInfo();
        }
    }
}
