using Android.Widget;

namespace SolriRel.Tools
{
    /// <summary>
    /// One answer of a survey question (a row of surveyanswers.xml) with what the person gave.
    /// edtTxt and edtAdet are the row's boxes while the question is on screen.
    /// </summary>
    public class TSurveyW
    {
        public int Id;
        public string Description = "";
        public bool IsTxt;
        public bool IsAmount;
        public int GoQNo = -1;

        public bool IsChecked;
        public string WTxt = "";
        public double WAmount;

        public EditText edtTxt;
        public EditText edtAdet;
    }
}
