using System.Collections.Generic;

namespace SolriRel.Adapters.Custom
{
    /// <summary>
    /// One saved OutMobileData row as column names and values.
    /// </summary>
    public class CustomDataContainer
    {
        public List<string> fieldnms = new List<string>();
        public List<object> values = new List<object>();
    }
}
