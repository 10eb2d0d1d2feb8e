/*
 * Checks the values entered in a dynamically built form, then writes them as rows of the
 * OutMobileData table inside one database transaction. Save walks createdlistdata twice, once to
 * reject missing mandatory entries and incomplete grids and once to compare paired text fields.
 * Only after both passes succeed does it open a TConnection, delete the earlier top-level rows for
 * the same uniqueid, form and active point, and insert rows for the fields. Each field's value
 * goes into the generic column its fieldnm names (intval1–5, dblval1–5, chkval1–3, strval1–3,
 * dtval1–3, notval), and every other column gets a fixed default. Grid fields write one row per
 * changed grid row and pass photos and child data on to PhotoControl and SaveChildData. A final
 * timestamp row closes the batch before the commit, and the caller's ProgressDialog is advanced
 * along the way.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SolriRel.Adapters.Custom;
using SolriRel.Tools.DataControls;
using Java.IO;
using SignatureCapture.Library;
using ZXing.Mobile;
using String = System.String;

namespace SolriRel.Forms.Visit
{
    public partial class customForm : IDisposable
    {
        /// <summary>
        /// Returns st, a constant false, on every path that completes, so the return value cannot
        /// tell success from failure. Rejected input and database errors arrive as exceptions
        /// instead. Both validation loops finish before any connection is opened, so a form
        /// rejected there leaves OutMobileData untouched. A throw later on (the grid selection
        /// check, an unparsable date, a failed conversion) stops before Commit. pdialog must be
        /// non-null, because its Progress, Max and message are written directly.
        /// </summary>
        private bool Save(ProgressDialog pdialog)
        {
            // Because st is const, nothing below can change it, which is why the final return
            // always yields false.
            const bool st = false;

            // First validation pass. Each field is checked according to its fieldtype, and only
            // types 0, 1, 2, 3, 4 and 7 are examined here. Date, checkbox, split decimal,
            // signature and any other types pass this loop unchecked. The first failing field
            // throws, so later fields are not looked at and the user sees one message per attempt.
            for (var i = 0; i < createdlistdata.Count; i++)
            {
                var fieldname = createdlistdata[i].fieldnm;
                var fieldtype = createdlistdata[i].fieldtype;

                if (fieldtype == 0 || fieldtype == 1)
                {
                    // For types 0 and 1, dataobject is a Spinner whose adapter is an ArrayAdapter
                    // of LookupData. liid becomes the Id of the selected LookupData item. When
                    // SelectedItemId is -1, liid stays -1, and the checks below treat that as no
                    // selection.
                    var spin = (Spinner)createdlistdata[i].dataobject;
                    var liid = -1;
                    if (spin.SelectedItemId != -1)
                    {
                        // ArrayAdapter reports each item's position as its id, so casting
                        // SelectedItemId to int and passing it to GetItem reads the LookupData at
                        // the selected position.
                        liid = ((ArrayAdapter<LookupData>)spin.Adapter).GetItem((int)spin.SelectedItemId).Id;
                    }

                    // A forced Spinner with no selection throws. The message is the field caption
                    // followed by the entry of Language.MSG_VERIGIRYAP chosen by
                    // App.Current.langinx, so the text follows the app's current language index.
                    if (createdlistdata[i].isforced && liid == -1)
                    {
                        throw (new Exception(createdlistdata[i].caption + Language.MSG_VERIGIRYAP[App.Current.langinx]));
                    }
                }
                else if (fieldtype == 4)
                {
                    // Type 4 holds numeric text, so for a forced field "0" counts as missing,
                    // along with null and "". A forced field left at 0 is therefore rejected,
                    // while "0.0" or a single space passes this check because only these three
                    // exact values are tested.
                    var textval = ((EditText)createdlistdata[i].dataobject).Text;
                    if (createdlistdata[i].isforced && (textval == null || textval == "" || textval == "0"))
                    {
                        throw (new Exception(createdlistdata[i].caption + Language.MSG_VERIGIRYAP[App.Current.langinx]));
                    }
                }
                else if (fieldtype == 2 || fieldtype == 3)
                {
                    // For types 2 and 3, only null or "" fails a forced check. Unlike type 4, the
                    // text "0" or text made only of spaces is accepted here.
                    var textval = ((EditText)createdlistdata[i].dataobject).Text;
                    if (createdlistdata[i].isforced && (textval == null || textval == ""))
                    {
                        throw (new Exception(createdlistdata[i].caption + Language.MSG_VERIGIRYAP[App.Current.langinx]));
                    }
                }

                else if (fieldtype == 7)
                {
                    // For type 7, data holds the grid rows and infolist describes the columns.
                    // Each row's values list and infolist's onchanges, fieldtypes, fieldnms and
                    // sourcetableandfilters lists are read with the same index e. So the column at
                    // position e of a row is described by entry e of each infolist list.
                    var alldat = createdlistdata[i].data;
                    var info = createdlistdata[i].infolist;

                    // lockcrecontrol turns on when any column's onchanges entry contains "LOCKCH".
                    // Null entries are skipped, so IndexOf is only called on real strings, and one
                    // matching column is enough to enable the rule for the whole grid.
                    bool lockcrecontrol = false;
                    for (int e = 0; e < info.onchanges.Count; e++)
                    {
                        if (info.onchanges[e] != null)
                        {
                            if (info.onchanges[e].IndexOf("LOCKCH") != -1)
                            {
                                lockcrecontrol = true;
                            }
                        }
                    }

                    // When the LOCKCH rule is active, every mandatory row needs at least one
                    // qualifying checkbox column holding true. For example, a mandatory row with
                    // two LOCKCH checkboxes that are both false or null throws MSG_ZORALANDEGER,
                    // and ticking either one lets it pass. Rows without ismandatory are not
                    // checked at all.
                    if (lockcrecontrol)
                    {
                        for (int c = 0; c < alldat.Count; c++)
                        {
                            var haveonechoose = false;
                            for (int e = 0; e < alldat[c].values.Count; e++)
                            {
                                // A column qualifies only when its onchanges entry is non-null,
                                // its fieldtypes entry is 6 (a checkbox column) and the entry
                                // contains LOCKCH. Other columns in the row, even checked ones, do
                                // not satisfy the rule.
                                if (info.onchanges[e] != null && info.fieldtypes[e] ==6 && info.onchanges[e].IndexOf("LOCKCH") != -1)
                                {
                                    // The (bool) cast needs the stored value to be a boxed bool. A
                                    // null value is skipped by the first test and counts as not
                                    // chosen.
                                    if (alldat[c].values[e] != null && (bool) alldat[c].values[e])
                                    {
                                        haveonechoose = true;
                                    }
                                }
                            }

                            // haveonechoose is reset for each row, so every mandatory row has to
                            // satisfy the rule on its own. A ticked box in one row does not cover
                            // another row.
                            if (!haveonechoose && alldat[c].ismandatory)
                            {
                                throw (new Exception(Language.MSG_ZORALANDEGER[App.Current.langinx]));

                            }

                        }
                    }


                    // Regardless of the LOCKCH rule, every mandatory row must have isedited set.
                    // An untouched mandatory row blocks the whole save with MSG_ZORALANDEGER,
                    // whatever values it already holds.
                    for (int c = 0; c < alldat.Count; c++)
                    {
                        if (!alldat[c].isedited && alldat[c].ismandatory)
                        {
                            throw (new Exception(Language.MSG_ZORALANDEGER[App.Current.langinx]));
                        }
                    }
                }
            }

            // Second validation pass, reached only when every field passed the first. A type 2 or
            // 4 field with ischecksame must hold exactly the same text as another type 2 or 4
            // field. That target field is found by its layoutid.
            for (var i = 0; i < createdlistdata.Count; i++)
            {
                if (createdlistdata[i].fieldtype == 2 || createdlistdata[i].fieldtype == 4)
                {
                    if (createdlistdata[i].ischecksame)
                    {
                        var textval1 = ((EditText)createdlistdata[i].dataobject).Text;
                        // checksamefieldnm holds the target's layoutid as text and is converted
                        // with Convert.ToInt32 for each type 2 or 4 candidate, so it must be a
                        // numeric string. The scan includes field i itself, so a checksamefieldnm
                        // equal to its own layoutid always matches. If no field has the target
                        // layoutid, nothing is compared and no error is raised.
                        for (var k = 0; k < createdlistdata.Count; k++)
                        {
                            //layoutid
                            if (createdlistdata[k].fieldtype == 2 || createdlistdata[k].fieldtype == 4)
                            {
                                if (createdlistdata[k].layoutid == Convert.ToInt32(createdlistdata[i].checksamefieldnm))
                                {
                                    var textval2 = ((EditText)createdlistdata[k].dataobject).Text;
                                    // The texts are compared with exact string equality, so case,
                                    // spaces and number formatting all count. For example, "5" and
                                    // "5.0" differ and throw MSG_DEGERAYNIOLMALI followed by ":"
                                    // and the caption.
                                    if (textval1 != textval2)
                                    {
                                        throw (new Exception(Language.MSG_DEGERAYNIOLMALI[App.Current.langinx] + ":" + createdlistdata[i].caption));
                                    }
                                    // The break stops at the first field carrying the target
                                    // layoutid. Any later field with the same layoutid is never
                                    // compared.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Database work begins only here, after validation. The connection, the query and the
            // transaction are in nested using blocks, so each is disposed when its block ends,
            // including when an exception leaves the block early.
            using (var conn = new TConnection())
            {
                var culture = CultureInfo.CurrentCulture;
                //Ac

                conn.Conn_Ac();
                using (var query = new TQuery(conn))
                {

                    // The transaction is begun on conn.sqlConn before the first statement. Commit
                    // is the last step inside this block and is reached only when every field was
                    // processed without an exception.
                    using (var transaction = conn.sqlConn.BeginTransaction())
                    {
                    // Clears the rows of an earlier save of this form for the same uniqueid and
                    // active point, so that saving again replaces those rows instead of adding
                    // duplicates. Only rows with masterlayoutid -1 are removed. Every insert in
                    // this method writes masterlayoutid -1, so they are exactly the rows a later
                    // save will clear.
                    query.Sp_Prepare("delete from OutMobileData " +
                        " where uniqueid = ?" +
                                  "   and formid = ?" +
                                  "   and poiid = ?" +
                                  "   and masterlayoutid = -1 ");
                    // The SQL uses positional ? markers, so the order of the Sp_AddParameter calls
                    // must follow the markers: uniqueid, formid, poiid. uniqueid is added with
                    // size 50.
                    query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                    query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);
                    query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                    query.Sp_Execute();
                    // Sp_ClearParameters empties the parameter list after each execution, so the
                    // next Sp_Prepare starts with no leftover values. Every insert below repeats
                    // the same sequence: Prepare, add 30 parameters, Execute, clear.
                    query.Sp_ClearParameters();

                    // j counts fields as they are visited, including the skipped types 8 and 9. It
                    // is therefore the position within createdlistdata, and Progress reaches Max
                    // at the last field.
                    int j = 0;

                    // Progress and Max measure fields here. The grid branch temporarily repurposes
                    // them and restores them from j and createdlistdata.Count.
                    pdialog.Progress = 0;
                    pdialog.Max = createdlistdata.Count;

                    for (var i = 0; i < createdlistdata.Count; i++)
                    {
                        j++;
                        pdialog.Progress = j;

                        var fieldname = createdlistdata[i].fieldnm;
                        var fieldtype = createdlistdata[i].fieldtype;
                        // Types 8 and 9 write no row. They still advance the progress bar, because
                        // j is incremented before this test. Any fieldtype not handled by a branch
                        // below is also passed over silently.
                        if (fieldtype == 8)
                        {
                            continue;
                        }

                        if (fieldtype == 9)
                        {
                            continue;
                        }

                        // Spinner rows store the selected lookup Id in whichever int, double,
                        // string or note column fieldnm names. Checkbox and date columns keep
                        // their defaults. For example, fieldnm "intval3" with selected Id 42 gives
                        // intval3 = 42, -1 in every other int and double column, and "" in the
                        // strings.
                        if (fieldtype == 0 || fieldtype == 1)
                        {

                            var spin = (Spinner)createdlistdata[i].dataobject;
                            var liid = -1;
                            if (spin.SelectedItemId != -1)
                            {
                                // liid is recomputed the same way as in validation. A non-forced
                                // Spinner with no selection stores -1, which is the same value as
                                // the default for unused int and double columns.
                                liid = ((ArrayAdapter<LookupData>)spin.Adapter).GetItem((int)spin.SelectedItemId).Id;
                            }

                            // The statement has 30 placeholders for 30 named columns: 4 keys,
                            // layoutid, 3 master ids, 5 int, 5 double, 3 checkbox, 3 text, 3 date,
                            // then notval, rtyp and issend. Every branch below adds 30 parameters,
                            // and that count must keep matching the placeholders.
                            query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                            // Every top-level row has keyid -1, and masterlayoutid, masterkeyid
                            // and masterformid all -1. Rows from one save are told apart by
                            // layoutid, which identifies the form field the row belongs to.
                            query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                            query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                            query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                            query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                            query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                            // fieldnm is compared by exact, case-sensitive equality with each
                            // column name. A fieldnm matching none of them, or naming a checkbox
                            // or date column, produces a row that holds only defaults and not the
                            // selection.
                            if (fieldname == ("intval1"))
                            {
                                query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, liid);
                            }
                            else { query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval2"))
                            { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, liid); }
                            else { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval3"))
                            { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, liid); }
                            else { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval4"))
                            { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, liid); }
                            else { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval5"))
                            { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, liid); }
                            else { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("dblval1"))
                            { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, liid); }
                            else { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval2"))
                            { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, liid); }
                            else { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval3"))
                            { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, liid); }
                            else { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval4"))
                            { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, liid); }
                            else { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval5"))
                            { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, liid); }
                            else { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1); }
                            query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);

                            // In string and note columns the Id is stored as text, so Id 42
                            // becomes "42".
                            if (fieldname == ("strval1"))
                            { query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, liid.ToString()); }
                            else { query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, ""); }
                            if (fieldname == ("strval2"))
                            { query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, liid.ToString()); }
                            else { query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, ""); }
                            if (fieldname == ("strval3"))
                            { query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, liid.ToString()); }
                            else { query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, ""); }

                            // 1900-01-01 00:00 is the default for unused date columns in every
                            // top-level row. Grid rows start their date columns from the same
                            // value.
                            query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                            if (fieldname == ("notval"))
                            { query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, liid.ToString()); }
                            else { query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, ""); }

                            // Every row written by this method ends with the form's rtyp and
                            // issend = false, so each newly saved row starts out marked as not
                            // sent.
                            query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                            query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                            query.Sp_Execute();
                            query.Sp_ClearParameters();
                        }

                        else if (fieldtype == 2 || fieldtype == 3)
                        {

                            // Text fields (types 2 and 3) store the EditText text as typed,
                            // without trimming, in one of strval1–3 or notval. If fieldnm names an
                            // int, double, checkbox or date column, the text is not stored
                            // anywhere, because this branch writes fixed defaults to those
                            // columns.
                            var val = ((EditText)createdlistdata[i].dataobject).Text;
                            query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                            query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                            query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                            query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                            query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                            query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);

                            if (fieldname == ("strval1"))
                            {

                                // The three string columns are added with size 50 and notval with
                                // size 100 in every branch, so the note column is declared twice
                                // as wide as the others.
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, val.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, "");
                            }

                            if (fieldname == ("strval2"))
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, val.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, "");
                            }

                            if (fieldname == ("strval3"))
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, val.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, "");
                            }

                            query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                            if (fieldname == ("notval"))
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, val.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, "");
                            }

                            query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                            query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                            query.Sp_Execute();
                            query.Sp_ClearParameters();
                        }
                        else if (fieldtype == 4)
                        {

                            // For numeric fields (type 4), Double.TryParse reads the text with the
                            // current culture and sets d to 0 when parsing fails. So "" or "abc"
                            // stores 0 rather than throwing. The single value d then fills
                            // whichever column fieldnm names.
                            var control = (EditText)createdlistdata[i].dataobject;
                            double d = 0;
                            Double.TryParse(control.Text, out d);

                            query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                            query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                            query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                            query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                            query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                            query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                            if (fieldname == ("intval1"))
                            {
                                // Convert.ToInt32 rounds d to the nearest integer, and exact
                                // halves go to the even neighbour. So 7.8 stores 8, 2.5 stores 2
                                // and 3.5 stores 4; a value outside the Int32 range throws
                                // OverflowException before Commit.
                                query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, Convert.ToInt32(d));
                            }
                            else { query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval2"))
                            { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval3"))
                            { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval4"))
                            { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval5"))
                            { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1); }

                            // Double columns receive d unrounded, so fieldnm "dblval1" with text
                            // "3.75" under a culture using '.' stores 3.75.
                            if (fieldname == ("dblval1"))
                            { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1); }

                            if (fieldname == ("dblval2"))
                            { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval3"))
                            { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval4"))
                            { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval5"))
                            { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1); }

                            query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);

                            if (fieldname == ("strval1"))
                            {
                                // d.ToString() formats with the current culture, so 3.5 is written
                                // as "3.5" or "3,5" depending on the device's culture settings.
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, "");
                            }

                            if (fieldname == ("strval2"))
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, "");
                            }

                            if (fieldname == ("strval3"))
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, "");
                            }

                            query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                            if (fieldname == ("notval"))
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, "");
                            }

                            query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                            query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                            query.Sp_Execute();
                            query.Sp_ClearParameters();
                        }
                        else if (fieldtype == 5)
                        {
                            // For date fields (type 5), dataobject is an EditText whose text is
                            // read as day.month.year.
                            var control = (EditText)createdlistdata[i].dataobject;
                            // The text "-" throws regardless of isforced, with a fixed message
                            // followed by the caption. This is the only check made on date fields,
                            // because the first validation pass skips type 5.
                            if (control.Text == "-")
                            {
                                throw (new Exception("Zorunlu Alan!" + createdlistdata[i].caption));
                            }
                            // Empty or all-space text keeps 1900-01-01. That is also the default
                            // for unused date columns, so in the stored row a blank date looks the
                            // same as an unused column.
                            var dt = new DateTime(1900, 1, 1, 0, 0, 0);

                            if (control.Text.Trim() != "")
                            {
                                // The text is split on '.', and parts [2], [1] and [0] become
                                // year, month and day for the DateTime constructor. Text with
                                // fewer than three parts, non-numeric parts or an impossible day
                                // such as 31 in a 30-day month throws here, and the save stops
                                // before Commit.
                                var adat = control.Text.Split('.');

                                dt = new DateTime(Convert.ToInt32(adat[2]), Convert.ToInt32(adat[1]), Convert.ToInt32(adat[0]));
                            }
                            query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                            query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                            query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                            query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                            query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                            query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1);
                            query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);

                            if (fieldname == ("strval1"))
                            {
                                // String and note columns get the date back as dd.MM.yyyy text. In
                                // a custom date format '.' is a literal, so the separator does not
                                // depend on culture.
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, string.Format("{0:dd.MM.yyyy}", dt));
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, "");
                            }
                            if (fieldname == ("strval2"))
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, string.Format("{0:dd.MM.yyyy}", dt));
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, "");
                            }
                            if (fieldname == ("strval3"))
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, string.Format("{0:dd.MM.yyyy}", dt));
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, "");
                            }

                            // Among the top-level field branches, only date fields can fill
                            // dtval1–3. Every other field branch writes the 1900-01-01 default
                            // there.
                            if (fieldname == ("dtval1"))
                            {
                                query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, dt);
                            }
                            else
                            {
                                query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            }
                            if (fieldname == ("dtval2"))
                            {
                                query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, dt);
                            }
                            else
                            {
                                query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            }
                            if (fieldname == ("dtval3"))
                            {
                                query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, dt);
                            }
                            else
                            {
                                query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            }

                            if (fieldname == ("notval"))
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, string.Format("{0:dd.MM.yyyy}", dt));
                            }
                            else
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, "");
                            }

                            query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                            query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                            query.Sp_Execute();
                            query.Sp_ClearParameters();
                        }
                        else if (fieldtype == 6)
                        {
                            // For checkbox fields (type 6), the Checked state fills whichever
                            // column fieldnm names. chkval columns get the bool itself, int
                            // columns get 1 or 0 through Convert.ToInt32, and string or note
                            // columns get "True" or "False" from bool.ToString().
                            var control = (CheckBox)createdlistdata[i].dataobject;

                            var val = control.Checked;

                            query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                            query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                            query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                            query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                            query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                            query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                            if (fieldname == ("intval1"))
                            {
                                query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, Convert.ToInt32(val));
                            }
                            else { query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval2"))
                            { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, Convert.ToInt32(val)); }
                            else { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval3"))
                            { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, Convert.ToInt32(val)); }
                            else { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval4"))
                            { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, Convert.ToInt32(val)); }
                            else { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1); }
                            if (fieldname == ("intval5"))
                            { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, Convert.ToInt32(val)); }
                            else { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("dblval1"))
                            { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, val); }
                            else { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval2"))
                            { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, val); }
                            else { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval3"))
                            { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, val); }
                            else { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval4"))
                            { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, val); }
                            else { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval5"))
                            { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, val); }
                            else { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1); }

                            // Top-level rows can carry a true checkbox value only through this
                            // branch. Every other field branch writes false to chkval1–3.
                            if (fieldname == ("chkval1"))
                            { query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, val); }
                            else { query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false); }
                            if (fieldname == ("chkval2"))
                            { query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, val); }
                            else { query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false); }
                            if (fieldname == ("chkval3"))
                            { query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, val); }
                            else { query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false); }

                            if (fieldname == ("strval1"))
                            { query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, val.ToString()); }
                            else { query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, ""); }
                            if (fieldname == ("strval2"))
                            { query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, val.ToString()); }
                            else { query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, ""); }
                            if (fieldname == ("strval3"))
                            { query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, val.ToString()); }
                            else { query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, ""); }

                            query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                            if (fieldname == ("notval"))
                            { query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, val.ToString()); }
                            else { query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, ""); }

                            query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                            query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                            query.Sp_Execute();
                            query.Sp_ClearParameters();
                        }
                        else if (fieldtype == 7)
                        {
                            // Grid fields (type 7) write one row per changed grid row instead of
                            // one row per field. choosenum counts the true chkval1–3 values across
                            // all changed rows of this grid and is checked once the loop ends.
                            var choosenum = 0;

                            var alldat = createdlistdata[i].data;
                            var info = createdlistdata[i].infolist;
                            // For the duration of the grid, the progress bar tracks rows: Max
                            // becomes the row count. Progress advances only for changed rows, so
                            // it can stop short of Max.
                            pdialog.SetMessage("Alt Veri....");
                            pdialog.Progress = 0;
                            pdialog.Max = alldat.Count;
                            for (var k = 0; k < alldat.Count; k++)
                            {
                                // Rows without isrowchanged are skipped entirely. No row, photo
                                // record or child data is written for them, and their checkboxes
                                // do not count toward choosenum.
                                if (alldat[k].isrowchanged)
                                {
                                    pdialog.Progress++;
                                    // Grid rows start int and double columns at 0, unlike the -1
                                    // defaults of top-level rows. Checkboxes start false, dates at
                                    // 1900-01-01 and strings at "". A column absent from fieldnms,
                                    // or a null value, leaves these starting values in place.
                                    var locvalue1 = 0;
                                    var locvalue2 = 0;
                                    var locvalue3 = 0;
                                    var locvalue4 = 0;
                                    var locvalue5 = 0;

                                    double locdouble1 = 0;
                                    double locdouble2 = 0;
                                    double locdouble3 = 0;
                                    double locdouble4 = 0;
                                    double locdouble5 = 0;

                                    var locchkval1 = false;
                                    var locchkval2 = false;
                                    var locchkval3 = false;

                                    var locdtval1 = new DateTime(1900, 1, 1, 0, 0, 0);
                                    var locdtval2 = new DateTime(1900, 1, 1, 0, 0, 0);
                                    var locdtval3 = new DateTime(1900, 1, 1, 0, 0, 0);
                                    var locstrval1 = "";
                                    var locstrval2 = "";
                                    var locstrval3 = "";
                                    var locnotval = "";
                                    // Each column e is routed by info.fieldnms[e] to the local
                                    // variable it fills. A fieldnm outside the cases below is
                                    // ignored, so its value is not written.
                                    for (var e = 0; e < info.fieldnms.Count; e++)
                                    {
                                        switch (info.fieldnms[e])
                                        {
                                            case "intval1":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locvalue1 = Convert.ToInt32(alldat[k].values[e]);
                                                }
                                                // For a locked row (islocked), every int and double
                                                // column is written as 0 even when a value was
                                                // entered. Checkbox, date, string and note columns
                                                // are still written as entered.
                                                if (alldat[k].islocked) locvalue1 = 0;
                                                break;
                                            case "intval2":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locvalue2 = Convert.ToInt32(alldat[k].values[e]);
                                                }
                                                if (alldat[k].islocked) locvalue2 = 0;
                                                break;
                                            case "intval3":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locvalue3 = Convert.ToInt32(alldat[k].values[e]);
                                                }
                                                if (alldat[k].islocked) locvalue3 = 0;
                                                break;
                                            case "intval4":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locvalue4 = Convert.ToInt32(alldat[k].values[e]);
                                                }
                                                if (alldat[k].islocked) locvalue4 = 0;
                                                break;
                                            case "intval5":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locvalue5 = Convert.ToInt32(alldat[k].values[e]);
                                                }
                                                if (alldat[k].islocked) locvalue5 = 0;
                                                break;

                                            case "dblval1":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    // A type 11 column holds a fraction written as its
                                                    // digits. A value of 1 or more becomes "0" +
                                                    // separator + digits and is parsed, so 25 becomes
                                                    // 0.25 and 5 becomes 0.5. A value already below 1,
                                                    // such as 0.3, is added as it is, and other column
                                                    // types are converted directly.
                                                    if (info.fieldtypes[e] == 11)
                                                    {
                                                        if (Convert.ToDouble(alldat[k].values[e]) >= 1)
                                                        {
                                                            // The += accumulates, so if two grid columns share
                                                            // the fieldnm dblval1, their values are summed into
                                                            // one column for this row. The local starts again at
                                                            // 0 for every row.
                                                            locdouble1 += Convert.ToDouble("0" + culture.NumberFormat.CurrencyDecimalSeparator + alldat[k].values[e].ToString());
                                                        }
                                                        else
                                                        {
                                                            locdouble1 += Convert.ToDouble(alldat[k].values[e]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        locdouble1 += Convert.ToDouble(alldat[k].values[e]);
                                                    }
                                                }
                                                // The lock check runs after the value has been
                                                // added, so it overrides the accumulated total for
                                                // this column.
                                                if (alldat[k].islocked) locdouble1 = 0;
                                                break;
                                            case "dblval2":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    if (info.fieldtypes[e] == 11)
                                                    {
                                                        if (Convert.ToDouble(alldat[k].values[e]) >= 1)
                                                        {
                                                            locdouble2 += Convert.ToDouble("0" + culture.NumberFormat.CurrencyDecimalSeparator + alldat[k].values[e].ToString());
                                                        }
                                                        else
                                                        {
                                                            locdouble2 += Convert.ToDouble(alldat[k].values[e]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        locdouble2 += Convert.ToDouble(alldat[k].values[e]);
                                                    }
                                                }
                                                if (alldat[k].islocked) locdouble2 = 0;
                                                break;
                                            case "dblval3":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    if (info.fieldtypes[e] == 11)
                                                    {
                                                        if (Convert.ToDouble(alldat[k].values[e]) >= 1)
                                                        {
                                                            locdouble3 += Convert.ToDouble("0" + culture.NumberFormat.CurrencyDecimalSeparator + alldat[k].values[e].ToString());
                                                        }
                                                        else
                                                        {
                                                            locdouble3 += Convert.ToDouble(alldat[k].values[e]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        locdouble3 += Convert.ToDouble(alldat[k].values[e]);
                                                    }
                                                }
                                                if (alldat[k].islocked) locdouble3 = 0;
                                                break;
                                            case "dblval4":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    if (info.fieldtypes[e] == 11)
                                                    {
                                                        if (Convert.ToDouble(alldat[k].values[e]) >= 1)
                                                        {
                                                            locdouble4 += Convert.ToDouble("0" + culture.NumberFormat.CurrencyDecimalSeparator + alldat[k].values[e].ToString());
                                                        }
                                                        else
                                                        {
                                                            locdouble4 += Convert.ToDouble(alldat[k].values[e]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        locdouble4 += Convert.ToDouble(alldat[k].values[e]);
                                                    }
                                                }
                                                if (alldat[k].islocked) locdouble4 = 0;
                                                break;
                                            case "dblval5":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    if (info.fieldtypes[e] == 11)
                                                    {
                                                        if (Convert.ToDouble(alldat[k].values[e]) >= 1)
                                                        {
                                                            locdouble5 += Convert.ToDouble("0" + culture.NumberFormat.CurrencyDecimalSeparator + alldat[k].values[e].ToString());
                                                        }
                                                        else
                                                        {
                                                            locdouble5 += Convert.ToDouble(alldat[k].values[e]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        locdouble5 += Convert.ToDouble(alldat[k].values[e]);
                                                    }
                                                }
                                                if (alldat[k].islocked) locdouble5 = 0;
                                                break;

                                            case "chkval1":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locchkval1 = Convert.ToBoolean(alldat[k].values[e]);
                                                }
                                                // choosenum counts this column when its local is
                                                // true after reading. A null value keeps the
                                                // starting false and adds nothing, and one row can
                                                // add up to three when all of chkval1–3 are true.
                                                if (locchkval1) choosenum++;
                                                break;
                                            case "chkval2":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locchkval2 = Convert.ToBoolean(alldat[k].values[e]);
                                                }
                                                if (locchkval2) choosenum++;
                                                break;
                                            case "chkval3":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locchkval3 = Convert.ToBoolean(alldat[k].values[e]);
                                                }
                                                if (locchkval3) choosenum++;
                                                break;

                                            case "dtval1":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    // Convert.ToDateTime accepts a DateTime or a date
                                                    // string, which it parses with the current culture.
                                                    // A null value leaves 1900-01-01.
                                                    locdtval1 = Convert.ToDateTime(alldat[k].values[e]);
                                                }
                                                break;
                                            case "dtval2":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locdtval2 = Convert.ToDateTime(alldat[k].values[e]);
                                                }
                                                break;
                                            case "dtval3":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locdtval3 = Convert.ToDateTime(alldat[k].values[e]);
                                                }
                                                break;

                                            case "strval1":
                                                // A column whose sourcetableandfilters entry is
                                                // "pht" or "pchoose" holds a photo. Its value goes
                                                // to PhotoControl.AddPhotoRecord with the row's
                                                // rowid, this form's id, the grid's layoutid and the
                                                // active point, and the grid row's string column
                                                // stays "". A null value is passed as "", because
                                                // Convert.ToString returns an empty string for a
                                                // null object.
                                                if (info.sourcetableandfilters[e] == "pht" || info.sourcetableandfilters[e] == "pchoose")
                                                {
                                                    // The photo record is added while the column loop is
                                                    // still running, before this row's insert is
                                                    // prepared.
                                                    PhotoControl.AddPhotoRecord(alldat[k].rowid, customid, createdlistdata[i].layoutid, -1, -1, -1, Convert.ToString(alldat[k].values[e]), App.Current.activepoi_id, query, _uniqueid);
                                                }
                                                else
                                                {
                                                    if (alldat[k].values[e] != null)
                                                    {
                                                        locstrval1 = Convert.ToString(alldat[k].values[e]);
                                                    }
                                                }
                                                break;
                                            case "strval2":
                                                if (info.sourcetableandfilters[e] == "pht" || info.sourcetableandfilters[e] == "pchoose")
                                                {
                                                    PhotoControl.AddPhotoRecord(alldat[k].rowid, customid, createdlistdata[i].layoutid, -1, -1, -1, Convert.ToString(alldat[k].values[e]), App.Current.activepoi_id, query, _uniqueid);
                                                }
                                                else
                                                {
                                                    if (alldat[k].values[e] != null)
                                                    {
                                                        locstrval2 = Convert.ToString(alldat[k].values[e]);
                                                    }
                                                }
                                                break;
                                            case "strval3":
                                                if (info.sourcetableandfilters[e] == "pht" || info.sourcetableandfilters[e] == "pchoose")
                                                {
                                                    PhotoControl.AddPhotoRecord(alldat[k].rowid, customid, createdlistdata[i].layoutid, -1, -1, -1, Convert.ToString(alldat[k].values[e]), App.Current.activepoi_id, query, _uniqueid);
                                                }
                                                else
                                                {
                                                    if (alldat[k].values[e] != null)
                                                    {
                                                        locstrval3 = Convert.ToString(alldat[k].values[e]);
                                                    }
                                                }
                                                break;
                                            case "notval":
                                                if (alldat[k].values[e] != null)
                                                {
                                                    locnotval = Convert.ToString(alldat[k].values[e]);
                                                }
                                                break;
                                        }
                                    }

                                    // This insert names no columns, so its 30 values bind to
                                    // OutMobileData's columns in table order. The parameters
                                    // follow the same sequence as the column list written out in
                                    // the other inserts.
                                    query.Sp_Prepare("insert into OutMobileData values( ?,?,?,?,?,?,?,?,?,?, " +
                                                                                            " ?,?,?,?,?,?,?,?,?,?, " +
                                                                                            " ?,?,?,?,?,?,?,?,?, " +
                                                                                            " ?)");
                                    query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                                    query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                                    // keyid carries the grid row's rowid, which separates the rows
                                    // of one grid that share the same layoutid. The photo records
                                    // above receive the same rowid.
                                    query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, alldat[k].rowid);
                                    query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);
                                    query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);

                                    query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, locvalue1);
                                    query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, locvalue2);
                                    query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, locvalue3);
                                    query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, locvalue4);
                                    query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, locvalue5);
                                    query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, locdouble1);
                                    query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, locdouble2);
                                    query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, locdouble3);
                                    query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, locdouble4);
                                    query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, locdouble5);
                                    query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, locchkval1);
                                    query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, locchkval2);
                                    query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, locchkval3);
                                    query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, locstrval1);
                                    query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, locstrval2);
                                    query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, locstrval3);
                                    query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, locdtval1);
                                    query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, locdtval2);
                                    query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, locdtval3);
                                    query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, locnotval);
                                    query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                                    query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                                    query.Sp_Execute();
                                    query.Sp_ClearParameters();

                                    // Child data of a row, when present, is written by
                                    // SaveChildData after the parent row. It receives the child
                                    // values, the grid's layoutid, the row's rowid and the same
                                    // query.
                                    if (alldat[k].childvalues != null)
                                    {
                                        SaveChildData(alldat[k].childvalues, createdlistdata[i].layoutid, alldat[k].rowid, query);
                                    }
                                }
                            }
                            // The check runs only after all rows of the grid have been inserted,
                            // so a forced grid with no ticked checkbox in any changed row throws
                            // between those inserts and Commit.
                            if (createdlistdata[i].isforced && choosenum == 0)
                            {
                                throw (new Exception("Listeden seçim yapmalısınız!"));
                            }

                            // The progress bar returns to counting fields, with Progress at this
                            // field's position j and Max at the field count, so the outer loop
                            // continues from where it was.
                            pdialog.SetMessage("Alt Veri....");
                            pdialog.Progress = j;
                            pdialog.Max = createdlistdata.Count;
                        }
                        else if (fieldtype == 10)
                        {

                            // Split decimal fields (type 10) keep the whole part and the
                            // fractional part in two EditTexts. They are joined with the culture's
                            // currency decimal separator and parsed, so "12" and "50" with '.'
                            // become 12.5. If the joined text cannot be parsed, d is 0.
                            var control1 = (EditText)createdlistdata[i].dataobject;
                            var control2 = (EditText)createdlistdata[i].dataobject2;
                            double d = 0;
                            Double.TryParse(control1.Text + culture.NumberFormat.CurrencyDecimalSeparator + control2.Text, out d);

                            query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                            query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                            query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                            query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                            query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                            query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                            query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                            if (fieldname == ("intval1"))
                            {
                                // As for numeric fields, int columns receive d rounded by
                                // Convert.ToInt32, halves to even. String and note columns receive
                                // d formatted with the current culture.
                                query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, Convert.ToInt32(d));
                            }
                            else { query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval2"))
                            { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval3"))
                            { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval4"))
                            { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("intval5"))
                            { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, Convert.ToInt32(d)); }
                            else { query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1); }

                            if (fieldname == ("dblval1"))
                            { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1); }

                            if (fieldname == ("dblval2"))
                            { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval3"))
                            { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval4"))
                            { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1); }
                            if (fieldname == ("dblval5"))
                            { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, d); }
                            else { query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1); }

                            query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                            query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);

                            if (fieldname == ("strval1"))
                            {
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, "");
                            }

                            if (fieldname == ("strval2"))
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, "");
                            }

                            if (fieldname == ("strval3"))
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, "");
                            }

                            query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                            query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                            if (fieldname == ("notval"))
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, d.ToString());
                            }
                            else
                            {
                                query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, "");
                            }

                            query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                            query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                            query.Sp_Execute();
                            query.Sp_ClearParameters();
                        }
                        else if (fieldtype == 21)
                        {
                            // For signature fields (type 21), nothing is written when no stroke
                            // was drawn (AllPaths is empty). No validation pass checks this type,
                            // so an empty signature is neither stored nor reported.
                            var control = (SignatureCaptureView)createdlistdata[i].dataobject;

                            if (control.AllPaths.Count > 0)
                            {

                                // A new GUID-based name is made for every save, so repeated saves
                                // write separate image files in the app's Personal folder instead
                                // of overwriting one file.
                                var filename = $"ph{Guid.NewGuid()}.jpg";
                                // SaveToPicturesFolder gets the activity, the signature view, the
                                // Personal folder path and the file name. Its bool result decides
                                // between recording the file and showing an alert.
                                if (SignatureCaptureUtils.SaveToPicturesFolder(activity, control, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename))
                                {
                                    // The image is registered through PhotoControl.AddPhotoRecord
                                    // with the field's layoutid before the field's own row is
                                    // inserted. That row then stores the file name in the string
                                    // or note column named by fieldnm.
                                    PhotoControl.AddPhotoRecord(-1, customid, createdlistdata[i].layoutid, -15, -1, -1, filename, App.Current.activepoi_id, query, _uniqueid);
                                    query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                    " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                            " ?,?,?,?,?,?,?,?,?,?, " +
                                                            " ?,?,?,?,?,?,?,?,?, " +
                                                            " ?)");
                                    query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                                    query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                                    query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                                    query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, createdlistdata[i].layoutid);
                                    query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1);
                                    query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1);
                                    query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1);
                                    query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1);
                                    query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1);
                                    query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1);
                                    query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                                    query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                                    query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);
                                    if (fieldname == ("strval1"))
                                    {
                                        query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, filename.ToString());
                                    }
                                    else
                                    {
                                        query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, "");
                                    }

                                    if (fieldname == ("strval2"))
                                    {
                                        query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, filename.ToString());
                                    }
                                    else
                                    {
                                        query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, "");
                                    }

                                    if (fieldname == ("strval3"))
                                    {
                                        query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, filename.ToString());
                                    }
                                    else
                                    {
                                        query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, "");
                                    }

                                    query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                                    query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                                    query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                                    if (fieldname == ("notval"))
                                    {
                                        query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, filename.ToString());
                                    }
                                    else
                                    {
                                        query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, "");
                                    }

                                    query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                                    query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                                    query.Sp_Execute();
                                    query.Sp_ClearParameters();
                                }
                                else
                                {
                                    // When the image cannot be saved, the alert is posted with
                                    // RunOnUiThread so it is built on the UI thread. No row is
                                    // written for this signature, but the loop goes on, and later
                                    // fields and the final row are still committed.
                                    activity.RunOnUiThread(() =>
                                    {
                                        AlertDialog.Builder alert = new AlertDialog.Builder(activity);

                                        alert.SetMessage("Saving signature went wrong");
                                        alert.SetTitle("Unable to save signature");
                                        alert.Show();

                                    });
                                }
                            }
                        }
                    }


                    // After all fields, one more row is written under the fixed layoutid 8898. It
                    // is added on every save, even when no field produced a row of its own.
                    query.Sp_Prepare("insert into OutMobileData(uniqueid, poiid, keyid, formid, " +
                                                                                            " layoutid, masterlayoutid, masterkeyid, masterformid, " +
                                                                                            " intval1, intval2, intval3, intval4, intval5, " +
                                                                                            " dblval1, dblval2, dblval3, dblval4, dblval5, " +
                                                                                            " chkval1, chkval2, chkval3, " +
                                                                                            " strval1, strval2, strval3, " +
                                                                                            " dtval1, dtval2, dtval3, " +
                                                                                            " notval, rtyp, issend)" +
                                                " values( ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?,?, " +
                                                        " ?,?,?,?,?,?,?,?,?, " +
                                                        " ?)");
                    query.Sp_AddParameter("@uniqueid", System.Data.DbType.String, 50, _uniqueid);
                    query.Sp_AddParameter("@poiid", System.Data.DbType.Int32, App.Current.activepoi_id);
                    query.Sp_AddParameter("@keyid", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@formid", System.Data.DbType.Int32, customid);

                    query.Sp_AddParameter("@layoutid", System.Data.DbType.Int32, 8898);
                    query.Sp_AddParameter("@masterlayoutid", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@masterkeyid", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@masterformid", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@intval1", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@intval2", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@intval3", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@intval4", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@intval5", System.Data.DbType.Int32, -1);
                    query.Sp_AddParameter("@dblval1", System.Data.DbType.Double, -1);
                    query.Sp_AddParameter("@dblval2", System.Data.DbType.Double, -1);
                    query.Sp_AddParameter("@dblval3", System.Data.DbType.Double, -1);
                    query.Sp_AddParameter("@dblval4", System.Data.DbType.Double, -1);
                    query.Sp_AddParameter("@dblval5", System.Data.DbType.Double, -1);
                    query.Sp_AddParameter("@chkval1", System.Data.DbType.Boolean, false);
                    query.Sp_AddParameter("@chkval2", System.Data.DbType.Boolean, false);
                    query.Sp_AddParameter("@chkval3", System.Data.DbType.Boolean, false);
                    query.Sp_AddParameter("@strval1", System.Data.DbType.String, 50, "");
                    query.Sp_AddParameter("@strval2", System.Data.DbType.String, 50, "");
                    query.Sp_AddParameter("@strval3", System.Data.DbType.String, 50, "");
                    // dtval1 of this row is DateTime.Now, the device's local time when the rows
                    // finished writing. Every other column holds the top-level defaults.
                    query.Sp_AddParameter("@dtval1", System.Data.DbType.DateTime, DateTime.Now);
                    query.Sp_AddParameter("@dtval2", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                    query.Sp_AddParameter("@dtval3", System.Data.DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                    query.Sp_AddParameter("@notval", System.Data.DbType.String, 100, "");
                    query.Sp_AddParameter("@rtyp", System.Data.DbType.Int32, rtyp);
                    query.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);

                    query.Sp_Execute();
                    query.Sp_ClearParameters();

                    // Commit runs once, after the final row. An exception anywhere above leaves
                    // the using block without reaching this call.
                    transaction.Commit();
                    }
                }
            }

            return st;

        }
    }
}
