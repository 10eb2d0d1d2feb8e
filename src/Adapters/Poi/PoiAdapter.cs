using System.Collections.Generic;

using Android.Views;
using Android.Widget;

namespace SolriRel.Adapters.Poi
{
	/// <summary>
	/// Binds the point list. Row positions are the indexes of the list handed in, which poiForm
	/// reads back in its item click.
	/// </summary>
	public class PoiAdapter : BaseAdapter<DataPoi>
	{
		List<DataPoi> items;
		PoiActivity _context;

		public PoiAdapter(PoiActivity activity, List<DataPoi> pitems)
		{
			_context = activity;
			items = pitems;
		}

		public override DataPoi this[int position]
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
			DataPoi item = items[position];

			View view = convertView;
			if (view == null)
			{
				view = _context.LayoutInflater.Inflate(Resource.Layout.poirow, parent, false);
			}

			view.FindViewById<TextView>(Resource.Id.txtpoidesc).Text = item.description;
			// The mark shows only for a point with a completed visit today.
			view.FindViewById<TextView>(Resource.Id.txtpoivisited).Visibility = item.isvisited == 1 ? ViewStates.Visible : ViewStates.Gone;

			return view;
		}
	}
}
