using System.Collections.Generic;

namespace SolriRel.Tools
{
    /// <summary>
    /// One survey question (a row of surveyquestions.xml). QType 0 single choice, 1 multiple choice,
    /// 2 a note kept in surveyWList[0].WTxt.
    /// </summary>
    public class TSurveyQ
    {
        public int Id;
        public int OrdNo;
        public string Description = "";
        public int QType;
        public bool ismandatory;
        public bool isphoto;
        public string imgUrl = "";
        public int WhereFrom = -1;
        public List<string> PhotoFile = new List<string>();
        public List<TSurveyW> surveyWList = new List<TSurveyW>();
    }
}
