/*
 * Writes one parent row's child-form values from a list of field containers into the OutMobileData
 * table, through a shared TQuery handle. SaveChildData walks the containers and chooses a branch
 * by the numeric field type. Each branch first calls DeleteSavedChildValue to remove rows already
 * stored for that child layout under the same parent, then inserts fresh rows. Every inserted row
 * carries the instance's _uniqueid, the active POI id from App.Current, customid as the master
 * form and rtyp, and has issend set to false. The value lands only in the column whose name the
 * container holds; every other column gets a fixed filler value.
 */
using SolriRel.Adapters.Custom;
using SolriRel.Tools.DataControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
namespace SolriRel.Forms.Visit {
public partial class customForm : IDisposable{
		/// <summary>
		/// Removes every OutMobileData row that matches all seven keys: the instance's _uniqueid,
		/// the active POI, the child form id, the child layout, the parent layout, the parent row
		/// key and customid as the master form. Each branch of SaveChildData calls it before
		/// inserting, so saving the same child layout again replaces its rows instead of adding
		/// duplicates. The caller passes its own TQuery, and this method leaves it with an empty
		/// parameter list.
		/// </summary>
		private void DeleteSavedChildValue(TQuery q,int formid,int childlayoutid,int layoutid,int rowid) {
			q.Sp_Prepare(
				"delete from OutMobileData "
				+" where uniqueid = ? "
				+"   and poiid = ? "
				+"   and formid = ? "
				+"   and layoutid = ? "
				+"   and masterlayoutid = ? "
				+"   and masterkeyid = ? "
				+"   and masterformid = ? "
				);
			// Parameters are added in the same order as the seven ? placeholders in the where
			// clause, so reordering either side changes which key is compared with which value.
			q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
			// The POI comes from the application's current state rather than from an argument, so
			// rows saved under a different active POI are not touched.
			q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);
			q.Sp_AddParameter("@formid",DbType.Int32,formid);
			q.Sp_AddParameter("@layoutid",DbType.Int32,childlayoutid);
			// The parent's layout id is stored as masterlayoutid and the child's own layout id as
			// layoutid; the caller passes them in that order.
			q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
			q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
			// customid is the instance's form id and is used as the master form for every row in
			// this file.
			q.Sp_AddParameter("@masterformid",DbType.Int32,customid);
			q.Sp_Execute();
			// Clearing the parameters after execution lets the next Sp_Prepare on the same TQuery
			// start from an empty list, which positional binding depends on.
			q.Sp_ClearParameters();
		}

