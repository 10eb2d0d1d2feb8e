namespace SolriRel.Adapters.Poi
{
	/// <summary>
	/// One row of the point list. sdate and edate hold the route hours ("09:00"), and isvisited is
	/// 1 when a completed visit of the point exists today.
	/// </summary>
	public class DataPoi
	{
		public int id;
		public string description;
		public int isvisited;
		public string sdate;
		public string edate;
		public int ordno;

		public DataPoi(int pid, string pdescription, int pisvisited, string psdate, string pedate, int pordno)
		{
			id = pid;
			description = pdescription;
			isvisited = pisvisited;
			sdate = psdate;
			edate = pedate;
			ordno = pordno;
		}
	}
}
