using System;

using Android.App;
using Android.Widget;

namespace SolriRel.Forms.Visit
{
	/// <summary>
	/// The visit-start dialog for one point: its name and route hours, and the choices. The dialog
	/// is shown before the constructor returns; the caller reads resultstatus in dlg.DismissEvent:
	/// 1 visit with saving, 2 look only, 8 not visited, 0 closed without a choice.
	/// </summary>
	public class visitcommitForm : IDisposable
	{
		Activity activity;
		public Dialog dlg;
		public int resultstatus = 0;

		public visitcommitForm(Activity pactivity, string poidescription, string sdate, string edate, bool pcancelable)
		{
			activity = pactivity;

			dlg = new Dialog(activity, Resource.Style.dialog);
			dlg.SetContentView(Resource.Layout.visitcommit);
			// A cancelable dialog closed with the back key leaves resultstatus 0.
			dlg.SetCancelable(pcancelable);

			dlg.FindViewById<TextView>(Resource.Id.txtcommitpoi).Text = poidescription;
			dlg.FindViewById<TextView>(Resource.Id.txtcommithours).Text = sdate + " - " + edate;

			dlg.FindViewById<Button>(Resource.Id.btncommitvisit).Click += (sender1, e1) => Close(1);
			dlg.FindViewById<Button>(Resource.Id.btncommitlook).Click += (sender1, e1) => Close(2);
			dlg.FindViewById<Button>(Resource.Id.btncommitnotvisit).Click += (sender1, e1) => Close(8);
			dlg.FindViewById<Button>(Resource.Id.btncommitclose).Click += (sender1, e1) => Close(0);

			dlg.Show();
		}

		void Close(int status)
		{
			resultstatus = status;
			dlg.Dismiss();
		}

		public void Dispose()
		{
			if (dlg != null)
			{
				dlg.Dispose();
			}
			dlg = null;
		}
	}
}
