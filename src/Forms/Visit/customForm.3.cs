/*
 * Builds four kinds of form fields from layout rows: a lookup spinner, an autocomplete text box, a
 * tall text box and a numeric box that is filled through a keypad dialog. Each builder follows the
 * same steps. It makes a horizontal row with an optional caption label, adds the row to the tab
 * layout named by ptabname and registers the input in createdviews. It then fills the input from
 * the saved OutMobileData row, or from the active record in pois.xml or merch.xml, or from
 * mastercustomdata.childvalues when a dialog has them. Last, it appends a ListContainer to
 * createdlistdata, the shared list that the CHENB handler reads when a selection changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using System.Web;

using Android.App;
using Android.Content;

using Android.OS;
using Android.Widget;

using Android.Views;
using Android.Graphics;
using Android.Content.PM;
using System.Threading.Tasks;
using ZXing;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using SolriRel.Adapters.Custom;


namespace SolriRel.Forms.Visit
{
public partial class customForm : IDisposable
{
	/// <summary>
	/// Builds a Spinner over PopulateLookupData(dr), with Id-based preselection. If unboundscript
	/// contains CHENB, it also wires a handler that enables or disables other fields by layout id.
	/// </summary>
	void CreateSingleSelectLayout(DataRow dr, string ptabname)
	{
		using(LinearLayout streamlinear = new LinearLayout (activity))
		{
			streamlinear.LayoutParameters = new LinearLayout.LayoutParams(
				LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			streamlinear.Orientation = Android.Widget.Orientation.Horizontal;

			if(dr["caption"].ToString() != "")
			{
				using(TextView lbl = new TextView(activity))
				{
					lbl.SetWidth(70);
					// A parameter keyed FRMLBLW_<customid>_ overrides the 70-pixel label width.
					// Its value is split on '_' and the third piece, when present, is the width,
					// so a value with pieces X_Y_120 gives 120; fewer pieces keep 70.
					if(Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
					{
						string[] temp = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
						if(temp.Length > 2)
						{
							lbl.SetWidth(Convert.ToInt32(temp[2]));
						}
					}
					lbl.Text = dr["caption"].ToString();
					lbl.SetTextColor(Android.Graphics.Color.Black);
					streamlinear.AddView(lbl);
				}
			}
			Spinner _ed = new Spinner(activity);
			_ed.LayoutParameters = new LinearLayout.LayoutParams(
				LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			if(Convert.ToString(dr["unboundscript"]).IndexOf("CHENB") != -1)
			{
				String prm = Convert.ToString(dr["unboundscript"]);
				// The handler scans createdlistdata at the time of selection, not when the handler
				// is wired. So fields built after this spinner are also found, as long as they
				// were created before the user picks an item.
				_ed.ItemSelected += delegate(object s, AdapterView.ItemSelectedEventArgs e){
					
					var spinner = s as Spinner;
					int index = -1;
					if(((AdapterView)spinner).SelectedItemId != -1)
					{
						// SelectedItemId is used as a position into the adapter, which works
						// because ArrayAdapter reports each item's position as its id. The Id of
						// that LookupData is then compared with the CHENB list.
						index = ((ArrayAdapter<LookupData>)spinner.Adapter).GetItem((int)((AdapterView)spinner).SelectedItemId).Id;
					}
					// The selected Id is looked for as a whole comma-separated entry of the part
					// of unboundscript before the first '|', after "CHENB". With no selection it is
					// -1. For example, with "CHENB3,5|,12,14," choosing Id 5 disables layouts 12
					// and 14, and any other choice (1 too) enables them again.
					if(Array.IndexOf(prm.Split('|')[0].Replace("CHENB", "").Split(','), index.ToString()) != -1)
					{
						for (int rc=0;rc<createdlistdata.Count;rc++)
						{
							// The ",id," search runs over the whole unboundscript, including the
							// part before '|'. Only EditText and CheckBox inputs change state; an
							// AutoCompleteTextView counts as an EditText, while spinners are left
							// as they are.
							if(prm.IndexOf("," + createdlistdata[rc].layoutid.ToString() + ",") != -1)
							{
								if(createdlistdata[rc].dataobject is EditText)
								{
									(createdlistdata[rc].dataobject as EditText).Enabled = false;
								}else if(createdlistdata[rc].dataobject is CheckBox)
								{
									(createdlistdata[rc].dataobject as CheckBox).Enabled = false;
								}
							}
						}
					}else
					{
						for (int rc=0;rc<createdlistdata.Count;rc++)
						{
							if(prm.IndexOf("," + createdlistdata[rc].layoutid.ToString() + ",") != -1)
							{
								if(createdlistdata[rc].dataobject is EditText)
								{
									(createdlistdata[rc].dataobject as EditText).Enabled = true;
								}else if(createdlistdata[rc].dataobject is CheckBox)
								{
									(createdlistdata[rc].dataobject as CheckBox).Enabled = true;
								}
							}
						}
					}
				};
			}
			List<LookupData> ldata = PopulateLookupData(dr);
			var adapter = new ArrayAdapter<LookupData>(activity, Resource.Layout.listitem, ldata);
			_ed.Adapter = adapter;
			streamlinear.AddView(_ed);
			createdviews.Add(_ed);
			LinearLayout inlinear = GetTabLayout(ptabname);
			if(inlinear == null){throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");}
			inlinear.AddView(streamlinear);
			// In a dialog whose master already holds child values, the field is filled from those
			// in-memory values instead of the database.
			bool loaddata = true;
			if(dlg != null && mastercustomdata.childvalues != null)
			{
				loaddata = false;
			}
			if(loaddata)
			{
				using(TConnection cf = new TConnection())
				using (TQuery tf2 = new TQuery(cf))
				{
					string searchmasterkeyid = "";
					if(dlg != null)
					{
						// Inside a dialog, saved rows are kept apart per master record, so
						// masterkeyid narrows the lookup to the current one.
						searchmasterkeyid = " and masterkeyid = " + masterkeyid.ToString();
					}
					// Single quotes in _uniqueid are doubled so the value stays one SQL string
					// literal; a null id becomes an empty string.
					tf2.Open("select * from OutMobileData " +
				         " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
				         " and poiid = " + App.Current.activepoi_id.ToString() + " " +
				         " and formid = " + customid.ToString() + " " +
				         " and layoutid = " + dr["id"].ToString() + searchmasterkeyid);
					if(tf2.NextRecord())
					{
						// The saved column named by fieldnm holds the chosen lookup Id. The first
						// list entry with that Id is selected; if none matches, the spinner keeps
						// its first item.
						for(int f=0;f<ldata.Count;f++)
						{
							if(ldata[f].Id == Convert.ToInt32(tf2.GetValue(dr["fieldnm"].ToString()) ) )
							{
								_ed.SetSelection(f, true);
								break;
							}
						}
					}else
					{
						// With no saved row, the default comes from the active record. In customer
						// mode that is the pois.xml row whose id is activepoi_id, and it is
						// skipped when activepoi_id is -1.
						if(App.Current.iscustomerinfo)
						{
							if(App.Current.activepoi_id != -1)
							{
								using(DataSet ds1 = DataTools.ConvertToDataSet("pois.xml"))
								using(DataView dv1 = ds1.Tables[0].DefaultView)
								{
									dv1.RowFilter = " id = " + App.Current.activepoi_id.ToString();
									if(dv1.Count > 0)
									{
										// Only the text before the first '|' of targetfieldnm
										// names the source column. A missing column or a value
										// that does not convert is swallowed, which leaves the
										// default selection.
										string[] temp = dr["targetfieldnm"].ToString().Split('|');
										try
										{
											for(int f=0;f<ldata.Count;f++)
											{
												if(ldata[f].Id == Convert.ToInt32(dv1[0][temp[0]]))
												{
													_ed.SetSelection(f, true);
													break;
												}
											}
										}
										catch
										{
										}
									}
								}
							}
						}else if(App.Current.ismerchinfo)
						{
							// In merch mode, merch.xml is read without a filter, so its first row
							// supplies the value.
							using(DataSet ds1 = DataTools.ConvertToDataSet("merch.xml"))
							using(DataView dv1 = ds1.Tables[0].DefaultView)
							{
								if(dv1.Count > 0)
								{
									string[] temp = dr["targetfieldnm"].ToString().Split('|');
									try
									{
										for(int f=0;f<ldata.Count;f++)
										{
											if(ldata[f].Id == Convert.ToInt32(dv1[0][temp[0]]))
											{
												_ed.SetSelection(f, true);
												break;
											}
										}
									}
									catch
									{
									}
								}
							}
						}
					}
				}
			}else
			{
				// Only the first child value with this layout id is used. A null dataobject ends
				// the search and leaves the spinner on its first item.
				for(int f=0;f<mastercustomdata.childvalues.Count;f++)
				{
					if(mastercustomdata.childvalues[f].layoutid == Convert.ToInt32(dr["id"]))
					{
						if(mastercustomdata.childvalues[f].dataobject == null){break;}
						for(int st=0;st<ldata.Count;st++)
						{
							if(ldata[st].Id == Convert.ToInt32(mastercustomdata.childvalues[f].dataobject))
							{
								_ed.SetSelection(st, true);
								break;
							}
						}
						break;
					}
				}
			}
			ListContainer lc = new ListContainer ();
			lc.layoutid = Convert.ToInt32(dr["id"]);
			lc.dataobject = _ed;
			lc.fieldnm = dr["fieldnm"].ToString ();
			lc.fieldtype = Convert.ToInt32(dr["typ"]);
			// A non-boolean or DBNull isforced value throws inside the try, and the field then
			// stays optional.
			lc.isforced = Convert.ToString(dr["unboundscript"]) == "FORCED";
			try
			{
				if(!lc.isforced)
				{
					lc.isforced = Convert.ToBoolean(dr["isforced"]);
				}
			}
			catch
			{
			}
			lc.data = null;
			createdlistdata.Add(lc);
		}
	}
	/// <summary>
	/// Builds an AutoCompleteTextView whose suggestions are lookup descriptions. Unboundscript
	/// BSCAN or BSCANR turns a tap into a barcode scan, and CHECKSAME marks the field for
	/// comparison with another field.
	/// </summary>
	void CreateEditTextLayout(DataRow dr, string ptabname)
	{
		using(LinearLayout streamlinear = new LinearLayout (activity))
		{
			streamlinear.LayoutParameters = new LinearLayout.LayoutParams(
				LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			streamlinear.Orientation = Android.Widget.Orientation.Horizontal;

			if(dr["caption"].ToString() != "")
			{
				using(TextView lbl = new TextView(activity))
				{
					lbl.SetWidth(70);
					if(Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
					{
						string[] temp = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
						if(temp.Length > 2)
						{
							lbl.SetWidth(Convert.ToInt32(temp[2]));
						}
					}
					lbl.Text = dr["caption"].ToString();
					lbl.SetTextColor(Android.Graphics.Color.Black);
					streamlinear.AddView(lbl);
				}
			}
			AutoCompleteTextView _ed = new AutoCompleteTextView(activity);
			// The view Id is the layout row id, so the input can be found again by layout id.
			_ed.Id = Convert.ToInt32(dr["id"]);
			_ed.LayoutParameters = new LinearLayout.LayoutParams(
				LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			// Suggestions are offered only when sourcetable is set and the lookup returns rows;
			// otherwise no adapter is attached and the box is free text.
			if(dr["sourcetable"].ToString().Trim() != "")
			{
				List<LookupData> ldata = PopulateLookupData(dr);
				if(ldata.Count > 0)
				{
					string[] strarr = new string[ldata.Count];
					for (int ros=0;ros<ldata.Count;ros++)
					{
						strarr[ros] = ldata[ros].Description;
					}
					ArrayAdapter adapter = new ArrayAdapter(
						activity, Android.Resource.Layout.SimpleDropDownItem1Line, strarr);
					_ed.Adapter = adapter;
				}
			}
			// BSCANR removes focus so the box cannot be typed into; tapping it only starts the
			// scanner. BSCAN keeps typing and adds scanning.
			if(dr["unboundscript"].ToString() == "BSCANR")
			{
				_ed.Focusable = false;
			}
			try
			{
				// The default is applied first, so a non-empty saved value or a record value set
				// later replaces it. A record value replaces it even when that value is empty.
				if(dr["defval"].ToString().Trim() != "")
				{
					_ed.Text = dr["defval"].ToString().Trim();
				}
			}
			catch{}
			streamlinear.AddView(_ed);
			createdviews.Add(_ed);
			LinearLayout inlinear = GetTabLayout(ptabname);
			if(inlinear == null){throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");}
			inlinear.AddView(streamlinear);
			bool loaddata = true;
			if(dlg != null && mastercustomdata.childvalues != null)
			{
				loaddata = false;
			}
			if(loaddata)
			{
				using(TConnection cf = new TConnection())
				using (TQuery tf2 = new TQuery(cf))
				{
					string searchmasterkeyid = "";
					if(dlg != null)
					{
						searchmasterkeyid = " and masterkeyid = " + masterkeyid.ToString();
					}
					tf2.Open("select * from OutMobileData " +
					         " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
					         " and poiid = " + App.Current.activepoi_id.ToString() + " " +
					         " and formid = " + customid.ToString() + " " +
					         " and layoutid = " + dr["id"].ToString() + searchmasterkeyid);
					if(tf2.NextRecord())
					{
						// An empty saved value keeps whatever default text was set above.
						if(tf2.GetValue(dr["fieldnm"].ToString()).ToString() != "")
						{
							_ed.Text = tf2.GetValue(dr["fieldnm"].ToString()).ToString();
						}
					}else
					{
						if(App.Current.iscustomerinfo)
						{
							if(App.Current.activepoi_id != -1)
							{
								using(DataSet ds1 = DataTools.ConvertToDataSet("pois.xml"))
								using(DataView dv1 = ds1.Tables[0].DefaultView)
								{
									dv1.RowFilter = " id = " + App.Current.activepoi_id.ToString();
									if(dv1.Count > 0)
									{
										string[] temp = dr["targetfieldnm"].ToString().Split('|');
										try
										{
											_ed.Text = dv1[0][temp[0]].ToString();
										}catch{}
									}
								}
							}
						}else if(App.Current.ismerchinfo)
						{
							using(DataSet ds1 = DataTools.ConvertToDataSet("merch.xml"))
							using(DataView dv1 = ds1.Tables[0].DefaultView)
							{
								if(dv1.Count > 0)
								{
									string[] temp = dr["targetfieldnm"].ToString().Split('|');
									try
									{
										_ed.Text = dv1[0][temp[0]].ToString();
									}catch{}
								}
							}
						}
					}
				}
			}else
			{
				for(int f=0;f<mastercustomdata.childvalues.Count;f++)
				{
					if(mastercustomdata.childvalues[f].layoutid == Convert.ToInt32(dr["id"]))
					{
						if(mastercustomdata.childvalues[f].dataobject == null){break;}
						_ed.Text = mastercustomdata.childvalues[f].dataobject.ToString();
						break;
					}
				}
			}
			if(dr["unboundscript"].ToString() == "BSCANR" || dr["unboundscript"].ToString() == "BSCAN")
			{
				if(dr["formatstr"].ToString() != "")
				{
					// The format string rides on the view's Tag, so HandleScanResultEd receives it
					// together with _ed.
					_ed.Tag = dr["formatstr"].ToString();
				}
				_ed.Click +=delegate(object s, EventArgs e) {
					// One scanner is created lazily and reused by every scan field on this form.
					if(scanner == null)
					{
						scanner = new ZXing.Mobile.MobileBarcodeScanner(activity);
					}
					
					scanner.UseCustomOverlay = false;
					// When langinx is 0, the scanner's unsupported-camera, top and bottom messages
					// are replaced with fixed texts; other values keep the scanner's own texts.
					if(App.Current.langinx == 0)
					{
						scanner.CameraUnsupportedMessage = "Kameranız bu işlem için uyumsuz!!!";
						scanner.TopText = "Kamerayı 6 cm uzaklıkta sabitleyiniz.";
						scanner.BottomText = "Barkod otomatik okuyuncaya kadar bekleyiniz.!";					                   		
					}
					scanner.Scan().ContinueWith(t =>
					                            {
					                            	// Only a scan task that ran to completion passes its
					                            	// result on; faulted or cancelled scans change
					                            	// nothing.
					                            	if(t.Status == TaskStatus.RanToCompletion)
					                            	{
					                            		HandleScanResultEd(t.Result, _ed);
					                            	}
					                            });                   	
				};
			}
			ListContainer lc = new ListContainer ();
			lc.layoutid = Convert.ToInt32(dr["id"]);
			lc.caption = dr["caption"].ToString ();
			lc.dataobject = _ed;
			lc.fieldnm = dr["fieldnm"].ToString ();
			lc.fieldtype = Convert.ToInt32(dr["typ"]);
			// For CHECKSAME, formatstr holds the name of the field this one is compared with.
			if(dr["unboundscript"].ToString () == "CHECKSAME")
			{
				lc.ischecksame = true;
				lc.checksamefieldnm = dr["formatstr"].ToString ();
			}
			lc.isforced = Convert.ToString(dr["unboundscript"]) == "FORCED";
			try
			{
				if(!lc.isforced)
				{
					lc.isforced = Convert.ToBoolean(dr["isforced"]);
				}
			}
			catch
			{
			}
			lc.data = null;
			createdlistdata.Add(lc);
		}
	}
	/// <summary>
	/// Builds a tall EditText. Unlike the other builders, it keeps its row and label without using
	/// blocks and has no suggestions, no scanning and no pois.xml or merch.xml fallback.
	/// </summary>
	void CreateLongEditTextLayout(DataRow dr, string ptabname)
	{
		LinearLayout streamlinear = new LinearLayout (activity);
		streamlinear.LayoutParameters = new LinearLayout.LayoutParams(
			LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
		// Both the row and the input are given a layout height of 100, while SetHeight(64) sets
		// the input's own pixel height.
		streamlinear.LayoutParameters.Height = 100;
		streamlinear.Orientation = Android.Widget.Orientation.Horizontal;

		if(dr["caption"].ToString() != "")
		{
			TextView lbl = new TextView(activity);
			lbl.SetWidth(70);
			if(Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
			{
				string[] temp = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
				if(temp.Length > 2)
				{
					lbl.SetWidth(Convert.ToInt32(temp[2]));
				}
			}
			lbl.Text = dr["caption"].ToString();
			lbl.SetTextColor(Android.Graphics.Color.Black);
			streamlinear.AddView(lbl);
		}
		EditText _ed = new EditText(activity);
		_ed.Id = Convert.ToInt32(dr["id"]);
		_ed.LayoutParameters = new LinearLayout.LayoutParams(
			LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
		_ed.LayoutParameters.Height = 100;
		_ed.SetHeight(64);
		streamlinear.AddView(_ed);
		try
		{
			if(dr["defval"].ToString().Trim() != "")
			{
				_ed.Text = dr["defval"].ToString().Trim();
			}
		}
		catch{}
		createdviews.Add(_ed);
		LinearLayout inlinear = GetTabLayout(ptabname);
		if(inlinear == null){throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");}
		inlinear.AddView(streamlinear);
		bool loaddata = true;
		if(dlg != null && mastercustomdata.childvalues != null)
		{
			loaddata = false;
		}
		if(loaddata)
		{
			using(TConnection cf = new TConnection())
			using (TQuery tf2 = new TQuery(cf))
			{
				string searchmasterkeyid = "";
				if(dlg != null)
				{
					searchmasterkeyid = " and masterkeyid = " + masterkeyid.ToString();
				}
				tf2.Open("select * from OutMobileData " +
				         " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
				         " and poiid = " + App.Current.activepoi_id.ToString() + " " +
				         " and formid = " + customid.ToString() + " " +
				         " and layoutid = " + dr["id"].ToString() + searchmasterkeyid);
				// Only the saved row can fill this field from the database. Without one, a new
				// entry shows just the default text.
				if(tf2.NextRecord())
				{
					if(tf2.GetValue(dr["fieldnm"].ToString()).ToString() != "")
					{
						_ed.Text = tf2.GetValue(dr["fieldnm"].ToString()).ToString();
					}
				}
			}
		}else
		{
			for(int f=0;f<mastercustomdata.childvalues.Count;f++)
			{
				if(mastercustomdata.childvalues[f].layoutid == Convert.ToInt32(dr["id"]))
				{
					if(mastercustomdata.childvalues[f].dataobject == null){break;}
					_ed.Text = mastercustomdata.childvalues[f].dataobject.ToString();
					break;
				}
			}
		}
		ListContainer lc = new ListContainer ();
		lc.layoutid = Convert.ToInt32(dr["id"]);
		lc.caption = dr["caption"].ToString ();
		lc.dataobject = _ed;
		lc.fieldnm = dr["fieldnm"].ToString ();
		lc.fieldtype = Convert.ToInt32(dr["typ"]);
		// Required as the single-line field is: FORCED, or else the isforced column.
		lc.isforced = Convert.ToString(dr["unboundscript"]) == "FORCED";
		try
		{
			if(!lc.isforced)
			{
				lc.isforced = Convert.ToBoolean(dr["isforced"]);
			}
		}
		catch
		{
		}
		lc.data = null;
		createdlistdata.Add(lc);
	}
		/// <summary>
		/// Builds a numeric field that cannot be typed into. Tapping it opens a KeyPadDialog bound
		/// to the tapped EditText, and saved or inherited values are shown as integers.
		/// </summary>
		void CreateNumericEditTextLayout(DataRow dr, string ptabname)
		{
			using(LinearLayout streamlinear = new LinearLayout (activity))
			{
				streamlinear.LayoutParameters = new LinearLayout.LayoutParams(
					LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
				streamlinear.Orientation = Android.Widget.Orientation.Horizontal;
				
				if(dr["caption"].ToString() != "")
				{
					using(TextView lbl = new TextView(activity))
					{
					lbl.SetWidth(70);
						if(Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
						{
							string[] temp = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
							if(temp.Length > 2)
							{
								lbl.SetWidth(Convert.ToInt32(temp[2]));
							}
						}
					lbl.Text = dr["caption"].ToString();
					lbl.SetTextColor(Android.Graphics.Color.Black);
					streamlinear.AddView(lbl);
				}
				}
				EditText _ed = new EditText(activity);
				_ed.Id = Convert.ToInt32(dr["id"]);
				_ed.LayoutParameters = new LinearLayout.LayoutParams(
					LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
				_ed.Focusable = false;
				// keypaddialog is a single shared slot, so any open keypad is disposed before a
				// new one is made. Dismissing the dialog disposes it and clears the slot, so at
				// most one keypad stays alive.
				_ed.Click +=delegate(object s, EventArgs e) {
					if(keypaddialog != null)
					{
						keypaddialog.Dispose();
					}
					keypaddialog = null;
					keypaddialog = new KeyPadDialog(activity, (EditText) s, true);
					keypaddialog.dlg.DismissEvent+=(object s1, EventArgs e1) =>
					{
						if(keypaddialog != null)
						{
							keypaddialog.Dispose();
						}
						keypaddialog = null;
					};
				};
				// defval records whether a default was shown, so that a saved zero can be told
				// apart from a real value.
				bool defval = false;
				try
				{
					if(dr["defval"].ToString().Trim() != "")
					{
						defval = true;
					_ed.Text = dr["defval"].ToString().Trim();
					}
				}
				catch{}
				streamlinear.AddView(_ed);
				createdviews.Add(_ed);
				LinearLayout inlinear = GetTabLayout(ptabname);
				if(inlinear == null){throw new Exception(Messages.WARN_OBJECTNOTFOUND() + "!");}
					inlinear.AddView(streamlinear);
				bool loaddata = true;
				if(dlg != null && mastercustomdata.childvalues != null)
				{
					loaddata = false;
				}
				if(loaddata)
				{
					using(TConnection cf = new TConnection())
					using (TQuery tf2 = new TQuery(cf))
					{
						string searchmasterkeyid = "";
						if(dlg != null)
						{
							searchmasterkeyid = " and masterkeyid = " + masterkeyid.ToString();
						}
						tf2.Open("select * from OutMobileData " +
						         " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "' " +
						         " and poiid = " + App.Current.activepoi_id.ToString() + " " +
						         " and formid = " + customid.ToString() + " " +
						         " and layoutid = " + dr["id"].ToString() + searchmasterkeyid);
						if(tf2.NextRecord())
						{
							// A saved 0 does not overwrite a default. For example, with default 5,
							// a saved 0 shows 5 and a saved 3 shows 3; with no default, a saved 0
							// shows "0".
							bool dd = true;
							if (Convert.ToInt32(tf2.GetValue(dr["fieldnm"].ToString()))== 0)
							{
								if(defval)
								{
									dd = false;
								}
							}
							if(dd)
							{
								_ed.Text = Convert.ToInt32(tf2.GetValue(dr["fieldnm"].ToString())).ToString();
							}
						}else
						{
							if(App.Current.iscustomerinfo)
							{
								if(App.Current.activepoi_id != -1)
								{
									using(DataSet ds1 = DataTools.ConvertToDataSet("pois.xml"))
									using(DataView dv1 = ds1.Tables[0].DefaultView)
									{
										dv1.RowFilter = " id = " + App.Current.activepoi_id.ToString();
										if(dv1.Count > 0)
										{
											string[] temp = dr["targetfieldnm"].ToString().Split('|');
											try
											{
												CultureInfo ci = CultureInfo.CurrentCulture;
												// Both ',' and '.' are turned into the current
												// culture's decimal separator before parsing, so
												// "12,5" and "12.5" each become 12.5 before being
												// shown.
												string val = dv1[0][temp[0]].ToString().Replace(",", ci.NumberFormat.NumberDecimalSeparator);
												val = val.Replace(".", ci.NumberFormat.NumberDecimalSeparator);
												_ed.Text = Convert.ToDouble(val).ToString() ;
											}
											catch(Exception exf)
											{
												// A failed conversion is shown to the user as a long
												// toast on the UI thread, after OnContentChanged is
												// called.
												activity.RunOnUiThread(() =>{
													activity.OnContentChanged();
													Toast.MakeText(activity, exf.Message, ToastLength.Long).Show();
						                           });
											}
										}
									}
								}
							}else if(App.Current.ismerchinfo)
							{
								using(DataSet ds1 = DataTools.ConvertToDataSet("merch.xml"))
								using(DataView dv1 = ds1.Tables[0].DefaultView)
								{
									if(dv1.Count > 0)
									{
										string[] temp = dr["targetfieldnm"].ToString().Split('|');
										try
										{
											// Merch values are converted to integers; any failure
											// is swallowed and the field keeps its default.
											_ed.Text = Convert.ToInt32(dv1[0][temp[0]]).ToString();
										}
										catch{
										}
									}
								}
							}
						}
					}
				}else
				{
					for(int f=0;f<mastercustomdata.childvalues.Count;f++)
					{
						if(mastercustomdata.childvalues[f].layoutid == Convert.ToInt32(dr["id"]))
						{
							if(mastercustomdata.childvalues[f].dataobject == null){break;}
							// Inherited child values are also shown as integers, matching the
							// saved-row path.
							_ed.Text = Convert.ToInt32(mastercustomdata.childvalues[f].dataobject).ToString();
							break;
						}
					}
				}
				ListContainer lc = new ListContainer ();
				lc.layoutid = Convert.ToInt32(dr["id"]);
				lc.dataobject = _ed;
				lc.fieldnm = dr["fieldnm"].ToString ();
				lc.caption = dr["caption"].ToString ();
				if(dr["unboundscript"].ToString () == "CHECKSAME")
				{
					lc.ischecksame = true;
					lc.checksamefieldnm = dr["formatstr"].ToString ();
				}
				lc.isforced = Convert.ToString(dr["unboundscript"]) == "FORCED";
				try
				{
					if(!lc.isforced)
					{
						lc.isforced = Convert.ToBoolean(dr["isforced"]);
					}
				}
				catch
				{
				}
				// The fieldtype is read from the typ column of the layout row, as in the other
				// builders.
				lc.fieldtype = Convert.ToInt32(dr["typ"]);
				lc.data = null;
				createdlistdata.Add(lc);
			}
		}
	}
}
