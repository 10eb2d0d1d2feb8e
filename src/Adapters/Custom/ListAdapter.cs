/*
 * Binds a list of CustomListData rows to editable Android row views with one control per field,
 * where each control's kind comes from the numeric field type in CustomListInfo. The constructor
 * keeps the full list in ori_items, and FilterItems builds the shown list items from it.
 * FindBarcode narrows items to one match, and the indexer, Count and GetView all read items, so
 * the position stored in a control's Tag is an index into items as it was at the last bind.
 * GetView creates controls once per row view and writes values into them on every call under
 * issettingvalues, so change handlers ignore those writes. Edits flow back through click, text and
 * selection handlers into the row's values array and set isrowchanged and isedited. The shared
 * _isnumericdialogopen flag keeps one keypad, date, child-form or photo action open at a time, and
 * keypad results refresh the header total through CalcHeadFormula.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Data;
using Android.Text;
using System.Globalization;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Content.PM;

namespace SolriRel.Adapters.Custom
{
	public class ListAdapter : BaseAdapter<CustomListData>
	{
		/// <summary>
		/// Rows currently shown. This is either the same list object as ori_items (when there are
		/// no filters) or a new list of references to ori_items elements, so editing a shown row
		/// also edits the full list.
		/// </summary>
		IList<CustomListData> items;
		IList<ViewHolder> _holders = new List<ViewHolder>();
		/// <summary>
		/// Every control made in GetView is added here so Dispose can release it and its Tag;
		/// nothing removes entries before then.
		/// </summary>
		IList<View> _createdviews = new List<View>();
		/// <summary>
		/// Full row list given to the constructor; FilterItems and FindBarcode rebuild items from
		/// it and never add or remove rows here.
		/// </summary>
		IList<CustomListData> ori_items;
		/// <summary>
		/// Parallel with filtervalues: entry j is "field:type" or "field:type:x", where any third
		/// part only makes a "b" filter mandatory, and filtervalues[j] is the value to test.
		/// </summary>
		public List<string> filterfieldnms;
		public List<object> filtervalues;
		CustomListInfo itemsinfo;
		CustomActivity _context;
		/// <summary>
		/// Culture whose decimal separators are used when parsing and building numbers in the
		/// total, range and DIGITAUTO code.
		/// </summary>
		CultureInfo ci = CultureInfo.CurrentCulture;
		/// <summary>
		/// True while GetView writes stored values into controls; every change handler checks it
		/// first, so those writes are not taken as user edits.
		/// </summary>
		bool issettingvalues;
		/// <summary>
		/// Shared by the keypad, date picker, child form and photo buttons. It is set when one
		/// opens and cleared by its close or dismiss handler, and any click while it is set is
		/// ignored.
		/// </summary>
		bool _isnumericdialogopen;

		/// <summary>
		/// The onchanges text of the date field last clicked, read by datedialog_GetDate as
		/// "|"-separated flags.
		/// </summary>
		string dateparams="";

		/// <summary>
		/// Before filtering, each row's ischeckedobj is set to the index of a checked LOCKCH
		/// checkbox field (type 6); if several are checked the last one wins, and rows with none
		/// keep whatever ischeckedobj already held.
		/// </summary>
		public ListAdapter(CustomActivity activity, List<CustomListData> pitems, CustomListInfo pitemsinfo, List<string> pfilterfieldnms, List<object> pfiltervalues)
		{
			_context = activity;
			ori_items = pitems;
			itemsinfo = pitemsinfo;
			filterfieldnms = pfilterfieldnms;
			filtervalues = pfiltervalues;

			for (int i = 0; i < pitems.Count; i++)
			{
				for (int j = 0; j < itemsinfo.fieldtypes.Count; j++)
				{
					if (Convert.ToInt32(itemsinfo.fieldtypes[j]) == 6)
					{
						if (itemsinfo.onchanges[j].IndexOf("LOCKCH") != -1)
						{
							if (Convert.ToBoolean(pitems[i].values[j]))
							{
								pitems[i].ischeckedobj = j;
							}
						}
					}
				}
			}

			// Builds items; the indexer and Count have no list until this has run.
			FilterItems();
		}

		/// <summary>
		/// The date field, row position and field index taken at the date click, so
		/// datedialog_GetDate knows where to write the picked date.
		/// </summary>
		EditText activedateedit;
		int activedateposition;
		int activedatevalueindex;
		Android.App.DatePickerDialog datedialog;
		/// <summary>
		/// Called by the picker when a date is set. With the NOSMLTODAY flag, a date before today
		/// is rejected with a toast and nothing is stored; otherwise the field shows the date as
		/// dd.MM.yyyy and the row value becomes the DateTime.
		/// </summary>
		void datedialog_GetDate(object sender, Android.App.DatePickerDialog.DateSetEventArgs e)
		{
			try
			{
				bool isvalid = true;
				if (!string.IsNullOrEmpty(dateparams))
				{
					string format = dateparams;
					if (format.Trim() != "")
					{
						string[] flow = format.Split('|');
						foreach (string item in flow)
						{
							if (item == "NOSMLTODAY")
							{
								if (e.Date < DateTime.Today)
								{
									isvalid = false;

									_context.RunOnUiThread(() =>
									{
										_context.OnContentChanged();
										Toast.MakeText(_context, SolriRel.Tools.Messages.WARN_DATESMALLTODAY(), ToastLength.Long).Show();
									});
									// Returning here leaves both the field text and the stored
									// value as they were.
									return;
								}
							}
						}
					}
				}
				if (isvalid)
				{
					activedateedit.Text = string.Format("{0:dd.MM.yyyy}", e.Date);
					items[activedateposition].values[activedatevalueindex] = e.Date;
				}
			}
			catch
			{
				// Any failure while storing, such as a missing active field, ends in a not-a-date
				// toast rather than an exception.
				_context.RunOnUiThread(() =>
				{
					_context.OnContentChanged();
					Toast.MakeText(_context, SolriRel.Tools.Messages.WARN_ISNOTADATE(), ToastLength.Long).Show();
				});
			}
		}

		/// <summary>
		/// Reads psourcetable + ".xml" into a DataSet and returns one LookupData per row of its
		/// first table, using the "id" column as an int and "description" as text. A null DataSet,
		/// or one with no tables, throws with the file-not-found message and the table name. A
		/// non-blank psourcefilter is first applied as a DataView RowFilter expression, so only
		/// matching rows come back, in view order.
		/// </summary>
		List<LookupData> PopulateLookupData(string psourcetable, string psourcefilter)
		{
			List<LookupData> returndata = new List<LookupData>();
			using (DataSet sourcedata = Tools.DataTools.ConvertToDataSet(psourcetable + ".xml"))
			{
				if (sourcedata == null)
				{
					throw new Exception(SolriRel.Tools.Messages.WARN_FILENOTFOUND() + " " + psourcetable);
				}

				if (sourcedata.Tables.Count == 0)
				{
					throw new Exception(SolriRel.Tools.Messages.WARN_FILENOTFOUND() + " " + psourcetable);
				}

				using (DataView dv = sourcedata.Tables[0].DefaultView)
				{
					if (psourcefilter.ToString().Trim() != "")
					{
						dv.RowFilter = psourcefilter.ToString();
					}
					for (int i = 0; i < dv.Count; i++)
					{
						returndata.Add(new LookupData(Convert.ToInt32(dv[i]["id"]), Convert.ToString(dv[i]["description"])));
					}
				}
			}
			return returndata;
		}

		/// <summary>
		/// Rebuilds items from ori_items and notifies the list. With no filter fields every row is
		/// shown. Otherwise filters are checked in order: a null value is skipped, "-1" matches
		/// anything, an unknown field name leaves the result as it was, and the first failing
		/// filter drops the row. A row is kept only if the last filter that was evaluated set a
		/// match, so a row whose filter values are all null is dropped.
		/// </summary>
		public void FilterItems()
		{
			items = null;
			GC.Collect(0);
			items = new List<CustomListData>();
			if (filterfieldnms.Count == 0)
			{
				items = ori_items;
			}
			else
			{
				for (int i = 0; i < ori_items.Count; i++)
				{
					CustomListData item = ori_items[i];
					bool conditionsmeets = false;
					for (int j = 0; j < filterfieldnms.Count; j++)
					{
						if (filtervalues[j] != null)
						{
							bool hascontinueendset = false;
							if (filtervalues[j].ToString() == "-1")
							{
								conditionsmeets = true;
							}
							else
							{
								// fieldnm[0] is the field name and fieldnm[1] the type code; a
								// three-part entry marks the filter mandatory.
								string[] fieldnm = filterfieldnms[j].Split(':');

								int compareindex = itemsinfo.fieldnms.IndexOf(fieldnm[0]);
								bool ismandatory = false;
								if (fieldnm.Length == 3)
								{
									ismandatory = true;
								}
								if (compareindex != -1)
								{
                                    switch (fieldnm[1])
									{
										// When mandatory, a true filter needs a stored value above
										// 0 and a false filter matches every row; otherwise the
										// stored and filter booleans must be equal. Each break
										// inside the if ends the switch, so the failure lines
										// below run only when nothing matched.
										case "b"://CheckBox
											if (ismandatory)
											{
												if (Convert.ToBoolean(filtervalues[j]))
												{
													if (Convert.ToDouble(item.values[compareindex]) > 0)
													{
														conditionsmeets = true;
														break; ;
													}
												}
												else
												{
													conditionsmeets = true;
													break;
												}
											}
											else
											{
												if (Convert.ToBoolean(item.values[compareindex]) == Convert.ToBoolean(filtervalues[j]))
												{
													conditionsmeets = true;
													break;
												}
											}

											conditionsmeets = false;
											hascontinueendset = true;


											break;
										// An empty filter value counts as 0, and stored and filter
										// values are compared as integers; for example, filter "5"
										// keeps rows holding 5 and drops rows holding 4.
										case "i"://numeric
											string fv = filtervalues[j].ToString();
											if (fv == "")
											{
												fv = "0";
											}
											if (Convert.ToInt32(item.values[compareindex]) == Convert.ToInt32(fv))
											{
												conditionsmeets = true;
												break;
											}
											conditionsmeets = false;
											hascontinueendset = true;
											break;
										// An empty filter matches all rows; otherwise the filter
										// text must appear somewhere in the stored text, so "ab"
										// matches "cab". The search is case-sensitive.
										case "s"://String
											if (filtervalues[j].ToString() == "")
											{
												conditionsmeets = true;
												break;
											}
											if (Convert.ToString(item.values[compareindex]).IndexOf(filtervalues[j].ToString()) != -1)
											{
												conditionsmeets = true;
											}
											else
											{
												conditionsmeets = false;
												hascontinueendset = true;
											}
											break;
									}
								}
							}
							// A failed filter stops the remaining filters for this row;
							// conditionsmeets is false, so the row is not added.
							if (hascontinueendset)
							{
								break;
							}
						}
					}
					if (conditionsmeets)
					{
						items.Add(ori_items[i]);
					}
				}
			}
			GC.Collect(0);
			NotifyDataSetChanged();
		}

		/// <summary>
		/// Returns pCount strings that each hold one space; SagaDayali uses them as padding cells.
		/// </summary>
		static string[] Doldur_Str(int pCount)
		{
			string[] str = new string[pCount];
			for (int i = 0; i < pCount; i++)
				if (i == 0)
					str[i] = " ";
				else
					str[i] = " ";
			return str;
		}
		/// <summary>
		/// Right-aligns pStr in pGenislik cells by copying its characters from the end into cells
		/// pGenislik-1 down to 1. Cell 0 is never written, so at most pGenislik-1 characters are
		/// kept and any extra leading characters are dropped. For example, with width 14,
		/// "1,234.50" has 8 characters and fills cells 6 to 13, giving 6 spaces followed by
		/// "1,234.50".
		/// </summary>
		static string SagaDayali(string pStr, int pGenislik)
		{
			int j = 0;
			int i = 0;
			string result = "";
			string[] sayi = Doldur_Str(pGenislik);
			i = pStr.Length - 1;
			for (j = pGenislik - 1; j > 0; j--)
			{
				if (i < 0)
					break;
				sayi[j] = pStr[i].ToString();
				i -= 1;
			}
			for (int z = 0; z < sayi.Length; z++)
			{
				result += sayi[z];
			}
			return result;
		}

		/// <summary>
		/// Sums, over the rows in items only, the product of the two fields named in the form's
		/// totalformula "first:second". It writes the sum into lblTotal, right-aligned to width 14
		/// with "TL" appended, and does nothing unless form_custom exists, istotal is set and
		/// lblTotal exists. Commas and dots are both turned into the culture's decimal separator
		/// before parsing, and a value that fails to parse counts as 0. For example, "2" and "3,5"
		/// give 7.00 in a culture using dots.
		/// </summary>
		public void CalcHeadFormula()
		{
			if (_context.form_custom != null)
			{
				if (_context.form_custom.istotal)
				{

					if (_context.form_custom.lblTotal != null)
					{
						string[] flds = _context.form_custom.totalformula.Split(':');
						int adet = itemsinfo.fieldnms.IndexOf(flds[0]);
						int fiyat = itemsinfo.fieldnms.IndexOf(flds[1]);
						double toplam = 0;
						for (int i = 0; i < items.Count; i++)
						{
							if (items[i] != null)
							{
								double liadet = 0;
								try
								{
									liadet = Convert.ToDouble(items[i].values[adet].ToString().Replace(",", ci.NumberFormat.NumberDecimalSeparator).Replace(".", ci.NumberFormat.NumberDecimalSeparator));
								}
								catch
								{
								}
								double lifiyat = 0;
								try
								{
									lifiyat = Convert.ToDouble(items[i].values[fiyat].ToString().Replace(",", ci.NumberFormat.NumberDecimalSeparator).Replace(".", ci.NumberFormat.NumberDecimalSeparator));
								}
								catch
								{
								}
								toplam += liadet * lifiyat;
							}
						}

						_context.form_custom.lblTotal.Text = SagaDayali(string.Format("{0:#,##0.00}", toplam), 14) + "TL";
					}
				}
			}
		}

		/// <summary>
		/// Replaces items with at most one row: the first in ori_items whose value at valueindex,
		/// as text, equals value. It returns whether a row was found, and with no match items is
		/// empty. A later FilterItems call rebuilds the filtered view from ori_items.
		/// </summary>
		public bool FindBarcode(string value, int valueindex)
		{
			bool returnvalue = false;
			items = null;
			items = new List<CustomListData>();
			for (int i = 0; i < ori_items.Count; i++)
			{
				if (ori_items[i].values[valueindex].ToString() == value)
				{
					returnvalue = true;
					items.Add(ori_items[i]);
					break;
				}
			}
			NotifyDataSetChanged();

			return returnvalue;
		}

		/// <summary>
		/// Positions index items, not ori_items, so they change whenever items is rebuilt.
		/// </summary>
		public override CustomListData this[int position]
		{
			get { return items[position]; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Returns no Java object; row data is read through the typed indexer instead.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		/// <summary>
		/// Created by the first number-field click and reused by later clicks, whatever the row or
		/// field.
		/// </summary>
		SolriRel.Tools.KeyPadDialog2 _keypaddialog;
		// The keypad and its dialog serve every click: the handlers added last are kept here, so
		// the next click removes them before adding its own.
		EventHandler _keypadclose;
		EventHandler _keypaddismiss;
		/// <summary>
		/// Disposes each created control's Tag and the control, then the keypad dialog, then the
		/// holders, clearing references as it goes. Exceptions inside the two list loops are
		/// swallowed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (_createdviews != null)
				{
					for (int i = 0; i < _createdviews.Count; i++)
					{
						if (_createdviews[i] != null)
						{
							if (_createdviews[i].Tag != null)
							{
								_createdviews[i].Tag.Dispose();
								_createdviews[i].Tag = null;
							}
							_createdviews[i].Dispose();
							_createdviews[i] = null;
						}
					}
					_createdviews = null;
				}
			}
			catch
			{
			}
			if (_keypaddialog != null)
			{
				_keypaddialog.Dispose();
			}
			_keypaddialog = null;
			try
			{
				if (_holders != null)
				{
					for (int i = 0; i < _holders.Count; i++)
					{
						if (_holders[i] != null)
						{
							_holders[i].Dispose();
							_holders[i] = null;
						}
					}
					_holders = null;
				}
			}
			catch
			{
			}

			base.Dispose(disposing);
		}
		/// <summary>
		/// The child form opened by an "f:" button, kept so the next click or its own close
		/// handlers can dispose it.
		/// </summary>
		SolriRel.Forms.Visit.customForm childdialog = null;
		/// <summary>
		/// A new row view gets one control per field, built from the field type, plus a ViewHolder
		/// stored under the drLineNormal tag key; a recycled view reuses both. Each call then works
		/// out the lock, sets the background and writes the row's values into the controls.
		/// Handlers find their row from the position in the control's Tag and their field from the
		/// control's index in holder.objects. Both are only right while objects[i] belongs to field
		/// i, which holds as long as every field type creates a control.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			CustomListData item = items[position];

			View view = (View)convertView;
			ViewHolder holder = null;

			if (view == null)
			{
				// The handlers cast this view to LinearLayout to reach the holder, so the layout
				// root must be one.
				view = (View)_context.LayoutInflater.Inflate(Resource.Layout.drLineNormal, parent, false);



				holder = new ViewHolder();
				holder.position = position;

				holder.objects = new List<View>();
				// One slot per field, filled only for lookups that have a source; the bind step
				// matches stored ids against it.
				holder.adapters = new List<List<LookupData>>();
				for (int i = 0; i < itemsinfo.fieldtypes.Count; i++)
				{
					holder.adapters.Add(null);

					int objtype = Convert.ToInt32(itemsinfo.fieldtypes[i]);
					switch (objtype)
					{
						// Types 0 and 1 are lookups. Each new row view reads its source file again
						// through PopulateLookupData, and a missing file throws out of GetView.
						case 0://Lookup
						case 1:
							Spinner sp = new Spinner(_context);
							sp.LayoutParameters = new ViewGroup.LayoutParams((ViewGroup.LayoutParams.WrapContent), (ViewGroup.LayoutParams.FillParent));
							_createdviews.Add(sp);

							if (itemsinfo.sourcetableandfilters[i] != null)
							{
								// The source is "table" or "table,filter"; only the first two
								// comma parts are used.
								string[] ss = itemsinfo.sourcetableandfilters[i].Split(',');
								string sourcetable = "";
								string sourcefilter = "";
								if (ss.Length > 1)
								{
									sourcetable = ss[0];
									sourcefilter = ss[1];
								}
								else if (ss.Length > 0)
								{
									sourcetable = ss[0];
								}
								List<LookupData> lookupitems = PopulateLookupData(sourcetable, sourcefilter);
								ArrayAdapter<LookupData> g = new ArrayAdapter<LookupData>(_context, Android.Resource.Layout.SimpleSpinnerItem, lookupitems);

								holder.adapters[i] = lookupitems;
								sp.Adapter = g;
								// The Tag holds the row position as text and is rewritten at every
								// bind, so handlers always read the current position.
								using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
								{
									sp.Tag = tag;
								}
								sp.ItemSelected += spn_Selected;
							}
							holder.objects.Add(sp);
							((ViewGroup)view).AddView(sp);
							break;
						case 2://String
						case 3://String
							EditText et_alfa = new EditText(_context);
							_createdviews.Add(et_alfa);
							et_alfa.SetWidth(Convert.ToInt32(itemsinfo.fieldsizes[i]));
							et_alfa.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
							et_alfa.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
							et_alfa.Focusable = true;
							et_alfa.SetTextColor(Color.ParseColor("#000000"));
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								et_alfa.Tag = tag;
							}
							// Edits are written into the row as they are typed; in a locked row
							// the text is cleared and the empty string is stored.
							et_alfa.AfterTextChanged += (object s, Android.Text.AfterTextChangedEventArgs e) =>
							{
								if (!issettingvalues)
								{
									EditText obj = (EditText)s;
									// The holder is read from the parent row view and the row from
									// items by the Tag position, so the handler follows the view
									// after it is recycled.
									ViewHolder holder1 = (ViewHolder)((LinearLayout)((View)obj).Parent).GetTag(Resource.Layout.drLineNormal);
									CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
									int valueindex = holder1.objects.IndexOf(obj);
									if (item1.islocked)
									{
										// Clearing raises this handler again; it then finds the text empty.
										if (et_alfa.Text != "")
											et_alfa.Text = "";
										item1.values[valueindex] = et_alfa.Text;
										item1.isrowchanged = true;
										item1.isedited = true;
										return;
									}
									item1.values[valueindex] = et_alfa.Text;
									item1.isrowchanged = true;
									item1.isedited = true;
								}
							};
							holder.objects.Add(et_alfa);
							((ViewGroup)view).AddView(et_alfa);
							break;
						case 4://number
						case 10:
						case 11:
							EditText et_nmr = new EditText(_context);
							_createdviews.Add(et_nmr);
							et_nmr.SetWidth(Convert.ToInt32(itemsinfo.fieldsizes[i]));
							et_nmr.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
							et_nmr.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
							et_nmr.InputType = Android.Text.InputTypes.ClassNumber;
							// Not focusable, so a tap does not focus the field for typing and
							// arrives as Click, which opens the keypad.
							et_nmr.Focusable = false;
							et_nmr.SetTextColor(Color.ParseColor("#000000"));
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								et_nmr.Tag = tag;
							}
							et_nmr.Click -= delegate(object s, EventArgs e)
							{
								return;
							};
							// Opens the shared keypad for this row and field unless values are
							// being written, another dialog is open or the row is locked. The
							// first click creates the dialog with the tapped field, and later
							// clicks reuse it through Show. lstdata and lstinx then record the
							// target row and field, which the close handler reads instead of its
							// own closure.
							et_nmr.Click += delegate(object s, EventArgs e)
							{
								if (!issettingvalues)
								{
									if (!_isnumericdialogopen)
									{
										_isnumericdialogopen = true;

										EditText obj = (EditText)s;
										ViewHolder holder1 = (ViewHolder)((LinearLayout)((View)obj).Parent).GetTag(Resource.Layout.drLineNormal);
										CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
										int valueindex = holder1.objects.IndexOf(obj);

										// A locked row releases the flag so another dialog can
										// open.
										if (item1.islocked)
										{
											_isnumericdialogopen = false;
											return;
										}

										if (_keypaddialog == null)
										{
											_keypaddialog = new SolriRel.Tools.KeyPadDialog2(_context, (EditText)s, false);
											if (itemsinfo.onchanges[valueindex].ToString() == "DIGITAUTO")
											{
												_keypaddialog.isautodigit = true;
											}
											else
											{
												_keypaddialog.isautodigit = false;
											}
										}
										else
										{
											if (itemsinfo.onchanges[valueindex].ToString() == "DIGITAUTO")
											{
												_keypaddialog.isautodigit = true;
											}
											else
											{
												_keypaddialog.isautodigit = false;
											}
											_keypaddialog.Show((EditText)s);
										}

										_keypaddialog.lstdata = item1;
										_keypaddialog.lstinx = valueindex;

										_keypaddialog.OnDlgClose -= _keypadclose;
										// Runs when the keypad closes. With an accepted result it
										// stores resultint in the target field, shows it, applies
										// the field's onchanges rule and recomputes the header
										// total. In every case it clears isresultok, isautodigit
										// and the open flag so the next click can start.
										_keypaddialog.OnDlgClose += _keypadclose = delegate(object s1, EventArgs e1)
										{
											_keypaddialog.dlg.Hide();
											if (_keypaddialog.isresultok)
											{
												_keypaddialog.lstdata.values[_keypaddialog.lstinx] = _keypaddialog.resultint;
												_keypaddialog.lstdata.isrowchanged = true;
												_keypaddialog.lstdata.isedited = true;
												_keypaddialog._activecontrol.Text = _keypaddialog.resultint.ToString();

												if (itemsinfo.onchanges[_keypaddialog.lstinx] != null)
												{
													if (itemsinfo.onchanges[_keypaddialog.lstinx].ToString() != "")
													{

														// An onchanges containing ":" is a range rule
														// "minField:maxField". The value checked, cval, is
														// the sum of every field sharing the exact same rule
														// text. A type 11 field holding 1 or more is read as
														// a fraction by putting "0" and the separator in
														// front, so 25 counts as 0.25. For example, fields
														// holding 3 and 25 (type 11) under "lo:hi" give
														// 3.25, which is out of range when lo holds 1 and hi
														// holds 3.
														if (itemsinfo.onchanges[_keypaddialog.lstinx].IndexOf(":") != -1)//range
														{
															double cval = 0;
															for (int n = 0; n < itemsinfo.fieldnms.Count; n++)
															{
																if (itemsinfo.onchanges[n] == itemsinfo.onchanges[_keypaddialog.lstinx])
																{
																	if (itemsinfo.fieldtypes[n] == 11)
																	{
																		if (Convert.ToDouble(_keypaddialog.lstdata.values[n]) >= 1)
																		{
																			cval += Convert.ToDouble("0" + ci.NumberFormat.CurrencyDecimalSeparator + _keypaddialog.lstdata.values[n].ToString());
																		}
																		else
																		{
																			cval += Convert.ToDouble(_keypaddialog.lstdata.values[n]);
																		}
																	}
																	else
																	{
																		cval += Convert.ToDouble(_keypaddialog.lstdata.values[n]);
																	}
																}
															}

															double minval = 0;
															double maxval = 0;

															// Only a two-part rule is checked. Each bound is the
															// value of the first field whose trimmed name equals
															// that part, and a missing name leaves its bound at
															// 0.
															string[] lstops = itemsinfo.onchanges[_keypaddialog.lstinx].ToString().Split(':');
															if (lstops.Length == 2)
															{
																for (int n = 0; n < itemsinfo.fieldnms.Count; n++)
																{
																	if (itemsinfo.fieldnms[n].Trim() == lstops[0].Trim())
																	{
																		minval = Convert.ToDouble(_keypaddialog.lstdata.values[n]);
																		break;
																	}
																}
																for (int n = 0; n < itemsinfo.fieldnms.Count; n++)
																{
																	if (itemsinfo.fieldnms[n].Trim() == lstops[1].Trim())
																	{
																		maxval = Convert.ToDouble(_keypaddialog.lstdata.values[n]);
																		break;
																	}
																}

																// Out of range: a message shows the bounds and the
																// sum, the entered field's text goes back to "0",
																// and every field with the same name as the entered
																// one gets the value 0.
																if (cval < minval || cval > maxval)
																{
																	_context.RunOnUiThread(() =>
																	{
																		using (AlertDialog.Builder adss = new AlertDialog.Builder(_context)) { adss.SetMessage("GİRİLEN DEĞER İSTENİLEN ARALIKTA DEĞİL! " + string.Format("{0:0.###}", minval) + " / " + string.Format("{0:0.###}", maxval) + " = " + string.Format("{0:0.###}", cval)).Show(); }
																		_keypaddialog._activecontrol.Text = "0";
																		_keypaddialog.lstdata.values[_keypaddialog.lstinx] = 0;
																		for (int n = 0; n < itemsinfo.fieldnms.Count; n++)
																		{
																			if (itemsinfo.fieldnms[n] == itemsinfo.fieldnms[_keypaddialog.lstinx])
																			{
																				if (itemsinfo.fieldtypes[n] == 11)
																				{
																					_keypaddialog.lstdata.values[n] = 0;
																				}
																				else
																				{
																					_keypaddialog.lstdata.values[n] = 0;
																				}
																			}
																		}
																	});
																}
															}
														}

														// The keypad integer is read as hundredths; with a
														// dot separator, 5 becomes 0.05, 42 becomes 0.42 and
														// 1234 becomes 12.34. Both the field text and the
														// stored double take that form.
														if (itemsinfo.onchanges[_keypaddialog.lstinx].ToString() == "DIGITAUTO")
														{
															string digits = _keypaddialog.resultint.ToString();
															if (digits.Length == 1)
															{
																string ss = "0" + ci.NumberFormat.CurrencyDecimalSeparator + "0" + digits;
																_keypaddialog.lstdata.values[_keypaddialog.lstinx] = Convert.ToDouble(ss);
																_keypaddialog.lstdata.isrowchanged = true;
																_keypaddialog.lstdata.isedited = true;
																_keypaddialog._activecontrol.Text = ss;
															}
															else if (digits.Length == 2)
															{
																string ss = "0" + ci.NumberFormat.CurrencyDecimalSeparator + digits;
																_keypaddialog.lstdata.values[_keypaddialog.lstinx] = Convert.ToDouble(ss);
																_keypaddialog.lstdata.isrowchanged = true;
																_keypaddialog.lstdata.isedited = true;
																_keypaddialog._activecontrol.Text = ss;
															}
															else if (digits.Length > 2)
															{
																string ss = digits.Substring(0, digits.Length - 2) + ci.NumberFormat.CurrencyDecimalSeparator + digits.Substring(digits.Length - 2, 2);
																_keypaddialog.lstdata.values[_keypaddialog.lstinx] = Convert.ToDouble(ss);
																_keypaddialog.lstdata.isrowchanged = true;
																_keypaddialog.lstdata.isedited = true;
																_keypaddialog._activecontrol.Text = ss;
															}
														}
													}

												}

												// Runs after every accepted result, so the header
												// total follows keypad edits; no other handler here
												// calls it.
												CalcHeadFormula();
											}
											GC.Collect(0);

											_keypaddialog.isresultok = false;
											_keypaddialog.OnDlgClose -= delegate(object s1x, EventArgs e1x)
											{
												return;
											};
											_keypaddialog.isautodigit = false;
											_isnumericdialogopen = false;
										};

										_keypaddialog.dlg.DismissEvent -= _keypaddismiss;
										// Dismissing the dialog any other way also hides it and
										// clears the open flag, which would otherwise stay set and
										// block every later dialog.
										_keypaddialog.dlg.DismissEvent += _keypaddismiss = delegate(object s1, EventArgs e1)
										{
											if (_keypaddialog != null)
											{
												if (_keypaddialog.dlg != null)
												{
													_keypaddialog.dlg.Hide();
												}
											}
											GC.Collect(0);
											_isnumericdialogopen = false;
										};
									}
								}
							};

							holder.objects.Add(et_nmr);
							((ViewGroup)view).AddView(et_nmr);
							break;
						case 5://Date
							EditText et_dt = new EditText(_context);
							_createdviews.Add(et_dt);
							et_dt.SetWidth(Convert.ToInt32(itemsinfo.fieldsizes[i]));
							et_dt.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
							et_dt.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
							et_dt.InputType = Android.Text.InputTypes.ClassNumber;
							et_dt.Focusable = false;
							et_dt.SetTextColor(Color.ParseColor("#000000"));
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								et_dt.Tag = tag;
							}
							// Records the field, row and field index for datedialog_GetDate, then
							// opens a picker at the stored date or at today. DatePickerDialog
							// months are zero-based, hence Month - 1.
							et_dt.Click += delegate(object s, EventArgs e)
							{
								if (!issettingvalues)
								{
									if (!_isnumericdialogopen)
									{

										_isnumericdialogopen = true;
										if (datedialog != null)
										{
											datedialog.Dispose();
										}
										datedialog = null;

										EditText obj = (EditText)s;
										ViewHolder holder1 = (ViewHolder)((LinearLayout)((View)obj).Parent).GetTag(Resource.Layout.drLineNormal);
										CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
										int valueindex = holder1.objects.IndexOf(obj);

										activedateedit = obj;
										activedateposition = Convert.ToInt32(((View)obj).Tag.ToString());
										activedatevalueindex = valueindex;
										DateTime thedt = DateTime.Today;

										if (item1.values[valueindex] != null)
										{
											thedt = Convert.ToDateTime(item1.values[valueindex]);
										}

										// The field's onchanges text becomes the flags checked
										// when a date is set, such as NOSMLTODAY.
										dateparams = itemsinfo.onchanges[valueindex];

										using (Android.App.DatePickerDialog picker = new Android.App.DatePickerDialog(_context, datedialog_GetDate, thedt.Year, thedt.Month - 1, thedt.Day))
										{
											picker.DismissEvent += delegate(object s1, EventArgs e1)
											{
												return;
											};
											// On dismiss the row is marked edited whether or not a
											// date was stored, and the open flag is cleared.
											picker.DismissEvent += delegate(object s1, EventArgs e1)
											{
												item1.isrowchanged = true;
												item1.isedited = true;
												_isnumericdialogopen = false;
												if (datedialog != null)
												{
													datedialog.Dispose();
												}
												datedialog = null;
												GC.Collect(0);
											};
											picker.Show();
										}
									}
								}
							};

							holder.objects.Add(et_dt);
							((ViewGroup)view).AddView(et_dt);
							break;
						case 6://check
							CheckBox c = new CheckBox(_context);
							_createdviews.Add(c);
							c.SetWidth(Convert.ToInt32(itemsinfo.fieldsizes[i]));
							c.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
							c.SetTextColor(Color.ParseColor("#000000"));
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								c.Tag = tag;
							}
							// Stores the checked state and updates the row lock. LOCKCH fields are
							// checked first so that only one of them is on in each row.
							c.Click += delegate(object s, EventArgs e)
							{
								if (!issettingvalues)
								{
									CheckBox obj = (CheckBox)s;
									ViewHolder holder1 = (ViewHolder)((LinearLayout)((View)obj).Parent).GetTag(Resource.Layout.drLineNormal);
									CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
									int valueindex = holder1.objects.IndexOf(obj);

									if (itemsinfo.onchanges[valueindex] != null)
									{
										if (itemsinfo.onchanges[valueindex].ToString() != "")
										{
											// ischeckedobj holds the index of the LOCKCH field
											// that is on, or -1. Clicking that field updates it,
											// and clicking another field while one is held undoes
											// the click and stores nothing. With none held, the
											// clicked field takes it; for example, with field 4
											// held, a click on field 5 is flipped back and the
											// handler returns.
											if (itemsinfo.onchanges[valueindex].IndexOf("LOCKCH") != -1)
											{
												if (valueindex == item1.ischeckedobj)
												{
													if (c.Checked)
													{
														item1.ischeckedobj = valueindex;
													}
													else
													{
														item1.ischeckedobj = -1;
													}
												}
												else
												{
													if (item1.ischeckedobj > -1)
													{
														c.Checked = !c.Checked;
														return;
													}
													else
													{
														item1.ischeckedobj = valueindex;
													}
												}
											}
										}
									}

									item1.values[valueindex] = c.Checked;
									// LOCKT locks the row when checked and LOCKF locks it when
									// unchecked; any other non-empty text, LOCKCH alone included,
									// unlocks it. The lock is worked out again at the next bind.
									if (itemsinfo.onchanges[valueindex] != null)
									{
										if (itemsinfo.onchanges[valueindex].ToString() != "")
										{
											if (itemsinfo.onchanges[valueindex].IndexOf("LOCKT") != -1)
											{
												item1.islocked = c.Checked;
											}
											else if (itemsinfo.onchanges[valueindex].IndexOf("LOCKF") != -1)
											{
												item1.islocked = !c.Checked;
											}
											else
											{
												item1.islocked = false;
											}
										}
									}

									item1.isrowchanged = true;
									item1.isedited = true;
								}
							};
							holder.objects.Add(c);
							((ViewGroup)view).AddView(c);
							break;
						case 8://View
							// Read-only text with no handler; its Tag is set only at bind.
							TextView lbl_view = new TextView(_context);
							_createdviews.Add(lbl_view);
							lbl_view.SetWidth(Convert.ToInt32(itemsinfo.fieldsizes[i]));
							lbl_view.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
							lbl_view.SetTextColor(Color.ParseColor("#000000"));

							holder.objects.Add(lbl_view);
							((ViewGroup)view).AddView(lbl_view);
							break;
						case 20://buton
							// The button's action comes from the field's sourcetableandfilters
							// text. The tests run in this order and the first hit wins: "fx:",
							// "l:", "f:", "pchoose", and anything else takes a photo.
							Button b = new Button(_context);
							_createdviews.Add(b);
							b.SetWidth(32);
							b.SetHeight(32);
							b.Focusable = false;
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								b.Tag = tag;
							}

							if (itemsinfo.sourcetableandfilters[i].IndexOf("fx:")!=-1)
                            {
								// The part after the first ":" names a field whose value is the
								// file name; the tap opens a view intent for a URI built from the
								// url parameter, an agent files path and that name.
								b.Click += (object s, EventArgs e) =>
								{
									Button obj = (Button)s;
									ViewHolder holder1 = (ViewHolder)((LinearLayout)(obj).Parent).GetTag(Resource.Layout.drLineNormal);
									CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
									int valueindex = holder1.objects.IndexOf(obj);

									string fileindx = itemsinfo.sourcetableandfilters[valueindex].Split(':')[1];
									string filename = "";
									for (int i1 = 0; i1 < itemsinfo.fieldnms.Count; i1++)
									{
										if (itemsinfo.fieldnms[i1].Trim() == fileindx.Trim())
										{
											filename = Convert.ToString(item1.values[i1]);
											break;
										}
									}

									using (SolriRel.Tools.ParameterData proles = SolriRel.Tools.Parameters.GetLocalParameters())
									{
										Android.Net.Uri uri = Android.Net.Uri.Parse("http://" + proles.url + "//agent//XFiles//" + filename);
										Intent intent = new Intent(Intent.ActionView, uri);
										_context.StartActivity(intent);
									}
								};
							}
							else if (itemsinfo.sourcetableandfilters[i].IndexOf("l:")!=-1)
							{
								// The part after the first ":" is itself the file name, opened
								// under a files path on the url parameter.
								b.Click += (object s, EventArgs e) =>
								{
									Button obj = (Button)s;
									ViewHolder holder1 = (ViewHolder)((LinearLayout)(obj).Parent).GetTag(Resource.Layout.drLineNormal);
									CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
									int valueindex = holder1.objects.IndexOf(obj);

									string fileindx = itemsinfo.sourcetableandfilters[valueindex].Split(':')[1];

									using (SolriRel.Tools.ParameterData proles = SolriRel.Tools.Parameters.GetLocalParameters())
									{
										Android.Net.Uri uri = Android.Net.Uri.Parse("http://" + proles.url + "//Files//" + fileindx);
										Intent intent = new Intent(Intent.ActionView, uri);
										_context.StartActivity(intent);
									}
								};
							}
							else if (itemsinfo.sourcetableandfilters[i].IndexOf("f:")!=-1)
							{
								// Opens a child customForm whose number is the part after ":",
								// passing this row's rowid and the row itself, unless the row is
								// locked or another dialog is open.
								b.Click += (object s, EventArgs e) =>
								{
									if (!issettingvalues)
									{
										if (!_isnumericdialogopen)
										{
											_isnumericdialogopen = true;

											if (childdialog != null)
											{
												childdialog.Dispose();
											}
											childdialog = null;

											Button obj = (Button)s;
											ViewHolder holder1 = (ViewHolder)((LinearLayout)(obj).Parent).GetTag(Resource.Layout.drLineNormal);
											CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
											int valueindex = holder1.objects.IndexOf(obj);

											if (item1.islocked)
											{
												_isnumericdialogopen = false;
												return;
											}

											string[] fields = itemsinfo.sourcetableandfilters[valueindex].Split(':');

											childdialog = new SolriRel.Forms.Visit.customForm(_context, Convert.ToInt32(fields[1]), item1.rowid, item1);
											// On cancel, a row with childvalues gets 1 and the ok
											// image; otherwise a value already 1 is kept and
											// anything else becomes 0 with the x image. The row is
											// not marked edited here.
											childdialog.dlg.CancelEvent += delegate(object s1, EventArgs e1)
												{
													_isnumericdialogopen = false;
													childdialog.Dispose();
													childdialog = null;
													if (item1.childvalues != null)
													{
														item1.values[valueindex] = 1;
														obj.SetBackgroundResource(Resource.Drawable.ok);
													}
													else
													{
														if (item1.values[valueindex] != null)
														{
															if (Convert.ToInt32(item1.values[valueindex]) != 1)
															{
																item1.values[valueindex] = 0;
																obj.SetBackgroundResource(Resource.Drawable.x);
															}
														}
														else
														{
															item1.values[valueindex] = 0;
															obj.SetBackgroundResource(Resource.Drawable.x);
														}
													}
													GC.Collect(0);
												};
											// On dismiss the value becomes 1 with childvalues and
											// 0 without, even if it was 1 before, and the row is
											// marked edited.
											childdialog.dlg.DismissEvent += delegate(object s1, EventArgs e1)
												{
													_isnumericdialogopen = false;
													// Cancel raises CancelEvent first, which has already disposed it.
													if (childdialog != null)
														childdialog.Dispose();
													childdialog = null;
													if (item1.childvalues != null)
													{
														item1.values[valueindex] = 1;
													}
													else
													{
														item1.values[valueindex] = 0;
													}
													item1.isrowchanged = true;
													item1.isedited = true;

													if (item1.childvalues != null)
													{
														obj.SetBackgroundResource(Resource.Drawable.ok);
													}
													else
													{
														obj.SetBackgroundResource(Resource.Drawable.x);
													}

													GC.Collect(0);
												};


										}
									}
								};
							}
							else if (itemsinfo.sourcetableandfilters[i].IndexOf("pchoose") != -1)
							{
								b.Click -= (object s, EventArgs e) =>
								{
									return;
								};
								// A new name, "ph" plus a GUID plus ".jpg", is stored in the row
								// and the row is marked edited before the picker opens. The
								// activity's iscameraopened flag, not _isnumericdialogopen, keeps
								// out a second tap.
								b.Click += (object s, EventArgs e) =>
								{
									if (!issettingvalues)
									{
										if (!_isnumericdialogopen)
										{
											if (!_context.iscameraopened)
											{
												_context.iscameraopened = true;
												Button obj = (Button)s;
												ViewHolder holder1 = (ViewHolder)((LinearLayout)(obj).Parent).GetTag(Resource.Layout.drLineNormal);
												CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
												int valueindex = holder1.objects.IndexOf(obj);

												b.SetBackgroundResource(Resource.Drawable.photo_add);

												string pname = "ph" + System.Guid.NewGuid() + ".jpg";
												item1.values[valueindex] = pname;
												item1.isrowchanged = true;
												item1.isedited = true;
												_context.choosePath = pname;
												_context.ChooseAPicture(pname);

												GC.Collect(0);
											}
										}
									}
								};
							}
							else
							{
								b.Click -= delegate(object s, EventArgs e)
								{
									return;
								};
								// Uses the same file-name scheme, but the row is left unmarked and
								// is handed to the activity through selectedCustomList and
								// IsCustomListData before TakeAPicture.
								b.Click += delegate(object s, EventArgs e)
								{
									if (!issettingvalues)
									{
										if (!_isnumericdialogopen)
										{
											if (!_context.iscameraopened)
											{
												_context.iscameraopened = true;

												Button obj = (Button)s;
												ViewHolder holder1 = (ViewHolder)((LinearLayout)(obj).Parent).GetTag(Resource.Layout.drLineNormal);
												CustomListData item1 = items[Convert.ToInt32(((View)obj).Tag.ToString())];
												int valueindex = holder1.objects.IndexOf(obj);

												b.SetBackgroundResource(Resource.Drawable.photo_add);

												string pname = "ph" + System.Guid.NewGuid() + ".jpg";
												item1.values[valueindex] = pname;
												item1.isrowchanged = false;
												item1.isedited = false;
												_context.IsCustomListData = true;
												_context.selectedCustomList = item1;
												_context.TakeAPicture(pname);
												GC.Collect(0);
											}
										}
									}
								};
							}
							holder.objects.Add(b);
							((ViewGroup)view).AddView(b);
							break;
						default:
							break;
					}
				}

				// Stored with the layout id as the tag key; every handler reads it back from the
				// row view with the same key.
				view.SetTag(Resource.Layout.drLineNormal, holder);
			}
			else
			{
				holder = (ViewHolder)view.GetTag(Resource.Layout.drLineNormal);
			}

			// The lock is worked out at every bind, for a recycled row view too. The first
			// LOCKT or LOCKF checkbox with a value decides it. A null LOCKT value does not
			// stop the search, but a null LOCKF value locks the row.
			bool locked = false;
			for (int i = 0; i < itemsinfo.fieldtypes.Count; i++)
			{
				int objtype = Convert.ToInt32(itemsinfo.fieldtypes[i]);
				if (objtype == 6)
				{
					if (itemsinfo.onchanges[i] != null)
					{
						if (itemsinfo.onchanges[i].IndexOf("LOCKT") != -1)
						{
							if (item.values[i] != null)
							{
								locked = Convert.ToBoolean(item.values[i]);
								break;
							}
							else
							{
								locked = false;
							}
						}
						else if (itemsinfo.onchanges[i].IndexOf("LOCKF") != -1)
						{
							if (item.values[i] != null)
							{
								locked = !Convert.ToBoolean(item.values[i]);
								break;
							}
							else
							{
								locked = true;
								break;
							}
						}
					}
				}
			}
			// This replaces any lock set by a checkbox click, so the stored checkbox values decide
			// the lock at each bind.
			item.islocked = locked;


			// A non-empty color is parsed by Color.ParseColor and wins. Otherwise mandatory rows
			// not yet edited are IndianRed and all others are white.
			if (item.color != "")
			{
				view.SetBackgroundColor(Color.ParseColor(item.color));
			}
			else
			{
				if (item.ismandatory)
				{
					if (item.isedited == false)
					{
						view.SetBackgroundColor(Color.IndianRed);
					}
					else
					{
						view.SetBackgroundColor(Color.White);
					}
				}
				else
				{
					view.SetBackgroundColor(Color.White);
				}
			}


			// Handlers ignore changes while this is true. The catch below swallows any bind
			// failure, leaving the rest of that row's fields as they were, and the flag is still
			// cleared afterwards.
			issettingvalues = true;
			try
			{
				for (int i = 0; i < itemsinfo.fieldtypes.Count; i++)
				{
					int objtype = Convert.ToInt32(itemsinfo.fieldtypes[i]);
					switch (objtype)
					{
						case 0://Lookup
						case 1:
							Spinner spn = (Spinner)holder.objects[i];
							// The handler is detached while the selection is set and attached
							// again afterwards.
							spn.ItemSelected -= spn_Selected;

							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								spn.Tag = tag;
							}
							// A lookup with no source table has no adapter to match the value against.
							if (item.values[i] != null && holder.adapters[i] != null)
							{
								// The stored id is matched against the lookup ids; no match, or no
								// stored value, selects position 0.
								bool ismatched = false;
								for (int j = 0; j < holder.adapters[i].Count; j++)
								{
									if (holder.adapters[i][j].Id == Convert.ToInt32(item.values[i]))
									{
										ismatched = true;
										spn.SetSelection(j, true);
										break;
									}
								}
								if (!ismatched)
								{
									spn.SetSelection(0, true);
								}
							}
							else
							{
								spn.SetSelection(0, true);
							}
							spn.ItemSelected += spn_Selected;
							break;
						case 2://String
						case 3://String
							EditText et_alfa = (EditText)holder.objects[i];
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								et_alfa.Tag = tag;
							}
							if (item.values[i] != null)
							{
								et_alfa.Text = Convert.ToString(item.values[i]);
							}
							else
							{
								et_alfa.Text = "";
							}
							break;
						case 4://number
						case 10://double
						case 11://double
							EditText et_nmr = (EditText)holder.objects[i];
							// A null value reads as 0. Without DIGITAUTO, a value between 0 and 1
							// shows only the digits after the separator, so 0.25 shows "25". That
							// is the form the range check reads back for type 11 fields.
							double dd = Convert.ToDouble(item.values[i]);
							string value = dd.ToString();
							if (itemsinfo.onchanges[i].ToString()!= "DIGITAUTO")
							{
								if (dd > 0 && dd < 1)
								{
									value = value.Split(ci.NumberFormat.NumberDecimalSeparator[0])[1];
								}
							}
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								et_nmr.Tag = tag;
							}
							et_nmr.Text = value;
							break;
						case 5://date
							EditText et_dt = (EditText)holder.objects[i];
							string vl = "";
							if (item.values[i] != null)
							{
								// Dates show as dd.MM.yyyy, the same form datedialog_GetDate
								// writes.
								vl = string.Format("{0:dd.MM.yyyy}", Convert.ToDateTime(item.values[i]));
							}
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								et_dt.Tag = tag;
							}
							et_dt.Text = vl;
							break;
						case 6://check
							CheckBox cb = (CheckBox)holder.objects[i];
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								cb.Tag = tag;
							}
							if (item.values[i] != null)
							{
								cb.Checked = Convert.ToBoolean(item.values[i]);
							}
							else
							{
								cb.Checked = false;
							}
							break;
						case 8://label
							TextView lbl_view = (TextView)holder.objects[i];
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								lbl_view.Tag = tag;
							}
							lbl_view.Text = Convert.ToString(item.values[i]);
							break;
						case 20://buton
							Button b = (Button)holder.objects[i];
							using (Java.Lang.String tag = new Java.Lang.String(position.ToString()))
							{
								b.Tag = tag;
							}

							// Photo buttons show photo_add once a file name is stored. Child-form
							// buttons show ok only for the value "1".
							if (itemsinfo.sourcetableandfilters[i] == "pht")
							{
								if (item.values[i] != null)
								{
									b.SetBackgroundResource(Resource.Drawable.photo_add);
								}
								else
								{
									b.SetBackgroundResource(Resource.Drawable.photo);
								}
							}
							else if (itemsinfo.sourcetableandfilters[i] == "pchoose")
							{
								if (item.values[i] != null)
								{
									b.SetBackgroundResource(Resource.Drawable.photo_add);
								}
								else
								{
									b.SetBackgroundResource(Resource.Drawable.photo);
								}
							}
							else
							{
								// Any other button text leaves the background unchanged.
								if (itemsinfo.sourcetableandfilters[i].IndexOf("f:") != -1)
								{
									if (item.values[i] != null)
									{
										if (Convert.ToString(item.values[i]) == "1")
										{
											b.SetBackgroundResource(Resource.Drawable.ok);
										}
										else
										{
											b.SetBackgroundResource(Resource.Drawable.x);
										}
									}
									else
									{
										b.SetBackgroundResource(Resource.Drawable.x);
									}
								}
							}
							break;
						default:
							break;
					}
				}
			}
			catch
			{
			}
			issettingvalues = false;

			return view;
		}

		/// <summary>
		/// Stores the Id of the picked LookupData in the row and marks the row edited. The
		/// spinner's item id is used as the adapter position, which ArrayAdapter makes equal; with
		/// no selection the value becomes -1. Row and field are found through the Tag position and
		/// holder.objects, as in the other handlers.
		/// </summary>
		void spn_Selected(object s, AdapterView.ItemSelectedEventArgs e)
		{
			if (!issettingvalues)
			{
				Spinner c = (Spinner)s;
				if (c.SelectedItemId > -1)
				{
					ViewHolder holder1 = (ViewHolder)((LinearLayout)((View)c).Parent).GetTag(Resource.Layout.drLineNormal);
					CustomListData item1 = items[Convert.ToInt32(((View)c).Tag.ToString())];
					int valueindex = holder1.objects.IndexOf(c);

					ArrayAdapter<LookupData> w = (ArrayAdapter<LookupData>)((Spinner)s).Adapter;

					LookupData seciliDeger = w.GetItem((int)((Spinner)s).SelectedItemId);

					item1.isrowchanged = true;
					item1.isedited = true;
					item1.values[valueindex] = seciliDeger.Id;
				}
				else
				{
					ViewHolder holder1 = (ViewHolder)((LinearLayout)((View)c).Parent).GetTag(Resource.Layout.drLineNormal);
					CustomListData item1 = items[Convert.ToInt32(((View)c).Tag.ToString())];
					int valueindex = holder1.objects.IndexOf(c);

					item1.isrowchanged = true;
					item1.isedited = true;
					item1.values[valueindex] = -1;
				}
			}
		}
	}
}
