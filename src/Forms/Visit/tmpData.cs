/*
 * Pairs a lookup file name with its loaded table for caching.
 */
using System.Data;

namespace SolriRel.Forms.Visit
{
    public class tmpData
    {
        public DataTable dt { get; set; }
        public string name { get; set; }
    }
}
