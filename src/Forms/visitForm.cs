/*
 * Runs the visit screen for the active POI held in App.Current. OpenPage builds the layout and
 * wires the buttons and list, and FillVisitMenu fills the list with forms and surveys read from
 * local XML files. Those entries are filtered by POI and merch tables, and forms are annotated
 * from OutMobileData in the local database. CheckDuty, CheckForm and CheckNotVisitRecord query the
 * same database to set private flags and button backgrounds. The end-visit handler reads those
 * flags: it calls CheckForm itself and relies on CheckDuty and CheckNotVisitRecord having run from
 * FillVisitMenu. Opening a form, duty page or after-visit form stores its parameters both in an
 * Intent and in App.Current, then starts the next activity on a worker thread and finishes this
 * one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using SolriRel.Adapters.Visit;
using SolriRel.Forms.Visit;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace SolriRel.Forms
{
    /// <summary>
    /// Has no layout of its own and works entirely on the VisitActivity passed to the constructor.
    /// Because it derives from Java.Lang.Object, Dispose(bool) is overridden so the adapter and
    /// list are released together with the managed peer.
    /// </summary>
    public class visitForm : Java.Lang.Object
    {

        /// <summary>
        /// Set by OpenPage. FillVisitMenu assigns the adapter to it without a null check, so
        /// OpenPage has to run before the list is filled.
        /// </summary>
        private ListView lst_;

        /// <summary>
        /// Every view lookup, toast, dialog and activity switch in this class goes through this
        /// activity.
        /// </summary>
        private VisitActivity activity;
        /// <summary>
        /// Entries shown in the list, in the order FillVisitMenu builds them: top-level forms
        /// first, then surveys. lst_ItemClick indexes it by click position, and the FRMORD rule
        /// also reads the entry just before the clicked one.
        /// </summary>
        private List<DataVisit> visitdata;
        /// <summary>
        /// Rebuilt on every FillVisitMenu call. The old adapter is disposed before the new one is
        /// attached to lst_.
        /// </summary>
        private VisitAdapter adapter_visit;

        /// <summary>
        /// Set by CheckDuty only while saving is enabled and an unanswered duty flagged ismandatory
        /// exists for the active POI. The end-visit button refuses to continue while it is true,
        /// unless the user is chief or a not-visit reason was recorded.
        /// </summary>
        private bool _ismandatorydutyexists = false;
        /// <summary>
        /// Set by CheckForm when a listed form flagged ismandatory has no unsent OutMobileData row
        /// for the active POI. It blocks ending the visit under the same exceptions as the duty
        /// flag.
        /// </summary>
        private bool _ismandatoryformexists = false;
        /// <summary>
        /// True when OutNotVisitReason holds a row for the active POI. It makes the end-visit
        /// button skip the mandatory form and duty checks.
        /// </summary>
        private bool _isbosgecexits = false;
        /// <summary>
        /// Kept so that an earlier instance can be disposed before the not-visit button creates a
        /// new one, and again at the end of OpenPage.
        /// </summary>
        public notvisitForm notvisitform;
        /// <summary>
        /// Replaced, after disposing the previous instance, each time a survey entry is clicked.
        /// </summary>
        public surveyForm surveyform;

        /// <summary>
        /// True once OutPoiGPS holds a row for the active POI, either found when OpenPage runs or
        /// written by the confirm button. The confirm handler only captures a position while this
        /// is false.
        /// </summary>
        public bool isgpsexists = false;
        /// <summary>
        /// Guard for the sync confirmation. It is set before the dialog opens and cleared by either
        /// answer, so repeated taps cannot stack dialogs.
        /// </summary>
        public bool _isbtnsync = false;
        /// <summary>
        /// Guard for the end-visit button. It is cleared on every path that stays on this screen: a
        /// blocked check, GPS off, or a negative answer in the confirmation.
        /// </summary>
        private bool _isbtnexist = false;
        /// <summary>
        /// Set by CheckAfterVisitForm. It decides whether confirming the end of a visit opens the
        /// after-visit form or ends the visit and starts a transfer.
        /// </summary>
        private bool _isaftervisit = false;
        /// <summary>
        /// Set in OpenPage when chiefmerchvisits.xml has at least one row. It bypasses both the
        /// mandatory checks and the GPSONEXIT check when ending a visit.
        /// </summary>
        private bool _ischief = false;
        /// <summary>
        /// Taken from Parameters.IsManager in OpenPage. It lets list clicks and ending the visit
        /// proceed even when Parameters.IsGpsServiceEnabled reports false.
        /// </summary>
        private bool _ismanager = false;
        /// <summary>
        /// Stays -1 until CheckAfterVisitForm finds a non-child after-visit form.
        /// </summary>
        private int _aftervisitformid = -1;
        /// <summary>
        /// Written by two methods: by CheckAfterVisitForm for a non-child after-visit form, and by
        /// FillVisitMenu for a child after-visit form. That shared use is why FillVisitMenu copies
        /// the value before calling CheckDuty.
        /// </summary>
        private string _aftervisitformdesc = "";
        /// <summary>
        /// Description of the last mandatory form without data that CheckForm met. It is appended
        /// to the warning toast.
        /// </summary>
        private string _mandatoryformdescription = "";
        /// <summary>
        /// Id of the child after-visit form found by FillVisitMenu while saving is enabled. -1
        /// means none was found, so nothing opens automatically on a first visit.
        /// </summary>
        private int visitfirstcustomid = -1;

        /// <summary>
        /// Only stores the activity. Nothing is loaded until OpenPage and FillVisitMenu run.
        /// </summary>
        public visitForm(VisitActivity pactivity) : base() 
        {
            this.activity = pactivity;
        }

        /// <summary>
        /// Releases this class's own references before the Java peer is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CallDispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every step checks for null, so a repeat call after a previous one does nothing more. It
        /// is called from Dispose and by the end-visit button before leaving for PoiActivity when
        /// saving is disabled.
        /// </summary>
        public void CallDispose()
        {
            if (adapter_visit != null)
                adapter_visit.Dispose(); 
		    adapter_visit = null;

            if (visitdata != null)
            {
                for (int i = 0; i < visitdata.Count; i++)
                {
                    if (visitdata[i] != null)
					    visitdata[i] = null;
                }
                visitdata = null;
            }
        }

        /// <summary>
        /// Counts the OutMobileData rows for the given form at the active POI whose issend is 0.
        /// Returns true when that count is above zero, and false when it is zero or no row comes
        /// back. FillVisitMenu uses it for each entry's isset marker, and lst_ItemClick uses it to
        /// enforce the FRMORD order rule on the previous entry.
        /// </summary>
        private bool CheckIsDataExists(int pFormId)
        {
            bool ret = false;

            using (TConnection conn = new TConnection())
            using (TQuery query = new TQuery(conn))
            {
                query.Open("select count(*) as LN from OutMobileData " +
                         "  where formid = " + pFormId.ToString() +
                         "   and poiid = " + App.Current.activepoi_id.ToString() +
                         "   and issend = 0 ");
                if (query.NextRecord())
                {
                    if (Convert.ToInt32(query.GetValue("LN")) > 0)
                        ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds visitdata from mobileforms.xml and surveys.xml, then on the UI thread attaches
        /// a new adapter and refreshes the duty and not-visit button states. If this is the first
        /// visit and a first-visit form was found, that form opens immediately. Any exception,
        /// including a missing or empty mobileforms.xml, ends in a toast prefixed with "fill:" and
        /// leaves the old adapter in place.
        /// </summary>
        public void FillVisitMenu()
        {
            // Cleared here so that forms opened from the rebuilt list do not count as after-visit
            // forms. The after-visit confirmation path sets it to true again.
            App.Current.isaftervisitactive = false;
            // Entries are nulled one by one and the list dropped, the same way CallDispose does,
            // before a fresh list is built.
            if (visitdata != null)
            {
                for (int i = 0; i < visitdata.Count; i++)
                {
                    if (visitdata[i] != null)
                        visitdata[i] = null;
                }
                visitdata = null;
            }
            visitdata = new List<DataVisit>();

            try
            {
                // A null result or a file without tables throws, which is caught at the end of the
                // method and reported as a toast.
                using (DataSet forms = DataTools.ConvertToDataSet("mobileforms.xml"))
                {
                    if (forms == null)
                        throw new Exception(Messages.WARN_FILENOTFOUND() + "!");
                    if (forms.Tables.Count == 0)
                        throw new Exception(Messages.WARN_FILENOTFOUND() + "!");

                    using (DataSet merchstbl = DataTools.ConvertToDataSet("mobilemerchs.xml"))
                    using (DataSet poistbl = DataTools.ConvertToDataSet("mobilepois.xml"))
                    {

                        for (int i = 0; i < forms.Tables[0].Rows.Count; i++)
                        {
                            // Only top-level rows, those with ischild false, become list entries.
                            // Child rows are only looked at for the first-visit form in the else
                            // branch below.
                            if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ischild"]) == false)
                            {
                                // After-visit forms are kept out of the list. They are opened
                                // through the end-visit confirmation instead.
                                if (Convert.ToBoolean(forms.Tables[0].Rows[i]["isaftervisit"]) == false)
                                {
                                    bool isvalid = false;

                                    // POI filter. If any row of mobilepois.xml names this form,
                                    // the form is shown only when one of those rows has the active
                                    // POI id. A form no row names is shown at every POI, as are
                                    // all forms when the file has no table. Example: form 7 linked
                                    // to POIs 10 and 11 shows at POI 10 but not at POI 12.
                                    if (poistbl.Tables.Count > 0)
                                    {
                                        bool isexists = false;
                                        for (int k = 0; k < poistbl.Tables[0].Rows.Count; k++)
                                        {
                                            if (Convert.ToInt32(poistbl.Tables[0].Rows[k]["mobileformid"]) == Convert.ToInt32(forms.Tables[0].Rows[i]["id"]))
                                            {
                                                isexists = true;
                                                if (Convert.ToInt32(poistbl.Tables[0].Rows[k]["id"]) == App.Current.activepoi_id)
                                                {
                                                    isvalid = true;
                                                    // Stops at the first row that matches both the form
                                                    // and the active POI. Later rows cannot change the
                                                    // result.
                                                    break;
                                                }
                                            }
                                        }

                                        if (!isexists)
                                            isvalid = true;
                                    }
                                    else
                                        isvalid = true;

                                    // Merch filter, applied only to forms that passed the POI
                                    // filter. If mobilemerchs.xml has rows naming the form, at
                                    // least one of them must have IsMerch equal to "Y". A form no
                                    // row names passes, and an empty or table-less file lets every
                                    // form pass.
                                    if (isvalid)
                                    {
                                        // Reset so that only the merch checks below decide the
                                        // final result for this form.
                                        isvalid = false;
                                        if (merchstbl.Tables.Count > 0)
                                        {
                                            if (merchstbl.Tables[0].Rows.Count > 0)
                                            {
                                                bool isexists = false;
                                                for (int k = 0; k < merchstbl.Tables[0].Rows.Count; k++)
                                                {
                                                    if (Convert.ToInt32(merchstbl.Tables[0].Rows[k]["id"]) == Convert.ToInt32(forms.Tables[0].Rows[i]["id"]))
                                                    {
                                                        isexists = true;
                                                        if (Convert.ToString(merchstbl.Tables[0].Rows[k]["IsMerch"]) == "Y")
                                                        {
                                                            isvalid = true;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (!isexists)
                                                    isvalid = true;
                                            }
                                            else
                                                isvalid = true;
                                        }
                                        else
                                            isvalid = true;
                                    }

                                    if (isvalid)
                                    {
                                        // isset is 1 when the form already has unsent data at this
                                        // POI, and 0 otherwise. It is handed to DataVisit with the
                                        // entry.
                                        int isset = 0;
                                        if (CheckIsDataExists(Convert.ToInt32(forms.Tables[0].Rows[i]["id"])))
                                            isset = 1;

                                        string formcntstr = "";
                                        // Only forms that allow several entries get a count
                                        // suffix. For all others formcntstr stays empty and the
                                        // description is used as it is.
                                        if (Convert.ToBoolean(forms.Tables[0].Rows[i]["iscanmultiple"]) == true)
                                        {
                                            int layoutid = -1;

                                            // The form id is left-padded with zeros to seven
                                            // digits to build the parameter key. Example: id 42
                                            // gives "0000042" and the key "FRMCNT_0000042_". An id
                                            // of seven or more digits gets no padding.
                                            string frmid = Convert.ToInt32(forms.Tables[0].Rows[i]["id"]).ToString();
                                            string prefix = "";
                                            for (int k = 0; k < 7 - frmid.Length; k++)
                                                prefix += "0";
                                            frmid = prefix + frmid;

                                            // The value is read from position 8 + frmid.Length,
                                            // which is the length of "FRMCNT_" plus the padded id
                                            // plus "_" (7 + 7 + 1 = 15). The next seven characters
                                            // are taken as the layout id. If the value is too
                                            // short or not numeric, the exception is swallowed and
                                            // layoutid stays -1.
                                            if (Parameters.IsParamIndexExists("FRMCNT_" + frmid + "_"))
                                            {
                                                try
                                                {
                                                    layoutid = Convert.ToInt32(Parameters.IsParamIndexVal("FRMCNT_" + frmid + "_").Substring(8 + frmid.Length, 7));
                                                } catch { }
                                            }

                                            using (TConnection conn = new TConnection())
                                            using (TQuery query = new TQuery(conn))
                                            {
                                                // Each distinct uniqueid is one saved entry of this
                                                // form at the active POI. Sent and unsent rows are
                                                // counted alike, unlike in CheckIsDataExists.
                                                query.Open("select  distinct uniqueid from OutMobileData " +
                                                         "  where formid = " + Convert.ToInt32(forms.Tables[0].Rows[i]["id"]).ToString() +
                                                         "   and poiid = " + App.Current.activepoi_id.ToString());
                                                int totsize = 0;
                                                while (query.NextRecord())
                                                {
                                                    // With a layout id, each entry contributes the
                                                    // numeric value of the layout's column, read from
                                                    // the first matching row. Without one, each entry
                                                    // counts as 1.
                                                    if (layoutid != -1)
                                                    {
                                                        string layfieldnm = "";
                                                        // mobilelayouts.xml is loaded again for every
                                                        // uniqueid row, and the layout's fieldnm names the
                                                        // OutMobileData column to sum.
                                                        using (DataSet layoutstbl = DataTools.ConvertToDataSet("mobilelayouts.xml"))
                                                        {
                                                            for (int m = 0; m < layoutstbl.Tables[0].Rows.Count; m++)
                                                            {
                                                                if (Convert.ToInt32(layoutstbl.Tables[0].Rows[m]["id"]) == layoutid)
                                                                {
                                                                    layfieldnm = layoutstbl.Tables[0].Rows[m]["fieldnm"].ToString();
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        // If no layout row has the parsed id, layfieldnm
                                                        // stays empty and that entry adds nothing to the
                                                        // total.
                                                        if (layfieldnm != "")
                                                        {
                                                            using (TQuery query2 = new TQuery(conn))
                                                            {
                                                                query2.Open("select * from OutMobileData " +
                                                                         "  where formid = " + Convert.ToInt32(forms.Tables[0].Rows[i]["id"]).ToString() +
                                                                         "   and poiid = " + App.Current.activepoi_id.ToString() +
                                                                         "   and layoutid = " + layoutid.ToString() +
                                                                         "   and uniqueid = '" + query.GetValue("uniqueid").ToString() + "'");

                                                                // Only the first row for this uniqueid and layout is
                                                                // read. Its column value is converted to an integer
                                                                // and added to the total.
                                                                if (query2.NextRecord())
                                                                {
                                                                    totsize += Convert.ToInt32(query2.GetValue(layfieldnm));
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                        totsize++;
                                                }

                                                // A zero total leaves the description without a
                                                // suffix. Example: three distinct uniqueids and no
                                                // layout id give "(3)" appended to the description.
                                                if (totsize > 0)
                                                {
                                                    formcntstr = "(" + totsize.ToString() + ")";
                                                }
                                            }

                                        }
                                        // The count suffix becomes part of the entry's
                                        // description. lst_ItemClick later passes that suffixed
                                        // text on as the form description.
                                        visitdata.Add(new DataVisit(Convert.ToInt32(forms.Tables[0].Rows[i]["id"]), 
                                            Convert.ToString(forms.Tables[0].Rows[i]["description"]) + formcntstr, 
                                            isset,
                                            Convert.ToBoolean(forms.Tables[0].Rows[i]["iscanmultiple"])));
                                    }
                                }
                            }
                            else
                            {
                                // A child form marked isaftervisit is remembered as the
                                // first-visit form, but only while saving is enabled. When several
                                // rows qualify, the last one wins.
                                if (App.Current.isvisitwithsaveoption == true)
                                {
                                    if (Convert.ToBoolean(forms.Tables[0].Rows[i]["isaftervisit"]) == true)
                                    {
                                        _aftervisitformdesc = Convert.ToString(forms.Tables[0].Rows[i]["description"]);
                                        visitfirstcustomid = Convert.ToInt32(forms.Tables[0].Rows[i]["id"]);
                                    }
                                }
                            }
                        }
                    }
                }

                // A missing surveys.xml or one without tables is skipped without error, unlike
                // mobileforms.xml.
                using (DataSet surveys = DataTools.ConvertToDataSet("surveys.xml"))
                {
                    if (surveys != null)
                    {
                        if (surveys.Tables.Count > 0)
                        {
                            using (DataSet merchstbl = DataTools.ConvertToDataSet("sruveymerchs.xml"))
                            using (DataSet poistbl = DataTools.ConvertToDataSet("surveypois.xml"))
                            {
                                for (int i = 0; i < surveys.Tables[0].Rows.Count; i++)
                                {
                                    bool isvalid = false;

                                    // Surveys are POI-filtered the same way as forms, using
                                    // surveyid in surveypois.xml.
                                    if (poistbl.Tables.Count > 0)
                                    {
                                        bool isexists = false;
                                        for (int k = 0; k < poistbl.Tables[0].Rows.Count; k++)
                                        {
                                            if (Convert.ToInt32(poistbl.Tables[0].Rows[k]["surveyid"]) == Convert.ToInt32(surveys.Tables[0].Rows[i]["id"]))
                                            {
                                                isexists = true;
                                                if (Convert.ToInt32(poistbl.Tables[0].Rows[k]["id"]) == App.Current.activepoi_id)
                                                {
                                                    isvalid = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!isexists)
                                            isvalid = true;
                                    }
                                    else
                                        isvalid = true;

                                    // The survey merch filter has no fallback for unlisted
                                    // surveys. When the merch table has rows, a survey is shown
                                    // only if a row with its id has IsMerch "Y". An empty or
                                    // table-less merch file lets every survey through.
                                    if (isvalid)
                                    {
                                        isvalid = false;
                                        if (merchstbl.Tables.Count > 0)
                                        {
                                            if (merchstbl.Tables[0].Rows.Count > 0)
                                            {
                                                for (int k = 0; k < merchstbl.Tables[0].Rows.Count; k++)
                                                {
                                                    if (Convert.ToInt32(merchstbl.Tables[0].Rows[k]["id"]) == Convert.ToInt32(surveys.Tables[0].Rows[i]["id"]) && Convert.ToString(merchstbl.Tables[0].Rows[k]["IsMerch"]) == "Y")
                                                    {
                                                        isvalid = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                                isvalid = true;
                                        }
                                        else
                                            isvalid = true;
                                    }

                                    if (isvalid)
                                    {
                                        // Forms pass 0 or 1 in the third argument, so 99 sets
                                        // survey entries apart. lst_ItemClick sends entries whose
                                        // imgno is 99 to surveyForm. Surveys are never marked as
                                        // allowing multiple entries.
                                        visitdata.Add(new DataVisit(Convert.ToInt32(surveys.Tables[0].Rows[i]["id"]), Convert.ToString(surveys.Tables[0].Rows[i]["description"]), 99, false));
                                    }
                                }
                            }
                        }
                    }
                }

                // Adapter, button backgrounds and any dialog must be handled on the UI thread, so
                // all of it is posted there together.
                activity.RunOnUiThread(() =>
                {
                    if (adapter_visit != null)
                        adapter_visit.Dispose();
                    adapter_visit = null;

                    // The adapter receives the list built above, so it reflects the filters and
                    // count suffixes computed in this call.
                    adapter_visit = new VisitAdapter(this.activity, visitdata);
                    lst_.Adapter = adapter_visit;

                    // Button states are refreshed after the list, and CheckDuty also reloads the
                    // after-visit form fields, so the first-visit form's title is kept first.
                    string visitfirstdesc = _aftervisitformdesc;
                    // CheckDuty and CheckNotVisitRecord post their button updates with
                    // RunOnUiThread again. Already on the UI thread, Android runs those updates
                    // immediately.
                    CheckDuty();
                    CheckNotVisitRecord();
                    // Forces a full collection after the several DataSets loaded above have been
                    // disposed.
                    System.GC.Collect(System.GC.MaxGeneration);

                    // The first-visit form opens automatically only when isfirstvisit is set and
                    // FillVisitMenu found a qualifying child form in this call or an earlier one.
                    if (App.Current.isfirstvisit == true && visitfirstcustomid != -1)
                    {
                        // Shown without cancel, so the user cannot interact while the worker
                        // thread starts the next activity.
                        ProgressDialog progress = ProgressDialog.Show(activity, Messages.TXT_LOADING(), Language.GET_MSG_ZIYFORMACIL(), false, false);
                        // The target form is passed both as Intent extras and through matching
                        // App.Current fields, which the opened activity can read either way.
                        Thread thread = new Thread(() =>
                        {
                            Intent myIntent = new Intent(activity, typeof(CustomActivity));
                            myIntent.PutExtra(Messages.INT_POIID, App.Current.activepoi_id);
                            myIntent.PutExtra(Messages.INT_POIDESCRIPTION, App.Current.activepoi_description);
                            // -1 is passed for the POI custom form id, and the customer-info and
                            // merch-info flags are false, the same values every form opening in
                            // this class uses.
                            myIntent.PutExtra(Messages.INT_POICUSTOMFORMID, -1);
                            myIntent.PutExtra(Messages.INT_ISCUSTOMERINFO, false);
                            myIntent.PutExtra(Messages.INT_ISMERCHINFO, false);
                            myIntent.PutExtra(Messages.INT_CUSTOMFORMID, visitfirstcustomid);
                            myIntent.PutExtra(Messages.INT_CUSTOMDESC, visitfirstdesc);
                            myIntent.PutExtra(Messages.INT_SAVEENABLED, true);
                            myIntent.PutExtra(Messages.INT_ISCUSTOMMULTI, false);
                            App.Current.activepoi_id = App.Current.activepoi_id;
                            App.Current.activepoi_description = App.Current.activepoi_description;
                            App.Current.poi_customformid = -1;
                            App.Current.iscustomerinfo = false;
                            App.Current.ismerchinfo = false;
                            App.Current.customid = visitfirstcustomid;
                            App.Current.customdescription = visitfirstdesc;
                            App.Current.iscustommulti = false;
                            App.Current.isaftervisitactive = false;
                            // Sets isvisitfirstscreen, and keeps isaftervisitactive false, for the
                            // form opened on the first visit. Clearing isfirstvisit opens it once.
                            App.Current.isvisitfirstscreen = true;
                            App.Current.isfirstvisit = false;
                            activity.StartActivity(myIntent);

                            // The dialog is closed after StartActivity is requested, and then this
                            // activity finishes, so returning from the form does not come back to
                            // this instance.
                            if (progress != null) { progress.Dismiss(); progress.Dispose(); }
                            progress = null;
                            activity.Finish();
                        });
                        thread.Start();
                    }

                });
            } catch (Exception exp) {
                // The exception message is shown prefixed with "fill:", which tells this failure
                // apart from the "notvisit:" toast.
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, "fill:" + exp.Message, ToastLength.Long).Show();
                });
            }
        }

        /// <summary>
        /// Takes the first top-level form marked isaftervisit. When none exists, _isaftervisit is
        /// false but _aftervisitformid and _aftervisitformdesc keep whatever they held before.
        /// There is no try block here, and CheckDuty and CheckForm call this outside their own try
        /// blocks, so an exception while reading the file reaches their caller.
        /// </summary>
        public void CheckAfterVisitForm()
        {
            _isaftervisit = false;

            using (DataSet forms = DataTools.ConvertToDataSet("mobileforms.xml"))
            {
                for (int i = 0; i < forms.Tables[0].Rows.Count; i++)
                {
                    if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ischild"]) == false)
                    {
                        if (Convert.ToBoolean(forms.Tables[0].Rows[i]["isaftervisit"]) == true)
                        {
                            _aftervisitformdesc = Convert.ToString(forms.Tables[0].Rows[i]["description"]);
                            _aftervisitformid = Convert.ToInt32(forms.Tables[0].Rows[i]["id"]);
                            _isaftervisit = true;
                            // Returning on the first match means that, with several after-visit
                            // forms, only the earliest row in the file is used.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes _ismandatorydutyexists and tints the duty button according to whether any
        /// non-public duty for the active POI lacks an answer in OutDuties. The after-visit form
        /// lookup runs first. Any exception inside the try is swallowed, which leaves the mandatory
        /// flag as far as it got and the button background unchanged.
        /// </summary>
        public void CheckDuty()
        {
            CheckAfterVisitForm();

            _ismandatorydutyexists = false;
            try
            {
                // Tracks any unanswered duty, mandatory or not. Only this local value decides the
                // button background.
                bool _isunanswereddutyexists = false;

                // Without duties.xml nothing is checked, and the button gets its normal
                // background.
                if (DataTools.FileExists("duties.xml"))
                {
                    using (TConnection conn = new TConnection())
                    using (TQuery query = new TQuery(conn))
                    using (DataSet forms = DataTools.ConvertToDataSet("duties.xml"))
                    {
                        if (forms.Tables.Count > 0)
                        {
                            using (DataSet poistbl = DataTools.ConvertToDataSet("dutypois.xml"))
                            {
                                for (int i = 0; i < forms.Tables[0].Rows.Count; i++)
                                {
                                    // Public duties are never checked here. Only duties with
                                    // ispublic false can mark the POI.
                                    if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ispublic"]) == false)
                                    {
                                        // With no table in dutypois.xml every non-public duty is
                                        // checked against OutDuties in the else branch below.
                                        if (poistbl.Tables.Count > 0)
                                        {
                                            using (DataView view = poistbl.Tables[0].DefaultView)
                                            {
                                                bool found = false;
                                                // First decides whether the duty is tied to POIs at
                                                // all, by looking for any row whose dutyid matches.
                                                // Both sides are compared as strings.
                                                for (int k = 0; k < poistbl.Tables[0].Rows.Count; k++)
                                                {
                                                    if (poistbl.Tables[0].Rows[k]["dutyid"].ToString() == forms.Tables[0].Rows[i]["id"].ToString())
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }

                                                // A duty that no row names applies to every POI, so
                                                // it is checked for an answer at the active POI.
                                                if (found == false)
                                                {
                                                    query.Open("select dutyid from OutDuties " +
                                                        "  where dutyid = " + forms.Tables[0].Rows[i]["id"].ToString() +
                                                        "   and poiid = " + App.Current.activepoi_id.ToString());
                                                    if (!query.NextRecord())
                                                    {
                                                        // An unanswered duty counts as mandatory only while
                                                        // saving is enabled. It is marked unanswered in
                                                        // either case.
                                                        if (App.Current.isvisitwithsaveoption == true)
                                                        {
                                                            if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ismandatory"]) == true)
                                                                _ismandatorydutyexists = true;
                                                        }
                                                        _isunanswereddutyexists = true;
                                                    }
                                                    query.Close();
                                                }
                                                else
                                                {
                                                    // A duty tied to POIs is checked only where a row
                                                    // links it to the active POI. Example: duty 5 linked
                                                    // to POIs 10 and 11 runs no query at POI 12, because
                                                    // the filtered view is empty, and runs one query at
                                                    // POI 10.
                                                    view.RowFilter = " dutyid = '" + forms.Tables[0].Rows[i]["id"].ToString() + "' and poiid = '" + App.Current.activepoi_id.ToString() + "'";
                                                    // The same OutDuties query runs once per matching
                                                    // view row, so duplicate link rows only repeat an
                                                    // identical check.
                                                    for (int k = 0; k < view.Count; k++)
                                                    {
                                                        query.Open("select dutyid from OutDuties " +
                                                        "  where dutyid = " + forms.Tables[0].Rows[i]["id"].ToString() +
                                                        "   and poiid = " + App.Current.activepoi_id.ToString());
                                                        if (!query.NextRecord())
                                                        {
                                                            if (App.Current.isvisitwithsaveoption == true)
                                                            {
                                                                if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ismandatory"]) == true)
                                                                    _ismandatorydutyexists = true;
                                                            }
                                                            _isunanswereddutyexists = true;
                                                        }
                                                        query.Close();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            query.Open("select dutyid from OutDuties " +
                                                        "  where dutyid = " + forms.Tables[0].Rows[i]["id"].ToString() +
                                                        "   and poiid = " + App.Current.activepoi_id.ToString());
                                            if (!query.NextRecord())
                                            {
                                                if (App.Current.isvisitwithsaveoption == true)
                                                {
                                                    if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ismandatory"]) == true)
                                                        _ismandatorydutyexists = true;
                                                }
                                                _isunanswereddutyexists = true;
                                            }
                                            query.Close();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Run after the connection, query and DataSets above have been disposed.
                    System.GC.Collect();
                }
                // The tint reflects unanswered duties of any kind, mandatory or not.
                activity.RunOnUiThread(() =>
                {
                    using (Button btnduty = activity.FindViewById<Button>(Resource.Id.btndutyid))
                    {
                        if (_isunanswereddutyexists == true)
                        {
                            btnduty.SetBackgroundResource(Resource.Drawable.btnduty_undefined);
                        }
                        else
                        {
                            btnduty.SetBackgroundResource(Resource.Drawable.btnduty);
                        }
                    }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recomputes _ismandatoryformexists using the same POI and merch filters as FillVisitMenu.
        /// For each listed form it checks for unsent OutMobileData rows at the active POI, and a
        /// mandatory form with none sets the flag. The end-visit button calls this just before
        /// deciding. Exceptions are swallowed, leaving the flag as far as it got.
        /// </summary>
        public void CheckForm()
        {
            CheckAfterVisitForm();

            _ismandatoryformexists = false;
            try
            {
                using (DataSet forms = DataTools.ConvertToDataSet("mobileforms.xml"))
                {
                    if (forms == null)
                        throw new Exception(Messages.WARN_FILENOTFOUND());
                    if (forms.Tables.Count == 0)
                        throw new Exception(Messages.WARN_FILENOTFOUND() + "!");

                    using (DataSet merchstbl = DataTools.ConvertToDataSet("mobilemerchs.xml"))
                    using (DataSet poistbl = DataTools.ConvertToDataSet("mobilepois.xml"))
                    {

                        for (int i = 0; i < forms.Tables[0].Rows.Count; i++)
                        {
                            if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ischild"]) == false)
                            {
                                if (Convert.ToBoolean(forms.Tables[0].Rows[i]["isaftervisit"]) == false)
                                {
                                    bool isvalid = false;

                                    // Same POI filter as in FillVisitMenu, so only forms the user
                                    // can see in the list can block ending the visit.
                                    if (poistbl.Tables.Count > 0)
                                    {
                                        bool isexists = false;
                                        for (int k = 0; k < poistbl.Tables[0].Rows.Count; k++)
                                        {
                                            if (Convert.ToInt32(poistbl.Tables[0].Rows[k]["mobileformid"]) == Convert.ToInt32(forms.Tables[0].Rows[i]["id"]))
                                            {
                                                isexists = true;
                                                if (Convert.ToInt32(poistbl.Tables[0].Rows[k]["id"]) == App.Current.activepoi_id)
                                                {
                                                    isvalid = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!isexists)
                                            isvalid = true;
                                    }
                                    else
                                        isvalid = true;

                                    if (isvalid)
                                    {
                                        isvalid = false;
                                        // Same merch filter as in FillVisitMenu, including the
                                        // pass for forms that no merch row names.
                                        if (merchstbl.Tables.Count > 0)
                                        {
                                            if (merchstbl.Tables[0].Rows.Count > 0)
                                            {
                                                bool isexists = false;
                                                for (int k = 0; k < merchstbl.Tables[0].Rows.Count; k++)
                                                {
                                                    if (Convert.ToInt32(merchstbl.Tables[0].Rows[k]["id"]) == Convert.ToInt32(forms.Tables[0].Rows[i]["id"]))
                                                    {
                                                        isexists = true;
                                                        if (Convert.ToString(merchstbl.Tables[0].Rows[k]["IsMerch"]) == "Y")
                                                        {
                                                            isvalid = true;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (!isexists)
                                                    isvalid = true;
                                            }
                                            else
                                                isvalid = true;
                                        }
                                        else
                                            isvalid = true;
                                    }

                                    if (isvalid)
                                    {
                                        // One connection is opened per form that passes both
                                        // filters.
                                        using (TConnection conn = new TConnection())
                                        using (TQuery query = new TQuery(conn))
                                        {
                                            // Both branches run the same check: whether any unsent
                                            // row exists for the form at the active POI.
                                            if (Convert.ToBoolean(forms.Tables[0].Rows[i]["iscanmultiple"]) == true)
                                            {

                                                query.Open("select formid from OutMobileData " +
                                                         "  where formid = " + Convert.ToInt32(forms.Tables[0].Rows[i]["id"]).ToString() +
                                                         "   and poiid = " + App.Current.activepoi_id.ToString() + 
                                                         "  and issend = 0  ");
                                                // Missing data blocks only while saving is enabled
                                                // and the form is marked ismandatory. The
                                                // description is overwritten each time, so the
                                                // warning names the last such form in file order.
                                                if (!query.NextRecord() && App.Current.isvisitwithsaveoption == true)
                                                {
                                                    if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ismandatory"]) == true)
                                                    {
                                                        _mandatoryformdescription = forms.Tables[0].Rows[i]["description"].ToString();
                                                        _ismandatoryformexists = true;
                                                    }
                                                }
                                                query.Close();
                                            }
                                            else
                                            {
                                                query.Open("select formid from OutMobileData " +
                                                         "  where formid = " + Convert.ToInt32(forms.Tables[0].Rows[i]["id"]).ToString() +
                                                         "   and poiid = " + App.Current.activepoi_id.ToString() +
                                                         "  and issend = 0  ");
                                                if (!query.NextRecord() && App.Current.isvisitwithsaveoption == true)
                                                {
                                                    if (Convert.ToBoolean(forms.Tables[0].Rows[i]["ismandatory"]) == true)
                                                    {
                                                        _mandatoryformdescription = forms.Tables[0].Rows[i]["description"].ToString();
                                                        _ismandatoryformexists = true;
                                                    }
                                                }
                                                query.Close();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the not-visit button, and sets _isbosgecexits, when OutNotVisitReason holds any
        /// row for the active POI. Database errors are shown as a toast prefixed with "notvisit:".
        /// </summary>
        public void CheckNotVisitRecord()
        {
            // Reset before querying, so a failed query leaves it false.
            _isbosgecexits = false;
            try
            {
                bool _isunanswereddutyexists = false;

                using (TConnection conn = new TConnection())
                using (TQuery query = new TQuery(conn))
                {
                    query.Open("select * from OutNotVisitReason " +
                        "  where  poiid = " + App.Current.activepoi_id.ToString());
                    if (query.NextRecord())
                    {
                        _isunanswereddutyexists = true;
                        _isbosgecexits = true;
                    }
                    query.Close();
                }

                // The button tint follows the same result as _isbosgecexits.
                activity.RunOnUiThread(() =>
                {
                    using (Button btnduty = activity.FindViewById<Button>(Resource.Id.btnvisitid))
                    {
                        if (_isunanswereddutyexists == true)
                        {
                            btnduty.SetBackgroundResource(Resource.Drawable.btnnotvisit_undefined);
                        }
                        else
                        {
                            btnduty.SetBackgroundResource(Resource.Drawable.btnnotvisit);
                        }
                    }
                });

            }
            catch (Exception exp)
            {
                // The catch leaves the button background unchanged.
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, "notvisit:" + exp.Message, ToastLength.Long).Show();
                });
            }
        }

        /// <summary>
        /// Handles both buttons of the end-visit confirmation. Which equal to -1 is Android's
        /// positive button.
        /// </summary>
        private void CustomSor_DlgConfirmClick(object sender, DialogClickEventArgs e)
        {
            if (e.Which == -1)
            {
                try
                {
                    // Forces a full collection before the screen is left by either of the two
                    // paths below.
                    System.GC.Collect(System.GC.MaxGeneration);
                    // When a top-level after-visit form exists, confirming opens that form instead
                    // of ending the visit at once.
                    if (_isaftervisit)
                    {
                        // Shown without cancel while the worker thread starts the after-visit
                        // form.
                        ProgressDialog progress = ProgressDialog.Show(activity, Messages.TXT_LOADING(), Language.GET_MSG_ZIYZORFORMACIL(), false, false);
                        Thread thread = new Thread(() =>
                        {
                            Intent myIntent = new Intent(activity, typeof(CustomActivity));
                            myIntent.PutExtra(Messages.INT_POIID, App.Current.activepoi_id);
                            myIntent.PutExtra(Messages.INT_POIDESCRIPTION, App.Current.activepoi_description);
                            myIntent.PutExtra(Messages.INT_POICUSTOMFORMID, -1);
                            myIntent.PutExtra(Messages.INT_ISCUSTOMERINFO, false);
                            myIntent.PutExtra(Messages.INT_ISMERCHINFO, false);
                            // The form id and description come from CheckAfterVisitForm, which ran
                            // through CheckForm when the end-visit button was tapped.
                            myIntent.PutExtra(Messages.INT_CUSTOMFORMID, _aftervisitformid);
                            myIntent.PutExtra(Messages.INT_CUSTOMDESC, _aftervisitformdesc);
                            myIntent.PutExtra(Messages.INT_SAVEENABLED, true);
                            myIntent.PutExtra(Messages.INT_ISCUSTOMMULTI, false);
                            App.Current.activepoi_id = App.Current.activepoi_id;
                            App.Current.activepoi_description = App.Current.activepoi_description;
                            App.Current.poi_customformid = -1;
                            App.Current.iscustomerinfo = false;
                            App.Current.ismerchinfo = false;
                            App.Current.customid = _aftervisitformid;
                            App.Current.customdescription = _aftervisitformdesc;
                            App.Current.iscustommulti = false;
                            // Marks the opened form as the after-visit form. The first-visit and
                            // list paths clear this flag instead.
                            App.Current.isaftervisitactive = true;
                            activity.StartActivity(myIntent);

                            // The progress dialog is closed and this activity finished right after
                            // the form is started.
                            if (progress != null) { progress.Dismiss(); progress.Dispose(); }
                            progress = null;
                            activity.Finish();
                        });
                        thread.Start();
                    }
                    else
                    {
                        // Ends the visit with the current coordinates and the activity's visit
                        // start time, then moves to TransferActivity and finishes this screen.
                        VisitControl.StartAndEndVisit(activity, App.Current.activepoi_id, App.Current.lat, App.Current.lng, activity.visitstartdatetime);

                        // The transfer screen gets fixed extras, including INT_VTYP 1, INT_MID -1
                        // and INT_ISGETDEF true.
                        Intent myIntent = new Intent(activity, typeof(TransferActivity));
                        myIntent.PutExtra(Messages.INT_ISGETLASTDATA, false);
                        myIntent.PutExtra(Messages.INT_ISGETDEF, true);
                        myIntent.PutExtra(Messages.INT_ISMERCH, false);
                        myIntent.PutExtra(Messages.INT_MID, -1);
                        myIntent.PutExtra(Messages.INT_ISMANAGER, false);
                        myIntent.PutExtra(Messages.INT_VTYP, 1);
                        activity.StartActivity(myIntent);
                        activity.Finish();
                    }
                }
                catch (Exception exp)
                {
                    Toast.MakeText(activity, exp.Message, ToastLength.Long).Show();
                }
            }
            else
                _isbtnexist = false;
        }

        /// <summary>
        /// Handles both buttons of the sync confirmation. Either answer clears the guard, and only
        /// the positive one starts the sync.
        /// </summary>
        private void CustomSorSync_DlgConfirmClick(object sender, DialogClickEventArgs e)
        {
            if (e.Which == -1)
            {
                _isbtnsync = false;
                // The arguments are fixed values that are passed on to TransferControl as they
                // are.
                TransferControl.Sync_DataEx(activity, 8, false, true, false, -1, false);
            }
            else
                _isbtnsync = false;
        }

        /// <summary>
        /// Builds the visit screen and attaches its handlers. It must run before FillVisitMenu,
        /// because that method writes to the list view found here. The chief lookup and the view
        /// setup sit in separate try blocks, so a missing chiefmerchvisits.xml still lets the
        /// screen load.
        /// </summary>
        public void OpenPage()
        {
            // Read once per OpenPage call. The GPS checks in the end-visit handler and in
            // lst_ItemClick use this cached value.
            _ismanager = Parameters.IsManager();

            try
            {
                using (DataSet chiefmerchtbl = DataTools.ConvertToDataSet("chiefmerchvisits.xml"))
                {
                    if (chiefmerchtbl == null)
                        throw new Exception(Messages.WARN_FILENOTFOUND());
                    if (chiefmerchtbl.Tables.Count == 0)
                        throw new Exception(Messages.WARN_FILENOTFOUND());

                    // Any row in chiefmerchvisits.xml makes the user count as chief. A missing
                    // file or empty table throws into the empty catch, and _ischief keeps its
                    // earlier value.
                    if (chiefmerchtbl.Tables[0].Rows.Count > 0)
                    {
                        _ischief = true;
                    }
                }
            }
            catch
            {
            }

            try
            {

                activity.SetContentView(Resource.Layout.visit);

                lst_ = activity.FindViewById<ListView>(Resource.Id.listView1);

                // Only the gray theme changes the header background. Every other theme keeps the
                // layout's default.
                if (App.Current.themeid == Convert.ToInt32(App.THEME.GRAY))
                {
                    LinearLayout linheader = activity.FindViewById<LinearLayout>(Resource.Id.linearLayout2);
                    linheader.SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.spinner_bg_grey));
                }

                TextView caption = activity.FindViewById<TextView>(Resource.Id.captionlabel);
                caption.Text = App.Current.activepoi_description;

                // Removing the handler before adding it keeps exactly one list click handler
                // attached when OpenPage runs more than once.
                lst_.ItemClick -= lst_ItemClick;
                lst_.ItemClick += lst_ItemClick;

                Button btnsync = activity.FindViewById<Button>(Resource.Id.btnsyncid);
                // The sync button is hidden when saving is disabled, although its handler is still
                // attached.
                if (App.Current.isvisitwithsaveoption == false)
                    btnsync.Visibility = ViewStates.Gone;
                btnsync.Click += (object s, EventArgs e) =>
                {
                    // The guard blocks a second dialog while one is open.
                    // CustomSorSync_DlgConfirmClick clears it on either answer.
                    if (_isbtnsync == false)
                    {
                        _isbtnsync = true;
                        using (AlertDialog.Builder dialog = new AlertDialog.Builder(activity))
                        {
                            dialog.SetCancelable(false);
                            dialog.SetMessage(Language.GET_MSG_VERESLDEVAM())
                                .SetPositiveButton(Language.GET_MSG_EVET(), new EventHandler<DialogClickEventArgs>(CustomSorSync_DlgConfirmClick))
                                .SetNegativeButton(Language.GET_MSG_HAYIR(), new EventHandler<DialogClickEventArgs>(CustomSorSync_DlgConfirmClick))
                                .Show();
                        }
                    }
                };

                Button btn = activity.FindViewById<Button>(Resource.Id.btnendvisitid);
                // The end-visit flow checks in this order: mandatory forms, mandatory duties,
                // GPSONEXIT, then the GPS service. It asks for confirmation only if all of them
                // pass. Each failing step clears _isbtnexist and shows a toast, so the user can
                // try again.
                btn.Click += (object sender1, EventArgs e1) =>
                {
                    if (_isbtnexist == false)
                    {
                        _isbtnexist = true;

                        if (App.Current.isvisitwithsaveoption == true)
                        {
                            // Refreshes the mandatory form flag right now. The duty flag comes
                            // from the last CheckDuty call, which FillVisitMenu makes.
                            CheckForm();
                            // A chief user, or a POI with a recorded not-visit reason, skips both
                            // mandatory checks.
                            if (_ischief == false && _isbosgecexits == false)
                            {
                                // Mandatory forms are reported before duties, so only one warning
                                // appears per tap.
                                if (_ismandatoryformexists == true)
                                {
                                    _isbtnexist = false;
                                    activity.RunOnUiThread(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, Messages.WARN_MANDATORYFORMEXISTS + _mandatoryformdescription, ToastLength.Long).Show();
                                    });
                                }
                                else if (_ismandatorydutyexists == true)
                                {
                                    _isbtnexist = false;
                                    activity.RunOnUiThread(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, Messages.WARN_MANDATORYDUTYEXISTS(), ToastLength.Long).Show();
                                    });
                                }
                            }

                            if (_isbtnexist == true)
                            {
                                if (_ischief == false)
                                {
                                    // With the GPSONEXIT parameter set, a non-chief user cannot
                                    // end the visit until OutPoiGPS holds a position for the POI.
                                    if (Parameters.IsParamExists("GPSONEXIT"))
                                    {
                                        bool _isv = false;
                                        // Button clicks arrive on the UI thread, where
                                        // RunOnUiThread runs the lambda immediately, so _isv is
                                        // already set when it is read just below.
                                        activity.RunOnUiThread(() =>
                                        {
                                            using (TConnection conn = new TConnection())
                                            using (TQuery query = new TQuery(conn))
                                            {
                                                query.Open("select * from OutPoiGPS " +
                                                         "  where poiid = " + App.Current.activepoi_id.ToString());
                                                if (query.NextRecord())
                                                {
                                                    _isv = true;
                                                }
                                            }
                                        });
                                        if (_isv == false)
                                        {
                                            _isbtnexist = false;
                                            activity.RunOnUiThread(() =>
                                            {
                                                activity.OnContentChanged();
                                                Toast.MakeText(activity, Messages.WARN_GPSONEXIT, ToastLength.Long).Show();
                                            });
                                        }

                                    }

                                }

                                if (_isbtnexist == true)
                                {
                                    // A manager may continue even when the GPS service check
                                    // returns false.
                                    bool gpsconnected = Parameters.IsGpsServiceEnabled(activity, false);
                                    if (gpsconnected == false && _ismanager == true)
                                        gpsconnected = true;

                                    if (gpsconnected == true)
                                    {
                                        // Not cancelable, so only the two buttons, both handled by
                                        // CustomSor_DlgConfirmClick, can close it.
                                        using (AlertDialog.Builder dialog = new AlertDialog.Builder(activity))
                                        {
                                            dialog.SetCancelable(false);
                                            dialog.SetMessage(Language.GET_MSG_ZIYSON())
                                                .SetPositiveButton(Language.GET_MSG_EVET(), new EventHandler<DialogClickEventArgs>(CustomSor_DlgConfirmClick))
                                                .SetNegativeButton(Language.GET_MSG_HAYIR(), new EventHandler<DialogClickEventArgs>(CustomSor_DlgConfirmClick))
                                                .Show();
                                        }
                                    }
                                    else
                                    {
                                        // GPS off for a non-manager stops the flow and re-enables
                                        // the button.
                                        _isbtnexist = false;
                                        activity.RunOnUiThread(() =>
                                        {
                                            Toast.MakeText(activity, Language.GET_MSG_KONUMKAPTKR(), ToastLength.Long).Show();
                                        });
                                        return;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Without the save option there is nothing to check or confirm. The
                            // list is released and the user returns to PoiActivity.
                            CallDispose();
                            activity.Finish();
                            Intent myIntent = new Intent(activity, typeof(PoiActivity));
                            activity.StartActivity(myIntent);
                        }
                    }
                };

                // Only while saving is enabled, the duty button opens DutyActivity for the active
                // POI, marked as a non-public duty list.
                btn = activity.FindViewById<Button>(Resource.Id.btndutyid);
                btn.Click += (object sender1, EventArgs e1) =>
                {
                    if (App.Current.isvisitwithsaveoption == true)
                    {
                        ProgressDialog progress = ProgressDialog.Show(activity, Messages.TXT_LOADING(), Messages.TXT_PLEASEWAIT(), false, false);
                        // Clears the custom form fields in App.Current before DutyActivity starts,
                        // then closes the progress dialog and finishes this activity.
                        Thread thread = new Thread(() =>
                        {
                            Intent myIntent = new Intent(activity, typeof(DutyActivity));
                            App.Current.activepoi_id = App.Current.activepoi_id;
                            App.Current.activepoi_description = App.Current.activepoi_description;
                            App.Current.poi_customformid = -1;
                            App.Current.iscustomerinfo = false;
                            App.Current.ismerchinfo = false;
                            App.Current.customid = -1;
                            App.Current.customdescription = "";
                            App.Current.iscustommulti = false;
                            App.Current.ispublicduty = false;
                            activity.StartActivity(myIntent);

                            if (progress != null) { progress.Dismiss(); progress.Dispose(); }
                            progress = null;
                            activity.Finish();
                        });
                        thread.Start();
                    }
                };

                // Only while saving is enabled, the not-visit button opens a new notvisitForm on
                // this activity after disposing any earlier one.
                btn = activity.FindViewById<Button>(Resource.Id.btnvisitid);
                btn.Click += (object sender1, EventArgs e1) =>
                {
                    if (App.Current.isvisitwithsaveoption == true)
                    {
                        if (notvisitform != null)
                            notvisitform.Dispose();
                        notvisitform = null;
                        notvisitform = new notvisitForm(activity, false);
                        notvisitform.OpenPage();
                    }
                };

                // Reset on every OpenPage call, then set again from OutPoiGPS just below.
                isgpsexists = false;
                btn = activity.FindViewById<Button>(Resource.Id.btnconfirmid);
                try
                {
                    // An existing position for the POI gives the confirm button its confirmed
                    // background and marks isgpsexists.
                    activity.RunOnUiThread(() =>
                    {
                        using (TConnection conn = new TConnection())
                        using (TQuery query = new TQuery(conn))
                        {
                            query.Open("select * from OutPoiGPS " +
                                     "  where poiid = " + App.Current.activepoi_id.ToString());
                            if (query.NextRecord())
                            {
                                btn.SetBackgroundResource(Resource.Drawable.btnconfirm);
                                isgpsexists = true;
                            }
                        }
                    });
                }
                catch { }
                // Captures the device position for the POI once, and only while saving is enabled
                // and no position is stored yet.
                btn.Click += (object sender1, EventArgs e1) =>
                {
                    if (App.Current.isvisitwithsaveoption == true)
                    {
                        if (isgpsexists == false)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                activity.OnContentChanged();
                                Toast.MakeText(activity, Language.GET_MSG_KONUMALINIYOR(), ToastLength.Short).Show();
                            });

                            // A latitude of 0.0 is treated as no fix yet. In that case nothing is
                            // stored and the activity's isnotifywhengpsdone flag is set.
                            if (activity.lat != 0.0)
                            {
                                try
                                {
                                    using (TConnection conn = new TConnection())
                                    using (TQuery query = new TQuery(conn))
                                    {
                                        // Deleting before inserting keeps a single OutPoiGPS row
                                        // per POI. The new row is stored with issend false.
                                        query.Execute("delete from OutPoiGPS " +
                                                    "  where poiid = " + App.Current.activepoi_id.ToString());

                                        // Unlike the other statements in this class, the insert
                                        // binds its values as parameters.
                                        query.Sp_Prepare("insert into OutPoiGPS(poiid,gpslat,gpslong,issend)values(?,?,?,?)");
                                        query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                                        query.Sp_AddParameter("@gpslat", System.Data.DbType.Double, activity.lat);
                                        query.Sp_AddParameter("@gpslong", System.Data.DbType.Double, activity.lng);
                                        query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);
                                        query.Sp_Execute();
                                        query.Sp_ClearParameters();
                                        query.Close();
                                    }
                                    ((Button)sender1).SetBackgroundResource(Resource.Drawable.btnconfirm);
                                    isgpsexists = true;
                                    activity.RunOnUiThread(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, Language.GET_MSG_KONUMALINDI(), ToastLength.Long).Show();
                                    });
                                }
                                catch (Exception exp)
                                {
                                    // On a database error isgpsexists stays false, so the next tap
                                    // tries again.
                                    activity.RunOnUiThread(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, Language.GET_MSG_KONUMHATA() + exp.Message, ToastLength.Long).Show();
                                    });
                                }
                            }
                            else
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    activity.isnotifywhengpsdone = true;
                                    activity.OnContentChanged();
                                    Toast.MakeText(activity, Language.GET_MSG_KONUMALINAMDI(), ToastLength.Long).Show();
                                });
                            }
                        }
                        else
                        {
                            // A position already exists, so the tap only shows a notice.
                            activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(activity, Language.GET_MSG_KONUMVARMRK(), ToastLength.Long).Show();
                            });
                        }
                    }
                };
                // Any notvisitForm from an earlier OpenPage call is disposed once the screen has
                // been built.
                if (notvisitform != null)
                    notvisitform.Dispose();
                notvisitform = null;

            }
            catch (Exception exm)
            {
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, exm.Message, ToastLength.Long).Show();
                });
            }
        }

        /// <summary>
        /// Opens the clicked entry. Surveys go to surveyForm on this activity, and forms go to
        /// CustomActivity after the FRMORD and FRMCHK rules pass. The GPS service must be on unless
        /// the user is a manager. isaftervisitactive is cleared first, so the opened form never
        /// counts as an after-visit form.
        /// </summary>
        void lst_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            App.Current.isaftervisitactive = false;
            // Negative positions are ignored, and nothing happens for them.
            if (e.Position > -1)
            {
                bool gpsconnected = Parameters.IsGpsServiceEnabled(activity, false);
                if (gpsconnected == false && _ismanager == true)
                    gpsconnected = true;

                if (gpsconnected == true)
                {
                    // Surveys skip the order and check rules and open without a progress dialog or
                    // worker thread.
                    if (visitdata[e.Position].imgno == 99)
                    {
                        if (surveyform != null)
                            surveyform.Dispose();
                        surveyform = null;
                        surveyform = new surveyForm(activity, visitdata[e.Position].id);
                        surveyform.OpenPage();
                    }
                    else
                    {
                        // The rules below apply only from the second entry on, so the first list
                        // entry can always be opened.
                        if (e.Position > 0)
                        {
                            // With FRMORD set, a form opens only when the entry just above it has
                            // unsent data at this POI. Example: clicking position 2 requires
                            // CheckIsDataExists to be true for the form at position 1.
                            if (Parameters.IsParamIndexExists("FRMORD"))
                            {
                                if (!CheckIsDataExists(visitdata[e.Position - 1].id))
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        // The toast names the previous entry's description, which
                                        // may include a count suffix.
                                        Toast.MakeText(activity, visitdata[e.Position - 1].description + " FORMUNA GİRİŞ YAPMALISINIZ!", ToastLength.Long).Show();
                                    });
                                    return;
                                }
                            }

                            // With FRMCHK set, a form can have its own rule stored under a key
                            // padded the same way as in FillVisitMenu, for example
                            // "FRMCHK_0000042_".
                            if (Parameters.IsParamIndexExists("FRMCHK"))
                            {
                                string frmid = visitdata[e.Position].id.ToString();
                                string prefix = "";
                                for (int k = 0; k < 7 - frmid.Length; k++)
                                    prefix += "0";
                                frmid = prefix + frmid;
                                if (Parameters.IsParamIndexExists("FRMCHK_" + frmid + "_"))
                                {
                                    bool isallow = true;
                                    string paramstr = Parameters.IsParamIndexVal("FRMCHK_" + frmid + "_");
                                    // The value is split on underscores: element 2 is a query to
                                    // run and element 3 is the message to show, so neither part
                                    // may contain an underscore. Example: "FRMCHK_0000042_select
                                    // count(*) as LN from T_msg" gives the query "select count(*)
                                    // as LN from T" and the message "msg".
                                    string[] paramarr = paramstr.Split('_');
                                    // A value with two parts or fewer has no query, and the form
                                    // opens.
                                    if (paramarr.Length > 2)
                                    {
                                        using (TConnection conn = new TConnection())
                                        using (TQuery query = new TQuery(conn))
                                        {
                                            query.Open(paramarr[2]);
                                            if (query.NextRecord())
                                            {
                                                // The query must return a column named LN. A value
                                                // of 0 blocks the form, while no row at all or any
                                                // other value allows it.
                                                if (Convert.ToInt32(query.GetValue("LN")) == 0)
                                                    isallow = false;
                                            }
                                        }

                                        if (!isallow)
                                        {
                                            activity.RunOnUiThread(() =>
                                            {
                                                // An empty toast is shown when the value has no
                                                // message part.
                                                Toast.MakeText(activity, paramarr.Length > 3 ? paramarr[3] : "", ToastLength.Long).Show();
                                            });
                                            return;
                                        }
                                    }
                                }
                            }
                        }

                        // The entry's id, description and multiple flag are copied into the Intent
                        // and App.Current. INT_SAVEENABLED follows the save option, so without it
                        // the form opens with saving disabled.
                        ProgressDialog progress = ProgressDialog.Show(activity, Messages.TXT_LOADING(), Messages.TXT_PLEASEWAIT(), false, false);
                        Thread thread = new Thread(() =>
                        {
                            Intent myIntent = new Intent(activity, typeof(CustomActivity));
                            myIntent.PutExtra(Messages.INT_POIID, App.Current.activepoi_id);
                            myIntent.PutExtra(Messages.INT_POIDESCRIPTION, App.Current.activepoi_description);
                            myIntent.PutExtra(Messages.INT_POICUSTOMFORMID, -1);
                            myIntent.PutExtra(Messages.INT_ISCUSTOMERINFO, false);
                            myIntent.PutExtra(Messages.INT_ISMERCHINFO, false);
                            myIntent.PutExtra(Messages.INT_CUSTOMFORMID, visitdata[e.Position].id);
                            myIntent.PutExtra(Messages.INT_CUSTOMDESC, visitdata[e.Position].description);
                            myIntent.PutExtra(Messages.INT_SAVEENABLED, App.Current.isvisitwithsaveoption);
                            myIntent.PutExtra(Messages.INT_ISCUSTOMMULTI, visitdata[e.Position].ismultiple);
                            App.Current.activepoi_id = App.Current.activepoi_id;
                            App.Current.activepoi_description = App.Current.activepoi_description;
                            App.Current.poi_customformid = -1;
                            App.Current.iscustomerinfo = false;
                            App.Current.ismerchinfo = false;
                            App.Current.customid = visitdata[e.Position].id;
                            App.Current.customdescription = visitdata[e.Position].description;
                            App.Current.iscustommulti = visitdata[e.Position].ismultiple;
                            activity.StartActivity(myIntent);

                            if (progress != null) { progress.Dismiss(); progress.Dispose(); }
                            progress = null;
                            // Finishing after StartActivity means the opened form does not return
                            // to this instance of the screen.
                            activity.Finish();
                        });
                        thread.Start();
                    }
                }
                else
                {
                    // Shown when the GPS service is off for a non-manager, and nothing is opened.
                    activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(activity, Language.GET_MSG_KONUMKAPTKR(), ToastLength.Long).Show();
                    });
                }
            }
        }

    }
}
