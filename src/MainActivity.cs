using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;

namespace SolriRel
{
	/// <summary>
	/// The start screen. It builds agent.db3 when its version differs, runs the crash command
	/// (cmVisit goes back into the visit), and opens the point list, the public duties and the sync.
	/// </summary>
	[Activity(Label = @"Dalbera.Net Agent", MainLauncher = true, Icon = "@drawable/appicon", Theme = "@style/Theme.Splash", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			Parameters.SetTheme(this);
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.main);

			FindViewById<Button>(Resource.Id.btnpoilist).Click += delegate(object sender, EventArgs e)
			{
				StartActivity(typeof(PoiActivity));
			};
			FindViewById<Button>(Resource.Id.btnpublicduty).Click += delegate(object sender, EventArgs e)
			{
				App.Current.ispublicduty = true;
				StartActivity(typeof(DutyActivity));
			};
			FindViewById<Button>(Resource.Id.btnsync).Click += delegate(object sender, EventArgs e)
			{
				// vtyp 0: the sync returns to this screen.
				Intent intt = new Intent(this, typeof(TransferActivity));
				intt.PutExtra(Messages.INT_ISGETLASTDATA, true);
				intt.PutExtra(Messages.INT_ISGETDEF, true);
				intt.PutExtra(Messages.INT_ISMERCH, false);
				intt.PutExtra(Messages.INT_MID, -1);
				intt.PutExtra(Messages.INT_ISMANAGER, Parameters.IsManager());
				intt.PutExtra(Messages.INT_VTYP, 0);
				StartActivity(intt);
			};

			try
			{
				TDatabase db = new TDatabase();
				if (db.IsVeritabaniDegisik())
				{
					db.Ols_Database();
				}

				if (Parameters.ReadCrashCommand() == enumCrashCommand.cmVisit)
				{
					SessionValueMethods.LoadSessions();
					StartActivity(typeof(VisitActivity));
				}
			}
			catch (Exception exp)
			{
				Toast.MakeText(this, exp.Message, ToastLength.Long).Show();
			}
		}
	}
}
