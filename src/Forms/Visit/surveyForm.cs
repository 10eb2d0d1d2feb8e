/*
 * Runs a survey screen inside VisitActivity. OpenPage replaces the activity's content with the
 * survey layout, wires its buttons, loads a TSurvey for the active point and shows question 1.
 * ShowQuestion is the only way between questions. It first checks the question on screen (lastQ),
 * then picks the next ordinal from the checked answer's jump target or from the question's
 * recorded origin. It then fills the question text, the optional image, the position label and
 * either a note box or an answer list. lastQ, activeNo and srv are shared by all handlers. The
 * save handler checks every mandatory choice question and saves on a worker thread. After a
 * confirmed Back or a successful save, form_visit.OpenPage and then FillVisitMenu are called.
 */
using System;

using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using SolriRel.Adapters.Custom;
using SolriRel.Tools;
using SolriRel.Adapters;
using Android.App;


namespace SolriRel.Forms.Visit
{
    public class surveyForm : Java.Lang.Object
    {
        VisitActivity activity;
        EditText edtNot;
        ListView grd;
        EditText edtQuestion;

        TextView lblno;
        ImageView imgbtn;

        /// <summary>
        /// Replaced by a freshly loaded survey in OpenPage and set to null after a successful save.
        /// </summary>
        TSurvey srv = new TSurvey();

        int surveyid;
        /// <summary>
        /// Ordinal (OrdNo) of the question on screen, not its list position; OpenPage sets it to -1
        /// until the first question is shown.
        /// </summary>
        int activeNo = 1;
        /// <summary>
        /// The question currently displayed; null before the first ShowQuestion. Its answers are
        /// checked and copied from the editors before the screen moves on or saves.
        /// </summary>
        TSurveyQ lastQ;
        /// <summary>
        /// Set while a Next or Proceed handler runs, so that a click arriving during navigation is
        /// ignored.
        /// </summary>
        bool _isbtnnav = false;



        /// <summary>
        /// Only stores the activity and survey id; nothing is built until OpenPage.
        /// </summary>
        public surveyForm(VisitActivity pactivity, int psurveyid)
        {
            activity = pactivity;
            surveyid = psurveyid;


        }

        /// <summary>
        /// Only drops the survey reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.srv = null;
        }

        /// <summary>
        /// Downloads the bytes synchronously with WebClient and decodes them into a bitmap. An
        /// empty response returns null. Download errors propagate to the callers, which catch them
        /// and show a toast.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            using (System.Net.WebClient wc = new System.Net.WebClient())
            {
                byte[] bytes = wc.DownloadData(url);
                if (bytes != null && bytes.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                }
            }

