using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using SolriRel.Tools;
using SolriRel.Forms;

namespace SolriRel
{
	[Activity(Label = @"Dalbera.Net Agent", WindowSoftInputMode = SoftInput.AdjustPan, Theme = "@style/Theme.Splash", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class PoiActivity : Activity, ILocationListener
	{
		public poiForm frm;
		/// <summary>
		/// Set once OnCreate has run, so OpenPage loads the list on the first and every later call.
		/// </summary>
		public bool iscreated;
		LocationManager locMgr;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Parameters.SetTheme(this);
			iscreated = true;
			frm = new poiForm(this);
			frm.OpenPage();
		}

		protected override void OnDestroy()
		{
			if (frm != null)
			{
				frm.Dispose();
			}
			frm = null;

			base.OnDestroy();
		}

		protected override void OnPause()
		{
			if (locMgr != null)
				locMgr.RemoveUpdates(this);
			SessionValueMethods.SaveSessions();
			base.OnPause();
		}

		/// <summary>
		/// The visit check of the list compares App.Current.lat/lng with the point's stored
		/// position, so the list keeps them current like the visit screen does.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			Parameters.SetTheme(this);

			locMgr = GetSystemService(Context.LocationService) as LocationManager;
			if (locMgr != null)
			{
				Location last = locMgr.GetLastKnownLocation(LocationManager.GpsProvider);
				if (last != null)
					OnLocationChanged(last);
				locMgr.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 0, this);
			}
		}

		public void OnLocationChanged(Location location)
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

		public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
		{
		}
	}
}
