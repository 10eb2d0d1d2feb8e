/*
 * Builds a data-entry form at run time from layout rows read from XML files. Each field is filled
 * from a saved OutMobileData record, from a dialog's child values when a row is being edited, or
 * from defaults. PrepareCustomScreen reads the layout definitions on a worker thread and posts
 * CreateTabs to the UI thread first, then one creator per field, so the tabs exist before
 * GetTabLayout looks them up. Each creator adds its views to a tab layout and records them in
 * createdviews, and most also add a ListContainer to createdlistdata linking a layout id and field
 * name to the views that hold the value. Button fields carry their action in the view's Tag, and
 * CustomSor_DlgConfirmClick picks where the app goes after a confirmation dialog from the
 * App.Current flags.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Locations;
using Android.Views.InputMethods;
using Android.Net;
using Android.Provider;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using SolriRel.Adapters;
using System.Data;
using System.Globalization;
using SolriRel.Adapters.Custom;

namespace SolriRel.Forms.Visit
{
    public partial class customForm : IDisposable
    {
        /// <summary>
        /// Builds a full-width button for a layout row whose click behaviour is chosen from the
        /// row's formatstr and unboundscript values, then registers it like the other field
        /// creators. The row id becomes both the view id and the ListContainer layoutid, so the
        /// view and its list entry share one key.
        /// </summary>
        void CreateButtonLayout(DataRow dr, string ptabname)    //TIKLAMA OLAYLAR
        {
            // The horizontal row holds only the button here; it is attached to the tab layout
            // further down, after the click handler has been wired.
            using (LinearLayout lnrlayout = new LinearLayout(activity))
            {
                lnrlayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                lnrlayout.Orientation = Android.Widget.Orientation.Horizontal;

                Button unboundlayout = new Button(activity);
                // The id column must convert to Int32; a DBNull or non-numeric id throws here,
                // before any view is attached.
                unboundlayout.Id = Convert.ToInt32(dr["id"]);
                unboundlayout.SetText(dr["caption"].ToString(), TextView.BufferType.Normal);
                unboundlayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // The Tag packs four values joined by '@' in a fixed order: formatstr,
                // sourcetable, sourcefilter, unboundscript. For example formatstr "BRK", an empty
                // table, an empty filter and script "GPS" give "BRK@@@GPS", which splits back into
                // four parts, so tg[0] is the format and tg[3] the script. A value that itself
                // contains '@' shifts every later part.
                unboundlayout.Tag = dr["formatstr"].ToString() + "@" + dr["sourcetable"].ToString() + "@" + dr["sourcefilter"].ToString() + "@" + dr["unboundscript"].ToString();
                unboundlayout.Click += (s, e) =>
                    {
                        // The tag is read back from the clicked button rather than from dr, so the
                        // handler decodes whatever the Tag holds at click time.
                        string[] tg = (((s as Button).Tag).ToString()).Split('@');

                        #region EGER KONUM SEÇİLDİYSE
                        // A GPS script takes priority over formatstr: the actions below are
                        // checked only when unboundscript is not "GPS", because this branch always
                        // returns.
                        if (tg[3] == "GPS")
                        {
                            activity.RunOnUiThread(() =>
                            {
                                activity.OnContentChanged();
                                Toast.MakeText(activity, Language.GET_MSG_KONUMALINIYOR(), ToastLength.Short).Show();
                            });


                            // A latitude of exactly 0 is treated as no fix yet. Any other value
                            // counts as located and sets _isgpsok, which this handler never
                            // clears.
                            if (App.Current.lat != 0)
                            {
                                _isgpsok = true;
                                activity.RunOnUiThread(() =>
                                {
                                    activity.OnContentChanged();
                                    Toast.MakeText(activity, Language.GET_MSG_KONUMALINDI(), ToastLength.Long).Show();
                                });
                                

                                // With no network the lookup throws an IOException, and with no
                                // geocoding service it may return null; either way the address
                                // counts as not found.
                                Address ad = null;
                                try
                                {
                                    // Asks for at most one address for the stored coordinates;
                                    // FirstOrDefault leaves ad null when the returned list is
                                    // empty.
                                    ad = new Geocoder(activity).GetFromLocation(App.Current.lat, App.Current.lng, 1).FirstOrDefault();
                                }
                                catch { }
                                if (ad != null)
                                {
                                    StringBuilder deviceAddress = new StringBuilder();
                                    // MaxAddressLineIndex is inclusive, hence the <= bound. Each
                                    // line is followed by a comma and a line break, so two lines
                                    // "A" and "B" become "A," and "B," on separate lines; an index
                                    // of -1 gives an empty message.
                                    for (int i = 0; i <= ad.MaxAddressLineIndex; i++)
                                        deviceAddress.Append(ad.GetAddressLine(i)).AppendLine(",");

                                    activity.RunOnUiThread(() =>
                                   {
                                       using (AlertDialog.Builder alert = new AlertDialog.Builder(activity))
                                       {
                                           // The address is shown in a message-only dialog with no
                                           // buttons set.
                                           alert.SetMessage(deviceAddress.ToString());
                                           alert.Show();
                                       }
                                   });
                                }
                                else
                                {
                                    activity.RunOnUiThread(() =>
                                   {
                                       using (AlertDialog.Builder alert = new AlertDialog.Builder(activity))
                                       {
                                           // Geocoding that failed or found nothing ends here with
                                           // a fixed message instead of an address.
                                           alert.SetMessage("ADRES ALINAMADI!");
                                           alert.Show();
                                       }
                                   });
                                }
                            }
                            else
                            {
                                // Without a fix only a toast is shown, and _isgpsok is left as it
                                // was.
                                activity.RunOnUiThread(() =>
                                {
                                    activity.OnContentChanged();
                                    Toast.MakeText(activity, Language.GET_MSG_KONUMALINAMDI(), ToastLength.Long).Show();
                                });
                            }


                            return;
                        }
                        #endregion

                        #region EGER GERİ BUTONU SEÇİLDİYSE
                        // "CHK" in formatstr leaves the first visit screen. The button state is
                        // stored before the activity finishes, and cmVisit is written before
                        // ResetApp is called.
                        if (tg[0] == "CHK")
                        {
                            // The state is keyed by tg[3], the row's unboundscript, and is stored
                            // while the screen is still open.
                            AddFirstVisitButtonState(tg[3]);

                            // Cleared before Finish, so the flag already reads false when the
                            // activity goes away and the app resets.
                            App.Current.isvisitfirstscreen = false;
                            activity.Finish();

                            // Same exit sequence as the fallback case of
                            // CustomSor_DlgConfirmClick: finish, write cmVisit, then ResetApp.
                            Tools.Parameters.WriteCrashCommand(enumCrashCommand.cmVisit);
                            Tools.Parameters.ResetApp();

                            return;
                        }
                        #endregion

                        #region EĞER BARKODDAN BİR DEĞER OKUTMASI İSTENDİYSE
                        if (tg[0] == "BRK")
                        {
                            // A single scanner is created lazily for the form and reused on later
                            // clicks.
                            if (scanner == null)
                                scanner = new ZXing.Mobile.MobileBarcodeScanner(activity);

                            scanner.UseCustomOverlay = false;

                            // Only language index 0 gets these Turkish texts; other languages keep
                            // whatever the scanner already holds from its defaults or from an
                            // earlier scan.
                            if (App.Current.langinx == 0)
                            {
                                scanner.CameraUnsupportedMessage = "Kameranız bu işlem için uyumsuz!!!";
                                scanner.TopText = "Kamerayı 6 cm uzaklıkta sabitleyiniz.";
                                scanner.BottomText = "Barkod otomatik okuyuncaya kadar bekleyiniz.!";

                            }


                            // The result is handled in a continuation. Cancelled or faulted scans
                            // are ignored, and only a completed task passes its result, the
                            // button, the layout row and the decoded tag to HandleScanResultBtn.
                            scanner.Scan().ContinueWith(t =>
                            {
                                if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                                    HandleScanResultBtn(t.Result, (s as Button), dr, tg);

                            });


                            return;
                        }
                        #endregion

                        #region RESİM DOSYA BAĞLANTISI AÇILDIYSA
                        if (tg[0].IndexOf("FL:") != -1)
                        {
                            string fln = tg[0].Split(':')[1];
                            using (SolriRel.Tools.ParameterData pd = Parameters.GetLocalParameters())
                            {
                                Android.Net.Uri uri = Android.Net.Uri.Parse("http://" + pd.url + "//agent//XFiles//" + fln);
                                Intent intent = new Intent(Intent.ActionView, uri);
                                activity.StartActivity(intent);
                            }
                        }
                        else if (tg[0].IndexOf("FM:") != -1)
                        {
                            // "FM:" puts the active poi id in front of the name: poi 42 with
                            // "FM:_photo.jpg" gives "42_photo.jpg". The FL check runs first, so a
                            // formatstr containing both markers opens the FL file.
                            string fln = App.Current.activepoi_id.ToString() + tg[0].Split(':')[1];
                            using (SolriRel.Tools.ParameterData pd = Parameters.GetLocalParameters())
                            {
                                Android.Net.Uri uri = Android.Net.Uri.Parse("http://" + pd.url + "//agent//XFiles//" + fln);
                                Intent intent = new Intent(Intent.ActionView, uri);
                                activity.StartActivity(intent);
                            }
                        }
                        #endregion

                    };
                // The button goes into createdviews as well, alongside the form's other created
                // views.
                lnrlayout.AddView(unboundlayout);
                createdviews.Add(unboundlayout);

                // GetTabLayout must find the tab named in the attachment row, so CreateTabs has to
                // have run first. Otherwise this throws and no ListContainer is added for the
                // button.
                LinearLayout tablnrayout = GetTabLayout(ptabname);
                if (tablnrayout == null)
                    throw new Exception(Tools.Messages.WARN_OBJECTNOTFOUND() + "!");
                tablnrayout.AddView(lnrlayout);

                ListContainer dc = new ListContainer();
                dc.layoutid = Convert.ToInt32(dr["id"]);
                dc.caption = dr["caption"].ToString();
                dc.dataobject = unboundlayout;
                dc.fieldnm = dr["fieldnm"].ToString();
                dc.fieldtype = Convert.ToInt32(dr["typ"]);

                // isgps mirrors the GPS branch of the click handler. One GPS button is enough to
                // set _isgpscheck, and nothing here clears it.
                dc.isgps = (dr["unboundscript"].ToString() == "GPS");
                if (dc.isgps)
                    _isgpscheck = true;

                // A button holds no value of its own, so data starts as null.
                dc.data = null;
                createdlistdata.Add(dc);
            }
        }

        /// <summary>
        /// Creates a read-only calculated field: a disabled, non-focusable AutoCompleteTextView
        /// next to an optional caption. Its text comes from a saved record, from customer or
        /// material data for a new entry, or from a dialog's child values, or the field becomes the
        /// form total when formatstr is "TOTAL". The view is added to createdviews, but no
        /// ListContainer is created for it here.
        /// </summary>
        void CreateUnboundLayout(DataRow dr, string ptabname)
        {
            using (LinearLayout lnrlayout = new LinearLayout(activity))
            {
                lnrlayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                lnrlayout.Orientation = Android.Widget.Orientation.Horizontal;

                // An empty caption gives a field with no label.
                if (dr["caption"].ToString() != "")
                {
                    using (TextView unbColumnCaption = new TextView(activity))
                    {
                        // Caption width is a fixed 70 here; unlike the int/decimal field, no
                        // FRMLBLW parameter changes it.
                        unbColumnCaption.SetWidth(70);
                        unbColumnCaption.Text = dr["caption"].ToString();
                        unbColumnCaption.SetTextColor(Android.Graphics.Color.Black);
                        lnrlayout.AddView(unbColumnCaption);
                    }
                }
                AutoCompleteTextView unboundlayout = new AutoCompleteTextView(activity);
                unboundlayout.Id = Convert.ToInt32(dr["id"]);
                unboundlayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // Disabled and non-focusable, so the user cannot type into it and only code sets
                // its text.
                unboundlayout.Enabled = false;
                unboundlayout.Focusable = false;
                lnrlayout.AddView(unboundlayout);
                createdviews.Add(unboundlayout);

                LinearLayout tablnrayout = GetTabLayout(ptabname);
                if (tablnrayout == null)
                    throw new Exception(Tools.Messages.WARN_OBJECTNOTFOUND() + "!");
                tablnrayout.AddView(lnrlayout);

                #region EĞER TOPLAMSA

                // isdatl picks the source of the value. True loads from OutMobileData, and false
                // uses the dialog's child values or the total. Inside a dialog whose
                // mastercustomdata has childvalues, the stored table is skipped.
                bool isdatl = true;
                if (dlg != null)
                {
                    if (mastercustomdata.childvalues != null)
                    {
                        //DÜZENLE SEÇERKEN
                        isdatl = false;
                    }
                }

                // A TOTAL field remembers this view in lblTotal, sets istotal and keeps
                // unboundscript as totalformula, and it never reads a saved record. If several
                // TOTAL rows exist, the last one created is the one kept.
                if (dr["formatstr"].ToString() == "TOTAL")
                {
                    isdatl = false;
                    lblTotal = unboundlayout;
                    istotal = true;
                    totalformula = dr["unboundscript"].ToString();
                }

                if (isdatl)
                {
                    using (TConnection dc = new TConnection())
                    {
                        using (TQuery dq = new TQuery(dc))
                        {

                            // Inside a dialog the lookup is narrowed to the current master record
                            // through masterkeyid.
                            string masterkey = "";
                            if (dlg != null)
                                masterkey = " and masterkeyid = " + masterkeyid.ToString();

                            // The saved value is identified by uniqueid, poi, form and layout id.
                            // Only uniqueid is quoted, with its single quotes doubled, and a null
                            // _uniqueid is searched as an empty string. The other values are
                            // numbers written into the text.
                            dq.Open("select * from OutMobileData " +
                            " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "'" +
                            "   and poiid = " + App.Current.activepoi_id.ToString() +
                            "   and formid = " + customid.ToString() +
                            "   and layoutid = " + dr["id"].ToString() +
                            masterkey);


                            if (dq.NextRecord())
                            {
                                // The column named by fieldnm is read from the first matching
                                // record, and further matches are ignored.
                                unboundlayout.Text = dq.GetValue(dr["fieldnm"].ToString()).ToString();
                            }
                            else //EĞER YENİ GİRİŞİ İSE DEĞERLERİ AKTAR
                            {
                                // For a new entry, customer data takes priority over material data
                                // when both flags are set; with neither flag the field stays
                                // empty.
                                if (App.Current.iscustomerinfo)//EĞER MÜŞTERİ ZİYARETLERİNDEN CAGRILDIYSA
                                {
                                    // An activepoi_id of -1 means no customer is selected, and the
                                    // field then stays empty.
                                    if (App.Current.activepoi_id != -1)//EĞER MÜŞTERI SEÇİLDİYSE
                                    {
                                        using (DataSet pds = DataTools.ConvertToDataSet("pois.xml"))
                                        {
                                            using (DataView pdv = pds.Tables[0].DefaultView)
                                            {
                                                // Picks the selected customer's row from pois.xml by
                                                // id; no match leaves the field empty.
                                                pdv.RowFilter = " id = " + App.Current.activepoi_id.ToString();
                                                if (pdv.Count > 0)
                                                {
                                                    // targetfieldnm can hold several names separated by
                                                    // '|', and only the first is used as the column: for
                                                    // "city|district" the text comes from the city
                                                    // column. A column that does not exist throws, and
                                                    // the empty catch leaves the field blank.
                                                    string[] fl = dr["targetfieldnm"].ToString().Split('|');
                                                    try
                                                    {
                                                        //eğer null'a geçtiyse bazı buguglardan dolayı
                                                        unboundlayout.Text = pdv[0][fl[0]].ToString();
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (App.Current.ismerchinfo)//EĞER MALZEMELERDEN
                                {
                                    // No id filter is applied here, so the first row of merch.xml
                                    // supplies the value.
                                    using (DataSet pds = DataTools.ConvertToDataSet("merch.xml"))
                                    {
                                        using (DataView pdv = pds.Tables[0].DefaultView)
                                        {
                                            if (pdv.Count > 0)
                                            {
                                                string[] fl = dr["targetfieldnm"].ToString().Split('|');

                                                try
                                                {
                                                    //eğer null'a geçtiyse bazı buguglardan dolayı
                                                    unboundlayout.Text = pdv[0][fl[0]].ToString();
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                else //EĞER EDITLERI TOPLAMAK BURAYAKADAR GELINDIİYSE
                {
                    // While lblTotal is still null, the field copies its value from the child
                    // entry with the same layout id, and a null stored value leaves it empty. Once
                    // a TOTAL field has set lblTotal, every later field reaching this branch, the
                    // TOTAL field itself included, only resets the total text to "0".
                    if (lblTotal == null)
                    {
                        for (int i = 0; i < mastercustomdata.childvalues.Count; i++)
                        {
                            if (mastercustomdata.childvalues[i].layoutid == Convert.ToInt32(dr["id"]))
                            {
                                if (mastercustomdata.childvalues[i].dataobject == null)
                                    break;

                                unboundlayout.Text = mastercustomdata.childvalues[i].dataobject.ToString();
                                break;
                            }
                        }
                    }
                    else
                        lblTotal.Text = "0";
                }
                #endregion

            }
        }

        /// <summary>
        /// Creates a number field split into two EditTexts, the whole part and the fractional part,
        /// filled through a KeyPadDialog instead of the soft keyboard. Values come from a default
        /// first, then from a saved OutMobileData record, or from a dialog's child values when
        /// editing. The ListContainer keeps both views, in dataobject and dataobject2.
        /// </summary>
        private void CreateNumericIntDecimalEditTextLayout(DataRow dr, string ptabname)
        {
            using (LinearLayout lnrlayout = new LinearLayout(activity))
            {
                lnrlayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                lnrlayout.Orientation = Android.Widget.Orientation.Horizontal;

                if (dr["caption"].ToString() != "")
                {
                    using (TextView numColumnCaption = new TextView(activity))
                    {
                        numColumnCaption.SetWidth(70);
                        // A form can override the caption width with a parameter keyed "FRMLBLW_"
                        // plus the form id and an underscore. The returned string is split on '_',
                        // and its third part, when there is one, becomes the width, so a value
                        // such as "a_b_150" gives 150. A non-numeric third part throws from
                        // Convert.
                        if (Parameters.IsParamIndexExists("FRMLBLW_" + customid.ToString() + "_"))
                        {
                            string[] ls = Parameters.IsParamIndexVal("FRMLBLW_" + customid.ToString() + "_").Split('_');
                            if (ls.Length > 2)
                            {
                                numColumnCaption.SetWidth(Convert.ToInt32(ls[2]));
                            }
                        }

                        numColumnCaption.Text = dr["caption"].ToString();
                        numColumnCaption.SetTextColor(Android.Graphics.Color.Black);
                        lnrlayout.AddView(numColumnCaption);
                    }
                }

                // Both parts are 80 wide and non-focusable, so tapping them raises Click and opens
                // the key pad rather than the keyboard.
                EditText numlayout = new EditText(activity);
                numlayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                numlayout.SetWidth(80);
                numlayout.Focusable = false;

                lnrlayout.AddView(numlayout);
                createdviews.Add(numlayout);
                // Only one key pad is kept at a time: an earlier one is disposed before a new one
                // is built for the tapped EditText. Its dismiss handler disposes it and clears
                // keypaddialog, so the next tap starts fresh.
                numlayout.Click += (s, e) =>
                {
                    if (keypaddialog != null)
                        keypaddialog.Dispose();
                    keypaddialog = null;

                    keypaddialog = new KeyPadDialog(activity, s as EditText, true);
                    keypaddialog.dlg.DismissEvent += (s1, e1) =>
                        {
                            if (keypaddialog != null)
                                keypaddialog.Dispose();
                            keypaddialog = null;
                        };
                };

                // The fractional part uses the same key pad logic as the whole part, and both
                // share the keypaddialog field.
                EditText numlayout2 = new EditText(activity);
                numlayout2.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                numlayout2.SetWidth(80);
                numlayout2.Focusable = false;
                numlayout2.Click += (s, e) =>
                {
                    if (keypaddialog != null)
                        keypaddialog.Dispose();
                    keypaddialog = null;

                    keypaddialog = new KeyPadDialog(activity, s as EditText, true);
                    keypaddialog.dlg.DismissEvent += (s1, e1) =>
                        {
                            if (keypaddialog != null)
                                keypaddialog.Dispose();
                            keypaddialog = null;
                        };

                };

                lnrlayout.AddView(numlayout2);
                createdviews.Add(numlayout2);

                #region BURASI YENİ GİRİSLERE VARSAYILAN DEĞERİ VERME KISMI

                // isf records that a default was applied; it later stops a saved zero from
                // overwriting that default.
                bool isf = false;
                try
                {

                    if (dr["defval"].ToString().Trim() != "")
                    {
                        // Commas are turned into dots so both decimal marks work: "12,5" and
                        // "12.5" both give "12" and "5". A default with no mark, such as "7", puts
                        // "0" in the fractional part. With more than one mark, only the first two
                        // parts are used, so "12.3.4" gives "12" and "3".
                        string[] sp = dr["defval"].ToString().Trim().Replace(',', '.').Split('.');
                        if (sp.Length > 0)
                        {
                            isf = true;
                            numlayout.Text = sp[0];

                            if (sp.Length > 1)
                                numlayout2.Text = sp[1];
                            else
                                numlayout2.Text = "0";
                        }
                    }
                }
                catch { }

                #endregion

                // The tab must already exist; otherwise this throws before the saved value is
                // loaded and before the ListContainer is added.
                LinearLayout tablnrayout = GetTabLayout(ptabname);
                if (tablnrayout == null)
                    throw new Exception(Tools.Messages.WARN_OBJECTNOTFOUND() + "!");
                tablnrayout.AddView(lnrlayout);

                #region BU KISIM CİHAZ DÖNDÜĞÜNDE TETİKLENEN KISIMDIR DÖNÜŞÜMLÜÜ VE ACİK KALMISSORUDAN ALIYOR
                // Same source choice as the calculated field. Inside a dialog with childvalues the
                // values come from the child list instead of OutMobileData.
                bool isdatl = true;
                if (dlg != null)
                {
                    if (mastercustomdata.childvalues != null)
                    {
                        //DÜZENLE SEÇERKEN
                        isdatl = false;
                    }
                }

                if (isdatl)
                {
                    using (TConnection dcn = new TConnection())
                    {
                        using (TQuery dq = new TQuery(dcn))
                        {
                            string masterkey = "";
                            if (dlg != null)
                                masterkey = " and masterkeyid = " + masterkeyid.ToString();

                            dq.Open("select * from OutMobileData " +
                            " where uniqueid = '" + (_uniqueid ?? "").Replace("'", "''") + "'" +
                            "   and poiid = " + App.Current.activepoi_id.ToString() +
                            "   and formid = " + customid.ToString() +
                            "   and layoutid = " + dr["id"].ToString() +
                            masterkey);

                            // The first matching record is used, and its stored value must convert
                            // to a double.
                            if (dq.NextRecord())
                            {
                                CultureInfo ci = CultureInfo.CurrentCulture;
                                double tt = Convert.ToDouble(dq.GetValue(dr["fieldnm"].ToString()));

                                bool isss = true;
                                // A stored 0 is shown only when no default was applied; with a
                                // default, the default stays on screen.
                                if (tt == 0)
                                {
                                    if (isf)//AKSİ TAKDİRDE NULL KALACAK
                                        isss = false;
                                }

                                if (isss)
                                {
                                    // The number is written with the current culture and split at
                                    // the first character of the culture's currency decimal
                                    // separator. In a culture that uses "," for both, 3.5 becomes
                                    // "3,5", giving "3" and "5", and the single digit is padded to
                                    // "50". The value 4 gives "4" and "00", and 3.125 keeps "125".
                                    string[] sp = tt.ToString().Split(ci.NumberFormat.CurrencyDecimalSeparator[0]);
                                    if (sp.Length > 1)
                                    {
                                        numlayout.Text = sp[0];
                                        numlayout2.Text = sp[1];
                                        if (numlayout2.Text.Length == 1)
                                            numlayout2.Text = numlayout2.Text + "0";
                                    }
                                    else
                                    {
                                        numlayout.Text = sp[0];
                                        numlayout2.Text = "00";
                                    }
                                }
                            }
                        }
                    }
                }
                else //EĞER EDITLERI TOPLAMAK BURAYAKADAR GELINDIİYSE
                {
                    // Copies both parts from the child entry with this layout id. A null
                    // dataobject stops the search and leaves the fields as they were, which may
                    // still show the default.
                    for (int i = 0; i < mastercustomdata.childvalues.Count; i++)
                    {
                        if (mastercustomdata.childvalues[i].layoutid == Convert.ToInt32(dr["id"]))
                        {
                            if (mastercustomdata.childvalues[i].dataobject == null)
                                break;

                            numlayout.Text = mastercustomdata.childvalues[i].dataobject.ToString();
                            numlayout2.Text = mastercustomdata.childvalues[i].dataobject2.ToString();
                            break;
                        }
                    }
                }
                #endregion

                // Both EditTexts go into one ListContainer, the whole part in dataobject and the
                // fraction in dataobject2; no caption is stored for this type.
                ListContainer dc = new ListContainer();
                dc.layoutid = Convert.ToInt32(dr["id"]);
                dc.dataobject = numlayout;
                dc.dataobject2 = numlayout2;
                dc.fieldnm = dr["fieldnm"].ToString();
                dc.fieldtype = Convert.ToInt32(dr["typ"]);

                dc.data = null;
                createdlistdata.Add(dc);
            }
        }

        /// <summary>
        /// ÖN TARAFTA GÖRÜLECEK OLAN FORMU OLUŞTURUR (ZİYARET,MÜŞTERİ VS)
        /// </summary>
        void PrepareCustomScreen()
        {
            // The progress dialog cannot be cancelled by the user and is closed by the worker
            // thread once every matching row has been posted.
            ProgressDialog progressDialog = ProgressDialog.Show(activity, Tools.Messages.TXT_LOADING(),
                Tools.Messages.TXT_PLEASEWAIT(), false, false);

            // Reading the XML files and matching rows runs off the UI thread, and every view
            // change is posted back with RunOnUiThread. Posted actions run in the order they were
            // posted, so CreateTabs runs before any field creator.
            System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    try
                    {
                        using (DataSet layoutDs = DataTools.ConvertToDataSet("mobilelayouts.xml"))
                        {
                            using (DataSet attlayoutDs = DataTools.ConvertToDataSet("mobileattlayouts.xml"))
                            {
                                // CreateTabs receives the whole attachment table because it builds
                                // one tab per distinct Tabname of this form.
                                activity.RunOnUiThread(() =>
                                    {
                                        CreateTabs(attlayoutDs.Tables[0]);
                                    });


                                // Each attachment row of this form is matched to layout rows by
                                // id. Rows are posted in attachment-table order, which sets the
                                // order of fields within each tab.
                                for (int i = 0; i < attlayoutDs.Tables[0].Rows.Count; i++)
                                {
                                    // attlayoutDd and layoutRow are declared inside the loops, so
                                    // each posted lambda captures its own rows rather than the
                                    // last ones.
                                    DataRow attlayoutDd = attlayoutDs.Tables[0].Rows[i];
                                    if (Convert.ToInt32(attlayoutDd["mobileformid"]) == customid)
                                    {
                                        for (int j = 0; j < layoutDs.Tables[0].Rows.Count; j++)
                                        {
                                            if (Convert.ToInt32(layoutDs.Tables[0].Rows[j]["id"]) == Convert.ToInt32(attlayoutDd["mobileformlayoutid"]))
                                            {
                                                DataRow layoutRow = layoutDs.Tables[0].Rows[j];
                                                // typ picks the creator; a value with no case, such
                                                // as 9, adds nothing for that row.
                                                switch (Convert.ToInt32(layoutDs.Tables[0].Rows[j]["typ"]))
                                                {
                                                    case 1:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateSingleSelectLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 2:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateEditTextLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 3:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateLongEditTextLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 4:
                                                        activity.RunOnUiThread(() =>
                                                            {

                                                                CreateNumericEditTextLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 5:
                                                        activity.RunOnUiThread(() =>
                                                            {

                                                                CreateDateEditLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 6:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateCheckLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 7:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateGridLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 8:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateUnboundLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 10:
                                                        activity.RunOnUiThread(()=> {
                                                            CreateNumericIntDecimalEditTextLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                        });
                                                        break;
                                                    case 20:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateButtonLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;
                                                    case 21:
                                                        activity.RunOnUiThread(() =>
                                                            {
                                                                CreateSignLayout(layoutRow, attlayoutDd["Tabname"].ToString());
                                                            });
                                                        break;

                                                }
                                                // A generation-0 collection runs after every matched
                                                // layout row.
                                                GC.Collect(0);
                                            }
                                        }

                                    }

                                }
                            }
                        }
                        // A full collection runs once all rows are posted, and is skipped when an
                        // exception occurs.
                        GC.Collect(GC.MaxGeneration);
                    }
                    catch (Exception ex)
                    {
                        // Errors from reading or matching are shown as a toast. Exceptions thrown
                        // inside the posted creators happen later on the UI thread and are not
                        // caught here.
                        activity.RunOnUiThread(() =>
                            {
                                activity.OnContentChanged();
                                Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                            });
                    }

                    // Reached after success or after a caught error, so the worker thread closes
                    // the dialog in both cases.
                    progressDialog.Dismiss();
                    progressDialog.Dispose();
                    progressDialog = null;
                }));
            th.Start();
        }

        /// <summary>
        /// Sets up the tab host of the activity, or of the dialog when the form runs in one, and
        /// adds one tab per distinct Tabname of the current form. Tabs are sorted by name
        /// descending and mapped to the containers tab1 to tab5 in that order, and the tab bar is
        /// hidden when fewer than two tabs exist.
        /// </summary>
        void CreateTabs(DataTable dataattlayouts)
        {
            TabHost tb = null;
            if (dlg == null)
                tb = activity.FindViewById<TabHost>(Resource.Id.tabHost1);
            else
                tb = dlg.FindViewById<TabHost>(Resource.Id.tabHost1);

            // Setup is called before any tab is added.
            tb.Setup();

            using (DataView dv = dataattlayouts.DefaultView)
            {
                // customid is written straight into the filter expression as a number.
                dv.RowFilter = " mobileformid = " + customid;
                // With the descending sort, tabs "A", "B" and "B" are visited as B, B, A, so B
                // gets tab1 and A gets tab2.
                dv.Sort = " Tabname DESC ";

                int cvariable = 0;
                for (int i = 0; i < dv.Count; i++)
                {
                    //TAB EKLENMEMISSE
                    bool didit = false;
                    // createdtabspecs keeps every tab added so far, including tabs from earlier
                    // calls, and a tab spec's Tag is the name passed to NewTabSpec, so a repeated
                    // name never adds a second tab.
                    for (int a = 0; a < createdtabspecs.Count; a++)
                    {
                        if (createdtabspecs[a].Tag.ToString() == dv[i]["Tabname"].ToString())
                        {
                            didit = true;
                            break;
                        }
                    }

                    if (!didit)
                    {
                        TabHost.TabSpec tbspec = tb.NewTabSpec(dv[i]["Tabname"].ToString());
                        tbspec.SetIndicator(dv[i]["Tabname"].ToString());

                        // Only five content containers, tab1 to tab5, exist. A sixth distinct tab
                        // and those after it share tab5.
                        if (cvariable == 0)
                            tbspec.SetContent(Resource.Id.tab1);
                        else if (cvariable == 1)
                            tbspec.SetContent(Resource.Id.tab2);
                        else if (cvariable == 2)
                            tbspec.SetContent(Resource.Id.tab3);
                        else if (cvariable == 3)
                            tbspec.SetContent(Resource.Id.tab4);
                        else
                            tbspec.SetContent(Resource.Id.tab5);

                        tb.AddTab(tbspec);
                        createdtabspecs.Add(tbspec); //TEMSİLCİYE KOLON EKLE

                        // cvariable counts only the tabs added in this call, and it decides which
                        // container the next new tab gets.
                        cvariable++;
                    }
                }

            }

            // The count covers the whole createdtabspecs list; with a single tab the tab bar is
            // set to Gone.
            if (createdtabspecs.Count < 2)
            {
                tb.TabWidget.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Handles the confirmation dialog's answer, and only the positive button leaves the
        /// screen. The flags are checked in order, ismerchinfo, iscustomerinfo, iscustommulti, then
        /// the fallback, so only the first flag that is set counts. Any other button clears
        /// isbackballed.
        /// </summary>
        private void CustomSor_DlgConfirmClick(object sender, DialogClickEventArgs e)
        {
            if (e.Which == (int)DialogButtonType.Positive)
            {
                if (App.Current.ismerchinfo)//EĞER MALZEMELERDEN
                {
                    activity.Finish();
                }
                else if (App.Current.iscustomerinfo)//EĞER MÜŞTERİ ZİYARETLERİNDEN CAGRILDIYSA
                {
                    #region POİSPAGE

                    // Opens PoiActivity before finishing this activity.
                    Intent intent = new Intent(activity, typeof(PoiActivity));
                    activity.StartActivity(intent);
                    activity.Finish();

                    #endregion
                }
                else if (App.Current.iscustommulti)//EĞER DİĞERLERİDEN
                {
                    // Disposes this form first, then any existing list form. It replaces the list
                    // form with a new customlistForm built from App.Current.customid and
                    // customdescription, which opens its page on the same activity.
                    Dispose();
                    GC.Collect();

                    if (activity.form_customlist != null)
                    {
                        activity.form_customlist.Dispose();
                    }
                    activity.form_customlist = null;
                    activity.form_customlist = new customlistForm(activity,App.Current.customid, App.Current.customdescription);
                    activity.form_customlist.OpenPage();
                }
                else//EĞER CİHAZDAN CAGRILMIS İSE
                {
                    #region UYGULAMADAN ATIP TEKRAR İÇERİ GİRMESİ LAZIM
                    // Same exit as the CHK button: finish, write the cmVisit crash command, then
                    // reset the app.
                    activity.Finish();

                    SolriRel.Tools.Parameters.WriteCrashCommand(enumCrashCommand.cmVisit);
                    SolriRel.Tools.Parameters.ResetApp();
                    #endregion

                }
            }
            else
            {
                // A non-positive answer clears isbackballed and keeps the form open.
                isbackballed = false;
            }
        }
    }
}
