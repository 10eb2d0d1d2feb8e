using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SolriRel.Adapters.Custom;

namespace SolriRel.Adapters.CustomList
{
    /// <summary>
    /// The saved entries of a multi-entry form, one row per entry: its number, its caption and
    /// whether it was sent. A row's position is its index in the list.
    /// </summary>
    public class CustomListAdapter : BaseAdapter<LookupData>
    {
        CustomActivity _context;
        List<LookupData> items;

        public CustomListAdapter(CustomActivity activity, List<LookupData> pitems)
        {
            _context = activity;
            items = pitems;
        }

        public override LookupData this[int position]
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
            LookupData item = items[position];
            TextView view = convertView as TextView;
            if (view == null)
            {
                view = new TextView(_context);
                view.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
            }
            // Status "A" is a sent entry (green), anything else is not sent yet (black).
            bool issent = item.Status == "A";
            view.Text = item.Id.ToString() + ". " + item.Description + (issent ? " (Gönderildi)" : " (Gönderilmedi)");
            view.SetTextColor(issent ? Color.ParseColor("#006400") : Color.Black);
            return view;
        }
    }
}
