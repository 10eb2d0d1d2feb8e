/*
 * Builds four kinds of form controls from a layout row: a date field, a check box, a list grid and
 * a signature pad. Each control, with an optional caption label, is added to the tab layout that
 * GetTabLayout returns for the tab name. Its starting value comes from the first matching
 * OutMobileData row, or, when a dialog's master already holds child values, from the childvalues
 * entry with the same layout id. Every control goes into createdviews and is described by a
 * ListContainer in createdlistdata, whose dataobject is the view itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Content.PM;

using System.Xml;
using SignatureCapture.Library;

using SolriRel.Adapters.Custom;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;

namespace SolriRel.Forms.Visit
{
    public partial class customForm : IDisposable
    {
        /// <summary>
        /// Builds a dd.MM.yyyy date field that is edited through a DatePickerDialog. The row's
        /// sourcetable column holds the default as a day offset from today, or "-" for no date. Its
        /// formatstr can mark the field as the start or the end of a date range.
        /// </summary>
        private void CreateDateEditLayout(DataRow dr, string ptabname)
        {
            // The row is a horizontal strip, with the caption label on the left and the field
            // filling the rest.
            var layout = new LinearLayout(activity);
            layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            layout.Orientation = Orientation.Horizontal;
            // The strip's Tag holds the layout id as text.
            using (var javaString = new Java.Lang.String(dr["id"].ToString()))
            {
                layout.Tag = javaString;
            }
            // An empty caption means no label, so the field takes the whole strip.
            if (dr["caption"].ToString() != "")
            {
                var tv = new TextView(activity);
                // Labels are 70 pixels wide by default. A parameter keyed "FRMLBLW_" plus the form
                // id overrides this: its value is split on underscores and the third part, if
                // present, becomes the width. For example, a value A_B_140 gives 140, and a
                // non-numeric third part throws.
                tv.SetWidth(70);
                if (Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
                {
                    string[] lblparts = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
                    if (lblparts.Length > 2)
                    {
                        tv.SetWidth(Convert.ToInt32(lblparts[2]));
                    }
                }
                tv.Text = dr["caption"].ToString();
                tv.SetTextColor(Color.Black);
                layout.AddView(tv);
            }
            var ed = new EditText(activity);
            // The view id is the layout id, the same number stored in the ListContainer below.
            ed.Id = Convert.ToInt32(dr["id"]);
            ed.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // The default text depends on sourcetable. Blank gives today and "-" shows a dash
            // instead of a date. Any other value is a day count added to today, so "3" gives three
            // days ahead and "-2" two days back; a non-numeric value throws.
            if ( dr["sourcetable"].ToString().Trim() != "" )
            {
                if (dr["sourcetable"].ToString().Trim() == "-")
                    ed.Text = "-";
                else
                    ed.Text = string.Format("{0:dd.MM.yyyy}", DateTime.Today.AddDays(Convert.ToInt32(dr["sourcetable"].ToString().Trim())) ) ;
            }
            else
                ed.Text = string.Format("{0:dd.MM.yyyy}", DateTime.Today);
            ed.Tag = dr["unboundscript"].ToString();

            // With focus turned off, a tap raises Click instead of starting keyboard entry, so the
            // date is changed through the picker.
            ed.Focusable = false;
            ed.Click -= (object sender, EventArgs e) => { return; };
            ed.Click += (object sender, EventArgs e) =>
            {
                // DateDialog_Click, passed to the picker below as its callback, shares
                // _activedateedit with this handler, so the tapped field is stored there before
                // the dialog opens.
                _activedateedit = (EditText)sender;
                string[] dtstring = ((TextView)(EditText)sender).Text.Split('.');
                // The "-" of a date not yet picked opens the picker on today.
                if (dtstring.Length < 3) dtstring = string.Format("{0:dd.MM.yyyy}", DateTime.Today).Split('.');
                // DatePickerDialog takes a zero-based month, so the month part is reduced by one:
                // text "05.03.yyyy" opens the picker on day 5 of month index 2 (March). Any other
                // text must be in dd.MM.yyyy with exactly three dot-separated parts.
                using (var datedlg = new DatePickerDialog(this.activity, DateDialog_Click, Convert.ToInt32(dtstring[2]), Convert.ToInt32(dtstring[1]) - 1, Convert.ToInt32(dtstring[0])))
                {
                    datedlg.Show();
                }
            };
            layout.AddView(ed);
            createdviews.Add(ed);
            // A tab name that GetTabLayout cannot resolve gives null, which stops the build with
            // an exception carrying the not-found warning.
            var selectedlayout = GetTabLayout(ptabname);
            if (selectedlayout == null) throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");
            selectedlayout.AddView(layout);
            // access chooses where the starting value comes from. It stays true, meaning saved
            // data is read from OutMobileData, unless a dialog is open (dlg set) and the master
            // form already holds child values; those then take priority.
            bool access = true;
            if (dlg != null && mastercustomdata.childvalues != null) access = false;
            if (access)
            {
                using (var tcon = new TConnection())
                {
                    using (var query = new TQuery(tcon))
                    {
                        var qsubstr = "";
                        // In dialog mode the lookup is narrowed to the current master key, so rows
                        // saved under other master records are not matched.
                        if (dlg != null) qsubstr = " and masterkeyid = " + masterkeyid.ToString();
                        // Single quotes in the unique id are doubled to keep the SQL string
                        // literal intact, and a null id counts as empty.
                        query.Open("select * from OutMobileData " +
                                    " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
                                    "   and poiid = " + App.Current.activepoi_id.ToString() +
                                    "   and formid = " + customid.ToString() +
                                    "   and layoutid = " + Convert.ToInt32(dr["id"]).ToString() +
                                    qsubstr ??
                                    "" );
                        // Only the first matching row is used; its column named by the row's
                        // fieldnm is converted to a date and replaces the default text.
                        if (query.NextRecord())
                        {
                            ed.Text = string.Format("{0:dd.MM.yyyy}", Convert.ToDateTime(query.GetValue(dr["fieldnm"].ToString())));
                        }
                        else
                        {
                            // With no saved row, the default can be replaced from customer or
                            // merchandiser data, depending on which App.Current flag is set. The
                            // customer branch wins when both flags are set.
                            if (App.Current.iscustomerinfo)
                            {
                                if (App.Current.activepoi_id != -1)
                                {
                                    // pois.xml is filtered to the active point's id; an id of -1
                                    // skips the lookup, and the default text stays.
                                    using (DataSet ds = DataTools.ConvertToDataSet("pois.xml"))
                                    {
                                        using (DataView dw = ds.Tables[0].DefaultView)
                                        {
                                            dw.RowFilter = " id = " + App.Current.activepoi_id.ToString();
                                            if (dw.Count > 0)
                                            {
                                                // Only the part of targetfieldnm before the first
                                                // "|" names the source column.
                                                string[] values = dr["targetfieldnm"].ToString().Split('|');
                                                try
                                                {
                                                    // XmlConvert reads the XML date form. A missing
                                                    // column or an unparsable value throws, and the
                                                    // empty catch keeps the current default.
                                                    DateTime tmpDate = XmlConvert.ToDateTime(dw[0][values[0]].ToString());
                                                    ed.Text = string.Format("{0:dd.MM.yyyy}", tmpDate);
                                                }
                                                catch
                                                { }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (App.Current.ismerchinfo)
                            {
                                // merch.xml is not filtered, so its first row supplies the date.
                                using (DataSet ds = DataTools.ConvertToDataSet("merch.xml"))
                                {
                                    using (DataView dw = ds.Tables[0].DefaultView)
                                    {
                                        if (dw.Count > 0)
                                        {
                                            string[] values = dr["targetfieldnm"].ToString().Split('|');
                                            try
                                            {
                                                DateTime tmpDate = XmlConvert.ToDateTime(dw[0][values[0]].ToString());
                                                ed.Text = string.Format("{0:dd.MM.yyyy}", tmpDate);
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The child values are searched for this layout id, and the first match ends the
                // search. A null dataobject leaves the default text in place.
                int i;
                for (i = 0; i < mastercustomdata.childvalues.Count; i++)
                {
                    if (mastercustomdata.childvalues[i].layoutid == Convert.ToInt32(dr["id"]))
                    {
                        if (mastercustomdata.childvalues[i].dataobject == null) break;
                        ed.Text = string.Format("{0:dd.MM.yyyy}", Convert.ToDateTime(mastercustomdata.childvalues[i].dataobject));
                        break;
                    }
                }
            }
            // The formatstr tags STARTDATE and ENDDATE keep a reference to the field and its
            // parsed date ("-" counts as today, the day its picker opens on). The DateTime
            // constructor takes (year, month, day) with a one-based month, unlike the picker.
            if (dr["formatstr"].ToString() == "STARTDATE")
            {
                _startdate = ed;
                string[] dtstring = ed.Text.Split('.');
                if (dtstring.Length < 3) dtstring = string.Format("{0:dd.MM.yyyy}", DateTime.Today).Split('.');
                // This runs after the saved or child value has been loaded, so _dtstart follows
                // the stored date rather than the default. For example, text 05.03.yyyy gives day
                // 5 of month 3.
                _dtstart = new DateTime(Convert.ToInt32(dtstring[2]), Convert.ToInt32(dtstring[1]), Convert.ToInt32(dtstring[0]));
            }
            else if (dr["formatstr"].ToString() == "ENDDATE")
            {
                string[] dtstring = ed.Text.Split('.');
                if (dtstring.Length < 3) dtstring = string.Format("{0:dd.MM.yyyy}", DateTime.Today).Split('.');
                _dtend = new DateTime(Convert.ToInt32(dtstring[2]), Convert.ToInt32(dtstring[1]), Convert.ToInt32(dtstring[0]));
                _enddate = ed;
            }
            // dataobject holds the EditText itself, so the date is read from the field's text.
            // data stays null because only the grid fills it.
            var layoutdata = new ListContainer();
            layoutdata.layoutid = Convert.ToInt32(dr["id"]);
            layoutdata.dataobject = ed;
            layoutdata.fieldnm = dr["fieldnm"].ToString();
            layoutdata.fieldtype = Convert.ToInt32(dr["typ"]);
            layoutdata.data = null;
            createdlistdata.Add(layoutdata);
        }
        /// <summary>
        /// Builds a captioned check box. A defval of "1" checks it by default, and a saved value or
        /// the master's child value then overrides that.
        /// </summary>
        private void CreateCheckLayout(DataRow dr, string ptabname)
        {
            using (var layout = new LinearLayout(activity))
            {
                layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                layout.Orientation = Orientation.Horizontal;
                if (dr["caption"].ToString() != "")
                {
                    using (var tv = new TextView(activity))
                    {
                        tv.SetWidth(70);
                        if (Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
                        {
                            string[] lblparts = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
                            if (lblparts.Length > 2)
                            {
                                tv.SetWidth(Convert.ToInt32(lblparts[2]));
                            }
                        }
                        tv.Text = dr["caption"].ToString();
                        tv.SetTextColor(Color.Black);
                        layout.AddView(tv);
                    }
                }
                var cw = new CheckBox(activity);
                cw.Id = Convert.ToInt32(dr["id"]);
                cw.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // The try covers a row with no defval column, which leaves the box unchecked.
                try
                {
                    if (dr["defval"].ToString().Trim() == "1") cw.Checked = true;
                }
                catch
                { }
                layout.AddView(cw);
                createdviews.Add(cw);
                var selectedlayout = GetTabLayout(ptabname);
                if (selectedlayout == null) throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");
                selectedlayout.AddView(layout);
                bool access = true;
                if (dlg != null && mastercustomdata.childvalues != null) access = false;
                if (access)
                {
                    using (var tcon = new TConnection())
                    {
                        using (var query = new TQuery(tcon))
                        {
                            var qsubstr = "";
                            if (dlg != null) qsubstr = " and masterkeyid = " + masterkeyid.ToString();
                            query.Open("select * from OutMobileData " +
                                        " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
                                        "   and poiid = " + App.Current.activepoi_id.ToString() +
                                        "   and formid = " + customid.ToString() +
                                        "   and layoutid = " + Convert.ToInt32(dr["id"]).ToString() +
                                        qsubstr ??
                                        "");
                            if (query.NextRecord())
                            {
                                // The stored value goes through Convert.ToBoolean, so it must be a
                                // boolean, a number (non-zero means checked) or the text "True" or
                                // "False".
                                cw.Checked = Convert.ToBoolean(query.GetValue(dr["fieldnm"].ToString()));
                            }
                        }
                    }
                }
                else
                {
                    int i;
                    for (i = 0; i < mastercustomdata.childvalues.Count; i++)
                    {
                        if (mastercustomdata.childvalues[i].layoutid == Convert.ToInt32(dr["id"]))
                        {
                            if (mastercustomdata.childvalues[i].dataobject == null) break;
                            // A child value is converted the same way as a saved one.
                            cw.Checked = Convert.ToBoolean(mastercustomdata.childvalues[i].dataobject);
                            break;
                        }
                    }
                }
                // The CheckBox itself is stored, so its Checked state is read from the view.
                var layoutdata = new ListContainer();
                layoutdata.layoutid = Convert.ToInt32(dr["id"]);
                layoutdata.dataobject = cw;
                layoutdata.fieldnm = dr["fieldnm"].ToString();
                layoutdata.fieldtype = Convert.ToInt32(dr["typ"]);
                layoutdata.data = null;
                createdlistdata.Add(layoutdata);
            }
        }
        /// <summary>
        /// Builds a scrollable list grid for the layout row. Its columns come from mobilefields.xml
        /// rows whose mobileformlayoutid equals the row id, sorted by ordno. An optional bar with
        /// filter and barcode buttons comes from mobilefilters.xml rows for the same id.
        /// </summary>
        private void CreateGridLayout(DataRow dr, string ptabname)
        {
            // A log entry is written before and after the grid is built.
            Parameters.AddLog("Grid hazırlanıyor..");
            // The header and the list sit in one vertical LinearLayout inside this horizontal
            // scroller, so columns wider than the screen scroll sideways together.
            using (var sv = new HorizontalScrollView(activity))
            {
                sv.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                sv.FillViewport = true;
                sv.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                sv.HorizontalScrollBarEnabled = true;
                sv.VerticalScrollBarEnabled = true;
                sv.FullScroll(FocusSearchDirection.Down);
                sv.SetScrollContainer(true);
                List<CustomListData> tmplistdata = null;
                CustomListInfo tmpcustominfo = new CustomListInfo();
                var grd = new ListView(activity);
                // whereFields and whereDefaults are parallel lists handed to the ListAdapter: each
                // non-barcode filter adds its targetfieldnm and a default value at the same index.
                List<string> whereFields = new List<string>();
                List<object> whereDefaults = new List<object>();

                using (var ll = new LinearLayout(activity))
                {
                    ll.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    ll.Orientation = Orientation.Vertical;

                    using (var header = new LinearLayout(activity))
                    {
                        header.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        header.LayoutParameters.Height = 70;
                        header.Orientation = Orientation.Horizontal;
                        header.SetBackgroundResource(Resource.Drawable.gridheadline);
                        using (DataSet ds = DataTools.ConvertToDataSet("mobilefields.xml"))
                        {
                            DataView dw = ds.Tables[0].DefaultView;
                            dw.RowFilter = "mobileformlayoutid = " + dr["id"].ToString();
                            dw.Sort = " ordno ASC ";
                            bool isBarcodeExists = false;
                            // PopulateListData builds the grid's row data from the layout row and
                            // the column view, which is already filtered and sorted by ordno at
                            // this point.
                            tmplistdata = PopulateListData(dr, dw);
                            using (DataSet ds1 = DataTools.ConvertToDataSet("mobilefilters.xml"))
                            {
                                // A file with no table means no filters and no button bar.
                                if (ds1.Tables.Count > 0)
                                {
                                    using (DataView dw1 = ds1.Tables[0].DefaultView)
                                    {
                                        dw1.RowFilter = "mobileformlayoutid = " + dr["id"].ToString();
                                        // barcodecolindex stays -1 unless a type 4 filter names a
                                        // column found in the field list.
                                        int barcodecolindex = -1;
                                        if (dw1.Count > 0)
                                        {
                                            for (int erp = 0; erp < dw1.Count; erp++)
                                            {
                                                // A filter's targetfieldnm has the form name:code,
                                                // where the code b, i or s picks how defaultvalue is
                                                // converted. For example, "active:b" with default 1
                                                // adds true, and "count:i" with 5 adds 5. The whole
                                                // text, code included, goes into whereFields. A
                                                // value without a colon throws. Each code must be b,
                                                // i or s for whereDefaults to stay aligned with
                                                // whereFields.
                                                if (dw1[erp]["typ"].ToString() != "4")
                                                {
                                                    string[] tmpinfo = dw1[erp]["targetfieldnm"].ToString().Split(':');
                                                    whereFields.Add(dw1[erp]["targetfieldnm"].ToString());
                                                    if (tmpinfo[1] == "b") whereDefaults.Add(Convert.ToBoolean(Convert.ToInt32(dw1[erp]["defaultvalue"])));
                                                    if (tmpinfo[1] == "i") whereDefaults.Add(Convert.ToInt32(Convert.ToInt32(dw1[erp]["defaultvalue"])));
                                                    if (tmpinfo[1] == "s") whereDefaults.Add(Convert.ToString(dw1[erp]["defaultvalue"]));
                                                }
                                                else
                                                {
                                                    // A type 4 filter marks barcode input. Its
                                                    // targetfieldnm is matched against the columns'
                                                    // fieldnm, and the match gives a position in the
                                                    // ordno-sorted view; for example, the third column
                                                    // gives 2.
                                                    for (int qwe = 0; qwe < dw.Count; qwe++)
                                                    {
                                                        if (Convert.ToString(dw[qwe]["fieldnm"]) == dw1[erp]["targetfieldnm"].ToString())
                                                        {
                                                            barcodecolindex = qwe;
                                                            break;
                                                        }
                                                    }
                                                    isBarcodeExists = true;
                                                }
                                            }

                                            // The button bar is added only when at least one
                                            // filter row exists, and it is placed in ll above the
                                            // header.
                                            using (var barcodelayout = new LinearLayout(activity))
                                            {
                                                barcodelayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                                                barcodelayout.Orientation = Orientation.Horizontal;
                                                barcodelayout.SetBackgroundResource(Resource.Drawable.gridheadline);
                                                ll.AddView(barcodelayout);

                                                if (isBarcodeExists)
                                                {
                                                    using (var barcodebutton = new Button(activity))
                                                    {
                                                        barcodebutton.SetWidth(140);
                                                        barcodebutton.SetHeight(20);
                                                        barcodebutton.Text = "Barkod";
                                                        // The barcode column index travels in the button's
                                                        // Tag as text, so ButtonBarcode_Click can take it
                                                        // from the sender. It is "-1" when no column
                                                        // matched.
                                                        barcodebutton.Tag = barcodecolindex.ToString() ;
                                                        barcodebutton.Click += ButtonBarcode_Click;
                                                        barcodelayout.AddView(barcodebutton);
                                                    }
                                                }

                                                // The filter button appears whenever filter rows
                                                // exist, even if every one is a barcode filter.
                                                using (var filterbutton = new Button(activity))
                                                {
                                                    filterbutton.SetWidth(160);
                                                    filterbutton.SetHeight(20);
                                                    filterbutton.Text = Messages.TXT_FILTER();
                                                    filterbutton.Focusable = true;
                                                    filterbutton.FocusableInTouchMode = true;
                                                    filterbutton.SoundEffectsEnabled = true;
                                                    filterbutton.Click += FilterButton_Click;
                                                    barcodelayout.AddView(filterbutton);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Each column gets one header label sized to its fieldsize. The same
                            // size also goes into tmpcustominfo.fieldsizes for the adapter.
                            for (int erp = 0; erp < dw.Count; erp++)
                            {
                                using (var fieldheader = new TextView(activity))
                                {
                                    fieldheader.Text = dw[erp]["caption"].ToString();
                                    fieldheader.SetWidth(Convert.ToInt32(dw[erp]["fieldsize"]));
                                    fieldheader.SetHeight(66);
                                    fieldheader.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
                                    fieldheader.SetTextColor(Color.ParseColor("#000000"));
                                    fieldheader.SetTypeface(null, TypefaceStyle.Bold);
                                    header.AddView(fieldheader);
                                }
                            }
                            // tmpcustominfo holds per-column lists kept in one shared order: type,
                            // field name, onchange text, size and source. Index k in each list
                            // describes column k.
                            for (int erp = 0; erp < dw.Count; erp++)
                            {
                                tmpcustominfo.fieldtypes.Add(Convert.ToInt32(dw[erp]["fieldtyp"]));
                                tmpcustominfo.fieldnms.Add(Convert.ToString(dw[erp]["fieldnm"]));
                                tmpcustominfo.onchanges.Add(Convert.ToString(dw[erp]["onchange"]));
                                tmpcustominfo.fieldsizes.Add(Convert.ToInt32(dw[erp]["fieldsize"]));
                                // A column with a source table stores "table,filter" when a filter
                                // is set; for example, table "units" with filter "x=1" gives
                                // "units,x=1". It stores just the table name when there is no
                                // filter, and null when there is no source, so every list keeps
                                // the same length.
                                if (dw[erp]["sourcetable"].ToString().Trim() != "")
                                {
                                    if (dw[erp]["sourcefilter"].ToString().Trim() != "")
                                        tmpcustominfo.sourcetableandfilters.Add(dw[erp]["sourcetable"].ToString() + "," + dw[erp]["sourcefilter"].ToString());
                                    else
                                        tmpcustominfo.sourcetableandfilters.Add(dw[erp]["sourcetable"].ToString());
                                }
                                else
                                    tmpcustominfo.sourcetableandfilters.Add(null);
                            }
                        }
                        ll.AddView(header);
                    }
                    grd.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    grd.SetBackgroundColor(Color.ParseColor("#bdbdbd"));
                    ll.AddView(grd);

                    sv.AddView(ll);

                    // The adapter receives the row data, the column info and both filter lists,
                    // and it is also kept in createdlistadapters.
                    grd.Adapter = new ListAdapter(this.activity, tmplistdata, tmpcustominfo, whereFields, whereDefaults);
                    createdlistadapters.Add((ListAdapter)grd.Adapter);

                    createdviews.Add(grd);

                    var selectedlayout = GetTabLayout(ptabname);
                    if (selectedlayout == null) throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");
                    selectedlayout.AddView(sv);
                    var layoutdata = new ListContainer();
                    layoutdata.layoutid = Convert.ToInt32(dr["id"]);
                    layoutdata.dataobject = grd;
                    layoutdata.fieldnm = dr["fieldnm"].ToString();
                    layoutdata.fieldtype = Convert.ToInt32(dr["typ"]);
                    // isforced is true when unboundscript is exactly "FORCED", or otherwise when
                    // the isforced column holds a non-zero number. A missing or non-numeric column
                    // leaves it false through the empty catch.
                    layoutdata.isforced = Convert.ToString(dr["unboundscript"]) == "FORCED";
                    try
                    {
                        if (!layoutdata.isforced) layoutdata.isforced = Convert.ToBoolean(Convert.ToInt32(dr["isforced"]));
                    }
                    catch
                    { }
                    // Unlike the simple fields, the grid's container also carries the column info
                    // and the row list built above.
                    layoutdata.infolist = tmpcustominfo;
                    layoutdata.data = tmplistdata;
                    createdlistdata.Add(layoutdata);

                }
            }
            Parameters.AddLog("Grid hazırlandı..");
        }

        /// <summary>
        /// Builds a signature pad stacked vertically: an optional caption, a CLR button, and a
        /// white canvas 300 pixels high with black strokes 5 wide.
        /// </summary>
        private void CreateSignLayout(DataRow dr, string ptabname)
        {
            using (var layout = new LinearLayout(activity))
            {
                layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                layout.Orientation = Orientation.Vertical;
                if (dr["caption"].ToString() != "")
                {
                    using (var tv = new TextView(activity))
                    {
                        tv.SetWidth(70);
                        if (Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
                        {
                            string[] lblparts = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
                            if (lblparts.Length > 2)
                            {
                                tv.SetWidth(Convert.ToInt32(lblparts[2]));
                            }
                        }
                        tv.Text = dr["caption"].ToString();
                        tv.SetTextColor(Color.Black);
                        layout.AddView(tv);
                    }
                }
                var clrbutton = new Button(activity);
                clrbutton.Id = Convert.ToInt32(dr["id"]);
                clrbutton.SetText("CLR", TextView.BufferType.Normal);
                clrbutton.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                layout.AddView(clrbutton);

                var _ed = new SignatureCaptureView(activity);
                _ed.Id = Convert.ToInt32(dr["id"]);
                _ed.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 300);
                _ed.BackgroundColor = Color.White;
                _ed.StrokeWidth = 5;
                _ed.StrokeColor = Color.Black;
                layout.AddView(_ed);
                // The lambda captures this call's _ed, so each CLR button wipes only its own
                // canvas.
                clrbutton.Click += (object s, EventArgs e) =>
                {
                    _ed.ClearCanvas();
                };
                // Only the canvas, not the button, goes into createdviews.
                createdviews.Add(_ed);
                var selectedlayout = GetTabLayout(ptabname);
                if (selectedlayout == null) throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");
                selectedlayout.AddView(layout);
                bool access = true;
                if (dlg != null && mastercustomdata.childvalues != null) access = false;
                if (access)
                {
                    using (var tcon = new TConnection())
                    {
                        using (var query = new TQuery(tcon))
                        {
                            var qsubstr = "";
                            if (dlg != null) qsubstr = " and masterkeyid = " + masterkeyid.ToString();
                            query.Open("select * from OutMobileData " +
                                        " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
                                        "   and poiid = " + App.Current.activepoi_id.ToString() +
                                        "   and formid = " + customid.ToString() +
                                        "   and layoutid = " + Convert.ToInt32(dr["id"]).ToString() +
                                        qsubstr ??
                                        "");
                            // The saved signature is stored as text in the fieldnm column, and an
                            // empty string leaves the canvas blank.
                            if (query.NextRecord())
                            {
                                var imgdata = Convert.ToString(query.GetValue(dr["fieldnm"].ToString()));
                                if (imgdata != "") _ed.SetExistingImage(imgdata);
                            }
                        }
                    }
                }
                else
                {
                    int i;
                    for (i = 0; i < mastercustomdata.childvalues.Count; i++)
                    {
                        if (mastercustomdata.childvalues[i].layoutid == Convert.ToInt32(dr["id"]))
                        {
                            if (mastercustomdata.childvalues[i].dataobject == null) break;
                            // The child value is converted to text and handed to SetExistingImage
                            // as it is.
                            var imgdata = Convert.ToString(mastercustomdata.childvalues[i].dataobject);
                            _ed.SetExistingImage(imgdata);
                            break;
                        }
                    }
                }
                var layoutdata = new ListContainer();
                layoutdata.layoutid = Convert.ToInt32(dr["id"]);
                // The canvas itself is stored as dataobject, so the signature is read from the
                // view, and data stays null.
                layoutdata.dataobject = _ed;
                layoutdata.fieldnm = dr["fieldnm"].ToString();
                layoutdata.fieldtype = Convert.ToInt32(dr["typ"]);
                layoutdata.data = null;
                createdlistdata.Add(layoutdata);
            }
        }
    }
}
