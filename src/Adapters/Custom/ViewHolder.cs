using System.Collections.Generic;
using Android.Views;

namespace SolriRel.Adapters.Custom
{
    /// <summary>
    /// The controls of one grid row, one per column, and the lookup items of its spinners.
    /// </summary>
    public class ViewHolder : Java.Lang.Object
    {
        public int position;
        public List<View> objects;
        public List<List<LookupData>> adapters;
    }
}