		/// <summary>
		/// Saves each field container in listdata as child data of the parent row identified by
		/// layoutid and rowid, using the caller's TQuery for every statement. For each container,
		/// fieldnm names the target column (for example "intval3" or "strval1") and fieldtype picks
		/// how the value is converted. Single-value types write exactly one row with keyid -1. A
		/// list type writes one row per list entry, keyed by that entry's rowid. An empty listdata
		/// writes nothing and deletes nothing.
		/// </summary>
		private void SaveChildData(List<ListContainer> listdata,int layoutid,int rowid,TQuery q) {
			CultureInfo provider=System.Globalization.CultureInfo.CurrentCulture;
			
			for(int i=0;i<listdata.Count;i++) {
				// ftype holds a column name such as "dblval2", not a type; it is compared with
				// each column name to decide which parameter receives the value.
				string ftype=listdata[i].fieldnm;
				int ftyp=listdata[i].fieldtype;

				// Type codes other than 1 to 7 and 10 reach the default branch, which neither
				// deletes nor inserts, so rows saved earlier for such fields stay unchanged.
				switch(ftyp) {
					case 1: //int
						// The delete runs before the value is converted, so if the conversion
						// below throws, the old row is already gone and no new row replaces it.
						DeleteSavedChildValue(q,listdata[i].formid,listdata[i].layoutid,layoutid,rowid);

						// A null dataobject is saved as 0 in the target column.
						int tmpvalue=0;
						if(listdata[i].dataobject!=null) {
							// Convert.ToInt32 parses strings and rounds floating values to the
							// nearest even integer, so a double 3.5 becomes 4 and 2.5 becomes 2;
							// text that is not an integer throws a FormatException.
							tmpvalue=Convert.ToInt32(listdata[i].dataobject);
						}
						// The column list names 30 columns and the values clause holds 30
						// placeholders (10 + 10 + 9 + 1); the parameters below must be added in
						// exactly this column order.
						q.Sp_Prepare(
								"insert into OutMobileData("
								+"uniqueid, poiid, keyid, formid, layoutid, "
								+"masterlayoutid, masterkeyid, masterformid, "
								+"intval1, intval2, intval3, intval4, intval5, "
								+"dblval1, dblval2, dblval3, dblval4, dblval5, "
								+"chkval1, chkval2, chkval3, "
								+"strval1, strval2, strval3, "
								+"dtval1, dtval2, dtval3, "
								+"notval, rtyp, issend"
								+") "
								+"values( "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?, "
								+"?"
								+")"
								);
						// The first eight parameters (identity, POI, key and the master links) are
						// the same in every single-value branch; only the value columns differ.
						q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
						q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);
						// keyid -1 marks a single-value row; only the list branch stores a real
						// row key here.
						q.Sp_AddParameter("@keyid",DbType.Int32,(-1));
						q.Sp_AddParameter("@formid",DbType.Int32,listdata[i].formid);
						q.Sp_AddParameter("@layoutid",DbType.Int32,listdata[i].layoutid);
						q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
						q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
						q.Sp_AddParameter("@masterformid",DbType.Int32,customid);

						// Exactly one of the following comparisons can match ftype, so at most one
						// column receives tmpvalue; every int and dbl column that does not match
						// gets -1.
						if(ftype=="intval1") {
							q.Sp_AddParameter("@intval1",DbType.Int32,tmpvalue);
						} else {
							q.Sp_AddParameter("@intval1",DbType.Int32,(-1));
						}

						if(ftype=="intval2") {
							q.Sp_AddParameter("@intval2",DbType.Int32,tmpvalue);
						} else {
							q.Sp_AddParameter("@intval2",DbType.Int32,(-1));
						}
						if(ftype=="intval3") {
							q.Sp_AddParameter("@intval3",DbType.Int32,tmpvalue);
						} else {
							q.Sp_AddParameter("@intval3",DbType.Int32,(-1));
						}
						if(ftype=="intval4") {
							q.Sp_AddParameter("@intval4",DbType.Int32,tmpvalue);
						} else {
							q.Sp_AddParameter("@intval4",DbType.Int32,(-1));
						}
						if(ftype=="intval5") {
							q.Sp_AddParameter("@intval5",DbType.Int32,tmpvalue);
						} else {
							q.Sp_AddParameter("@intval5",DbType.Int32,(-1));
						}

						// An int field mapped to a dbl column is stored as the same whole number
						// typed as Double.
						if(ftype=="dblval1") {
							q.Sp_AddParameter("@dblval1",DbType.Double,tmpvalue);
						} else {
							q.Sp_AddParameter("@dblval1",DbType.Double,(-1));
						}
						if(ftype=="dblval2") {
							q.Sp_AddParameter("@dblval2",DbType.Double,tmpvalue);
						} else {
							q.Sp_AddParameter("@dblval2",DbType.Double,(-1));
						}
						if(ftype=="dblval3") {
							q.Sp_AddParameter("@dblval3",DbType.Double,tmpvalue);
						} else {
							q.Sp_AddParameter("@dblval3",DbType.Double,(-1));
						}
						if(ftype=="dblval4") {
							q.Sp_AddParameter("@dblval4",DbType.Double,tmpvalue);
						} else {
							q.Sp_AddParameter("@dblval4",DbType.Double,(-1));
						}
						if(ftype=="dblval5") {
							q.Sp_AddParameter("@dblval5",DbType.Double,tmpvalue);
						} else {
							q.Sp_AddParameter("@dblval5",DbType.Double,(-1));
						}

                        // An int field never fills a chk column; all three stay false.
                        q.Sp_AddParameter("@chkval1", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval2", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval3", DbType.Boolean, false);

						// In a string column the integer is saved as its decimal text, for example
						// 42 becomes "42", within the 50-character parameter size.
						if(ftype=="strval1") {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,tmpvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,"");
						}
						if(ftype=="strval2") {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,tmpvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,"");
						}
						if(ftype=="strval3") {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,tmpvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,"");
						}

						// Unused date columns get a fixed year-1900 midnight value instead of
						// null.
						q.Sp_AddParameter("@dtval1",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval2",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval3",DbType.DateTime,new DateTime(1900,1,1,0,0,0));

						// notval is the only string column sized at 100 characters; the other
						// string columns are sized at 50.
						if(ftype=="notval") {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,tmpvalue.ToString());
						} else {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,"");
						}
						// rtyp is instance state from the rest of the class and is copied onto
						// every row this method writes.
						q.Sp_AddParameter("@rtyp",DbType.Int32,rtyp);
						// Every row inserted in this method starts with issend false.
						q.Sp_AddParameter("@issend",DbType.Boolean,false);

                        q.Sp_Execute();
                        // The parameters are cleared after each insert so the next container's
                        // statement begins with an empty list.
                        q.Sp_ClearParameters();
                        break;
					// Codes 2 and 3 share one branch and save the value only as text.
					case 2: //decimal
					case 3: //double
						DeleteSavedChildValue(q,listdata[i].formid,listdata[i].layoutid,layoutid,rowid);

						// A null dataobject gives an empty string. Otherwise Convert.ToString
						// formats the value with the current culture, so 3.5 becomes "3,5" under a
						// culture that uses a comma as the decimal separator.
						string tmpdvalue="";
						if(listdata[i].dataobject!=null) {
							tmpdvalue=Convert.ToString(listdata[i].dataobject);
						}
						// Same 30-column insert as the int branch; only the values bound below
						// differ.
						q.Sp_Prepare(
								"insert into OutMobileData("
								+"uniqueid, poiid, keyid, formid, layoutid, "
								+"masterlayoutid, masterkeyid,masterformid, "
								+"intval1, intval2, intval3, intval4, intval5, "
								+"dblval1, dblval2, dblval3, dblval4, dblval5, "
								+"chkval1, chkval2, chkval3, "
								+"strval1, strval2, strval3, "
								+"dtval1, dtval2, dtval3, "
								+"notval, rtyp, issend"
								+")"
								+"values( "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?, "
								+"?"
								+")"
								);
						q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
						q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);
						q.Sp_AddParameter("@keyid",DbType.Int32,-1);
						q.Sp_AddParameter("@formid",DbType.Int32,listdata[i].formid);
						q.Sp_AddParameter("@layoutid",DbType.Int32,listdata[i].layoutid);
						q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
						q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
						q.Sp_AddParameter("@masterformid",DbType.Int32,customid);

						// In this branch every int column gets -1 whatever ftype names.
						q.Sp_AddParameter("@intval1",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval2",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval3",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval4",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval5",DbType.Int32,(-1));

                        // Every dbl column also gets -1 here, so a decimal or double field reaches
                        // the table only if ftype names strval1 to strval3 or notval.
                        q.Sp_AddParameter("@dblval1",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval2",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval3",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval4",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval5",DbType.Double,(-1));

                        // No bool column is ever filled by this branch.
                        q.Sp_AddParameter("@chkval1", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval2", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval3", DbType.Boolean, false);

						// The string made above is stored unchanged when ftype names this column.
						if(ftype=="strval1") {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,tmpdvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,"");
						}
						if(ftype=="strval2") {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,tmpdvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,"");
						}
						if(ftype=="strval3") {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,tmpdvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,"");
						}

						// Date columns keep the year-1900 filler in this branch.
						q.Sp_AddParameter("@dtval1",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval2",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval3",DbType.DateTime,new DateTime(1900,1,1,0,0,0));

						// notval receives the same culture-formatted text, with a size of 100
						// characters.
						if(ftype=="notval") {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,tmpdvalue.ToString());
						} else {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,"");
						}
						q.Sp_AddParameter("@rtyp",DbType.Int32,rtyp);
						q.Sp_AddParameter("@issend",DbType.Boolean,false);

                        // One row per container is written for codes 2 and 3.
                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        break;
					// A currency value is held as a double and can go to int, dbl, string or
					// notval columns.
					case 4: //currency
						DeleteSavedChildValue(q,listdata[i].formid,listdata[i].layoutid,layoutid,rowid);

						// A null dataobject is saved as 0.
						double tmpcvalue=0.00;
						if(listdata[i].dataobject!=null) {
							tmpcvalue=Convert.ToDouble(listdata[i].dataobject);
						}
						q.Sp_Prepare(
								"insert into OutMobileData("
								+"uniqueid, poiid, keyid, formid, layoutid, "
								+"masterlayoutid, masterkeyid, masterformid, "
								+"intval1, intval2, intval3, intval4, intval5, "
								+"dblval1, dblval2, dblval3, dblval4, dblval5, "
								+"chkval1, chkval2, chkval3, "
								+"strval1, strval2, strval3, "
								+"dtval1, dtval2, dtval3, "
								+"notval, rtyp, issend"
								+")"
								+"values( "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?, "
								+"?"
								+")"
								);
						q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
						q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);
						q.Sp_AddParameter("@keyid",DbType.Int32,(-1));
						q.Sp_AddParameter("@formid",DbType.Int32,listdata[i].formid);
						q.Sp_AddParameter("@layoutid",DbType.Int32,listdata[i].layoutid);
						q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
						q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
						q.Sp_AddParameter("@masterformid",DbType.Int32,customid);

						if(ftype=="intval1") {
							// Converting the double to an int rounds to the nearest even integer,
							// so 12.5 is stored as 12, 13.5 as 14 and 12.6 as 13; a value outside
							// the Int32 range throws an OverflowException.
							q.Sp_AddParameter("@intval1",DbType.Int32,Convert.ToInt32(tmpcvalue));
						} else {
							q.Sp_AddParameter("@intval1",DbType.Int32,(-1));
						}

						if(ftype=="intval2") {
							q.Sp_AddParameter("@intval2",DbType.Int32,Convert.ToInt32(tmpcvalue));
						} else {
							q.Sp_AddParameter("@intval2",DbType.Int32,(-1));
						}

						if(ftype=="intval3") {
							q.Sp_AddParameter("@intval3",DbType.Int32,Convert.ToInt32(tmpcvalue));
						} else {
							q.Sp_AddParameter("@intval3",DbType.Int32,(-1));
						}

						if(ftype=="intval4") {
							q.Sp_AddParameter("@intval4",DbType.Int32,Convert.ToInt32(tmpcvalue));
						} else {
							q.Sp_AddParameter("@intval4",DbType.Int32,(-1));
						}

						if(ftype=="intval5") {
							q.Sp_AddParameter("@intval5",DbType.Int32,Convert.ToInt32(tmpcvalue));
						} else {
							q.Sp_AddParameter("@intval5",DbType.Int32,(-1));
						}

						// A dbl column receives the double unchanged, with no rounding.
						if(ftype=="dblval1") {
							q.Sp_AddParameter("@dblval1",DbType.Double,tmpcvalue);
						} else {
							q.Sp_AddParameter("@dblval1",DbType.Double,(-1));
						}
						if(ftype=="dblval2") {
							q.Sp_AddParameter("@dblval2",DbType.Double,tmpcvalue);
						} else {
							q.Sp_AddParameter("@dblval2",DbType.Double,(-1));
						}
						if(ftype=="dblval3") {
							q.Sp_AddParameter("@dblval3",DbType.Double,tmpcvalue);
						} else {
							q.Sp_AddParameter("@dblval3",DbType.Double,(-1));
						}
						if(ftype=="dblval4") {
							q.Sp_AddParameter("@dblval4",DbType.Double,tmpcvalue);
						} else {
							q.Sp_AddParameter("@dblval4",DbType.Double,(-1));
						}
						if(ftype=="dblval5") {
							q.Sp_AddParameter("@dblval5",DbType.Double,tmpcvalue);
						} else {
							q.Sp_AddParameter("@dblval5",DbType.Double,(-1));
						}

                        // Currency fields never set a bool column.
                        q.Sp_AddParameter("@chkval1", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval2", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval3", DbType.Boolean, false);

						if(ftype=="strval1") {
							// double.ToString uses the current culture and the shortest round-trip
							// form, so 12.5 may be saved as "12,5" or "12.5" depending on that
							// culture.
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,tmpcvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,"");
						}
						if(ftype=="strval2") {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,tmpcvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,"");
						}
						if(ftype=="strval3") {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,tmpcvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,"");
						}

						// Currency rows keep the year-1900 filler in every date column.
						q.Sp_AddParameter("@dtval1",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval2",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval3",DbType.DateTime,new DateTime(1900,1,1,0,0,0));

						if(ftype=="notval") {
							// notval gets the same culture-formatted text as the string columns.
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,tmpcvalue.ToString());
						} else {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,"");
						}
						q.Sp_AddParameter("@rtyp",DbType.Int32,rtyp);
						q.Sp_AddParameter("@issend",DbType.Boolean,false);

                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        break;
					// A date field can be saved as text or as a DateTime in one of the three date
					// columns.
					case 5: //date
						DeleteSavedChildValue(q,listdata[i].formid,listdata[i].layoutid,layoutid,rowid);

						// A null dataobject is saved as the year-1900 midnight filler, the same
						// value unused date columns get.
						DateTime tmpdtvalue=new DateTime(1900,1,1,0,0,0);
						if(listdata[i].dataobject!=null) {
							// Convert.ToDateTime reads strings with the current culture; text it
							// cannot read throws a FormatException after the old row has already
							// been deleted.
							tmpdtvalue=Convert.ToDateTime(listdata[i].dataobject);
						}
						// The placeholders are grouped 11 + 10 + 9 here, which is still 30 and
						// matches the 30 columns listed.
						q.Sp_Prepare(
								"insert into OutMobileData("
								+"uniqueid, poiid, keyid, formid, layoutid, "
								+"masterlayoutid, masterkeyid, masterformid, "
								+"intval1, intval2, intval3, intval4, intval5, "
								+"dblval1, dblval2, dblval3, dblval4, dblval5, "
								+"chkval1, chkval2, chkval3, "
								+"strval1, strval2, strval3, "
								+"dtval1, dtval2, dtval3, "
								+"notval, rtyp, issend"
								+")"
								+"values("
								+"?, ?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?"
								+")"
								);
						q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
						q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);
						q.Sp_AddParameter("@keyid",DbType.Int32,(-1));
						q.Sp_AddParameter("@formid",DbType.Int32,listdata[i].formid);
						q.Sp_AddParameter("@layoutid",DbType.Int32,listdata[i].layoutid);
						q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
						q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
						q.Sp_AddParameter("@masterformid",DbType.Int32,customid);

						// Int columns always get -1 for a date field.
						q.Sp_AddParameter("@intval1",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval2",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval3",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval4",DbType.Int32,(-1));
						q.Sp_AddParameter("@intval5",DbType.Int32,(-1));

                        // Dbl columns always get -1 for a date field.
                        q.Sp_AddParameter("@dblval1",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval2",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval3",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval4",DbType.Double,(-1));
                        q.Sp_AddParameter("@dblval5",DbType.Double,(-1));

                        q.Sp_AddParameter("@chkval1", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval2", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval3", DbType.Boolean, false);

						if(ftype=="strval1") {
							// The custom format gives two-digit day, two-digit month and
							// four-digit year joined by literal dots, so a string column holds a
							// date without its time.
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,string.Format("{0:dd.MM.yyyy}",tmpdtvalue));
						} else {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,"");
						}
						if(ftype=="strval2") {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,string.Format("{0:dd.MM.yyyy}",tmpdtvalue));
						} else {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,"");
						}
						if(ftype=="strval3") {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,string.Format("{0:dd.MM.yyyy}",tmpdtvalue));
						} else {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,"");
						}

						// A date column receives the full DateTime including its time part, unlike
						// the string columns above.
						if(ftype=="dtval1") {
							q.Sp_AddParameter("@dtval1",DbType.DateTime,tmpdtvalue);
						} else {
							q.Sp_AddParameter("@dtval1",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						}
						if(ftype=="dtval2") {
							q.Sp_AddParameter("@dtval2",DbType.DateTime,tmpdtvalue);
						} else {
							q.Sp_AddParameter("@dtval2",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						}
						if(ftype=="dtval3") {
							q.Sp_AddParameter("@dtval3",DbType.DateTime,tmpdtvalue);
						} else {
							q.Sp_AddParameter("@dtval3",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						}

						// notval uses the same dot-separated day.month.year text.
						if(ftype=="notval") {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,string.Format("{0:dd.MM.yyyy}",tmpdtvalue));
						} else {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,"");
						}
						q.Sp_AddParameter("@rtyp",DbType.Int32,rtyp);
						q.Sp_AddParameter("@issend",DbType.Boolean,false);

                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        break;
					// A bool field can fill int, dbl, chk, string or notval columns, depending on
					// ftype.
					case 6: //bool
						DeleteSavedChildValue(q,listdata[i].formid,listdata[i].layoutid,layoutid,rowid);

						// A null dataobject is saved as false.
						bool tmpbvalue=false;
						if(listdata[i].dataobject!=null) {
							// Convert.ToBoolean accepts a bool, a number (nonzero is true) or the
							// text "true" or "false" in any letter case; any other string throws a
							// FormatException.
							tmpbvalue=Convert.ToBoolean(listdata[i].dataobject);
						}
						q.Sp_Prepare(
								"insert into OutMobileData("
								+"uniqueid, poiid, keyid, formid, layoutid, "
								+"masterlayoutid, masterkeyid,masterformid, "
								+"intval1, intval2, intval3, intval4, intval5, "
								+"dblval1, dblval2, dblval3, dblval4, dblval5, "
								+"chkval1, chkval2, chkval3, "
								+"strval1, strval2, strval3, "
								+"dtval1, dtval2, dtval3, "
								+"notval, rtyp, issend"
								+")"
								+"values( "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?,?, "
								+"?,?,?,?,?,?,?,?,?, "
								+"?"
								+")"
								);
						q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
						q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);
						q.Sp_AddParameter("@keyid",DbType.Int32,(-1));
						q.Sp_AddParameter("@formid",DbType.Int32,listdata[i].formid);
						q.Sp_AddParameter("@layoutid",DbType.Int32,listdata[i].layoutid);
						q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
						q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
						q.Sp_AddParameter("@masterformid",DbType.Int32,customid);

						if(ftype=="intval1") {
							// Convert.ToInt32 of a bool gives 1 for true and 0 for false.
							q.Sp_AddParameter("@intval1",DbType.Int32,Convert.ToInt32(tmpbvalue));
						} else {
							q.Sp_AddParameter("@intval1",DbType.Int32,(-1));
						}

						if(ftype=="intval2") {
							q.Sp_AddParameter("@intval2",DbType.Int32,Convert.ToInt32(tmpbvalue));
						} else {
							q.Sp_AddParameter("@intval2",DbType.Int32,(-1));
						}

						if(ftype=="intval3") {
							q.Sp_AddParameter("@intval3",DbType.Int32,Convert.ToInt32(tmpbvalue));
						} else {
							q.Sp_AddParameter("@intval3",DbType.Int32,(-1));
						}

						if(ftype=="intval4") {
							q.Sp_AddParameter("@intval4",DbType.Int32,Convert.ToInt32(tmpbvalue));
						} else {
							q.Sp_AddParameter("@intval4",DbType.Int32,(-1));
						}

						if(ftype=="intval5") {
							q.Sp_AddParameter("@intval5",DbType.Int32,Convert.ToInt32(tmpbvalue));
						} else {
							q.Sp_AddParameter("@intval5",DbType.Int32,(-1));
						}

						if(ftype=="dblval1") {
							q.Sp_AddParameter("@dblval1",DbType.Double,tmpbvalue);
						} else {
							q.Sp_AddParameter("@dblval1",DbType.Double,(-1));
						}
						if(ftype=="dblval2") {
							q.Sp_AddParameter("@dblval2",DbType.Double,tmpbvalue);
						} else {
							q.Sp_AddParameter("@dblval2",DbType.Double,(-1));
						}
						if(ftype=="dblval3") {
							q.Sp_AddParameter("@dblval3",DbType.Double,tmpbvalue);
						} else {
							q.Sp_AddParameter("@dblval3",DbType.Double,(-1));
						}
						if(ftype=="dblval4") {
							q.Sp_AddParameter("@dblval4",DbType.Double,tmpbvalue);
						} else {
							q.Sp_AddParameter("@dblval4",DbType.Double,(-1));
						}
						if(ftype=="dblval5") {
							q.Sp_AddParameter("@dblval5",DbType.Double,tmpbvalue);
						} else {
							q.Sp_AddParameter("@dblval5",DbType.Double,(-1));
						}

						// This is the only single-value branch that can set a chk column.
						if(ftype=="chkval1") {
							q.Sp_AddParameter("@chkval1",DbType.Boolean,tmpbvalue);
						} else {
							q.Sp_AddParameter("@chkval1",DbType.Boolean,false);
						}
						if(ftype=="chkval2") {
							q.Sp_AddParameter("@chkval2",DbType.Boolean,tmpbvalue);
						} else {
							q.Sp_AddParameter("@chkval2",DbType.Boolean,false);
						}
						if(ftype=="chkval3") {
							q.Sp_AddParameter("@chkval3",DbType.Boolean,tmpbvalue);
						} else {
							q.Sp_AddParameter("@chkval3",DbType.Boolean,false);
						}

						if(ftype=="strval1") {
							// bool.ToString gives "True" or "False" with a capital first letter.
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,tmpbvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,"");
						}
						if(ftype=="strval2") {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,tmpbvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,"");
						}
						if(ftype=="strval3") {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,tmpbvalue.ToString());
						} else {
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,"");
						}

						// Bool rows keep the year-1900 filler in every date column.
						q.Sp_AddParameter("@dtval1",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval2",DbType.DateTime,new DateTime(1900,1,1,0,0,0));
						q.Sp_AddParameter("@dtval3",DbType.DateTime,new DateTime(1900,1,1,0,0,0));

						if(ftype=="notval") {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,tmpbvalue.ToString());
						} else {
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,"");
						}
						// rtyp and issend are bound last, matching the final two columns of the
						// list.
						q.Sp_AddParameter("@rtyp",DbType.Int32,rtyp);
						q.Sp_AddParameter("@issend",DbType.Boolean,false);

                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        break;
					// A list field holds many rows. Each row's values line up by index k with
					// listinfo.fieldnms, listinfo.fieldtypes and listinfo.sourcetableandfilters.
					case 7: //list
						List<CustomListData> listvalues=listdata[i].data;
						CustomListInfo listinfo=listdata[i].infolist;

						// The delete runs once before the loop, so every row saved earlier for
						// this child layout under this parent is removed, and only the rows
						// currently in listvalues are written back. An empty list therefore clears
						// the layout.
						DeleteSavedChildValue(q,listdata[i].formid,listdata[i].layoutid,layoutid,rowid);

						// Each entry in listvalues becomes one inserted row.
						for(int j=0;j<listvalues.Count;j++) {
							// List rows start from 0, 0.00, false, the year-1900 date and empty
							// strings, not the -1 filler the single-value branches use. A column
							// with no mapping or a null value is saved with these defaults.
							int intval1=0;
							int intval2=0;
							int intval3=0;
							int intval4=0;
							int intval5=0;
							double dblval1=0.00;
							double dblval2=0.00;
							double dblval3=0.00;
							double dblval4=0.00;
							double dblval5=0.00;
							bool chkval1=false;
							bool chkval2=false;
							bool chkval3=false;
							DateTime dtval1=new DateTime(1900,1,1,0,0,0);
							DateTime dtval2=new DateTime(1900,1,1,0,0,0);
							DateTime dtval3=new DateTime(1900,1,1,0,0,0);
							string strval1="";
							string strval2="";
							string strval3="";
							string notval="";

							// Each list column is routed by its column name; values[k] must exist
							// for every index of fieldnms, or the indexer throws.
							for(int k=0;k<listinfo.fieldnms.Count;k++) {
								switch(listinfo.fieldnms[k]) {
									
									
									case "intval1":
										// A null value leaves the default in place; the break
										// exits only the inner switch, and the loop goes on to the
										// next column.
										if(listvalues[j].values[k]==null) break;
										// Int columns are assigned, so if two list columns name
										// the same target, the later one wins.
										intval1=Convert.ToInt32(listvalues[j].values[k]);

										break;
									case "intval2":
										if(listvalues[j].values[k]==null) break;
										intval2=Convert.ToInt32(listvalues[j].values[k]);

										break;
									case "intval3":
										if(listvalues[j].values[k]==null) break;
										intval3=Convert.ToInt32(listvalues[j].values[k]);

										break;

									case "intval4":
										if(listvalues[j].values[k]==null) break;
										intval4=Convert.ToInt32(listvalues[j].values[k]);

										break;

									case "intval5":
										if(listvalues[j].values[k]==null) break;
										intval5=Convert.ToInt32(listvalues[j].values[k]);

										break;

									case "dblval1":
										if(listvalues[j].values[k]==null) break;

										// Dbl columns add to their total with +=, so list columns
										// that share a target are summed. Type 11 values of 1 or
										// more are treated as digits after the decimal point.
										if(listinfo.fieldtypes[k]==11) {
											if(Convert.ToDouble(listvalues[j].values[k])>=1) {
												dblval1+=Convert.ToDouble("0"+provider.NumberFormat.CurrencyDecimalSeparator+
													listvalues[j].values[k].ToString());
											} else {
												// A type 11 value below 1, including zero or a
												// negative value, is added as it is.
												dblval1+=Convert.ToDouble(listvalues[j].values[k]);
											}
										} else {
											// Any other field type is converted with the current
											// culture and added.
											dblval1+=Convert.ToDouble(listvalues[j].values[k]);
										}



										break;
									case "dblval2":
										if(listvalues[j].values[k]==null) break;

										if(listinfo.fieldtypes[k]==11) {
											if(Convert.ToDouble(listvalues[j].values[k])>=1) {
												dblval2+=Convert.ToDouble("0"+provider.NumberFormat.CurrencyDecimalSeparator+
													listvalues[j].values[k].ToString());
											} else {
												dblval2+=Convert.ToDouble(listvalues[j].values[k]);
											}
										} else {
											dblval2+=Convert.ToDouble(listvalues[j].values[k]);
										}



										break;
									case "dblval3":
										if(listvalues[j].values[k]==null) break;

										if(listinfo.fieldtypes[k]==11) {
											if(Convert.ToDouble(listvalues[j].values[k])>=1) {
												dblval3+=Convert.ToDouble("0"+provider.NumberFormat.CurrencyDecimalSeparator+
													listvalues[j].values[k].ToString());
											} else {
												dblval3+=Convert.ToDouble(listvalues[j].values[k]);
											}
										} else {
											dblval3+=Convert.ToDouble(listvalues[j].values[k]);
										}



										break;
									case "dblval4":
										if(listvalues[j].values[k]==null) break;

										if(listinfo.fieldtypes[k]==11) {
											if(Convert.ToDouble(listvalues[j].values[k])>=1) {
												dblval4+=Convert.ToDouble("0"+provider.NumberFormat.CurrencyDecimalSeparator+
													listvalues[j].values[k].ToString());
											} else {
												dblval4+=Convert.ToDouble(listvalues[j].values[k]);
											}
										} else {
											dblval4+=Convert.ToDouble(listvalues[j].values[k]);
										}



										break;
									case "dblval5":
										if(listvalues[j].values[k]==null) break;

										if(listinfo.fieldtypes[k]==11) {
											if(Convert.ToDouble(listvalues[j].values[k])>=1) {
												dblval5+=Convert.ToDouble("0"+provider.NumberFormat.CurrencyDecimalSeparator+
													listvalues[j].values[k].ToString());
											} else {
												dblval5+=Convert.ToDouble(listvalues[j].values[k]);
											}
										} else {
											dblval5+=Convert.ToDouble(listvalues[j].values[k]);
										}


										break;

									// Bool columns are assigned, so the last non-null mapping
									// wins.
									case "chkval1":
										if(listvalues[j].values[k]==null) break;
										// The same Convert.ToBoolean rules apply here: a bool, a
										// number or "true"/"false" text.
										chkval1=Convert.ToBoolean(listvalues[j].values[k]);

										break;
									case "chkval2":
										if(listvalues[j].values[k]==null) break;
										chkval2=Convert.ToBoolean(listvalues[j].values[k]);

										break;
									case "chkval3":
										if(listvalues[j].values[k]==null) break;
										chkval3=Convert.ToBoolean(listvalues[j].values[k]);

										break;

									// Date columns are assigned directly; a null value keeps the
									// year-1900 default.
									case "dtval1":
										if(listvalues[j].values[k]==null) break;
										dtval1=Convert.ToDateTime(listvalues[j].values[k]);

										break;
									case "dtval2":
										if(listvalues[j].values[k]==null) break;
										dtval2=Convert.ToDateTime(listvalues[j].values[k]);

										break;
									case "dtval3":
										if(listvalues[j].values[k]==null) break;
										dtval3=Convert.ToDateTime(listvalues[j].values[k]);

										break;
                                    case "strval1":
                                        // For the markers "pht" or "pchoose", the value goes to
                                        // PhotoControl.AddPhotoRecord instead of this column, and
                                        // the column stays empty in the row inserted below. The
                                        // photo call is made even when the value is null, because
                                        // the null check sits only in the else branch.
                                        if (listinfo.sourcetableandfilters[k] == "pht" || listinfo.sourcetableandfilters[k] == "pchoose")
                                        {
                                            // The photo record gets the list row's own rowid, the
                                            // child form and layout, the parent layout and row,
                                            // customid, the value as a string, the active POI, the
                                            // same TQuery and _uniqueid. It runs before this row's
                                            // insert is prepared, so that insert's parameters are
                                            // added only after it returns.
                                            PhotoControl.AddPhotoRecord(listvalues[j].rowid, listdata[i].formid,
                                                listdata[i].layoutid, layoutid, rowid, customid, Convert.ToString(listvalues[j].values[k]), App.Current.activepoi_id, q, _uniqueid);
                                        }
                                        else
                                        {
                                            // Outside the photo case, a null value leaves strval1
                                            // empty.
                                            if (listvalues[j].values[k] == null) break;
                                            // The text is bound below with a 50-character size.
                                            strval1 = Convert.ToString(listvalues[j].values[k]);
                                        }
                                        break;
									case "strval2":
                                        // Same photo routing as strval1, applied to the second
                                        // string column.
                                        if (listinfo.sourcetableandfilters[k] == "pht" || listinfo.sourcetableandfilters[k] == "pchoose")
                                        {
                                            PhotoControl.AddPhotoRecord(listvalues[j].rowid, listdata[i].formid,
                                                listdata[i].layoutid, layoutid, rowid, customid, Convert.ToString(listvalues[j].values[k]), App.Current.activepoi_id, q, _uniqueid);
                                        }
                                        else
                                        {
                                            if (listvalues[j].values[k] == null) break;
                                            strval2 = Convert.ToString(listvalues[j].values[k]);
                                        }
                                        break;
									case "strval3":
                                        // Same photo routing as strval1, applied to the third
                                        // string column.
                                        if (listinfo.sourcetableandfilters[k] == "pht" || listinfo.sourcetableandfilters[k] == "pchoose")
                                        {
                                            PhotoControl.AddPhotoRecord(listvalues[j].rowid, listdata[i].formid,
                                                listdata[i].layoutid, layoutid, rowid, customid, Convert.ToString(listvalues[j].values[k]), App.Current.activepoi_id, q, _uniqueid);
                                        }
                                        else
                                        {
                                            if (listvalues[j].values[k] == null) break;
                                            strval3 = Convert.ToString(listvalues[j].values[k]);
                                        }
                                        break;
									// notval never goes through the photo path; it is bound with a
									// 100-character size.
									case "notval":
										if(listvalues[j].values[k]==null) break;
										notval=Convert.ToString(listvalues[j].values[k]);

										break;
									// Column names not listed above are ignored, so their values
									// are not saved in the row.
									default:
										break;
								}

							}

							// This insert names no columns, so the 30 parameters bind to the
							// table's columns in their defined order; the order added below must
							// match that column order.
							q.Sp_Prepare(
									"insert into OutMobileData values( "
									+"?,?,?,?,?,?,?,?,?,?, "
									+"?,?,?,?,?,?,?,?,?,?, "
									+"?,?,?,?,?,?,?,?,?, "
									+"?"
									+")"
									);
							q.Sp_AddParameter("@uniqueid",DbType.AnsiString,50,_uniqueid);
							q.Sp_AddParameter("@poiid",DbType.Int32,App.Current.activepoi_id);

							// Unlike the single-value branches, keyid holds the list row's own
							// rowid, which tells the rows of one list apart.
							q.Sp_AddParameter("@keyid",DbType.Int32,listvalues[j].rowid);
							q.Sp_AddParameter("@formid",DbType.Int32,listdata[i].formid);
							q.Sp_AddParameter("@layoutid",DbType.Int32,listdata[i].layoutid);
							q.Sp_AddParameter("@masterlayoutid",DbType.Int32,layoutid);
							q.Sp_AddParameter("@masterkeyid",DbType.Int32,rowid);
							q.Sp_AddParameter("@masterformid",DbType.Int32,customid);

							// The collected values are bound in the same sequence as the explicit
							// column list used in the other branches.
							q.Sp_AddParameter("@intval1",DbType.Int32,intval1);
							q.Sp_AddParameter("@intval2",DbType.Int32,intval2);
							q.Sp_AddParameter("@intval3",DbType.Int32,intval3);
							q.Sp_AddParameter("@intval4",DbType.Int32,intval4);
							q.Sp_AddParameter("@intval5",DbType.Int32,intval5);

							// Each dbl parameter is the sum built in the column loop, or 0.00 if
							// no mapping set it.
							q.Sp_AddParameter("@dblval1",DbType.Double,dblval1);
							q.Sp_AddParameter("@dblval2",DbType.Double,dblval2);
							q.Sp_AddParameter("@dblval3",DbType.Double,dblval3);
							q.Sp_AddParameter("@dblval4",DbType.Double,dblval4);
							q.Sp_AddParameter("@dblval5",DbType.Double,dblval5);

							q.Sp_AddParameter("@chkval1",DbType.Boolean,chkval1);
							q.Sp_AddParameter("@chkval2",DbType.Boolean,chkval2);
							q.Sp_AddParameter("@chkval3",DbType.Boolean,chkval3);

							// String values longer than the 50-character size are passed to TQuery
							// as they are; what the provider does with them depends on TQuery.
							q.Sp_AddParameter("@strval1",DbType.AnsiString,50,strval1);
							q.Sp_AddParameter("@strval2",DbType.AnsiString,50,strval2);
							q.Sp_AddParameter("@strval3",DbType.AnsiString,50,strval3);

							q.Sp_AddParameter("@dtval1",DbType.DateTime,dtval1);
							q.Sp_AddParameter("@dtval2",DbType.DateTime,dtval2);
							q.Sp_AddParameter("@dtval3",DbType.DateTime,dtval3);

							// notval is the only string sized at 100 characters.
							q.Sp_AddParameter("@notval",DbType.AnsiString,100,notval);
							q.Sp_AddParameter("@rtyp",DbType.Int32,rtyp);
							q.Sp_AddParameter("@issend",DbType.Boolean,false);

                            // Each list row is executed and cleared before the next row's
                            // statement is prepared.
                            q.Sp_Execute();
                            q.Sp_ClearParameters();
                        }
						break;


                    // Code 10 builds one number from two parts: dataobject before the decimal
                    // separator and dataobject2 after it.
                    case 10:
                          //delete all data
                        DeleteSavedChildValue(q, listdata[i].formid, listdata[i].layoutid, layoutid, rowid);

                        // tmpvalue1 starts at 0 and is set twice below; only the value from the
                        // TryParse call reaches the parameters.
                        double tmpvalue1 = 0;
                        if (listdata[i].dataobject != null)
                        {
                            tmpvalue1 = Convert.ToDouble(listdata[i].dataobject);
                        }
                        // With "," as the separator, dataobject 12 and dataobject2 50 give
                        // "12,50", which parses as 12.5. If the combined text does not parse,
                        // TryParse sets tmpvalue1 to 0, so 0 is saved.
                        Double.TryParse(Convert.ToString(listdata[i].dataobject) + provider.NumberFormat.CurrencyDecimalSeparator + 
                            Convert.ToString(listdata[i].dataobject2), out tmpvalue1);
                        // Same explicit 30-column insert as the other single-value branches.
                        q.Sp_Prepare(
                                "insert into OutMobileData("
                                + "uniqueid, poiid, keyid, formid, layoutid, "
                                + "masterlayoutid, masterkeyid, masterformid, "
                                + "intval1, intval2, intval3, intval4, intval5, "
                                + "dblval1, dblval2, dblval3, dblval4, dblval5, "
                                + "chkval1, chkval2, chkval3, "
                                + "strval1, strval2, strval3, "
                                + "dtval1, dtval2, dtval3, "
                                + "notval, rtyp, issend"
                                + ")"
                                + "values( "
                                + "?,?,?,?,?,?,?,?,?,?, "
                                + "?,?,?,?,?,?,?,?,?,?, "
                                + "?,?,?,?,?,?,?,?,?, "
                                + "?"
                                + ")"
                                );
                        q.Sp_AddParameter("@uniqueid", DbType.AnsiString, 50, _uniqueid);
                        q.Sp_AddParameter("@poiid", DbType.Int32, App.Current.activepoi_id);
                        // Code 10 rows are single-value rows with keyid -1.
                        q.Sp_AddParameter("@keyid", DbType.Int32, -1);
                        q.Sp_AddParameter("@formid", DbType.Int32, listdata[i].formid);
                        q.Sp_AddParameter("@layoutid", DbType.Int32, listdata[i].layoutid);
                        q.Sp_AddParameter("@masterlayoutid", DbType.Int32, layoutid);
                        q.Sp_AddParameter("@masterkeyid", DbType.Int32, rowid);
                        q.Sp_AddParameter("@masterformid", DbType.Int32, customid);

                        if (ftype == "intval1")
                        {
                            // Saved in an int column, the combined value is rounded to the nearest
                            // even integer, so 12.5 becomes 12 and 12.75 becomes 13.
                            q.Sp_AddParameter("@intval1", DbType.Int32, Convert.ToInt32(tmpvalue1));
                        }
                        else
                        {
                            q.Sp_AddParameter("@intval1", DbType.Int32, (-1));
                        }

                        if (ftype == "intval2")
                        {
                            q.Sp_AddParameter("@intval2", DbType.Int32, Convert.ToInt32(tmpvalue1));
                        }
                        else
                        {
                            q.Sp_AddParameter("@intval2", DbType.Int32, (-1));
                        }
                        if (ftype == "intval3")
                        {
                            q.Sp_AddParameter("@intval3", DbType.Int32, Convert.ToInt32(tmpvalue1));
                        }
                        else
                        {
                            q.Sp_AddParameter("@intval3", DbType.Int32, (-1));
                        }
                        if (ftype == "intval4")
                        {
                            q.Sp_AddParameter("@intval4", DbType.Int32, Convert.ToInt32(tmpvalue1));
                        }
                        else
                        {
                            q.Sp_AddParameter("@intval4", DbType.Int32, (-1));
                        }
                        if (ftype == "intval5")
                        {
                            q.Sp_AddParameter("@intval5", DbType.Int32, Convert.ToInt32(tmpvalue1));
                        }
                        else
                        {
                            q.Sp_AddParameter("@intval5", DbType.Int32, (-1));
                        }

                        if (ftype == "dblval1")
                        {
                            // A dbl column receives the combined value unchanged.
                            q.Sp_AddParameter("@dblval1", DbType.Double, tmpvalue1);
                        }
                        else
                        {
                            q.Sp_AddParameter("@dblval1", DbType.Double, (-1));
                        }
                        if (ftype == "dblval2")
                        {
                            q.Sp_AddParameter("@dblval2", DbType.Double, tmpvalue1);
                        }
                        else
                        {
                            q.Sp_AddParameter("@dblval2", DbType.Double, (-1));
                        }
                        if (ftype == "dblval3")
                        {
                            q.Sp_AddParameter("@dblval3", DbType.Double, tmpvalue1);
                        }
                        else
                        {
                            q.Sp_AddParameter("@dblval3", DbType.Double, (-1));
                        }
                        if (ftype == "dblval4")
                        {
                            q.Sp_AddParameter("@dblval4", DbType.Double, tmpvalue1);
                        }
                        else
                        {
                            q.Sp_AddParameter("@dblval4", DbType.Double, (-1));
                        }
                        if (ftype == "dblval5")
                        {
                            q.Sp_AddParameter("@dblval5", DbType.Double, tmpvalue1);
                        }
                        else
                        {
                            q.Sp_AddParameter("@dblval5", DbType.Double, (-1));
                        }

                        // Code 10 never sets a bool column.
                        q.Sp_AddParameter("@chkval1", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval2", DbType.Boolean, false);
                        q.Sp_AddParameter("@chkval3", DbType.Boolean, false);

                        if (ftype == "strval1")
                        {
                            // The string column receives the parsed number formatted with the
                            // current culture, not the original two parts, so "12,50" comes back
                            // as "12,5".
                            q.Sp_AddParameter("@strval1", DbType.AnsiString, 50, tmpvalue1.ToString());
                        }
                        else
                        {
                            q.Sp_AddParameter("@strval1", DbType.AnsiString, 50, "");
                        }
                        if (ftype == "strval2")
                        {
                            q.Sp_AddParameter("@strval2", DbType.AnsiString, 50, tmpvalue1.ToString());
                        }
                        else
                        {
                            q.Sp_AddParameter("@strval2", DbType.AnsiString, 50, "");
                        }
                        if (ftype == "strval3")
                        {
                            q.Sp_AddParameter("@strval3", DbType.AnsiString, 50, tmpvalue1.ToString());
                        }
                        else
                        {
                            q.Sp_AddParameter("@strval3", DbType.AnsiString, 50, "");
                        }

                        // Date columns keep the year-1900 filler for code 10.
                        q.Sp_AddParameter("@dtval1", DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                        q.Sp_AddParameter("@dtval2", DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));
                        q.Sp_AddParameter("@dtval3", DbType.DateTime, new DateTime(1900, 1, 1, 0, 0, 0));

                        if (ftype == "notval")
                        {
                            // notval gets the same culture-formatted number.
                            q.Sp_AddParameter("@notval", DbType.AnsiString, 100, tmpvalue1.ToString());
                        }
                        else
                        {
                            q.Sp_AddParameter("@notval", DbType.AnsiString, 100, "");
                        }
                        q.Sp_AddParameter("@rtyp", DbType.Int32, rtyp);
                        q.Sp_AddParameter("@issend", DbType.Boolean, false);

                        q.Sp_Execute();
                        q.Sp_ClearParameters();
						break;
					// Unrecognised type codes fall through here and leave the table untouched for
					// that field.
					default:
						
						break;
				}
			}
            // A generation-0 garbage collection is forced once, after all containers are
            // processed, including when listdata is empty.
            GC.Collect(0);
		}//Save child form data
}
}
