using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;
using SolriRel.Forms;

namespace SolriRel
{
	[Activity(Label = @"Dalbera.Net Agent", WindowSoftInputMode = SoftInput.AdjustPan, Theme = "@style/Theme.Splash", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class VisitActivity : Activity, ILocationListener
	{
		public visitForm form_visit;
		/// <summary>
		/// The last fix of the location provider. 0.0 means no fix yet.
		/// </summary>
		public double lat = 0.0;
		public double lng = 0.0;
		/// <summary>
		/// Set by the GPS button while there is no fix. The next fix is then announced in a toast.
		/// </summary>
		public bool isnotifywhengpsdone = false;
		/// <summary>
		/// The start of the open visit of the point today (OutVisit, written by StartVisit). The
		/// screen is built again after each form, so the time is read back, not taken at OnCreate.
		/// </summary>
		public DateTime visitstartdatetime = DateTime.Now;
		LocationManager locMgr;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Parameters.SetTheme(this);
			// Without an active point the sessions saved on pause are reloaded. If there is still
			// none, the app returns to the main screen.
			if ((App.Current as App).activepoi_id == -1)
			{
				SessionValueMethods.LoadSessions();
				if ((App.Current as App).activepoi_id == -1)
				{
					StartActivity(typeof(MainActivity));
					this.Finish();
					return;
				}
			}

			ReadVisitStart();

			form_visit = new visitForm(this);
			form_visit.OpenPage();
			form_visit.FillVisitMenu();
		}

		void ReadVisitStart()
		{
			try
			{
				using (TConnection conn = new TConnection())
				{
					conn.Conn_Ac();
					using (var cmd = conn.sqlConn.CreateCommand())
					{
						cmd.CommandText = "select sdate from OutVisit where poiid = ? and isvisitcomplete = 0 and wdate = ? order by sdate desc";
						cmd.Parameters.Add("@poiid", System.Data.DbType.Int32).Value = (App.Current as App).activepoi_id;
						cmd.Parameters.Add("@wdate", System.Data.DbType.String).Value = string.Format("{0:yyyyMMdd}", DateTime.Today);
						object o = cmd.ExecuteScalar();
						if (o != null && o != DBNull.Value)
							visitstartdatetime = Convert.ToDateTime(o);
					}
				}
			}
			catch
			{
			}
		}

		public override void OnBackPressed()
		{
		}

		protected override void OnDestroy()
		{
			if (form_visit != null)
			{
				form_visit.Dispose();
			}
			form_visit = null;

			base.OnDestroy();
		}

		protected override void OnPause()
		{
			if (locMgr != null)
				locMgr.RemoveUpdates(this);
			SessionValueMethods.SaveSessions();
			base.OnPause();
		}

		protected override void OnResume()
		{
			base.OnResume();
			Parameters.SetTheme(this);

			// The last known fix is taken at once; later fixes come through OnLocationChanged.
			locMgr = GetSystemService(Context.LocationService) as LocationManager;
			if (locMgr != null)
			{
				Location last = locMgr.GetLastKnownLocation(LocationManager.GpsProvider);
				if (last != null)
					OnLocationChanged(last);
				locMgr.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 0, this);
			}
		}

		/// <summary>
		/// Keeps the activity's and the app's position current. When the GPS button found no fix,
		/// the first fix is announced so the person can press it again.
		/// </summary>
		public void OnLocationChanged(Location location)
		{
			lat = location.Latitude;
			lng = location.Longitude;
			(App.Current as App).lat = lat;
			(App.Current as App).lng = lng;
			if (isnotifywhengpsdone && lat != 0.0)
			{
				isnotifywhengpsdone = false;
				RunOnUiThread(() =>
				{
					Toast.MakeText(this, Language.GET_MSG_KONUMGELDI(), ToastLength.Long).Show();
				});
			}
		}

		public void OnProviderDisabled(string provider)
		{
		}

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
		{
		}

		Android.Net.Uri fileuri;
		public bool iscameraopened;
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Cleared for every result, so the camera can be opened again.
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
