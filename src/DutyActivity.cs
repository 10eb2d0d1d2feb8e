/*
 * Opens the duty list form, either for public duties or for the active point's duties, using
 * values from the shared App object. If no point is active and the list is not public, it reloads
 * saved sessions and goes to MainActivity instead. Session values are saved on each pause and the
 * list form is disposed on destroy. TakeAPicture starts the camera with request code 200, and any
 * result clears iscameraopened.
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
using Android.Runtime;
using SolriRel.Forms;

namespace SolriRel
{
	[Activity(Label = @"Dalbera.Net Agent", WindowSoftInputMode = SoftInput.AdjustPan, Icon = "@drawable/appicon", Theme = "@style/Theme.Splash", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class DutyActivity : Activity
	{
		public dutylistForm form_dutylist;
		public dutyForm form_duty;
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Parameters.SetTheme(this);
			// A -1 point id with a non-public list leaves nothing to show. Unlike CustomActivity,
			// the id is not checked again after the reload, so this path always goes to
			// MainActivity and finishes.
			if((App.Current as App).activepoi_id==-1&&(!(App.Current as App).ispublicduty)){
            SessionValueMethods.LoadSessions();					
			
                StartActivity(typeof(MainActivity));
					 this.Finish();
					 return;
			}
			
			// With ispublicduty set, activepoi_id may still be -1, because the check above lets
			// that case through.
			form_dutylist=new dutylistForm(this,(App.Current as App).ispublicduty,(App.Current as App).activepoi_id);
			form_dutylist.OpenPage();
		}

		/// <summary>
		/// Empty override: Back does not close this screen.
		/// </summary>
		public override void OnBackPressed()
		{
		}




		/// <summary>
		/// URI of the file most recently created by TakeAPicture.
		/// </summary>
		Android.Net.Uri fileuri;
		protected override void OnDestroy()
		{
			if(form_dutylist!=null){
			 form_dutylist.Dispose();
			}
			form_dutylist=null;
			
			base.OnDestroy();
		}

		protected override void OnPause()
		{
			// Saves session values whenever the screen leaves the foreground.
			SessionValueMethods.SaveSessions();
			base.OnPause();
		}
		protected override void OnResume()
		{
			base.OnResume();
			Parameters.SetTheme(this);
		}
		
		public bool iscameraopened;
		/// <summary>
		/// Ignores the request code and the result; its only effect is clearing iscameraopened.
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			iscameraopened = false;
		}

		/// <summary>
		/// Creates the empty target file in the personal folder and hands its URI to the camera as
		/// ExtraOutput. Request code is 200. If no camera app exists, nothing starts and
		/// iscameraopened is cleared.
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
				// ownerOnly is false, so the separate camera app can write into the file.
				photoFile.SetWritable(true, false);
				fileuri = Android.Net.Uri.FromFile(photoFile);
				photoFile.Dispose(); photoFile = null;

				intent.PutExtra(MediaStore.ExtraOutput, fileuri);

				StartActivityForResult(intent, 200);
			}
			else
				iscameraopened = false;
		}
	}
}
