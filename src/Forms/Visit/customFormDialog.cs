/*
 * Handles the input side of a dynamic custom form shown either in an activity or in a dialog. It
 * checks date-picker choices against rules written into the date field's Tag, and finds the
 * container layout for each tab. It copies the current value of every generated widget into
 * mastercustomdata.childvalues, and builds lookup and grid row data from XML source tables
 * filtered for the active POI. It also reacts to barcode scans. The methods share the activity,
 * dlg, createdlistdata, createdtabspecs and mastercustomdata fields and the
 * _activedateedit/_startdate/_enddate/_dtstart/_dtend date state. PopulateListData reads either
 * saved rows from OutMobileData or the in-memory childvalues that SaveOffline fills, so the order
 * of those calls decides which source a grid is rebuilt from.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Android.App;
using Android.Widget;

using SolriRel.Tools;
using SolriRel.Tools.DataControls;

using SolriRel.Adapters.Custom;


namespace SolriRel.Forms.Visit
{

    public partial class customForm : IDisposable
    {

        /// <summary>
        /// Runs when a date is picked for the edit held in _activedateedit. The edit's Tag may
        /// carry pipe-separated rule tokens, and every token is checked in order. The first rule
        /// that fails shows a toast and returns, so the edit text and the stored _dtstart/_dtend
        /// stay as they were. If no rule fails, the text becomes the picked date in dd.MM.yyyy
        /// form, and the start or end value is updated when the edit is one of those two fields.
        /// </summary>
        private void DateDialog_Click(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            try
            {
                // Only set to false on paths that return right after, so the later check reaches
                // the text assignment whenever no rule failed.
                bool lRet = true;

                // A null or blank Tag means the field has no rules and any picked date is
                // accepted.
                if (_activedateedit.Tag != null)
                {
                    string ptag = System.Convert.ToString(_activedateedit.Tag);

                    if (ptag.Trim() != "")
                    {
                        // A Tag such as "NOSMLTODAY|ENDSTARTSML" yields two tokens, and both are
                        // tested for the same picked date.
                        string[] pArr = ptag.Split('|');

                        for (int i = 0; i < pArr.Length; i++)
                        {
                            // Rejects dates before DateTime.Today; picking today itself passes
                            // because the comparison is strict.
                            if (pArr[i] == "NOSMLTODAY")
                            {
                                if (e.Date < DateTime.Today)
                                {
                                    lRet = false;

                                    // The warning is posted to the UI thread before the handler
                                    // returns.
                                    activity.RunOnUiThread(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, Messages.WARN_DATESMALLTODAY(), ToastLength.Long).Show();
                                    });

                                    // Returning here also skips updating _dtstart/_dtend, so later
                                    // range checks still compare against the last accepted dates.
                                    return;
                                }
                            }
                            // Only matters when the active edit is the start or end field. A
                            // candidate pair is built from the stored dates with the one being
                            // edited replaced by the picked date.
                            if (pArr[i] == "ENDSTARTSML")
                            {
                                if (_activedateedit == _startdate || _activedateedit == _enddate)
                                {
                                    DateTime dtsta = _dtstart;
                                    DateTime dtend = _dtend;

                                    if (_activedateedit == _startdate)
                                        dtsta = e.Date;
                                    else if (_activedateedit == _enddate)
                                        dtend = e.Date;

                                    // Example: stored start is the 10th and the user picks the 9th
                                    // of the same month as end, so dtend < dtsta and the pick is
                                    // rejected; equal start and end dates pass.
                                    if (dtend < dtsta)
                                    {
                                        lRet = false;

                                        activity.RunOnUiThread(() =>
                                        {
                                            activity.OnContentChanged();
                                            Toast.MakeText(activity, Messages.WARN_DATEENDSTARTSMALL(), ToastLength.Long).Show();
                                        });

                                        return;
                                    }
                                }
                            }
                            // Matched with IndexOf rather than equality, because the token carries
                            // a two-digit day limit after the prefix, for example "ENDSTARTE_07".
                            if (pArr[i].IndexOf("ENDSTARTE_") != -1)
                            {
                                if (_activedateedit == _startdate || _activedateedit == _enddate)
                                {
                                    // Reads the two characters after the 10-character prefix, so
                                    // "ENDSTARTE_07" gives 7. A token shorter than 12 characters
                                    // or with non-digits throws and lands in the catch below.
                                    int daylmt = System.Convert.ToInt32(pArr[i].Substring(10, 2));

                                    // Same candidate-pair construction as the ENDSTARTSML rule, so
                                    // each rule judges the pair as it would be after accepting
                                    // this pick.
                                    DateTime dtsta = _dtstart;
                                    DateTime dtend = _dtend;

                                    if (_activedateedit == _startdate)
                                        dtsta = e.Date;
                                    else if (_activedateedit == _enddate)
                                        dtend = e.Date;

                                    // TimeSpan.Days counts whole days. With a limit of 7, start on
                                    // the 1st and end on the 9th gives 8 and is rejected, while
                                    // end on the 8th gives 7 and passes. An end before the start
                                    // gives a negative count and passes this rule.
                                    if ((dtend - dtsta).Days > daylmt)
                                    {
                                        lRet = false;

                                        activity.RunOnUiThread(() =>
                                        {
                                            activity.OnContentChanged();
                                            // The day limit is substituted into the localized
                                            // warning text through string.Format.
                                            Toast.MakeText(activity, string.Format(Messages.WARN_DATEENDSTARTE(), daylmt), ToastLength.Long).Show();
                                        });

                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Dates are written back as day.month.year with dots; SaveOffline splits that same
                // form on '.' to rebuild a DateTime.
                if (lRet)
                    _activedateedit.Text = string.Format("{0:dd.MM.yyyy}", e.Date);

                // Keeps the accepted start or end date in the fields so the range rules can
                // compare against it on the next pick.
                if (_activedateedit == _startdate)
                    _dtstart = e.Date;
                else if (_activedateedit == _enddate)
                    _dtend = e.Date;

            }
            catch
            {
                // Any exception in the rule parsing or date handling is reported as an invalid
                // date.
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, Messages.WARN_ISNOTADATE(), ToastLength.Long).Show();
                });
            }
        }
        /// <summary>
        /// Finds the tab whose Tag text equals ptabname and returns the LinearLayout for its
        /// position. Indices 0 to 3 each have their own resource id, and every index from 4 up
        /// shares one id. Views are searched in the dialog when dlg is set, otherwise in the
        /// activity. The loop does not stop at a match, so with duplicate tags the last one wins;
        /// no match returns null.
        /// </summary>
        private LinearLayout GetTabLayout(string ptabname)
        {
            LinearLayout pRet = null;

            for (int i = 0; i < createdtabspecs.Count; i++)
            {
                if (createdtabspecs[i].Tag.ToString() == ptabname)
                {
                    // dlg being null means the form's views live in the activity layout rather
                    // than in a dialog.
                    if (dlg == null)
                    {
                        if (i == 0)
                            pRet = activity.FindViewById<LinearLayout>(0x7f080018);
                        if (i == 1)
                            pRet = activity.FindViewById<LinearLayout>(0x7f08003c);
                        if (i == 2)
                            pRet = activity.FindViewById<LinearLayout>(0x7f08003d);
                        if (i == 3)
                            pRet = activity.FindViewById<LinearLayout>(0x7f08003e);
                        if (i >= 4)
                            pRet = activity.FindViewById<LinearLayout>(0x7f08003f);
                    }
                    else
                    {
                        if (i == 0)
                            pRet = dlg.FindViewById<LinearLayout>(0x7f080018);
                        if (i == 1)
                            pRet = dlg.FindViewById<LinearLayout>(0x7f08003c);
                        if (i == 2)
                            pRet = dlg.FindViewById<LinearLayout>(0x7f08003d);
                        if (i == 3)
                            pRet = dlg.FindViewById<LinearLayout>(0x7f08003e);
                        if (i >= 4)
                            pRet = dlg.FindViewById<LinearLayout>(0x7f08003f);
                    }
                }
            }
            return pRet;
        }
        /// <summary>
        /// Rebuilds mastercustomdata.childvalues as one ListContainer per createdlistdata entry, in
        /// the same order. Each container is tagged with the form, layout id, field type and name,
        /// and holds the widget's current value converted by field type. It returns true when it
        /// completes; an empty mandatory date throws instead.
        /// </summary>
        private bool SaveOffline()
        {
            // Replacing the list means repeated saves do not append duplicate containers.
            mastercustomdata.childvalues = null;
            mastercustomdata.childvalues = new List<ListContainer>();

            for (int i = 0; i < createdlistdata.Count; i++)
            {

                ListContainer lc = new ListContainer();
                lc.formid = customid;
                lc.layoutid = createdlistdata[i].layoutid;
                lc.fieldtype = createdlistdata[i].fieldtype;
                lc.fieldnm = createdlistdata[i].fieldnm;

                switch (createdlistdata[i].fieldtype)
                {
                    // Spinner field: the saved value is the Id of the selected LookupData, not its
                    // position. SelectedItemId is used as the position because ArrayAdapter
                    // reports an item's position as its id. No selection gives a negative id, and
                    // GetItem would then fail.
                    case 1:
                        int liid = -1;
                        Spinner spn = (Spinner)createdlistdata[i].dataobject;

                        liid = ((ArrayAdapter<LookupData>)spn.Adapter).GetItem(Convert.ToInt32(spn.SelectedItemId)).Id;

                        lc.dataobject = liid;
                        lc.data = null;
                        break;
                    // Plain and multi-line text fields keep the raw text, including an empty
                    // string.
                    case 2:
                    case 3:
                        EditText txt = (EditText)createdlistdata[i].dataobject;

                        string sval = txt.Text;

                        lc.dataobject = sval;
                        lc.data = null;
                        break;
                    // Numeric field: TryParse uses the current culture, and empty or unparseable
                    // text leaves the value at 0.
                    case 4:

                        EditText edd = (EditText)createdlistdata[i].dataobject;

                        double dval = 0;
                        double.TryParse(edd.Text, out dval);

                        lc.dataobject = dval;
                        lc.data = null;
                        break;
                    // Date field: "-" marks a required date that was not set, so the save aborts
                    // with the field caption in the message.
                    case 5:

                        EditText edd5 = (EditText)createdlistdata[i].dataobject;

                        if (edd5.Text == "-")
                        {
                            throw new Exception("Zorunlu Alan!" + createdlistdata[i].caption);
                        }

                        // An empty date is stored as the 1900-01-01 sentinel; PopulateListData
                        // turns year 1900 back into null.
                        DateTime tarih = new DateTime(1900, 01, 01, 0, 0, 0);
                        if (edd5.Text.Trim() != "")
                        {
                            // The text is in dd.MM.yyyy form, so the three parts are day, month
                            // and year and are passed to the constructor in reverse order.
                            string[] alt = edd5.Text.Split('.');
                            tarih = new DateTime(Convert.ToInt32(alt[2]), Convert.ToInt32(alt[1]), Convert.ToInt32(alt[0]));
                        }

                        lc.dataobject = tarih;
                        lc.data = null;
                        break;
                    // Checkbox field: stores its checked state as a bool.
                    case 6:
                        CheckBox cek = (CheckBox)createdlistdata[i].dataobject;

                        bool bval = cek.Checked;

                        lc.dataobject = bval;
                        lc.data = null;
                        break;
                    // List field: no single value is read; data is filled instead. Column metadata
                    // and every row are copied element by element into newly created lists, so the
                    // saved container does not share its lists with createdlistdata.
                    case 7:


                        lc.data = new List<CustomListData>();
                        List<CustomListData> data = createdlistdata[i].data;
                        CustomListInfo infolist = createdlistdata[i].infolist;

                        lc.infolist = new CustomListInfo();
                        for (int listinx = 0; listinx < infolist.fieldnms.Count; listinx++)
                        {
                            lc.infolist.fieldnms.Add(infolist.fieldnms[listinx]);
                        }
                        for (int listinx = 0; listinx < infolist.fieldsizes.Count; listinx++)
                        {
                            lc.infolist.fieldsizes.Add(infolist.fieldsizes[listinx]);
                        }
                        for (int listinx = 0; listinx < infolist.fieldtypes.Count; listinx++)
                        {
                            lc.infolist.fieldtypes.Add(infolist.fieldtypes[listinx]);
                        }
                        for (int listinx = 0; listinx < infolist.sourcetableandfilters.Count; listinx++)
                        {
                            lc.infolist.sourcetableandfilters.Add(infolist.sourcetableandfilters[listinx]);
                        }

                        // Each row keeps its rowid and its values in column order; the
                        // isrowchanged, isedited, ismandatory and color flags set by
                        // PopulateListData are not carried over.
                        for (int d = 0; d < data.Count; d++)
                        {
                            CustomListData cd = new CustomListData();

                            cd.rowid = data[d].rowid;
                            for (int k = 0; k < data[d].values.Count; k++)
                            {
                                cd.values.Add(data[d].values[k]);
                            }
                            lc.data.Add(cd);
                        }
                        break;
                    // Number-with-text field: the first edit is parsed as a double like field type
                    // 4, and the second edit's text is kept raw in dataobject2.
                    case 10:

                        EditText edd10 = (EditText)createdlistdata[i].dataobject;
                        EditText edd102 = (EditText)createdlistdata[i].dataobject2;

                        double dval10 = 0;
                        double.TryParse(edd10.Text, out dval10);

                        lc.dataobject = dval10;
                        lc.dataobject2 = edd102.Text;
                        lc.data = null;

                        break;
                    // Other field types still get a container with ids, type and name, but no
                    // value.
                    default:
                        break;
                }
                mastercustomdata.childvalues.Add(lc);
            }
            return true;
        }
        /// <summary>
        /// Builds the choices for a lookup field from "&lt;sourcetable&gt;.xml". A missing file
        /// throws. A loaded dataset with no tables shows the table name as a toast and returns an
        /// empty list. Otherwise each row of the first table that passes the optional filter
        /// becomes a LookupData from its id and description columns.
        /// </summary>
        private List<LookupData> PopulateLookupData(DataRow dr)
        {
            List<LookupData> pRet = new List<LookupData>();
            using (var ds = SolriRel.Tools.DataTools.ConvertToDataSet(dr["sourcetable"].ToString() + ".xml"))
            {
                if (ds == null)
                {
                    // The file-not-found message ends with the source table name.
                    throw new Exception(Messages.WARN_FILENOTFOUND() + " " + dr["sourcetable"].ToString());
                }
                if (ds.Tables.Count > 0)
                {
                    using (DataView dv = ds.Tables[0].DefaultView)
                    {
                        // A blank sourcefilter leaves the default view unfiltered, so every row
                        // becomes a choice.
                        if (dr["sourcefilter"].ToString().Trim() != "")
                        {
                            string scrfilter = dr["sourcefilter"].ToString();
                            // "#POIID#" is replaced with the active POI id, so a filter "poiid =
                            // #POIID#" with active POI 42 becomes "poiid = 42" before it is
                            // applied as a DataView RowFilter.
                            scrfilter = scrfilter.Replace("#POIID#", App.Current.activepoi_id.ToString());
                            dv.RowFilter = scrfilter;
                        }

                        for (int s = 0; s < dv.Count; s++)
                        {
                            pRet.Add(new LookupData(Convert.ToInt32(dv[s]["id"]), Convert.ToString(dv[s]["description"])));
                        }
                    }
                }
                else
                {
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, dr["sourcetable"].ToString(), ToastLength.Long).Show();
                    });
                }
            }
            return pRet;
        }
        /// <summary>
        /// Builds the grid rows for the list field described by dr, with vw giving the column
        /// definitions. Rows come from the field's XML source table, filtered like
        /// PopulateLookupData. Each row's values come from one of two sources. When the form is in
        /// a dialog and childvalues already exist, the rows saved in memory for this layout are
        /// returned as they stand. Otherwise values are taken from OutMobileData records matched by
        /// row id, or from type defaults when there is no record.
        /// </summary>
        private List<CustomListData> PopulateListData(DataRow dr, DataView vw)
        {
            List<CustomListData> pRet = new List<CustomListData>();
            using (var ds = SolriRel.Tools.DataTools.ConvertToDataSet(dr["sourcetable"].ToString() + ".xml"))
            {
                if (ds == null)
                {
                    throw new Exception(Messages.WARN_FILENOTFOUND() + " " + dr["sourcetable"].ToString());
                }
                // Unlike the lookup case, a dataset with no tables is an error here; the message
                // differs only by a trailing "!".
                if (ds.Tables.Count == 0)
                {
                    throw new Exception(Messages.WARN_FILENOTFOUND() + " " + dr["sourcetable"].ToString() + "!");
                }
                using (DataView dv = ds.Tables[0].DefaultView)
                {
                    if (dr["sourcefilter"].ToString().Trim() != "")
                    {
                        string scrfilter = dr["sourcefilter"].ToString();
                        scrfilter = scrfilter.Replace("#POIID#", App.Current.activepoi_id.ToString());
                        dv.RowFilter = scrfilter;
                    }

                    // The database connection is only needed for reading saved OutMobileData
                    // records; it and the query are disposed when the method leaves these blocks.
                    using (SolriRel.Tools.DataControls.TConnection cn = new TConnection())
                    {
                        cn.Conn_Ac();
                        using (SolriRel.Tools.DataControls.TQuery qr = new TQuery(cn))
                        {

                            // ldc and keyids are parallel lists: the saved record at index n in
                            // ldc belongs to the source row whose id is keyids[n].
                            List<CustomDataContainer> ldc = new List<CustomDataContainer>();
                            List<int> keyids = new List<int>();

                            // bneworedited chooses between reading the database and reading
                            // in-memory childvalues. bneworedittryinonelist stays true unless the
                            // in-memory list holds this layout, and only then are rows rebuilt
                            // from the source table.
                            bool bneworedited = true;
                            bool bneworedittryinonelist = true;

                            // In a dialog, childvalues is non-null once SaveOffline has run, so
                            // the grid reopens with the unsaved in-memory rows rather than the
                            // database copy.
                            if (dlg != null && mastercustomdata.childvalues != null)
                            {
                                bneworedited = false;
                            }

                            if (bneworedited)
                            {
                                string expandfilter = "";

                                // In a dialog, saved records are further limited to the current
                                // master record's key.
                                if (dlg != null)
                                {
                                    expandfilter = " and masterkeyid = " + masterkeyid.ToString();
                                }

                                // Saved records are matched on unique id, active POI, form id and
                                // this field's layout id; single quotes in the unique id are
                                // doubled for the SQL literal.
                                qr.Open("select * from OutMobileData " +

                                        " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
                                        "   and poiid = " + App.Current.activepoi_id.ToString() +
                                        "   and formid = " + customid.ToString() +
                                        "   and layoutid = " + dr["id"].ToString() + expandfilter ?? "");

                                // Each record's columns are read by fixed ordinal, 8 to 27, and
                                // stored under generic names. Those names are what the fieldnm of
                                // a column definition must equal for the value lookup further down
                                // to find them.
                                bool bloop = qr.NextRecord();
                                while (bloop)
                                {
                                    CustomDataContainer adc = new CustomDataContainer();

                                    adc.fieldnms.Add("intval1");
                                    adc.values.Add(qr.sqlReader.GetInt32(8));

                                    adc.fieldnms.Add("intval2");
                                    adc.values.Add(qr.sqlReader.GetInt32(9));

                                    adc.fieldnms.Add("intval3");
                                    adc.values.Add(qr.sqlReader.GetInt32(10));

                                    adc.fieldnms.Add("intval4");
                                    adc.values.Add(qr.sqlReader.GetInt32(11));

                                    adc.fieldnms.Add("intval5");
                                    adc.values.Add(qr.sqlReader.GetInt32(12));

                                    adc.fieldnms.Add("dblval1");
                                    adc.values.Add(qr.sqlReader.GetDouble(13));

                                    adc.fieldnms.Add("dblval2");
                                    adc.values.Add(qr.sqlReader.GetDouble(14));

                                    adc.fieldnms.Add("dblval3");
                                    adc.values.Add(qr.sqlReader.GetDouble(15));

                                    adc.fieldnms.Add("dblval4");
                                    adc.values.Add(qr.sqlReader.GetDouble(16));

                                    adc.fieldnms.Add("dblval5");
                                    adc.values.Add(qr.sqlReader.GetDouble(17));

                                    adc.fieldnms.Add("chkval1");
                                    adc.values.Add(qr.sqlReader.GetBoolean(18));

                                    adc.fieldnms.Add("chkval2");
                                    adc.values.Add(qr.sqlReader.GetBoolean(19));

                                    adc.fieldnms.Add("chkval3");
                                    adc.values.Add(qr.sqlReader.GetBoolean(20));

                                    adc.fieldnms.Add("strval1");
                                    adc.values.Add(qr.sqlReader.GetString(21));

                                    adc.fieldnms.Add("strval2");
                                    adc.values.Add(qr.sqlReader.GetString(22));

                                    adc.fieldnms.Add("strval3");
                                    adc.values.Add(qr.sqlReader.GetString(23));

                                    adc.fieldnms.Add("dtval1");
                                    adc.values.Add(qr.sqlReader.GetDateTime(24));

                                    adc.fieldnms.Add("dtval2");
                                    adc.values.Add(qr.sqlReader.GetDateTime(25));

                                    adc.fieldnms.Add("dtval3");
                                    adc.values.Add(qr.sqlReader.GetDateTime(26));

                                    adc.fieldnms.Add("notval");
                                    adc.values.Add(qr.sqlReader.GetString(27));

                                    ldc.Add(adc);
                                    // The record's keyid is stored at the same index as its
                                    // container, so IndexOf on keyids later locates the matching
                                    // container.
                                    keyids.Add(Convert.ToInt32(qr.GetValue("keyid")));

                                    bloop = qr.NextRecord();
                                }

                            }
                            else
                            {
                                // Uses the first childvalues entry with this layout id; its rows
                                // are copied into new CustomListData objects and the loop stops.
                                // If no entry matches, the flag stays true and rows are built from
                                // the source table, with no saved values since ldc is empty on
                                // this path.
                                for (int cl = 0; cl < mastercustomdata.childvalues.Count; cl++)
                                {
                                    if (mastercustomdata.childvalues[cl].layoutid == Convert.ToInt32(dr["id"]))
                                    {
                                        bneworedittryinonelist = false;

                                        for (int clrowinx = 0; clrowinx < mastercustomdata.childvalues[cl].data.Count; clrowinx++)
                                        {
                                            CustomListData row = mastercustomdata.childvalues[cl].data[clrowinx];

                                            CustomListData aRow = new CustomListData();
                                            aRow.rowid = row.rowid;

                                            for (int clfieldinx = 0; clfieldinx < row.values.Count; clfieldinx++)
                                            {
                                                aRow.values.Add(row.values[clfieldinx]);
                                            }
                                            pRet.Add(aRow);
                                        }

                                        break;
                                    }
                                }
                            }


                            if (bneworedittryinonelist)
                            {
                                // One grid row per filtered source row, identified by the source
                                // row's id.
                                for (int s = 0; s < dv.Count; s++)
                                {
                                    CustomListData newrw = new CustomListData();
                                    newrw.rowid = Convert.ToInt32(dv[s]["id"]);

                                    CustomDataContainer ldatacon = null;

                                    // Finds the saved record for this source row, if any; -1
                                    // leaves ldatacon null and the row gets default values.
                                    int chrinx = keyids.IndexOf(newrw.rowid);
                                    if (chrinx != -1)
                                    {
                                        ldatacon = ldc[chrinx];
                                    }

                                    // Rows start unedited, and a row counts as changed only when a
                                    // saved record exists for it.
                                    newrw.isrowchanged = false;
                                    newrw.isedited = false;

                                    if (ldatacon != null)
                                    {
                                        newrw.isrowchanged = true;
                                    }

                                    newrw.ismandatory = false;
                                    // ismandatory is read as a number and then turned into a bool,
                                    // so 0 is false and any other integer is true. A missing
                                    // column or a non-numeric value is swallowed and leaves false.
                                    try
                                    {
                                        newrw.ismandatory = Convert.ToBoolean(Convert.ToInt32(dv[s]["ismandatory"]));
                                    }
                                    catch
                                    { }

                                    // color is optional; a missing column leaves the empty string.
                                    try
                                    {
                                        newrw.color = "";
                                        if (Convert.ToString(dv[s]["color"]) != "")
                                        {
                                            newrw.color = dv[s]["color"].ToString();
                                        }
                                    }
                                    catch
                                    { }

                                    // Adds values in vw order, so a row's values line up with the
                                    // column definitions. Each saved value is found by looking up
                                    // the column's fieldnm among the container's stored names.
                                    for (int j = 0; j < vw.Count; j++)
                                    {
                                        int type = Convert.ToInt32(vw[j]["fieldtyp"]);

                                        switch (type)
                                        {
                                            // Integer and lookup columns default to -1 when there
                                            // is no saved record.
                                            case 0:
                                            case 1:
                                                if (ldatacon != null)
                                                {
                                                    newrw.values.Add(Convert.ToInt32(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                }
                                                else
                                                {
                                                    newrw.values.Add(-1);
                                                }
                                                break;
                                            // Text columns default to null.
                                            case 2:
                                            case 3:
                                                if (ldatacon != null)
                                                {
                                                    newrw.values.Add(Convert.ToString(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                }
                                                else
                                                {
                                                    newrw.values.Add(null);
                                                }
                                                break;
                                            // Numeric columns default to 0.
                                            case 4:
                                                if (ldatacon != null)
                                                {
                                                    newrw.values.Add(Convert.ToDouble(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                }
                                                else
                                                {
                                                    newrw.values.Add(0d);
                                                }
                                                break;
                                            // Checkbox columns default to null rather than false,
                                            // so "no saved record" stays distinguishable.
                                            case 6:
                                                if (ldatacon != null)
                                                {
                                                    newrw.values.Add(Convert.ToBoolean(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                }
                                                else
                                                {
                                                    newrw.values.Add(null);
                                                }
                                                break;
                                            // A saved date in year 1900 is the empty-date sentinel
                                            // and becomes null, matching how SaveOffline stores an
                                            // empty date.
                                            case 5:
                                                if (ldatacon != null)
                                                {
                                                    if (Convert.ToDateTime(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]).Year == 1900)
                                                    {
                                                        newrw.values.Add(null);
                                                    }
                                                    else
                                                    {
                                                        newrw.values.Add(Convert.ToDateTime(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                    }
                                                }
                                                else
                                                {
                                                    newrw.values.Add(null);
                                                }
                                                break;
                                            // Display column: the value always comes from the
                                            // source XML row's column named by fieldnm, never from
                                            // saved data. A blank fieldnm adds no value for this
                                            // column.
                                            case 8:
                                                if (vw[j]["fieldnm"].ToString().Trim() != "")
                                                    newrw.values.Add(dv[s][vw[j]["fieldnm"].ToString().Trim()].ToString());
                                                break;
                                            // Source number shown with both ',' and '.' replaced
                                            // by the current culture's currency decimal separator.
                                            // For example "12.5" becomes "12,5" under a culture
                                            // that uses ','. A blank fieldnm adds no value.
                                            case 50:
                                                System.Globalization.CultureInfo culture2 = System.Globalization.CultureInfo.CurrentCulture;
                                                if (vw[j]["fieldnm"].ToString().Trim() != "")
                                                    newrw.values.Add(dv[s][vw[j]["fieldnm"].ToString().Trim()].ToString().Replace(",", culture2.NumberFormat.CurrencyDecimalSeparator).Replace(".", culture2.NumberFormat.CurrencyDecimalSeparator));

                                                break;
                                            // Image column: a source table containing "pht" or
                                            // "pchoose" yields the saved string, and one
                                            // containing "f:" yields the saved integer. With a
                                            // saved record but any other source table or a blank
                                            // fieldnm, no value is added; with no saved record,
                                            // null is added.
                                            case 20:
                                                //IMAGE case                                       
                                                if (ldatacon != null)
                                                {
                                                    if (Convert.ToString(vw[j]["fieldnm"]) != "")
                                                    {
                                                        if (vw[j]["sourcetable"].ToString().IndexOf("pht") != -1 || vw[j]["sourcetable"].ToString().IndexOf("pchoose") != -1)
                                                        {
                                                            newrw.values.Add(Convert.ToString(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                        }
                                                        else if (vw[j]["sourcetable"].ToString().IndexOf("f:") != -1)
                                                        {
                                                            newrw.values.Add(Convert.ToInt32(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    newrw.values.Add(null);
                                                }
                                                break;
                                            // Integer part of a saved double: the value is
                                            // formatted with the current culture and cut at the
                                            // currency decimal separator. With a '.' culture,
                                            // 12.75 gives "12.75" and then 12.
                                            case 10:
                                                if (ldatacon != null)
                                                {
                                                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                                                    double value = Convert.ToDouble(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]);

                                                    String[] parts = value.ToString().Split(culture.NumberFormat.CurrencyDecimalSeparator.ToCharArray());

                                                    newrw.values.Add(Convert.ToDouble(parts[0]));
                                                }
                                                else
                                                {
                                                    newrw.values.Add(0d);
                                                }
                                                break;
                                            // Fractional part of the same kind of saved double:
                                            // the digits after the separator are prefixed with "0"
                                            // and the separator and parsed again, so 12.75 gives
                                            // 0.75. A whole number has no second part and gives 0.
                                            case 11:
                                                if (ldatacon != null)
                                                {
                                                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                                                    double value = Convert.ToDouble(ldatacon.values[ldatacon.fieldnms.IndexOf(Convert.ToString(vw[j]["fieldnm"]))]);

                                                    String[] parts = value.ToString().Split(culture.NumberFormat.CurrencyDecimalSeparator.ToCharArray());

                                                    if (parts.Length > 1)
                                                    {
                                                        string parttxt = parts[1];
                                                        parttxt = "0" + culture.NumberFormat.CurrencyDecimalSeparator + parttxt;

                                                        newrw.values.Add(Convert.ToDouble(parttxt));
                                                    }
                                                    else
                                                        newrw.values.Add(0d);
                                                }
                                                else
                                                {
                                                    newrw.values.Add(0d);
                                                }
                                                break;
                                            // Unknown column types get null so the value still
                                            // holds its place in the row.
                                            default:
                                                newrw.values.Add(null);
                                                break;
                                        }
                                    }
                                    pRet.Add(newrw);
                                }
                            }

                            ldc = null;
                            keyids = null;
                        }
                    }
                }
            }
            return pRet;
        }
        /// <summary>
        /// Handles a scan for a grid column: null or empty results are ignored. On the UI thread
        /// the grid's ListAdapter is asked to find the scanned text in column _brinx. When it
        /// reports no match, a toast shows the text followed by the not-found message for the
        /// current language index.
        /// </summary>
        private void HandleScanResult(ZXing.Result result, ListView _grd, int _brinx)
        {
            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                try
                {
                    activity.RunOnUiThread(() =>
                    {
                        bool lbln = ((ListAdapter)_grd.Adapter).FindBarcode(result.Text, _brinx);
                        if (!lbln)
                        {
                            activity.OnContentChanged();
                            Toast.MakeText(activity, result.Text + Language.MSG_BULUNAMADI[App.Current.langinx], ToastLength.Long).Show();
                        }
                    });
                }
                catch (Exception ex2)
                {
                    // Shows the exception text as a toast instead of letting it propagate.
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, ex2.Message, ToastLength.Long).Show();
                    });
                }
            }
        }
        /// <summary>
        /// Puts a scanned barcode into an edit. When the edit's Tag holds a pattern, the scan must
        /// have the same length and match every character, with '?' in the pattern matching any
        /// character. For example "AB??" accepts "AB12" but rejects "AC12" and "AB1". Without a
        /// pattern every scan is accepted as it is.
        /// </summary>
        private void HandleScanResultEd(ZXing.Result result, EditText _txt)
        {
            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                try
                {
                    activity.RunOnUiThread(() =>
                    {
                        string _tagvalue = "";
                        if (_txt.Tag != null)
                        {
                            _tagvalue = _txt.Tag.ToString();
                        }

                        if (_tagvalue != "")
                        {
                            if (result.Text.Length == _tagvalue.Length)
                            {
                                bool bCorrect = true;
                                for (int i = 0; i < result.Text.Length; i++)
                                {
                                    // Stops at the first position where a literal pattern
                                    // character differs from the scanned one.
                                    if (_tagvalue[i] != '?' && _tagvalue[i] != result.Text[i])
                                    {
                                        bCorrect = false;
                                        break;
                                    }
                                }

                                if (bCorrect)
                                {
                                    _txt.Text = result.Text;
                                }
                                else
                                {
                                    // A wrong character leaves the edit unchanged and shows the
                                    // alert with two exclamation marks; the length mismatch alert
                                    // below has one, so the two cases can be told apart.
                                    activity.RunOnUiThread(() =>
                                    {
                                        using (var builder = new AlertDialog.Builder(activity))
                                        {
                                            builder
                                                .SetMessage("OKUTTUĞUNUZ BARKOD YANLIŞ!!")
                                                .Show();
                                        }
                                    });
                                }
                            }
                            else
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    using (var builder = new AlertDialog.Builder(activity))
                                    {
                                        builder
                                            .SetMessage("OKUTTUĞUNUZ BARKOD YANLIŞ!")
                                            .Show();
                                    }
                                });
                            }
                        }
                        else
                        {
                            _txt.Text = result.Text;
                        }
                    });
                }
                catch (Exception ex2)
                {
                    // Shows the exception text as a toast instead of letting it propagate.
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, ex2.Message, ToastLength.Long).Show();
                    });
                }
            }
        }
        /// <summary>
        /// Handles a scan on a button field. tg[1] names the XML table to search and tg[2] is its
        /// row filter with "#POIID#" replaced. The column to compare is named by dr's unboundscript
        /// value. A row whose value equals the scanned text records the "BRK" first-visit button
        /// state and leaves the first visit screen. It then finishes the activity, writes the visit
        /// crash command and resets the app; no match shows a toast.
        /// </summary>
        private void HandleScanResultBtn(ZXing.Result result, Button _txt, DataRow dr, string[] tg)
        {
            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                try
                {
                    activity.RunOnUiThread(() =>
                    {
                        bool lfnd = false;

                        // PopulateLookupData throws when dr's own source file is missing, so that
                        // check runs before the barcode table is opened.
                        PopulateLookupData(dr);
                        using (var ds = SolriRel.Tools.DataTools.ConvertToDataSet(tg[1] + ".xml"))
                        {
                            if (ds == null)
                            {
                                // Unlike PopulateLookupData, a missing table file throws with
                                // tg[1] appended to the message.
                                throw new Exception(Messages.WARN_FILENOTFOUND() + " " + tg[1]);
                            }
                            if (ds.Tables.Count > 0)
                            {
                                using (DataView dv = ds.Tables[0].DefaultView)
                                {
                                    string scrfilter = tg[2];
                                    scrfilter = scrfilter.Replace("#POIID#", App.Current.activepoi_id.ToString());
                                    dv.RowFilter = scrfilter;

                                    for (int t = 0; t < dv.Count; t++)
                                    {
                                        // The comparison is exact string equality after
                                        // Convert.ToString, so case and surrounding spaces must
                                        // match the stored value.
                                        if (Convert.ToString(dv[t][dr["unboundscript"].ToString()]) == result.Text)
                                        {
                                            lfnd = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (!lfnd)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(activity, "BARKOD EŞLEMESİ MAĞAZA İÇİN BULUNAMADI!", ToastLength.Long).Show();
                            });
                        }
                        else
                        {

                            // The state is recorded before the activity finishes and the app
                            // resets.
                            AddFirstVisitButtonState("BRK");

                            App.Current.isvisitfirstscreen = false;
                            activity.Finish();

                            Parameters.WriteCrashCommand(enumCrashCommand.cmVisit);
                            Parameters.ResetApp();
                        }
                    });
                }
                catch (Exception ex2)
                {
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, ex2.Message, ToastLength.Long).Show();
                    });
                }
            }
        }
    }

}
