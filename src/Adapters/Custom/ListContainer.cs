using System;
using System.Collections.Generic;

namespace SolriRel.Adapters.Custom
{
    /// <summary>
    /// One created form field (or filter control, or saved sub-form value): its layout, the
    /// OutMobileData column it fills, its type and rules, and the view or value it holds. The views
    /// are not written when the list is serialized.
    /// </summary>
    [Serializable]
    public class ListContainer
    {
        public int layoutid;
        public int formid;
        public string fieldnm;
        public int fieldtype;
        public string caption;
        [NonSerialized]
        public object dataobject;
        [NonSerialized]
        public object dataobject2;
        public bool isforced;
        public bool ischecksame;
        /// <summary>
        /// The layoutid (as text) of the field whose text must be the same.
        /// </summary>
        public string checksamefieldnm;
        public bool isgps;
        public List<CustomListData> data;
        public CustomListInfo infolist;
    }
}