            return imageBitmap;
        }

        /// <summary>
        /// pNox is the target ordinal; pIsNext chooses between forward jump rules and backward
        /// origin rules. Each failed check shows a toast and returns before anything changes, so
        /// the same question stays on screen.
        /// </summary>
        private void ShowQuestion(int pNox, bool pIsNext)
        {
            if (lastQ != null)
            {
                // A photo question needs at least one recorded file name in PhotoFile before it
                // can be left in either direction.
                if (lastQ.isphoto && lastQ.PhotoFile.Count == 0)
                {
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, "Fotoğraf Çekmelisiniz!", ToastLength.Long).Show();
                    });
                    return;
                }


                // Note questions keep their text in the first answer entry, so the box is copied
                // there before leaving.
                if (lastQ.QType == 2)
                    lastQ.surveyWList[0].WTxt = edtNot.Text;
                else if (lastQ.QType == 0)
                {
                    // Single choice, mandatory: only the first checked answer is examined. A text
                    // answer must also have non-blank WTxt. For example, if the first checked
                    // answer is a text answer holding "  ", flg stays false and the question stays
                    // on screen.
                    if (lastQ.ismandatory)
                    {


                        bool flg = false;
                        for (int i = 0; i < lastQ.surveyWList.Count; i++)
                        {
                            if (lastQ.surveyWList[i].IsChecked)
                            {
                                if (lastQ.surveyWList[i].IsTxt)
                                {
                                    if (lastQ.surveyWList[i].WTxt.Trim() != "")
                                        flg = true;
                                }
                                else
                                    flg = true;

                                break;
                            }
                        }

                        if (!flg)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                activity.OnContentChanged();
                                Toast.MakeText(activity, "Seçim yapmalısınız!", ToastLength.Long).Show();
                            });
                            return;
                        }

                    }
                }
                else if (lastQ.QType == 1)
                { //1 - çoklu seçim
                    // Multiple choice, mandatory: any one checked answer is enough.
                    if (lastQ.ismandatory)
                    {
                        bool flg = false;
                        for (int i = 0; i < lastQ.surveyWList.Count; i++)
                        {
                            if (lastQ.surveyWList[i].IsChecked)
                            {
                                flg = true;
                                break;

                            }
                        }

                        if (!flg)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                activity.OnContentChanged();
                                Toast.MakeText(activity, "Seçim yapmalısınız!", ToastLength.Long).Show();
                            });
                            return;
                        }
                    }

                }

            }


            // Forward: the first checked answer decides. GoQNo -1 keeps the normal next ordinal
            // pNox. Any other value jumps to it and remembers the current ordinal in bfrNo. For
            // example, on question 3 with a checked answer whose GoQNo is 7, activeNo becomes 7
            // and question 7 gets WhereFrom 3.
            int bfrNo = -1;
            bool chg = false;
            switch (pIsNext)
            {
                case true:

                    int goqo = pNox;

                    if (lastQ != null)
                    {
                        for (int i = 0; i < lastQ.surveyWList.Count; i++)
                        {
                            if (lastQ.surveyWList[i].IsChecked)
                            {

                                if (lastQ.surveyWList[i].GoQNo == -1)
                                {
                                    break;
                                }
                                else
                                {
                                    chg = true;
                                    bfrNo = lastQ.OrdNo;
                                    goqo = lastQ.surveyWList[i].GoQNo;
                                    break;
                                }
                            }
                        }
                    }

                    this.activeNo = goqo;
                    break;

                // Backward: a recorded origin overrides pNox. For example, on question 7 with
                // WhereFrom 3, going back shows 3 rather than the prior ordinal.
                case false:

                    if (lastQ != null)
                        if (lastQ.WhereFrom != -1)
                            pNox = lastQ.WhereFrom;

                    this.activeNo = pNox;
                    break;
            }


            // idx is the list position of the ordinal; it picks the question and feeds the
            // position label.
            int idx = srv.GetQuestionByOrdNo(this.activeNo);
            TSurveyQ q = srv.surveyQList[idx];
            edtQuestion.Text = q.Description;


            // An empty imgUrl hides the image view; otherwise the image is downloaded for display.
            if (q.imgUrl == "")
                imgbtn.Visibility = ViewStates.Gone;
            else
            {
                imgbtn.Visibility = ViewStates.Visible;
                using (ParameterData param = Parameters.GetLocalParameters())
                {
                    // The image is fetched through the server set in the local parameters, with
                    // imgUrl passed as the query value. A failed download shows no image and a
                    // toast; the question is still shown, so the screen, lastQ and activeNo agree.
                    try
                    {
                        Bitmap im = GetImageBitmapFromUrl("http://" + param.url + "//agent//requestart.aspx?url=" + q.imgUrl);
                        imgbtn.SetImageBitmap(im);
                    }
                    catch (System.Exception ex)
                    {
                        imgbtn.SetImageBitmap(null);
                        activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                        });
                    }
                }

            }



            // The note box is hidden by default; note questions (type 2) show it and hide the
            // answer list.
            edtNot.Visibility = ViewStates.Gone;
            if (q.QType == 2)
            {
                grd.Visibility = ViewStates.Gone;
                edtNot.Visibility = ViewStates.Visible;
            }
            else
                grd.Visibility = ViewStates.Visible;


            // lastQ is replaced only after the view is filled; WhereFrom is stored on the new
            // question so that a later Back returns to the question that jumped here.
            lastQ = q;

            if (chg)
                lastQ.WhereFrom = bfrNo;

            // Shows position over total; for example, idx 2 in a 10-question survey gives "3/10".
            lblno.Text = Convert.ToString(idx + 1) + "/" + Convert.ToString(srv.surveyQList.Count.ToString());
            if (q.QType == 2)
            {
                edtNot.Text = q.surveyWList[0].WTxt;
            }
            else
            {

                // A new adapter is made for each question and renders its answer list.
                SurveyAdapter sa = new SurveyAdapter(activity, q);
                grd.Adapter = sa;

            }


        }

        /// <summary>
        /// Both dialog buttons use this handler. Which -1 is the positive button, so only that
        /// returns to the visit page, and the negative button just closes the dialog.
        /// </summary>
        void CustomSor_DlgConfirmClick(object sender, DialogClickEventArgs e)
        {
            if (e.Which == -1)
            {
                activity.form_visit.OpenPage();
                activity.form_visit.FillVisitMenu();
            }
        }


        #region public functions
        /// <summary>
        /// Resets lastQ and activeNo, so the first ShowQuestion skips validation. SetContentView
        /// must come before every FindViewById below, because the handlers are attached to the
        /// views it creates.
        /// </summary>
        public void OpenPage()
        {
            lastQ = null;
            activeNo = -1;

            activity.SetContentView(Resource.Layout.lyt_survey);

            if (App.Current.themeid == 1)
                activity.FindViewById<LinearLayout>(Resource.Id.pnlPoiItemHeader).SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Drawable.aggridrowa));

            activity.FindViewById<Button>(Resource.Id.btnBack).Click += (sender1, e1) =>
            {
                using (Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(activity))
                {
                    builder
                        .SetMessage("Çıkmak istediğinize emin misiniz?")
                        .SetPositiveButton("Evet", new EventHandler<DialogClickEventArgs>(CustomSor_DlgConfirmClick))
                        .SetNegativeButton("Hayır", new EventHandler<DialogClickEventArgs>(CustomSor_DlgConfirmClick))
                        .Show();
                }
            };

            // Save: first copies the current question's text and amount editors into its answers.
            // It then checks every mandatory choice question and saves only if none is unanswered.
            activity.FindViewById<Button>(Resource.Id.btnOk).Click += (sender1, e1) =>
            {
                try
                {

                    //save edittext  and  answercount
                    if (lastQ != null)
                    {
                        for (int i = 0; i < lastQ.surveyWList.Count; i++)
                        {
                            if (lastQ.surveyWList[i].IsTxt)
                            {
                                if (lastQ.surveyWList[i].edtTxt != null)
                                {
                                    if (((TextView)lastQ.surveyWList[i].edtTxt).Text != lastQ.surveyWList[i].WTxt)
                                        lastQ.surveyWList[i].WTxt = ((TextView)lastQ.surveyWList[i].edtTxt).Text;
                                }
                            }

                            // The amount is parsed only when the editor text is non-empty and
                            // differs from the stored amount's string. For example, "12" against a
                            // stored 12 is left alone.
                            if (lastQ.surveyWList[i].edtAdet != null)
                            {
                                if (((TextView)lastQ.surveyWList[i].edtAdet).Text != lastQ.surveyWList[i].WAmount.ToString() && ((TextView)lastQ.surveyWList[i].edtAdet).Text != "")
                                {
                                    try
                                    {
                                        lastQ.surveyWList[i].WAmount = Convert.ToDouble(((TextView)lastQ.surveyWList[i].edtAdet).Text);
                                    }
                                    catch (System.Exception err)
                                    {
                                        Exception er = err;
                                        activity.RunOnUiThread(() =>
                                        {
                                            activity.OnContentChanged();
                                            Toast.MakeText(activity, "adt:" + er.Message, ToastLength.Long).Show();
                                        });
                                        // Not saved with the old amount: the user corrects it first.
                                        return;
                                    }
                                }
                            }

                        }

                        if (lastQ.QType == 2)
                            lastQ.surveyWList[0].WTxt = edtNot.Text;
                    }
                    //save edittext  and  answercount es
                    bool haverequired = false;
                    for (int i = 0; i < srv.surveyQList.Count; i++)
                    {
                        if (srv.surveyQList[i].QType == 0)
                        {
                            //0 - yalnızca 1 seçeneğin seçilebilmesini sağlar
                            if (srv.surveyQList[i].ismandatory)
                            {
                                bool flg = false;
                                for (int i1 = 0; i1 < srv.surveyQList[i].surveyWList.Count; i1++)
                                {
                                    if (srv.surveyQList[i].surveyWList[i1].IsChecked)
                                    {
                                        flg = true;
                                        break;

                                    }
                                }

                                if (flg)
                                    continue;
                                else
                                {
                                    haverequired = true;
                                    break;
                                }
                            }
                        }
                        else if (srv.surveyQList[i].QType == 1)
                        {
                            //1 - çoklu seçim
                            if (srv.surveyQList[i].ismandatory)
                            {
                                bool flg = false;
                                for (int i1 = 0; i1 < srv.surveyQList[i].surveyWList.Count; i1++)
                                {
                                    if (srv.surveyQList[i].surveyWList[i1].IsChecked)
                                    {
                                        flg = true;
                                        break;

                                    }
                                }
                                if (!flg)
                                {
                                    haverequired = true;
                                    break;
                                }

                            }
                        }
                    }

                    if (haverequired)
                        Toast.MakeText(activity, "Cevaplanmamış Anket soruları mevcut! Lütfen eksik olan soruları cevaplayınız!.", ToastLength.Long).Show();
                    else
                    {
                        // Non-cancelable while the worker thread saves; it is dismissed after the
                        // attempt whether the save returns true, returns false or throws.
                        ProgressDialog progressDialog = new ProgressDialog(activity);
                        progressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
                        progressDialog.SetTitle(Messages.TXT_SAVING());
                        progressDialog.SetCancelable(false);
                        progressDialog.Indeterminate = false;
                        progressDialog.Show();

                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            try
                            {
                                // On success, the survey is dropped and the visit page rebuilt on
                                // the UI thread; a false result only shows an error toast and
                                // keeps the survey screen.
                                if (srv.SaveSurvey(App.Current.activepoi_id, activity))
                                {
                                    //anketi kaydet
                                    activity.RunOnUiThread(() =>
                                    {
                                        srv = null;
                                        activity.form_visit.OpenPage();
                                        activity.form_visit.FillVisitMenu();
                                    });
                                }
                                else
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        activity.OnContentChanged();
                                        Toast.MakeText(activity, "hata", ToastLength.Long).Show();
                                    });
                                }

                            }
                            catch (System.Exception ex)
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    activity.OnContentChanged();
                                    Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                                });
                            }

                            if (progressDialog != null)
                                progressDialog.Dismiss();
                            progressDialog = null;

                        })).Start();
                    }
                    //anketi kaydet es




                }
                catch (System.Exception ex)
                {
                    activity.RunOnUiThread(() =>
                    {
                        activity.OnContentChanged();
                        Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                    });
                }
            };

            activity.FindViewById<Button>(Resource.Id.btnCamera).Click += (sender1, e1) =>
            {
                if (lastQ != null)
                {
                    // iscameraopened guards against starting a second capture; a fresh GUID-based
                    // file name keeps each photo name unique.
                    if (!activity.iscameraopened)
                    {
                        activity.iscameraopened = true;
                        string fn = String.Format("ph{0}.jpg", System.Guid.NewGuid());
                        activity.TakeAPicture(fn);
                        if (!activity.iscameraopened)
                            return;
                        // The name is recorded once the capture has started, and ShowQuestion's
                        // photo check counts these names. The toast shows the new count, for
                        // example "2." for the second photo.
                        lastQ.PhotoFile.Add(fn);
                        activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(activity, lastQ.PhotoFile.Count.ToString() + ". Fotoğrafı çekiyorsunuz.", ToastLength.Long).Show();
                        });
                    }
                }
            };

            // Moves to the question before activeNo, using backward rules, so a recorded WhereFrom
            // takes precedence; when GetPriorQuestion returns -1, ordinal 1 is shown.
            activity.FindViewById<Button>(Resource.Id.btnNext).Click += (sender1, e1) =>
            {
                if (!_isbtnnav)
                {
                    _isbtnnav = true;
                    try
                    {
                        int nextidx = srv.GetPriorQuestion(this.activeNo);
                        if (nextidx != -1)
                        {
                            ShowQuestion(srv.surveyQList[nextidx].OrdNo, false);
                        }
                        else
                        {
                            ShowQuestion(1, false);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                        });
                    }
                    _isbtnnav = false;
                }
            };
            // Moves forward with jump rules; when GetNextQuestion returns -1, nothing changes and
            // the current question stays.
            activity.FindViewById<Button>(Resource.Id.btnProceed).Click += (sender1, e1) =>
            {
                if (!_isbtnnav)
                {
                    _isbtnnav = true;
                    try
                    {
                        int nextidx = srv.GetNextQuestion(this.activeNo);
                        if (nextidx != -1)
                            ShowQuestion(srv.surveyQList[nextidx].OrdNo, true);
                    }
                    catch (System.Exception ex)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                        });
                    }

                    _isbtnnav = false;
                }
            };


            // The views must be looked up before ShowQuestion, which writes to all of them; any
            // failure in loading or showing appears as a toast.
            try
            {
                edtNot = activity.FindViewById<EditText>(Resource.Id.edtNot);
                grd = activity.FindViewById<ListView>(Resource.Id.grdAvail);
                lblno = activity.FindViewById<TextView>(Resource.Id.lblThree);
                edtQuestion = activity.FindViewById<EditText>(Resource.Id.edtc);
                imgbtn = activity.FindViewById<ImageView>(Resource.Id.ib1);
                // Tapping the image downloads the current question's image again and shows it in a
                // dialog.
                imgbtn.Click += delegate
                {
                    using (ParameterData param = Parameters.GetLocalParameters())
                    {
                        using (AlertDialog.Builder alert = new AlertDialog.Builder(activity))
                        {
                            ImageView btn = new ImageView(this.activity);

                            alert.SetView(btn);
                            using (AlertDialog dialog = alert.Create())
                            {
                                try
                                {
                                    Bitmap im = GetImageBitmapFromUrl("http://" + param.url + "//agent//requestart.aspx?url=" + lastQ.imgUrl);
                                    btn.SetImageBitmap(im);
                                    dialog.Show();
                                }
                                catch (System.Exception ex)
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                                    });
                                }
                            }
                        }
                    }
                };
                // A new survey is loaded for this survey id and the active point; ShowQuestion(1,
                // false) then shows ordinal 1, with no validation because lastQ is null.
                srv = new TSurvey();
                srv.LoadSurvey(surveyid, App.Current.activepoi_id);


                ShowQuestion(1, false);

            }
            catch (System.Exception ex)
            {
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, ex.Message, ToastLength.Long).Show();
                });
            }






        }

        #endregion

        #region layout factory



        #endregion
    }
}
