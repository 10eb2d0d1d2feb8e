using System.Collections.Generic;

using Android.Views;
using Android.Widget;

namespace SolriRel.Adapters.Visit
{
	/// <summary>
	/// Binds the visit list. Row positions are the indexes of the list handed in, which visitForm
	/// reads back in its item click. Each row shows the description and the mark for its imgno.
	/// </summary>
	public class VisitAdapter : BaseAdapter<DataVisit>
	{
		List<DataVisit> items;
		VisitActivity _context;

		public VisitAdapter(VisitActivity activity, List<DataVisit> pitems)
		{
			_context = activity;
			items = pitems;
		}

		public override DataVisit this[int position]
		{
			get { return items[position]; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			DataVisit item = items[position];

			View view = convertView;
			if (view == null)
			{
				view = _context.LayoutInflater.Inflate(Resource.Layout.visitrow, parent, false);
			}

			view.FindViewById<TextView>(Resource.Id.txtvisitdesc).Text = item.description;
			// The mark tells a survey (99) and a form with unsent data for this point (1) apart from
			// a form without unsent data (0), which shows none.
			TextView mark = view.FindViewById<TextView>(Resource.Id.txtvisitmark);
			mark.Text = item.imgno == 99 ? "Anket" : "✔ Gönderilmemiş veri";
			mark.Visibility = item.imgno == 0 ? ViewStates.Gone : ViewStates.Visible;

			return view;
		}
	}
}
