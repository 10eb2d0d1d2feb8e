namespace SolriRel.Adapters.Custom
{
    /// <summary>
    /// One choice of a lookup list (id and description). Spinners show it through ToString. The
    /// multi-entry list also carries the entry's uniqueid and its status, "A" sent or "B" not sent.
    /// </summary>
    public class LookupData
    {
        public int Id { get; private set; }
        public string Description { get; private set; }
        public string UniqueID { get; private set; }
        public string Status { get; private set; }

        public LookupData(int pid, string pdescription)
        {
            Id = pid;
            Description = pdescription;
        }

        public LookupData(int pid, string pdescription, string puniqueid, string pstatus)
        {
            Id = pid;
            Description = pdescription;
            UniqueID = puniqueid;
            Status = pstatus;
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
