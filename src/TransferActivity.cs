/*
 * Starts a data sync as soon as the screen is created, passing the launching intent's extras to
 * TransferControl.Sync_DataEx. A missing extra defaults to 0, false or -1. The screen stays on,
 * Back is ignored, and the other lifecycle methods only reapply the theme or call the base class.
 */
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
using ZXing;
using ZXing.Mobile;
using SolriRel.Tools;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using System.Net.NetworkInformation;
using Java.Lang;
using SolriRel.Adapters;
using SolriRel.Adapters.Custom;
using SolriRel.Forms;

namespace SolriRel
{
	[Activity(Label = @"Dalbera.Net Agent", WindowSoftInputMode = SoftInput.AdjustPan, Icon = "@drawable/appicon", Theme = "@style/Theme.Splashx2", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
	public class TransferActivity : Activity
	{
		public bool isintrn=true;
		protected override void OnCreate(Bundle bundle)
		{

		    
            Parameters.SetTheme(this);

			base.OnCreate(bundle);
			this.OnContentChanged();
			Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
			// Each extra is read with its own default, so launching without extras syncs with type
			// 0, all switches off, and id -1.
			TransferControl.Sync_DataEx(this, Intent.GetIntExtra(Messages.INT_VTYP, 0), Intent.GetBooleanExtra(Messages.INT_ISGETLASTDATA, false), Intent.GetBooleanExtra(Messages.INT_ISGETDEF, false), Intent.GetBooleanExtra(Messages.INT_ISMERCH, false), Intent.GetIntExtra(Messages.INT_MID,-1), Intent.GetBooleanExtra(Messages.INT_ISMANAGER,false));
		}

		/// <summary>
		/// Empty override: Back does not close this screen while it is shown.
		/// </summary>
		public override void OnBackPressed()
		{
		}
		
		
		
        protected override void OnResume()
		{
            // The theme is applied again on every resume, before base.OnResume.
            Parameters.SetTheme(this);
				
			base.OnResume();
			
		}
		protected override void OnPause()
		{
			base.OnPause();
		}
		
		
	
	  
	}
}
