using System;
using System.Collections.Generic;

namespace SolriRel.Adapters.Custom
{
    /// <summary>
    /// The columns of a grid, one entry per mobilefields row in ordno order.
    /// </summary>
    [Serializable]
    public class CustomListInfo
    {
        public List<int> fieldtypes = new List<int>();
        public List<string> fieldnms = new List<string>();
        public List<string> onchanges = new List<string>();
        public List<int> fieldsizes = new List<int>();
        public List<string> sourcetableandfilters = new List<string>();
    }
}
