/*
 * Builds and shows a modal dialog of filter controls for one layout id, with each control's start
 * value taken from the caller's parallel lists of field names and values and its chosen value
 * written back to them. The constructor creates the dialog. It then has GenerateFilterControls add
 * one row per matching definition in mobilefilters.xml, as a spinner, checkbox or text box. Each
 * input control is recorded in filters with its target field name and a type code. The constructor
 * then wires the buttons and shows the dialog. OK sets result, copies every recorded control's
 * state into values at the matching field's index and dismisses; Back cancels with result false.
 * Created views, adapters and lookup lists are kept so that Dispose can release them along with
 * the dialog.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Data;
using SolriRel.Adapters.Custom;
using SolriRel.Tools;


namespace SolriRel.Forms.Visit
{
    public class filterForm:IDisposable
    {
        CustomActivity activity;
        /// <summary>
        /// Parallel to values: values[i] belongs to fieldnms[i]. Controls look up their field's
        /// index here both when seeding and when writing back.
        /// </summary>
        List<string> fieldnms;
        /// <summary>
        /// The caller's own list; GetFilterValues overwrites entries in place, so the caller reads
        /// the chosen filters from it after the dialog closes.
        /// </summary>
        List<object> values;
        /// <summary>
        /// One entry per created input control, in creation order; fieldtype 1 is a spinner, 2 a
        /// checkbox and 3 an edit text, matching the branches in GetFilterValues.
        /// </summary>
        List<ListContainer> filters = new List<ListContainer>();
        int layoutid;
        /// <summary>
        /// Becomes true only when OK is pressed; Back sets it false.
        /// </summary>
        public bool result = false;

        /// <summary>
        /// Views, adapters and lookup lists are tracked here only so that Dispose can release or
        /// drop them.
        /// </summary>
        List<View> createdviews = new List<View>();
        List<ArrayAdapter> createdlistadapters = new List<ArrayAdapter>();
        List<List<LookupData>> createdlookups = new List<List<LookupData>>();

        /// <summary>
        /// Set on the first Back tap so that repeated taps cancel the dialog only once.
        /// </summary>
        public bool isbackcalled;
        public bool issavecalled;

        public Android.App.Dialog dlg;
        public filterForm(CustomActivity pactiviy, int playoutid, List<string> f, List<object> v)
        {
                activity = pactiviy;
                layoutid = playoutid;
                fieldnms = f;
                values = v;

                // The dialog must exist and have its content set before GenerateFilterControls,
                // which finds its target panel through dlg.
                dlg = new Android.App.Dialog(activity, Resource.Style.dialog);

                dlg.SetContentView(Resource.Layout.lytfilter);

                // Theme 1 swaps the header panel's background drawable.
                if(App.Current.themeid == 1)
                    dlg.FindViewById<LinearLayout>(Resource.Id.pnlPoiItemHeader).SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.aggridrowa));

                GenerateFilterControls();

                using (Button btnback = dlg.FindViewById<Button>(Resource.Id.btnBack))
                    btnback.Click += (sender1, e1) =>
                    {
                        // The flag is set before Cancel, so a second tap while the dialog is
                        // closing does nothing.
                        if (!this.isbackcalled)
                        {
                            this.isbackcalled = true;
                            result = false;
                            dlg.Cancel();
                        }
                    };

                using (Button btnsave = dlg.FindViewById<Button>(Resource.Id.btnOk))
                    btnsave.Click += (sender1, e1) =>
                    {
                        // Values are read before Dismiss, while the controls still hold the user's
                        // choices.
                        result = true;
                        GetFilterValues();
                        dlg.Dismiss();
                    };

                dlg.Show();
                // Requests a generation-0 collection after the controls are built.
                GC.Collect(0);


        }
        /// <summary>
        /// Disposes adapters, then views, then the dialog. Each list is set to null after its loop,
        /// so a second call skips all the loops and the dialog step. Lookup lists are plain lists
        /// and are only dropped.
        /// </summary>
        public void Dispose()
        {
            if (createdlistadapters != null)
            {
                for (int i = 0; i < createdlistadapters.Count; i++)
                {
                    if (createdlistadapters[i] != null)
                    {
                        createdlistadapters[i].Dispose();
                        createdlistadapters[i] = null;
                    }
                }
                createdlistadapters = null;
            }

            if (createdlookups != null)
            {
                for (int i = 0; i < createdlookups.Count; i++)
                {
                    if (createdlookups[i] != null)
                    {
                        createdlookups[i] = null;
                    }
                }
                createdlookups = null;
            }

            if (createdviews != null)
            {
                for (int i = 0; i < createdviews.Count; i++)
                {
                    if (createdviews[i] != null)
                    {
                        createdviews[i].Dispose();
                        createdviews[i] = null;
                    }
                }
                createdviews = null;
            }
            this.filters = null;

            if (dlg != null)
                dlg.Dispose();
            dlg = null;

        }



        /// <summary>
        /// Loads the XML named by the row's sourcetable column and turns it into lookup entries. A
        /// file that yields no DataSet, or no tables, throws with the file-not-found message and
        /// the table name. For example, two source rows give three entries: the -1 "all records"
        /// entry at position 0, then both rows by id and description.
        /// </summary>
        private List<LookupData> PopulateLookupData(DataRowView dr)
        {
            List<LookupData> lst = new List<LookupData>();

            using (DataSet ds = DataTools.ConvertToDataSet(dr["sourcetable"].ToString() + ".xml"))
            {
                if (ds == null)
                    throw new Exception(Messages.WARN_FILENOTFOUND() + " " + dr["sourcetable"].ToString());

                if (ds.Tables.Count == 0)
                    throw new Exception(Messages.WARN_FILENOTFOUND() + " " + dr["sourcetable"].ToString());

                using (DataView dvdata = ds.Tables[0].DefaultView)
                {

                    // A blank sourcefilter leaves the view unfiltered, so every row of the first
                    // table is listed.
                    if (dr["sourcefilter"].ToString().Trim() != "")
                        dvdata.RowFilter = dr["sourcefilter"].ToString();

                    // The -1 entry always comes first, so it is position 0 in the spinner.
                    lst.Add(new LookupData(-1, Messages.TXT_ALLRECORDS()));
                    for (int i = 0; i < dvdata.Count; i++)
                        lst.Add(new LookupData(Convert.ToInt32(dvdata[i]["id"]), Convert.ToString(dvdata[i]["description"])));

                }
            }

            // Kept so that Dispose can drop the list along with its adapter.
            createdlookups.Add(lst);

            return lst;
        }


        #region public functions
        /// <summary>
        /// Walks filters in creation order and writes each control's state to values at the index
        /// of its field name; filters whose field name is absent from fieldnms are skipped. A
        /// checkbox stores a bool, a spinner the Id of the chosen lookup entry (-1 for all
        /// records), and a text box its string.
        /// </summary>
        private void GetFilterValues()
        {
            for (int i = 0; i < filters.Count; i++)
            {
                int ixf = fieldnms.IndexOf(filters[i].fieldnm); 
                if (ixf != -1)
                {
                    if (filters[i].fieldtype == 2)
                    {
                        values[ixf] = ((CheckBox)filters[i].dataobject).Checked;
                    }
                    else if (filters[i].fieldtype == 1)
                    {
                        Spinner spn = (Spinner)filters[i].dataobject;
                        // ArrayAdapter reports each item's position as its id, so SelectedItemId
                        // is used as the position to fetch the chosen entry.
                        LookupData ldata = ((ArrayAdapter<LookupData>)spn.Adapter).GetItem((int)spn.SelectedItemId);
                        values[ixf] = ldata.Id;
                    }
                    else if (filters[i].fieldtype == 3)
                    {
                        EditText txt = (EditText)filters[i].dataobject;
                        values[ixf] = txt.Text;
                    }
                }
            }

        }

        #endregion

        #region layout factory

        /// <summary>
        /// Caption plus a spinner of lookup entries. ixf is the index of the row's target field name
        /// in fieldnms and picks the initial value from values.
        /// </summary>
        private void CreateSingleSelectLayout(DataRowView dr, LinearLayout lay, int ixf)
        {
            using (LinearLayout layv = new LinearLayout(activity))
            {
                layv.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
                layv.Orientation = Orientation.Horizontal;


                // A caption label, 70 pixels wide, is added only when the row has a caption.
                if (dr["caption"].ToString() != "")
                    using (TextView txtv = new TextView(activity))
                    {
                        txtv.SetWidth(70);
                        txtv.Text = dr["caption"].ToString();
                        layv.AddView(txtv);
                    }


                Spinner spn = new Spinner(activity);
                spn.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

                List<LookupData> looklist = PopulateLookupData(dr);

                ArrayAdapter<LookupData> spinnerArrayAdapter = new ArrayAdapter<LookupData>(activity, Resource.Layout.myspinner, looklist);
                spn.Adapter = spinnerArrayAdapter;


                layv.AddView(spn);

                // The spinner and its adapter are tracked for Dispose; the row layout is added to
                // the panel.
                createdviews.Add(spn);
                createdlistadapters.Add(spinnerArrayAdapter);

                lay.AddView(layv);

                // Selects the first entry whose Id equals the stored value; for example, a value
                // of -1 selects position 0. With no match, the spinner stays on its default first
                // item. ixf must be a valid index: -1 makes values[ixf] throw
                // ArgumentOutOfRangeException.
                for (int i = 0; i < looklist.Count; i++)
                {
                    if (looklist[i].Id == Convert.ToInt32(values[ixf]))
                    {
                        spn.SetSelection(i, true);
                        break;
                    }
                }


                // Registered with type 1, so GetFilterValues reads it back as a spinner.
                ListContainer lc = new ListContainer();
                lc.dataobject = spn;
                lc.fieldnm = dr["targetfieldnm"].ToString();
                lc.fieldtype = 1;
                filters.Add(lc);

            }

        }
        /// <summary>
        /// Caption plus a checkbox whose view id comes from the definition row's id. The start
        /// state is read from values[ixf] through an int, so 0 gives unchecked and any other number
        /// gives checked (for example "1" gives true).
        /// </summary>
        private void CreateCheckLayout(DataRowView dr, LinearLayout lay, int ixf)
        {
            using (LinearLayout layv = new LinearLayout(activity))
            {
                layv.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
                layv.Orientation = Orientation.Horizontal;


                if (dr["caption"].ToString() != "")
                    using (TextView txtv = new TextView(activity))
                    {
                        txtv.SetWidth(70);
                        txtv.Text = dr["caption"].ToString();
                        layv.AddView(txtv);
                    }

                CheckBox c1 = new CheckBox(activity);
                c1.Id = Convert.ToInt32(dr["id"]);
                c1.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

                layv.AddView(c1);
                lay.AddView(layv);

                createdviews.Add(c1);

                c1.Checked = Convert.ToBoolean(Convert.ToInt32(values[ixf]));

                // Registered with type 2, so GetFilterValues stores Checked as a bool.
                ListContainer lc = new ListContainer();
                lc.dataobject = c1;
                lc.fieldnm = dr["targetfieldnm"].ToString();
                lc.fieldtype = 2;
                filters.Add(lc);

                createdviews.Add(layv);

            }

        }
        /// <summary>
        /// Caption plus a single text box whose view id comes from the row's id and whose start
        /// text is the string form of values[ixf]. It is registered with type 3 and read back as
        /// text.
        /// </summary>
        private void CreateEditTextLayout(DataRowView dr, LinearLayout lay, int ixf)
        {
            using (LinearLayout layv = new LinearLayout(activity))
            {
                layv.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
                layv.Orientation = Orientation.Horizontal;


                if (dr["caption"].ToString() != "")
                    using (TextView txtv = new TextView(activity))
                    {
                        txtv.SetWidth(70);
                        txtv.Text = dr["caption"].ToString();
                        layv.AddView(txtv);
                    }

                EditText t1 = new EditText(activity);
                t1.Id = Convert.ToInt32(dr["id"]);
                t1.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);

                layv.AddView(t1);

                createdviews.Add(t1);
                lay.AddView(layv);

                t1.Text = values[ixf].ToString();

                ListContainer lc = new ListContainer();
                lc.dataobject = t1;
                lc.fieldnm = dr["targetfieldnm"].ToString();
                lc.fieldtype = 3;
                filters.Add(lc);
            }
        }

        /// <summary>
        /// Builds one row per filter definition for this layoutid, in DataView order. Types other
        /// than 1, 2 and 3 get no control. ixf is the index of the row's target field name in
        /// fieldnms, the same index GetFilterValues writes back to.
        /// </summary>
        private void GenerateFilterControls()
        {
            // The panel comes from the dialog's layout, so SetContentView must have run first.
            using (LinearLayout pnlCustomFilters = dlg.FindViewById<LinearLayout>(Resource.Id.pnlCustomFilters))
            {

                using (DataSet ds = DataTools.ConvertToDataSet("mobilefilters.xml"))
                {
                    using (DataView dv = ds.Tables[0].DefaultView)
                    {

                        // Keeps only definitions for this form layout; for example, layoutid 5
                        // gives the filter "mobileformlayoutid = 5".
                        dv.RowFilter = "mobileformlayoutid = " + layoutid.ToString();

                        for (int i = 0; i < dv.Count; i++)
                        {
                            // Computed once per row and passed to the builder, so seeding and
                            // write-back use the same field position.
                            int ixf = fieldnms.IndexOf(dv[i]["targetfieldnm"].ToString());
                            switch (Convert.ToInt32(dv[i]["typ"]))
                            {
                                case 1:
                                    CreateSingleSelectLayout(dv[i], pnlCustomFilters, ixf);
                                    break;
                                case 2:
                                    CreateCheckLayout(dv[i], pnlCustomFilters, ixf);
                                    break;
                                case 3:
                                    CreateEditTextLayout(dv[i], pnlCustomFilters, ixf);
                                    break;
                            }

                            // A generation-0 collection is requested after each row is built.
                            GC.Collect(0);
                        }
                    }
                }
            }
        }



        #endregion
    }
}
