/*
 * Lists the saved entries of one custom form for the active location (poiid) and lets the user
 * edit, delete, add, or apply up to two configured menu actions to an entry. OpenPage builds the
 * page, reads the menu actions from parameters and mobilelayouts.xml, wires the handlers and calls
 * FillCustomListMenu, which queries OutMobileData on a worker thread and fills lstdata for the
 * adapter. A tap stores the entry's uniqueid in _tmp_selectedid and shows a dialog. item_DlgClick
 * maps the chosen index to an action, and the actions that change rows reload the list.
 * GetLookupValue caches each lookup table it loads in lstusedtables until CallDispose releases
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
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
    /// <summary>
    /// Disposing only runs CallDispose, which releases the adapter, the cached lookup tables and
    /// the entry list, not the views or the action dialog.
    /// </summary>
    public class customlistForm : IDisposable
    {
        /// <summary>
        /// The index of each item is the e.Which value in item_DlgClick: 0 edit, 1 delete, 2 first
        /// menu action, 3 second menu action. Without a first caption the second action takes
        /// index 2.
        /// </summary>
        private string[] selectitems;
        /// <summary>
        /// The ListView from the customlist layout, found again on each OpenPage;
        /// FillCustomListMenu sets its adapter on the UI thread.
        /// </summary>
        private ListView lst_;
        /// <summary>
        /// Entries in display order; lst_ItemClick indexes it by list position, so it must hold the
        /// same list the adapter shows.
        /// </summary>
        private List<LookupData> lstdata;
        private CustomListAdapter adapter;
        /// <summary>
        /// Matches the id column of mobileforms.xml and the formid column of OutMobileData.
        /// </summary>
        private int customid;
        /// <summary>
        /// Action dialog for the tapped entry, disposed and rebuilt on every tap.
        /// </summary>
        private AlertDialog dlg;
        private CustomActivity activity;
        private customForm customform;
        /// <summary>
        /// Double-tap guards for the back and add buttons, cleared in OpenPage and again when the
        /// handler throws.
        /// </summary>
        private bool isbackcalled;
        private bool isaddcalled;
        private string customformtext = "";
        /// <summary>
        /// uniqueid of the last tapped entry, read by item_DlgClick after the dialog choice.
        /// </summary>
        private string _tmp_selectedid = "";
        /// <summary>
        /// Lookup tables already loaded by GetLookupValue, keyed by file name such as "city.xml".
        /// </summary>
        private List<tmpData> lstusedtables = new List<tmpData>();
        /// <summary>
        /// Set in OpenPage once either menu parameter yields a layout id; without it the dialog
        /// offers only edit and delete.
        /// </summary>
        private bool isMenuitem;
        /// <summary>
        /// Caption, column name and layout id of the first menu action; -1 means no layout was
        /// found.
        /// </summary>
        private string menuItemName = "";
        private string menuItemFieldName = "";
        private int menuItemFieldLayoutId = -1;
        /// <summary>
        /// Same for the second action, filled either from a two-part unboundscript of the first
        /// action or from its own parameter.
        /// </summary>
        private string menuItemName2 = "";
        private string menuItemFieldName2 = "";
        private int menuItemFieldLayoutId2 = -1;
        /// <summary>
        /// Only stores the arguments; nothing is shown until OpenPage runs.
        /// </summary>
        public customlistForm(CustomActivity pactivity, int pcustomid, string formtext)
        {
            activity = pactivity;
            customid = pcustomid;
            customformtext = formtext;
        }

        public void Dispose()
        {
            CallDispose();
        }
        /// <summary>
        /// Each block checks for null and then sets the field to null, so a second call does
        /// nothing.
        /// </summary>
        public void CallDispose()
        {
            if (adapter!=null)
                adapter.Dispose();
            adapter = null;
            if (lstusedtables != null)
            {
                for (int i = 0; i < lstusedtables.Count; i++)
                {
                    // The cached tables are disposed one by one because GetLookupValue kept only
                    // the table, not its DataSet.
                    lstusedtables[i].dt.Dispose();
                    lstusedtables[i].dt = null;
                }
                lstusedtables.Clear();
                lstusedtables = null;
            }
            if (lstdata != null)
            {
                for (int i = 0; i < lstdata.Count; i++)
                {
                    if (lstdata[i] != null)
                    {
                        lstdata[i] = null;
                    }
                }
                lstdata = null;
            }
        }

        /// <summary>
        /// Returns the description of the row whose id equals id in &lt;tablename&gt;.xml, or ""
        /// when no row matches. The first call for a table loads the file and caches its first
        /// table; later calls scan the cached rows. Example: ("city", 5) looks for name "city.xml",
        /// then returns the description of the row whose id reads "5". A missing file or one with
        /// no tables throws.
        /// </summary>
        private string GetLookupValue(string tablename, int id)
        {
            string tmpstr = "";
            bool isexists = false;
            for (int i = 0; i < lstusedtables.Count; i++)
            {
                if (lstusedtables[i].name == tablename + ".xml")
                {
                    isexists = true;
                    for (int c = 0; c < lstusedtables[i].dt.Rows.Count; c++)
                    {
                        // Ids are compared as text, so the row value must print exactly like the
                        // integer, e.g. "5".
                        if (lstusedtables[i].dt.Rows[c]["id"].ToString() == id.ToString())
                        {
                            tmpstr = lstusedtables[i].dt.Rows[c]["description"].ToString();
                            break;
                        }
                    }
                    // Stops after the first table with a matching name, whether or not a row
                    // matched.
                    break;
                }
            }
            if (!isexists)
            {
                DataSet lookups = DataTools.ConvertToDataSet(tablename + ".xml");
                if (lookups == null)
                    throw (new Exception(Messages.WARN_FILENOTFOUND() + " " + tablename));

                if (lookups.Tables.Count == 0)
                    throw (new Exception(Messages.WARN_FILENOTFOUND() + " " + tablename));
                tmpData ndata = new tmpData();
                ndata.name = tablename + ".xml";
                ndata.dt = lookups.Tables[0];
                lstusedtables.Add(ndata);
                // On the first load the id is found with a row filter instead of the row scan used
                // for cached tables.
                using (DataView view = lookups.Tables[0].DefaultView)
                {
                    view.RowFilter = " id = " + id.ToString();
                    if (view.Count > 0)
                    {
                        tmpstr = view[0]["description"].ToString();
                    }
                }
            }
            return tmpstr;
        }
        /// <summary>
        /// Rebuilds the list on a worker thread behind a progress dialog that cannot be cancelled.
        /// lstdata is replaced before the thread starts, and the adapter is only rebuilt once the
        /// thread has filled it (on a failure, with the entries loaded so far).
        /// </summary>
        private void FillCustomListMenu()
        {
            if (lstdata != null)
            {
                for (int i = 0; i < lstdata.Count; i++)
                {
                    if (lstdata[i] != null)
                    {
                        lstdata[i] = null;
                    }
                }
                lstdata = null;
            }
            lstdata = new List<LookupData>();
            ProgressDialog progressDialog = ProgressDialog.Show(activity, Messages.TXT_LOADING(), Messages.TXT_PLEASEWAIT(), false, false);
            Thread thread = new Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    // Running 1-based number given to each LookupData in the order rows are read.
                    int cnt = 0;
                    using (DataSet mforms = DataTools.ConvertToDataSet(@"mobileforms.xml"))
                    {
                        if (mforms == null)
                            throw (new Exception(Messages.WARN_FILENOTFOUND()));

                        if (mforms.Tables.Count == 0)
                            throw (new Exception(Messages.WARN_FILENOTFOUND() + "!"));


                        for (int c = 0; c < mforms.Tables[0].Rows.Count; c++)
                        {
                            // Only the mobileforms row for customid is used; the break after it
                            // stops the scan.
                            if (Convert.ToInt32(mforms.Tables[0].Rows[c]["id"]) == customid)
                            {
                                // Each comma-separated entry reads "layoutid:column:type" with a
                                // lookup table name as a fourth part for combos; for example
                                // "12:val1:s,15:val2:c:city" gives two captions, f0 and f1.
                                string[] fields = Convert.ToString(mforms.Tables[0].Rows[c]["multiplecaptionfields"]).Split(',');
                                using (TConnection con = new TConnection())
                                {
                                    using (TQuery t = new TQuery(con))
                                    {
                                        // One row per distinct uniqueid of this form and location;
                                        // issended is the issend of the first matching row.
                                        string query = "select distinct uniqueid, ";
                                        query += " (select msx.issend from OutMobileData msx " +
                                                        "  where msx.formid = " + Convert.ToInt32(mforms.Tables[0].Rows[c]["id"]).ToString() +
                                                        "    and msx.poiid = " + App.Current.activepoi_id.ToString() +
                                                        "    and msx.uniqueid = ms.uniqueid limit 1 ) as issended, ";
                                        for (int i = 0; i < fields.Length; i++)
                                        {
                                            string[] ars = fields[i].Split(':');
                                            // Each caption field is a subquery reading column
                                            // ars[1] from the entry's row for layout ars[0],
                                            // aliased f0, f1 and so on in field order.
                                            query += " (select f." + ars[1] + " from OutMobileData f " +
                                                      "  where f.formid = " + Convert.ToInt32(mforms.Tables[0].Rows[c]["id"]).ToString() +
                                                          "    and f.poiid = " + App.Current.activepoi_id.ToString() +
                                                          "    and f.uniqueid = ms.uniqueid " +
                                                          "    and f.layoutid = " + ars[0] + " limit 1 " +
                                                          "  ) as f" + i.ToString() + ", ";
                                        }
                                        // The constant column ends the select list after the comma
                                        // left by the last subquery.
                                        query += " '' AS temp from OutMobileData ms " +
                                                 "  where ms.formid = " + Convert.ToInt32(mforms.Tables[0].Rows[c]["id"]).ToString() +
                                                 "   and ms.poiid = " + App.Current.activepoi_id.ToString();
                                        
                                        t.Open(query);
                                        bool keepRecords = t.NextRecord();
                                        while (keepRecords)
                                        {
                                            cnt++;
                                            string showdata = "";
                                            string uniqueid = t.GetValue("uniqueid").ToString();
                                            // Type "s" appends the stored text, "c" maps the
                                            // stored id to its lookup description, and any other
                                            // type adds nothing. Each part ends with "/", so "Ann"
                                            // and "Paris" show as "Ann/Paris/".
                                            for (int i = 0; i < fields.Length; i++)
                                            {
                                                string[] ars = fields[i].Split(':');
                                                if (ars[2] == "s")//string
                                                {
                                                    showdata += Convert.ToString(t.GetValue("f" + i.ToString())) + "/";
                                                }
                                                if (ars[2] == "c")//combo
                                                {
                                                    showdata += GetLookupValue(ars[3], Convert.ToInt32(t.GetValue("f" + i.ToString()))) + "/";
                                                }
                                            }
                                            // The last argument is "A" when issended converts to
                                            // true, otherwise "B".
                                            lstdata.Add(new LookupData(cnt, showdata, uniqueid,
                                                (Convert.ToBoolean(t.GetValue("issended")) ? "A" : "B")));
                                            keepRecords = t.NextRecord();
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    // The adapter is swapped on the UI thread, since views can only be changed
                    // there.
                    activity.RunOnUiThread(new System.Action(() =>
                    {
                        if (adapter != null)
                            adapter.Dispose();
                        adapter = null;
                        adapter = new CustomListAdapter(activity, lstdata);
                        lst_.Adapter = adapter;
                    }));
                }
                catch (Exception ex)
                {
                    activity.RunOnUiThread(new System.Action(() =>
                    {
                        // The old adapter's entries were cleared above: the list shows what was
                        // loaded, so a tap finds its entry in lstdata.
                        if (adapter != null)
                            adapter.Dispose();
                        adapter = new CustomListAdapter(activity, lstdata);
                        lst_.Adapter = adapter;
                        activity.OnContentChanged();
                        Toast.MakeText(activity, ex.Message, ToastLength.Short).Show();
                    }));
                }
                // Runs after both the success and the failure path, so the progress dialog always
                // closes.
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                    progressDialog.Dispose();
                }
                progressDialog = null;
            }));
            thread.Start();
        }
        public void OpenPage()
        {
            // Clears the double-tap guards so the buttons respond again when the page is reopened.
            isaddcalled = false;
            isbackcalled = false;
            activity.SetContentView(Resource.Layout.customlist);
            lst_ = activity.FindViewById<ListView>(Resource.Id.customplist);
            // Theme 1 puts the logo drawable behind the page.
            if (App.Current.themeid == 1)
            {
                LinearLayout ll = activity.FindViewById<LinearLayout>(Resource.Id.backgroundOrange);
                ll.SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.logo));
            }

            menuItemFieldLayoutId = -1;
            // customid is left-padded with zeros to seven digits: 42 becomes "0000042"; ids of
            // seven or more digits stay as they are.
            string tmpstrid = Convert.ToInt32(customid).ToString();
            string tmpstrid2 = "";
            for (int q = 0; q < (7 - tmpstrid.Length); q++)
            {
                tmpstrid2 += "0";
            }
            tmpstrid = tmpstrid2 + tmpstrid;

            if (Parameters.IsParamIndexExists("FRMMNU1_" + tmpstrid + "_"))
            {
                try
                {
                    // Reads seven characters starting at offset 16 (9 plus the seven-digit id),
                    // which is the length of the key "FRMMNU1_0000042_". A short or non-numeric
                    // value leaves -1, so no action is added.
                    menuItemFieldLayoutId = Convert.ToInt32(Parameters.IsParamIndexVal("FRMMNU1_" + tmpstrid + "_").Substring(9 + tmpstrid.Length, 7));
                }
                catch
                {
                }
                if (menuItemFieldLayoutId != -1)
                {
                    isMenuitem = true;
                    using (DataSet mlay = DataTools.ConvertToDataSet("mobilelayouts.xml"))
                    {

                        for (int i = 0; i < mlay.Tables[0].Rows.Count; i++)
                        {
                            if (Convert.ToInt32(mlay.Tables[0].Rows[i]["id"]) == menuItemFieldLayoutId)
                            {
                                menuItemFieldName = mlay.Tables[0].Rows[i]["fieldnm"].ToString();
                                // A two-part unboundscript such as "Approve|Reject" makes both
                                // actions act on the same field and layout, with the first part as
                                // caption one and the second as caption two.
                                string[] arss = mlay.Tables[0].Rows[i]["unboundscript"].ToString().Split('|');
                                if (arss.Length > 1)
                                {
                                    menuItemFieldName = mlay.Tables[0].Rows[i]["fieldnm"].ToString();
                                    menuItemName = arss[0];

                                    menuItemFieldName2 = mlay.Tables[0].Rows[i]["fieldnm"].ToString();
                                    menuItemFieldLayoutId2 = menuItemFieldLayoutId;
                                    menuItemName2 = arss[1];
                                }
                                else
                                {
                                    menuItemName = arss[0];
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // When this parameter also exists, its layout replaces the second action taken from a
            // two-part script.
            if (Parameters.IsParamIndexExists("FRMMNU2_" + tmpstrid + "_"))
            {
                try
                {
                    menuItemFieldLayoutId2 = Convert.ToInt32(Parameters.IsParamIndexVal("FRMMNU2_" + tmpstrid + "_").Substring(9 + tmpstrid.Length, 7));
                }
                catch
                {
                }
                if (menuItemFieldLayoutId2 != -1)
                {
                    isMenuitem = true;
                    using (DataSet mlay = DataTools.ConvertToDataSet("mobilelayouts.xml"))
                    {

                        for (int i = 0; i < mlay.Tables[0].Rows.Count; i++)
                        {
                            if (Convert.ToInt32(mlay.Tables[0].Rows[i]["id"]) == menuItemFieldLayoutId2)
                            {
                                menuItemFieldName2 = mlay.Tables[0].Rows[i]["fieldnm"].ToString();
                                // Here the whole unboundscript is the caption, without splitting.
                                menuItemName2 = mlay.Tables[0].Rows[i]["unboundscript"].ToString();
                                break;
                            }
                        }
                    }
                }
            }
            // Removing before adding keeps a single handler on the list when OpenPage runs again.
            lst_.ItemClick -= new EventHandler<AdapterView.ItemClickEventArgs>(lst_ItemClick);
            lst_.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lst_ItemClick);
            FillCustomListMenu();
            activity.FindViewById<Button>(Resource.Id.poilist_btn_back).Click += new EventHandler((sender1, e1) =>
            {
                if (!isbackcalled)
                {
                    isbackcalled = true;
                    try
                    {
                        // Back releases the data, finishes the activity, writes the visit crash
                        // command and resets the app; a failure clears the guard so back can be
                        // tried again.
                        CallDispose();
                        activity.Finish();
                        Parameters.WriteCrashCommand(enumCrashCommand.cmVisit);
                        Parameters.ResetApp();
                    }
                    catch
                    {
                        isbackcalled = false;
                    }
                }
            });
            activity.FindViewById<Button>(Resource.Id.poilist_btn_add).Click += new EventHandler((sender1, e1) =>
            {
                if (!isaddcalled)
                {
                    isaddcalled = true;
                    try
                    {
                        if (customform != null)
                            customform.Dispose();
                        customform = null;
                        // Add opens the entry form with a new Guid as its uniqueid, so it creates
                        // a fresh entry.
                        customform = new customForm(activity, customid, System.Guid.NewGuid().ToString(), true, customformtext);
                        customform.OpenPage();
                    }
                    catch
                    {
                        isaddcalled = false;
                    }
                }
            });
            // Releases an entry form still held from an earlier add or edit, since returning here
            // means that form is closed.
            if (customform != null)
                customform.Dispose();
            customform = null;
            GC.Collect(0);
        }

        private void item_DlgClick(object sender, DialogClickEventArgs e)
        {
            // Single quotes are doubled because the id is placed inside quoted SQL literals below.
            string selectedid = (_tmp_selectedid ?? "").Replace("'", "''");
            if (e.Which == 0)//edit
            {
                if (customform != null)
                    customform.Dispose();
                customform = null;
                // Edit reopens the entry form with the tapped entry's uniqueid.
                customform = new customForm(activity, customid, _tmp_selectedid, true, customformtext);
                customform.OpenPage();
            }
            else
            {
                if (e.Which == 1)//delete
                {
                    // Deleting is only allowed when isvisitwithsaveoption is set; otherwise a
                    // toast explains why.
                    if (!App.Current.isvisitwithsaveoption)
                    {
                        activity.RunOnUiThread(new System.Action(() =>
                        {
                            activity.OnContentChanged();
                            Toast.MakeText(activity, Messages.WARN_CANNOTDELETELOOKMODE, ToastLength.Short).Show();
                        }));
                    }
                    else
                    {
                        using (TConnection con = new TConnection())
                        {
                            using (TQuery t = new TQuery(con))
                            {
                                try
                                {
                                    // Removes every row of the entry, one per layout, for this
                                    // form and location, then reloads the list.
                                    t.Execute(" delete from OutMobileData " +
                                              "  where formid = " + customid.ToString() +
                                              "   and uniqueid = '" + selectedid + "' " +
                                              "   and poiid = " + App.Current.activepoi_id.ToString());
                                    FillCustomListMenu();
                                }
                                catch (Exception ex)
                                {
                                    activity.RunOnUiThread(new System.Action(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, ex.Message, ToastLength.Short).Show();
                                    }));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Index 2 means the first action only when it has a caption; otherwise index 2
                    // is the second action and falls to the branch below.
                    if (e.Which == 2 && menuItemName != "")//menu item
                    {
                        if (isMenuitem)
                        {
                            using (TConnection con = new TConnection())
                            {
                                using (TQuery t = new TQuery(con))
                                {
                                    // Sets the action's field to 1 on the entry's row for its
                                    // layout, then marks all rows of the entry unsent so the
                                    // reload shows "B".
                                    t.Execute("update OutMobileData set " + menuItemFieldName + " = 1 " +
                                              "  where formid = " + customid.ToString() +
                                              "   and uniqueid = '" + selectedid + "' " +
                                              "   and poiid = " + App.Current.activepoi_id.ToString() + 
                                              "   and layoutid = " + menuItemFieldLayoutId.ToString());
                                    t.Close();
                                    t.Execute("update OutMobileData set issend = 0 " +
                                              "  where formid = " + customid.ToString() +
                                              "   and uniqueid = '" + selectedid + "' " +
                                              "   and poiid = " + App.Current.activepoi_id.ToString());
                                    FillCustomListMenu();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached for index 3, or for index 2 when there is no first caption,
                        // matching the order built in lst_ItemClick.
                        if (e.Which >= 2)//menu item2
                        {
                            if (isMenuitem)
                            {
                                using (TConnection con = new TConnection())
                                {
                                    using (TQuery t = new TQuery(con))
                                    {
                                        // The second action writes 0 to its field, then clears
                                        // issend like the first action.
                                        t.Execute("update OutMobileData set " + menuItemFieldName2 + " = 0 " +
                                                  "  where formid = " + customid.ToString() +
                                                  "   and uniqueid = '" + selectedid + "' " +
                                                  "   and poiid = " + App.Current.activepoi_id.ToString() +
                                                  "   and layoutid = " + menuItemFieldLayoutId2.ToString());
                                        t.Close();
                                        t.Execute("update OutMobileData set issend = 0 " +
                                                  "  where formid = " + customid.ToString() +
                                                  "   and uniqueid = '" + selectedid + "' " +
                                                  "   and poiid = " + App.Current.activepoi_id.ToString());
                                        FillCustomListMenu();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private void lst_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The list position is used directly as an index into lstdata, so the adapter must
            // show lstdata in the same order.
            _tmp_selectedid = lstdata[e.Position].UniqueID;
            if (dlg != null)
                dlg.Dispose();
            dlg = null;
            using (AlertDialog.Builder builder = new AlertDialog.Builder(activity))
            {
                // Two fixed items plus one per non-empty caption: both captions give 4 items
                // (edit, delete, action one, action two); only the second gives 3, with it at
                // index 2.
                int sayi = 2;
                if (isMenuitem)
                {
                    if(menuItemName!="")
                         sayi++;
                    
                    if(menuItemName2!="")
                         sayi++;
                }
                selectitems = new string[sayi];
                selectitems[0] = Messages.TXT_EDIT();
                selectitems[1] = Messages.TXT_DELETE();
                if (isMenuitem)
                {
                    if (menuItemName != "")
                        selectitems[2] = menuItemName;

                    if (menuItemName2 != "")
                        selectitems[sayi - 1] = menuItemName2;
                }
                builder.SetTitle(Messages.TXT_SELECTITEM);
                builder.SetItems(selectitems, new EventHandler<DialogClickEventArgs>(item_DlgClick));
                dlg = builder.Create();
                dlg.Show();
            }
        }
    }
}
