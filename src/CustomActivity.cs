/*
 * Hosts a visit form screen that picks a single form or a list form from flags on the shared App
 * object. OnCreate marks the screen open in App and calls PrepareScreen, and OnDestroy clears that
 * mark and disposes the forms. While resumed, it listens to GPS and copies each fix into
 * App.Current.lat/lng; OnPause stops the updates and saves session values. Camera and gallery
 * pictures are requested with codes 200 and 300 and handled in OnActivityResult. SaveDataToTemp
 * and RestoreTempToData write form_custom.createdlistdata to a binary file in the personal folder
 * and read it back.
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
using System.Runtime.Serialization.Formatters.Binary;

namespace SolriRel
{
	/// <summary>
	/// Portrait only, and it handles orientation and keyboard changes itself, so those changes do
	/// not recreate the activity and the forms built in PrepareScreen stay alive.
	/// </summary>
	[Activity(Label = @"Dalbera.Net Agent", WindowSoftInputMode = SoftInput.AdjustPan, Theme = "@style/Theme.Splash", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class CustomActivity : Activity, Android.Locations.ILocationListener
	{
		/// <summary>
		/// Used only when App.iscustommulti is set; otherwise form_custom holds the single form.
		/// OnDestroy disposes both.
		/// </summary>
		public Forms.Visit.customlistForm form_customlist;
		public Forms.Visit.customForm form_custom;
		
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Parameters.SetTheme(this);

			// Keeps the display on while this activity's window is visible.
			Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
			
			(App.Current as App).iscustomopened = true;
			PrepareScreen();
		}
		/// <summary>
		/// The three branches are tested in order: ismerchinfo, then iscustomerinfo, then the plain
		/// custom form. The first two build form_custom from poi_customformid with rtyp 2 or 1. The
		/// third uses customid and may build a list form. A -1 id is treated as lost state, so
		/// session values are reloaded before the form is built.
		/// </summary>
		void PrepareScreen(){
			if((App.Current as App).ismerchinfo){
			if((App.Current as App).poi_customformid==-1){
				SessionValueMethods.LoadSessions();
				}
			(App.Current as App).isvisitwithsaveoption = true;
			
            form_custom = new Forms.Visit.customForm(this,(App.Current as App).poi_customformid,"",false,"");
			form_custom.rtyp=2;
			form_custom.OpenPage();
			}else if((App.Current as App).iscustomerinfo){
				if((App.Current as App).poi_customformid==-1){
				SessionValueMethods.LoadSessions();
				}
			(App.Current as App).isvisitwithsaveoption = true;
			if(form_custom!=null){
				 form_custom.Dispose();
			}
			form_custom=null;
			// Forces a collection after the old form is dropped, before the new form is built.
			System.GC.Collect();
            form_custom = new Forms.Visit.customForm(this,(App.Current as App).poi_customformid,"",false,"");
			form_custom.rtyp=1;
			form_custom.OpenPage();
			}else{
			if((App.Current as App).customid==-1){
				SessionValueMethods.LoadSessions();
					// customid is checked again after the reload. If it is still -1, there is
					// nothing to open, so control goes to MainActivity, and the return keeps the
					// rest of PrepareScreen from running.
					if((App.Current as App).customid==-1){
                     StartActivity(typeof(MainActivity));
					 this.Finish();
					 return;
					}
				}
			(App.Current as App).isvisitwithsaveoption = Intent.GetBooleanExtra(Messages.INT_SAVEENABLED, true);
			if((App.Current as App).iscustommulti){
				if(form_customlist!=null){
				 form_customlist.Dispose();
				}
				form_customlist=null;
			    form_customlist = new Forms.Visit.customlistForm(this,(App.Current as App).customid,(App.Current as App).customdescription);
				form_customlist.OpenPage();
			}else{
				if(form_custom!=null){
				 form_custom.Dispose();
				}

				form_custom=null;
			  	form_custom = new Forms.Visit.customForm(this,(App.Current as App).customid,"",false,(App.Current as App).customdescription);
				form_custom.OpenPage();
			}
		    }
		}

		/// <summary>
		/// Empty override swallows the Back key, so Back does not close this screen.
		/// </summary>
		public override void OnBackPressed()
		{
		}




		/// <summary>
		/// URI of the file most recently created by TakeAPicture for the camera to write into.
		/// </summary>
		Android.Net.Uri fileuri;
		/// <summary>
		/// Checked in OnActivityResult: on an OK result with code 200, selectedCustomList (if not
		/// null) is marked changed and edited, and this flag is reset.
		/// </summary>
		public bool IsCustomListData;
		public CustomListData selectedCustomList;
		/// <summary>
		/// iscustomopened is cleared first, so it is reset even if disposing throws. The empty
		/// catch swallows disposal errors, so base.OnDestroy still runs.
		/// </summary>
		protected override void OnDestroy()
		{
			(App.Current as App).iscustomopened = false;
			try
			{
			if(form_customlist!=null){
			form_customlist.Dispose();}
			form_customlist=null;
			if(form_custom!=null){
			form_custom.Dispose();}
			form_custom=null;
			}catch{
			}
			base.OnDestroy();
		}

		protected override void OnPause()
		{
			// locMgr stays null if OnResume could not get the location service, so the check
			// guards RemoveUpdates.
			if (locMgr != null)
				locMgr.RemoveUpdates(this);
			// Saves session values each time the screen leaves the foreground; PrepareScreen
			// reloads them when its ids are -1.
			SessionValueMethods.SaveSessions();
			base.OnPause();
		}
		/// <summary>
		/// The GPS button and the new point's save read App.Current.lat/lng, so the form keeps them
		/// current like the point list and the visit screen do.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			Parameters.SetTheme(this);
			locMgr = GetSystemService(Context.LocationService) as Android.Locations.LocationManager;
			if (locMgr != null)
			{
				// Seeds lat/lng from the last known GPS fix, so they are set before the first
				// update arrives.
				Android.Locations.Location last = locMgr.GetLastKnownLocation(Android.Locations.LocationManager.GpsProvider);
				if (last != null)
					OnLocationChanged(last);
				// Asks for GPS updates every 2000 ms with no minimum distance, delivered to
				// OnLocationChanged.
				locMgr.RequestLocationUpdates(Android.Locations.LocationManager.GpsProvider, 2000, 0, this);
			}
		}
		Android.Locations.LocationManager locMgr;
		/// <summary>
		/// Overwrites the shared coordinates with each fix. The provider and status callbacks below
		/// do nothing.
		/// </summary>
		public void OnLocationChanged(Android.Locations.Location location)
		{
			App.Current.lat = location.Latitude;
			App.Current.lng = location.Longitude;
		}
		public void OnProviderDisabled(string provider)
		{
		}
		public void OnProviderEnabled(string provider)
		{
		}
		public void OnStatusChanged(string provider, [GeneratedEnum] Android.Locations.Availability status, Bundle extras)
		{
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
		/// <summary>
		/// Only OK results are handled. Code 200 is the camera started by TakeAPicture, and code
		/// 300 is the gallery picker from ChooseAPicture. iscameraopened is cleared for every
		/// result, including cancelled ones.
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			if (resultCode == Result.Ok)
			{
			    if (requestCode == 200)
				{
				    if (IsCustomListData)
					{
                        IsCustomListData=false;
						if (selectedCustomList != null)
						{
							selectedCustomList.isrowchanged = true;
							selectedCustomList.isedited = true;
						}
					}
				
				}else if(requestCode == 300){
				  
				  if(data != null && data.Data != null){
              Android.Net.Uri uri = data.Data;
              // The target name comes from choosePath, not from ChooseAPicture's argument, so
              // choosePath must be set before the picker opens. FileMode.Create overwrites any
              // existing file with that name.
              string strPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),choosePath);
											
                Android.Graphics.Bitmap bm = Android.Provider.MediaStore.Images.Media.GetBitmap(this.ContentResolver, uri);
				using (System.IO.Stream streamOut = new System.IO.FileStream(strPath, System.IO.FileMode.Create))
				{
                // Re-encodes the picked image as PNG, whatever format it came in.
                bm.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, streamOut);
				}
				  }
				}
			}

			iscameraopened = false;
		}

		/// <summary>
		/// Starts the camera only if some activity can handle image capture. Otherwise it clears
		/// iscameraopened so the caller knows nothing started.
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
				// ownerOnly is false, so the file is made writable by everyone, which lets the
				// separate camera app write into it.
				photoFile.SetWritable(true, false);
				fileuri = Android.Net.Uri.FromFile(photoFile);
				// Only the URI is kept after this; it alone identifies the file for the camera.
				photoFile.Dispose(); photoFile = null;

				intent.PutExtra(MediaStore.ExtraOutput, fileuri);

				StartActivityForResult(intent, 200);
			}
			else
				iscameraopened = false;
		}
		
		public string choosePath="";
		public void ChooseAPicture(string filename)
		{
		Intent intent = new Intent();
        intent.SetType("image/*");
        intent.SetAction(Intent.ActionGetContent);
        // Opens a chooser over apps that can return any image type; the result comes back with
        // request code 300.
        StartActivityForResult(Intent.CreateChooser(intent, "Resim seç"),300);
		}

		/// <summary>
		/// Does nothing when form_custom is null. Any earlier snapshot is deleted, then
		/// createdlistdata is written with BinaryFormatter to tempdatalst.xtm in the personal
		/// folder.
		/// </summary>
		public void SaveDataToTemp(){
		 if(form_custom!=null){
				string fl = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"tempdatalst.xtm");
				if(System.IO.File.Exists(fl)){
				  System.IO.File.Delete(fl);
				}
							 	using (Stream fs = System.IO.File.Open(fl,FileMode.Create))
				{
            BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(fs,form_custom.createdlistdata);
				}
			 
		 }
		}
		
		/// <summary>
		/// Reads the file written by SaveDataToTemp back as List&lt;ListContainer&gt;. If the file
		/// is missing, createdlistdata is left as it is. The file is not deleted afterwards, so
		/// later calls read the same snapshot until the next save.
		/// </summary>
		public void RestoreTempToData(){
			if(form_custom!=null){
				string fl = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"tempdatalst.xtm");
				if(System.IO.File.Exists(fl)){
					using (Stream openFileStream = System.IO.File.Open(fl, FileMode.Open))
					{
                    BinaryFormatter formatter = new BinaryFormatter();
                    
                    form_custom.createdlistdata=(List<ListContainer>)formatter.Deserialize(openFileStream);
					}
				}
			}
		}
		
	}
}
