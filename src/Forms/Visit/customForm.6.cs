/*
 * Runs the save step of a custom data-entry form and chooses the screen that follows it, based on
 * the shared App.Current flags. OpenPage and OpenPageForm load the layout and wire the back and
 * save buttons to Yes/No confirmation dialogs. A Yes on the save dialog goes to
 * CustomSorSave_DlgConfirmClick, which may block the save for a missing GPS fix, then runs Save on
 * a worker thread behind a progress dialog and returns to the UI thread to navigate. The _issaving
 * and isbackballed flags stop repeated taps from stacking dialogs, and ia clears the filter dialog
 * state.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using SolriRel.Adapters.Custom;

namespace SolriRel.Forms.Visit
{
    public partial class customForm : IDisposable
    {
        #region Events
        /// <summary>
        /// Handles both buttons of the save confirmation; only the positive answer saves, and any
        /// other answer just clears the _issaving guard.
        /// </summary>
        private void CustomSorSave_DlgConfirmClick(object sender, DialogClickEventArgs e)
        {
            // -1 is Android's positive-button value (DialogInterface.BUTTON_POSITIVE), so this is
            // the Yes button.
            if (e.Which == -1)
            {
                // f is set only for a customer-info form with no active point (activepoi_id -1),
                // GPS checking on and no usable fix. For example, _isgpscheck true with _isgpsok
                // false blocks the save, while _isgpsok true lets it continue.
                bool f = false;
                if (App.Current.iscustomerinfo)
                {
                    if (App.Current.activepoi_id == -1)
                    {
                        if (_isgpscheck == true)
                        {
                            f = true;
                            if (_isgpsok == true)
                            {
                                f = false;
                            }
                        }
                    }
                }
                // A blocked save clears _issaving so the user can retry after getting GPS, and
                // shows the message on the UI thread.
                if (f == true)
                {
                    _issaving = false;
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, "GPS ALINMALIDIR!", ToastLength.Long).Show();
                    });
                    return;
                }
                // The progress dialog is non-cancelable and horizontal, and it is handed to Save.
                ProgressDialog dlg = new ProgressDialog(activity);
                dlg.SetProgressStyle(ProgressDialogStyle.Horizontal);
                dlg.SetTitle(Messages.TXT_SAVING());
                dlg.SetCancelable(false);
                dlg.Indeterminate = false;
                dlg.Show();
                // The guard is cleared as soon as the progress dialog is up, not after the worker
                // ends.
                _issaving = false;
                // Save runs on a plain thread, so every UI step after it is posted back through
                // RunOnUiThread.
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate()
                {
                    bool savecompleted = false;
                    // A thrown exception shows its message in a toast and leaves savecompleted
                    // false, so no navigation follows a failed save.
                    try
                    {
                        Save(dlg);
                        savecompleted = true;
                    }
                    catch (Exception ex)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            activity.OnContentChanged();
                            Toast.MakeText(activity, "HATA!! " + ex.Message, Android.Widget.ToastLength.Long).Show();
                        });
                    }
                    // The dialog is dismissed whether Save succeeded or failed.
                    dlg.Dismiss();
                    dlg.Dispose();
                    dlg = null;
                    if (savecompleted == true)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            // Only the first matching flag is acted on, in this order:
                            // after-visit, merchandiser info, customer info, then a plain custom
                            // form.
                            if (App.Current.isaftervisitactive == true)
                            {
                                // The visit ends here, so later forms (point info, new point) take their own branch.
                                App.Current.isaftervisitactive = false;
                                // Closes the visit for the active point with the current
                                // coordinates and time, then opens TransferActivity without last
                                // data (INT_ISGETLASTDATA false) as an after-visit general
                                // transfer.
                                Tools.DataControls.VisitControl.StartAndEndVisit(activity, App.Current.activepoi_id, App.Current.lat, App.Current.lng, System.DateTime.Now);
                                Intent intt = new Intent(activity, typeof(TransferActivity));
                                intt.PutExtra(Messages.INT_ISGETLASTDATA, false);
                                intt.PutExtra(Messages.INT_ISGETDEF, true);
                                intt.PutExtra(Messages.INT_ISMERCH, false);
                                intt.PutExtra(Messages.INT_MID, -1);
                                intt.PutExtra(Messages.INT_ISMANAGER, false);
                                intt.PutExtra(Messages.INT_VTYP, (Int32)enumVisitType.visit_aftervisit_general);
                                activity.StartActivity(intt);
                                activity.Finish();
                            }
                            else if (App.Current.ismerchinfo == true)
                            {
                                // The merchandiser-info case has no follow-up screen; it only
                                // returns to the previous activity.
                                GC.Collect(GC.MaxGeneration);
                                activity.Finish();
                            }
                            else if (App.Current.iscustomerinfo == true)
                            {
                                // An active point id of -1 means a new customer point is being
                                // created, so it is sent first to get a real id.
                                if (App.Current.activepoi_id == -1)
                                {
                                    // Only an id above -1 counts as success; otherwise nothing
                                    // further happens and the activity stays open.
                                    var newpoiid = TransferControl.SendNewPoi(activity, customid);
                                    if (newpoiid > -1)
                                    {
                                        if (_isgpscheck == true)
                                        {
                                            // The connection and query are released by the using
                                            // blocks even if a statement throws.
                                            using (TConnection cc = new TConnection())
                                            {
                                                using (TQuery q = new TQuery(cc))
                                                {
                                                    q.Execute("delete from OutPoiGPS  where poiid = " + App.Current.activepoi_id);
                                                    // The GPS row is stored with issend false, so it is
                                                    // marked as not yet sent.
                                                    q.Sp_Prepare("insert into OutPoiGPS(poiid,gpslat,gpslong,issend)values(?,?,?,?)");
                                                    q.Sp_AddParameter("@poiid", System.Data.DbType.Int32, newpoiid);
                                                    q.Sp_AddParameter("@gpslat", System.Data.DbType.Double, App.Current.lat);
                                                    q.Sp_AddParameter("@gpslong", System.Data.DbType.Double, App.Current.lng);
                                                    q.Sp_AddParameter("@issend", System.Data.DbType.Boolean, false);
                                                    q.Sp_Execute();
                                                    q.Sp_ClearParameters();
                                                    q.Close();
                                                }
                                            }
                                        }
                                        // After creating the point, the app pulls last data and
                                        // defaults through TransferActivity before going on.
                                        GC.Collect(GC.MaxGeneration);
                                        Intent intt = new Intent(activity, typeof(TransferActivity));
                                        intt.PutExtra(Messages.INT_ISGETLASTDATA, true);
                                        intt.PutExtra(Messages.INT_ISGETDEF, true);
                                        intt.PutExtra(Messages.INT_ISMERCH, false);
                                        intt.PutExtra(Messages.INT_MID, -1);
                                        intt.PutExtra(Messages.INT_ISMANAGER, false);
                                        intt.PutExtra(Messages.INT_VTYP, (Int32)enumVisitType.visit_aftervisit_general);
                                        activity.StartActivity(intt);
                                        activity.Finish();
                                    }
                                }
                                else
                                {
                                    // An existing point goes straight back to the point screen.
                                    GC.Collect(GC.MaxGeneration);
                                    Intent intact = new Intent(activity, typeof(PoiActivity));
                                    activity.StartActivity(intact);
                                    activity.Finish();
                                }
                            }
                            else
                            {
                                // Posts a wall entry that names the point and the form, ended by
                                // carriage return and line feed (chars 13 and 10), with the
                                // location, _uniqueid, point id and customid.
                                TransferControl.WallCommand(enumWallType.wtAddMobileForm, App.Current.activepoi_description + " Mağazasında " + customformtext + " için veri girişi yapıldı." + Convert.ToChar(13) + Convert.ToChar(10), App.Current.lat, App.Current.lng, _uniqueid, App.Current.activepoi_id, customid);
                                // Forms set to send data after entry go to TransferActivity as an
                                // after-visit form transfer.
                                if (DataTools.IsFormAfterSendData(customid) == true)
                                {
                                    Intent intt = new Intent(activity, typeof(TransferActivity));
                                    intt.PutExtra(Messages.INT_ISGETLASTDATA, true);
                                    intt.PutExtra(Messages.INT_ISGETDEF, true);
                                    intt.PutExtra(Messages.INT_ISMERCH, false);
                                    intt.PutExtra(Messages.INT_MID, -1);
                                    intt.PutExtra(Messages.INT_ISMANAGER, false);
                                    intt.PutExtra(Messages.INT_VTYP, (Int32)enumVisitType.visit_aftervisit_form);
                                    activity.StartActivity(intt);
                                    activity.Finish();
                                }
                                else if (App.Current.iscustommulti == true)
                                {
                                    this.Dispose();
                                    GC.Collect();
                                    if (activity.form_customlist != null)
                                    {
                                        activity.form_customlist.Dispose();
                                    }
                                    activity.form_customlist = null;
                                    activity.form_customlist = new customlistForm(activity, App.Current.customid, App.Current.customdescription);
                                    activity.form_customlist.OpenPage();
                                }
                                else
                                {
                                    // In the remaining case the activity ends, a cmVisit crash
                                    // command is recorded and the app is reset.
                                    activity.Finish();
                                    Parameters.WriteCrashCommand(enumCrashCommand.cmVisit);
                                    Parameters.ResetApp();
                                }
                            }
                        });
                    }
                })).Start();
            }
            else
            {
                // A No answer only reopens the save button for another attempt.
                _issaving = false;
            }
        }
        #endregion
        #region Region
        /// <summary>
        /// Builds the full form screen, with its custom fields and first-screen rules. OpenPageForm
        /// is the lighter variant.
        /// </summary>
        public void OpenPage()
        {
            // Sets the shared latitude to 0 when the page opens; the save path later reads
            // App.Current.lat for the visit, point and GPS records.
            App.Current.lat = 0;
            activity.SetContentView(Resource.Layout.custom_form);
            // Theme 1 swaps the root layout background.
            if (App.Current.themeid == 1)
            {
                activity.FindViewById<LinearLayout>(Resource.Id.layout1).SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.backone));
            }
            // Runs after SetContentView, so the inflated layout is in place when it builds the
            // screen.
            PrepareCustomScreen();
            Button btnback = activity.FindViewById<Button>(Resource.Id.btnBack);
            btnback.Click += (sender1, e1) =>
            {
                // isbackballed is set before the dialog is shown, so a second tap while it is open
                // opens no second dialog.
                if (isbackballed == false)
                {
                    isbackballed = true;
                    // The same handler receives both the Yes and the No answer.
                    using (AlertDialog.Builder dlgAlert = new AlertDialog.Builder(activity))
                    {
                        dlgAlert.SetCancelable(false);
                        dlgAlert.SetMessage(Language.MSG_CIKMAKEMIN[App.Current.langinx]).
                            SetPositiveButton(Language.GET_MSG_EVET(), CustomSor_DlgConfirmClick).
                            SetNegativeButton(Language.GET_MSG_HAYIR(), CustomSor_DlgConfirmClick).
                            Show();
                    }
                }
            };
            // On the first visit screen the user cannot go back from this form.
            if (App.Current.isvisitfirstscreen == true)
            {
                btnback.Visibility = ViewStates.Gone;
            }
            View btnsave = activity.FindViewById<Button>(Resource.Id.btnSave);
            // Save is hidden when saving is turned off or on the first visit screen; either flag
            // alone hides it, but the click handler is still attached.
            if (App.Current.isvisitwithsaveoption == false)
            {
                btnsave.Visibility = ViewStates.Gone;
            }
            if (App.Current.isvisitfirstscreen == true)
            {
                btnsave.Visibility = ViewStates.Gone;
            }
            btnsave.Click += (sender1, e1) =>
            {
                // _issaving keeps a second tap from opening another confirmation while one is
                // pending; CustomSorSave_DlgConfirmClick clears it.
                if (_issaving == false)
                {
                    _issaving = true;
                    using (AlertDialog.Builder dlgAlert = new AlertDialog.Builder(activity))
                    {
                        dlgAlert.SetCancelable(false);
                        dlgAlert.SetMessage(Language.MSG_SAVEING[App.Current.langinx]).
                            SetPositiveButton(Language.GET_MSG_EVET(), CustomSorSave_DlgConfirmClick).
                            SetNegativeButton(Language.GET_MSG_HAYIR(), CustomSorSave_DlgConfirmClick).
                            Show();
                    }
                }
            };
        }
        /// <summary>
        /// Same wiring as OpenPage, but it leaves the latitude as it is, calls no
        /// PrepareCustomScreen and applies no first-screen hiding, so back stays visible and save
        /// depends only on isvisitwithsaveoption.
        /// </summary>
        public void OpenPageForm()
        {
            activity.SetContentView(Resource.Layout.custom_form);
            if (App.Current.themeid == 1)
            {
                activity.FindViewById<LinearLayout>(Resource.Id.layout1).SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.backone));
            }
            Button btnback = activity.FindViewById<Button>(Resource.Id.btnBack);
            btnback.Click += (sender1, e1) =>
            {
                if (isbackballed == false)
                {
                    isbackballed = true;
                    using (AlertDialog.Builder dlgAlert = new AlertDialog.Builder(activity))
                    {
                        dlgAlert.SetCancelable(false);
                        dlgAlert.SetMessage(Language.MSG_CIKMAKEMIN[App.Current.langinx]).
                            SetPositiveButton(Language.GET_MSG_EVET(), CustomSor_DlgConfirmClick).
                            SetNegativeButton(Language.GET_MSG_HAYIR(), CustomSor_DlgConfirmClick).
                            Show();
                    }
                }
            };
            View btnsave = activity.FindViewById<Button>(Resource.Id.btnSave);
            if (App.Current.isvisitwithsaveoption == false)
            {
                btnsave.Visibility = ViewStates.Gone;
            }
            btnsave.Click += (sender1, e1) =>
            {
                if (_issaving == false)
                {
                    _issaving = true;
                    using (AlertDialog.Builder dlgAlert = new AlertDialog.Builder(activity))
                    {
                        dlgAlert.SetCancelable(false);
                        dlgAlert.SetMessage(Language.MSG_SAVEING[App.Current.langinx]).
                            SetPositiveButton(Language.GET_MSG_EVET(), CustomSorSave_DlgConfirmClick).
                            SetNegativeButton(Language.GET_MSG_HAYIR(), CustomSorSave_DlgConfirmClick).
                            Show();
                    }
                }
            };
        }
        #endregion

        #region Events

        /// <summary>
        /// Drops the filter dialog and clears _isfilteropened so a filter can be opened again, then
        /// collects only generation 0.
        /// </summary>
        private void ia(object s1, EventArgs e1)
        {
            if (filterdialog != null)
            {
                filterdialog.Dispose();
            }
            filterdialog = null;
            _isfilteropened = false;
            GC.Collect(0);
        }

        #endregion
    }
}
