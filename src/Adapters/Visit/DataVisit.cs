namespace SolriRel.Adapters.Visit
{
	/// <summary>
	/// One row of the visit list: a mobile form (imgno 0, or 1 when it has unsent data for the
	/// point) or a survey (imgno 99).
	/// </summary>
	public class DataVisit
	{
		public int id;
		public string description;
		public int imgno;
		public bool ismultiple;

		public DataVisit(int pid, string pdescription, int pimgno, bool pismultiple)
		{
			id = pid;
			description = pdescription;
			imgno = pimgno;
			ismultiple = pismultiple;
		}
	}
}
