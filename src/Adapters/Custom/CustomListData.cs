using System;
using System.Collections.Generic;

namespace SolriRel.Adapters.Custom
{
    /// <summary>
    /// One grid row: the source row id and one value per grid column, with its edit state and the
    /// values of its sub-form.
    /// </summary>
    [Serializable]
    public class CustomListData
    {
        public int rowid;
        public List<object> values = new List<object>();
        public bool isrowchanged;
        public bool isedited;
        public bool ismandatory;
        public bool islocked;
        /// <summary>
        /// "#RRGGBB", or "" for the default row colour.
        /// </summary>
        public string color = "";
        /// <summary>
        /// The checked LOCKCH column of the row, -1 when none is checked.
        /// </summary>
        public int ischeckedobj = -1;
        public List<ListContainer> childvalues;
    }
}
