/*
 * Runs a survey one question at a time. OpenPage loads a TSurvey for the id in App.customid and
 * the active point, wires the buttons and shows question 1. ShowQuestion stores the text answer of
 * the question being left, and blocks leaving a mandatory choice question that has nothing
 * checked. It also follows a checked answer's GoQNo jump and records the origin in WhereFrom, so
 * Prior can return there. Save copies the edited text and amounts into the current question,
 * checks every mandatory choice question, and calls SaveSurvey; on success the activity finishes.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Android.Text;
using ZXing.Mobile;
using SolriRel.Tools;
using System.IO;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using System.Net.NetworkInformation;
using Java.Lang;
using SolriRel.Adapters;
using SolriRel.Adapters.Custom;
using SolriRel.Forms;
using Android.Runtime;

namespace SolriRel
{
	[Activity(Label = @"Dalbera.Net Agent", WindowSoftInputMode = SoftInput.AdjustPan, Theme = "@style/Theme.Splash", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class SurveyActivity : Activity
	{
		
		private EditText edtNot;
		private ListView grd;
		private EditText edtQuestion;
		private TextView lblno;
		
		/// <summary>
		/// Copied from App.customid in OnCreate, before OpenPage loads the survey.
		/// </summary>
		private int surveyid;
		private TSurvey srv = new TSurvey();
		
		/// <summary>
		/// OrdNo of the question on screen, passed to GetPriorQuestion and GetNextQuestion.
		/// OpenPage resets it to -1 before the first ShowQuestion.
		/// </summary>
		private int activeNo = 1;
		
		/// <summary>
		/// The question on screen. It is null until the first ShowQuestion, so that first call has
		/// no outgoing answer to store or check.
		/// </summary>
		private TSurveyQ lastQ;

		/// <summary>
		/// Set while a Prior or Next click is running, so a second click does nothing until the
		/// first has finished.
		/// </summary>
		bool _isbtnnav;
		protected override void OnCreate(Bundle bundle)
		{

			base.OnCreate(bundle);
			Parameters.SetTheme(this);

			Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

			surveyid = (App.Current as App).customid;

			// iscustomopened is set after the page is built; OnDestroy clears it.
			OpenPage();
			(App.Current as App).iscustomopened = true;
		}

		public override void OnBackPressed()
		{
		}




		Android.Net.Uri fileuri;
		protected override void OnDestroy()
		{
			(App.Current as App).iscustomopened = false;
			base.OnDestroy();
		}

		protected override void OnPause()
		{
			SessionValueMethods.SaveSessions();
			base.OnPause();
		}
		protected override void OnResume()
		{
			base.OnResume();
			Parameters.SetTheme(this);
		}
		protected override void OnRestart()
		{
			base.OnRestart();
		}
		protected override void OnStart()
		{
			base.OnStart();
		}
		public bool iscameraopened;
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			iscameraopened = false;
		}

		/// <summary>
		/// Creates the empty target file in the personal folder and passes its URI as ExtraOutput
		/// so the camera writes the image there. Request code is 200. If no camera app is found,
		/// nothing is started and iscameraopened is cleared.
		/// </summary>
		public void TakeAPicture(string filename)
		{
			Intent intent = new Intent(MediaStore.ActionImageCapture);
			IList<ResolveInfo> availableActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
			if (availableActivities != null && availableActivities.Count > 0)
			{
				Java.IO.File photoDirectory = new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
				if (!photoDirectory.Exists())
				{
					photoDirectory.Mkdirs();
				}
				Java.IO.File photoFile = new Java.IO.File(photoDirectory, filename);
				photoFile.CreateNewFile();
				photoFile.SetWritable(true, false);
				fileuri = Android.Net.Uri.FromFile(photoFile);
				photoFile.Dispose(); photoFile = null;

				intent.PutExtra(MediaStore.ExtraOutput, fileuri);

				StartActivityForResult(intent, 200);
			}
			else
				iscameraopened = false;
		}
		/// <summary>
		/// Which == -1 is the dialog's positive button, so only the Yes answer closes the survey;
		/// the negative button just dismisses the dialog.
		/// </summary>
		void CustomSor_DlgConfirmClick(object sender, DialogClickEventArgs e)
		{
			if (e.Which == -1)
				Finish();
		}

		public void OpenPage()
		{
			lastQ = null;
			activeNo = -1;
			SetContentView(Resource.Layout.surveyform);
			
			FindViewById<Button>(Resource.Id.btncancel).Click += (object sender1, EventArgs e1) =>
			{
				using (var dlgBldr = new Android.App.AlertDialog.Builder(this))
				{
					dlgBldr.SetMessage("Çıkmak istediğinize emin misiniz?");

					dlgBldr.SetPositiveButton("Evet", CustomSor_DlgConfirmClick);
					dlgBldr.SetNegativeButton("Hayır", CustomSor_DlgConfirmClick);
					dlgBldr.Show();
				}
			};
			FindViewById<Button>(Resource.Id.btnsave).Click += (object sender1, EventArgs e1) =>
			{
				try
				{
					// The fields on screen belong only to lastQ, so their edits are copied into
					// its answers before validation. Text is taken only for IsTxt answers. An
					// amount is taken only when the field is non-empty and differs from WAmount as
					// text.
					if(lastQ!=null){
                       for(int p=0;p<lastQ.surveyWList.Count;p++){
						  if((lastQ.surveyWList[p].IsTxt)&&(lastQ.surveyWList[p].edtTxt!=null)&&(lastQ.surveyWList[p].edtTxt.Text!=lastQ.surveyWList[p].WTxt)){
                             lastQ.surveyWList[p].WTxt=lastQ.surveyWList[p].edtTxt.Text;
						  }
						  if((lastQ.surveyWList[p].edtAdet!=null)&&((lastQ.surveyWList[p].edtAdet.Text!=lastQ.surveyWList[p].WAmount.ToString())&&(lastQ.surveyWList[p].edtAdet.Text!=""))){
					      // A non-numeric amount shows a toast and keeps the old WAmount, but the
					      // save goes on.
					      try{
						    lastQ.surveyWList[p].WAmount=Convert.ToDouble(lastQ.surveyWList[p].edtAdet.Text);
					      }catch(System.Exception ex){
                            RunOnUiThread(new Action(() =>
								{
									this.OnContentChanged();
									Toast.MakeText(this, "adt:" + ex.Message, ToastLength.Long).Show();
								}));
					      }
						  }
					   }
					   // For a free-text question (QType 2), the note field's text is stored in
					   // the single answer at index 0.
					   if(lastQ.QType==2){
					     lastQ.surveyWList[0].WTxt=edtNot.Text;
					   }
					}
					
					// Only QType 0 and 1 questions are checked. The first mandatory one with no
					// checked answer stops the scan and blocks saving; text questions are never
					// required.
					bool haverequired=false;
					for (int i = 0; i < srv.surveyQList.Count; i++)
					{
						if (srv.surveyQList[i].QType == 0)
						{
							if (srv.surveyQList[i].ismandatory)
							{
								bool havesel = false;
								for (int p = 0; p < srv.surveyQList[i].surveyWList.Count; p++)
								{
									if (srv.surveyQList[i].surveyWList[p].IsChecked)
									{
										havesel = true;
										break;
									}
								}
								if (!havesel)
								{
								    haverequired=true;
									break;
								}
							}

						}
						else if (srv.surveyQList[i].QType == 1)
						{
							if (srv.surveyQList[i].ismandatory)
							{
							  bool havesel = false;
								for (int p = 0; p < srv.surveyQList[i].surveyWList.Count; p++)
								{
									if (srv.surveyQList[i].surveyWList[p].IsChecked)
									{
										havesel = true;
										break;
									}
								}
								if (!havesel)
								{
								    haverequired=true;
									break;
								}
							}
						}
					}
					if(haverequired){
					   RunOnUiThread(new Action(() =>
							{
							Toast.MakeText(this, "Cevaplanmamış Anket soruları mevcut! Lütfen eksik olan soruları cevaplayınız!.", ToastLength.Long).Show();
							}));
					}else{
					// After a successful save, srv is dropped and the screen closes. On failure,
					// only a generic toast is shown and the answers stay in memory.
					if (srv.SaveSurvey(App.Current.activepoi_id,this))
					{
					   srv=null;

						this.Finish();
					}
					else
					{

						RunOnUiThread(new Action(() =>
							{
								this.OnContentChanged();
								Toast.MakeText(this, "hata", ToastLength.Long).Show();
							}));
					}
					}
					
				}
				catch (System.Exception ex)
				{
					
					RunOnUiThread(new Action(() =>
						{
							this.OnContentChanged();
							Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
						}));
				}
			};
			FindViewById<Button>(Resource.Id.btncam).Click += (object sender1, EventArgs e1) =>
			{
				// Needs a question on screen and no camera already open. iscameraopened is set
				// first, so repeated taps cannot start a second camera.
				if ((lastQ != null)&&(!iscameraopened))
				{
				   iscameraopened=true;
					// Each photo gets a unique name such as "ph<guid>.jpg". Once the camera has
					// started, it is added to the shown question's list, and the toast shows the
					// running count.
					string blny=string.Format("ph{0}.jpg",System.Guid.NewGuid());
					TakeAPicture(blny);
					if (!iscameraopened)
						return;
					lastQ.PhotoFile.Add(blny);
					RunOnUiThread(new Action(() =>
						{
							Toast.MakeText(this, lastQ.PhotoFile.Count.ToString()+". Fotoğrafı çekiyorsunuz.", ToastLength.Long).Show();
						}));
				}
			};
			FindViewById<Button>(Resource.Id.btnprior).Click += (object sender1, EventArgs e1) =>
			{
				if(!_isbtnnav){
					_isbtnnav=true;
				   try
				   {
                        // GetPriorQuestion returns an index into surveyQList, or -1. On -1, order
                        // number 1 is shown. Because pIsNext is false, a WhereFrom on the current
                        // question overrides the number passed here.
                        int EntryNo = srv.GetPriorQuestion(activeNo);
						if (EntryNo != -1)
						{
							ShowQuestion(srv.surveyQList[EntryNo].OrdNo,false);
						}
						else
						{
							ShowQuestion(1,false);
						}
						}catch(System.Exception ex){
						  RunOnUiThread(new Action(() =>
						  {
							  Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
						  }));
						}
						// Reset after the try and catch, so an exception during navigation does
						// not leave the buttons locked.
						_isbtnnav=false;

					}

			};
			FindViewById<Button>(Resource.Id.btnnext).Click += (object sender1, EventArgs e1) =>
			{
				
				if(!_isbtnnav){
					_isbtnnav=true;
				try
				{
                        // A result of -1 means there is no next question, and the screen stays as
                        // it is.
                        int EntryNo = srv.GetNextQuestion(activeNo);
						if (EntryNo != -1)
						{
							ShowQuestion(srv.surveyQList[EntryNo].OrdNo,true);
						}

					}
				catch (System.Exception ex)
				{
						RunOnUiThread(new Action(() =>
						{
							Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
						}));
				}

				_isbtnnav=false;
				}

			};
			
			try
			{
				
				
              edtNot=FindViewById<EditText>(Resource.Id.editnote);
			  grd=FindViewById<ListView>(Resource.Id.gridlist2);
			  lblno=FindViewById<TextView>(Resource.Id.txtique);
			  edtQuestion=FindViewById<EditText>(Resource.Id.editquestion);
			  
			      srv = new TSurvey();
				  // If loading or showing the first question throws, a toast is shown and the
				  // buttons stay wired to a survey that may be partly loaded.
				  srv.LoadSurvey(surveyid,App.Current.activepoi_id);
				  
				  ShowQuestion(1,false);
				  
			}
			catch (System.Exception ex)
			{
				
				RunOnUiThread(new Action(() =>
				{
					this.OnContentChanged();
					Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
				}));
			}
		}

		/// <summary>
		/// pNox is an order number (OrdNo), not a list index; GetQuestionByOrdNo below converts it.
		/// </summary>
		private void ShowQuestion(int pNox,bool pIsNext)
		{
			
  
        if(lastQ!=null){
		   if(lastQ.QType==2){

                lastQ.surveyWList[0].WTxt=edtNot.Text;
		   }else if(lastQ.QType==0){
			 if(lastQ.ismandatory){
		     bool havesel = false;
								for (int p = 0; p < lastQ.surveyWList.Count; p++)
								{
									if (lastQ.surveyWList[p].IsChecked)
									{
										havesel = true;
										break;
									}
								}
								// Returning here leaves lastQ and activeNo unchanged, so the same
								// question stays on screen.
								if (!havesel)
								{
								    
									RunOnUiThread(new Action(() =>
							{
                                this.OnContentChanged();
							Toast.MakeText(this, "Seçim yapmalısınız!", ToastLength.Long).Show();
							}));
									 
									return;
								}
			 }
		   }else if(lastQ.QType==1){
		      if(lastQ.ismandatory){
		     bool havesel = false;
								for (int p = 0; p < lastQ.surveyWList.Count; p++)
								{
									if (lastQ.surveyWList[p].IsChecked)
									{
										havesel = true;
										break;
									}
								}
								if (!havesel)
								{
								    
									RunOnUiThread(new Action(() =>
							{
                                this.OnContentChanged();
							Toast.MakeText(this, "Seçim yapmalısınız!", ToastLength.Long).Show();
							}));
									 
									return;
								}
		     }
		   }
		   }
		    // Only the first checked answer counts. For example, with Next on question 3 where
		    // that answer has GoQNo 7: EntryNo becomes 7, rformno becomes 3, and question 7 gets
		    // WhereFrom 3. A GoQNo of -1 keeps pNox.
		    int rformno=-1;
			bool isfixedforward=false;
			int EntryNo = pNox;
			if(lastQ!=null){
			  if(pIsNext){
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
								  isfixedforward=true;	
							       rformno = lastQ.OrdNo;
							       EntryNo = lastQ.surveyWList[i].GoQNo;
								    
								}
                                break;
							}
                           
						}
			  }else{
                  // Going back, a WhereFrom recorded by an earlier jump takes precedence over
                  // pNox.
                  if(lastQ.WhereFrom!=-1){
				     EntryNo=lastQ.WhereFrom;
					 
				  }
			  }
			}
			
		this.activeNo=EntryNo;
		// Maps the order number to a list index. The counter below shows index + 1 over the total,
		// so index 2 of 10 questions shows "3/10".
		int cno = srv.GetQuestionByOrdNo(EntryNo);

		var item = srv.surveyQList[cno];
		this.edtQuestion.Text = item.Description;

		// Text questions show the note field; all other types show the answer list.
		this.edtNot.Visibility = ViewStates.Gone;
		if (item.QType == 2)
		{
			this.grd.Visibility = ViewStates.Gone;
			this.edtNot.Visibility = ViewStates.Visible;
		}
		else
		{
			this.grd.Visibility = ViewStates.Visible;
		}

		lastQ=item;
		if(isfixedforward){
			// Records where the jump came from, so Prior on this question returns to it.
			lastQ.WhereFrom=rformno;
		}

    
		this.lblno.Text = Convert.ToString(cno + 1) + "/" + Convert.ToString(srv.surveyQList.Count.ToString());

		if (item.QType == 2)
		{
		   this.edtNot.Text=item.surveyWList[0].WTxt;			
		}else{
					// A new adapter is built for each shown choice question, bound to that
					// question's answer list.
					SurveyAdapter adapter=new SurveyAdapter(this,item);
				this.grd.Adapter = adapter;	
		}

	}
	}
}
