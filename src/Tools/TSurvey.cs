/*
 * Loads one survey for one point. The question rows for the survey id come from
 * surveyquestions.xml, and each question gets its answer options from surveyanswers.xml. The list
 * is then sorted by OrdNo, and any answers already saved in the OutSurvey table are copied onto
 * the matching options. The three index helpers map an OrdNo to a position in that sorted list,
 * for moving between questions. SaveSurvey writes the list back using the survey id that
 * LoadSurvey stored, so LoadSurvey has to run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Android.App;
using Android.Widget;
using Mono.Data.Sqlite;
using SolriRel.Tools.DataControls;

namespace SolriRel.Tools
{
    /// <summary>
    /// A survey with its questions in OrdNo order, read from the downloaded surveyquestions.xml and
    /// surveyanswers.xml. Answers saved earlier for the point (OutSurvey) come back on load.
    /// </summary>
    public class TSurvey
    {
        /// <summary>
        /// Sorted by ascending OrdNo once LoadSurvey finishes; the index helpers below depend on
        /// that order.
        /// </summary>
        public List<TSurveyQ> surveyQList = new List<TSurveyQ>();
        int surveyid;

        public void LoadSurvey(int psurveyid, int poiid)
        {
            surveyid = psurveyid;
            // A new list on every load, so loading again does not add the questions twice.
            surveyQList = new List<TSurveyQ>();
            using (DataSet dsq = DataTools.ConvertToDataSet("surveyquestions.xml"))
            using (DataSet dsw = DataTools.ConvertToDataSet("surveyanswers.xml"))
            {
                // ConvertToDataSet gives a DataSet without tables when a file is missing. A
                // missing question file therefore fails here, while a missing answer file only
                // leaves the questions without options.
                if (dsq.Tables.Count == 0)
                    throw new Exception(Messages.WARN_FILENOTFOUND());
                foreach (DataRow r in dsq.Tables[0].Rows)
                {
                    if (Convert.ToInt32(r["surveyid"]) != surveyid)
                        continue;
                    TSurveyQ q = new TSurveyQ();
                    // The id, ordno, qtype, ismandatory and isphoto columns need values in every
                    // row, because Convert.ToInt32 and Convert.ToBoolean throw on DBNull and that
                    // aborts the whole load.
                    q.Id = Convert.ToInt32(r["id"]);
                    q.OrdNo = Convert.ToInt32(r["ordno"]);
                    q.Description = Convert.ToString(r["description"]);
                    q.QType = Convert.ToInt32(r["qtype"]);
                    q.ismandatory = Convert.ToBoolean(r["ismandatory"]);
                    q.isphoto = Convert.ToBoolean(r["isphoto"]);
                    q.imgUrl = Convert.ToString(r["imgurl"]);
                    if (dsw.Tables.Count > 0)
                    {
                        // The answer rows are scanned once per question, keeping those whose
                        // surveyqid is this question's id, in file order.
                        foreach (DataRow rw in dsw.Tables[0].Rows)
                        {
                            if (Convert.ToInt32(rw["surveyqid"]) != q.Id)
                                continue;
                            TSurveyW w = new TSurveyW();
                            w.Id = Convert.ToInt32(rw["id"]);
                            w.Description = Convert.ToString(rw["description"]);
                            w.IsTxt = Convert.ToBoolean(rw["istxt"]);
                            w.IsAmount = Convert.ToBoolean(rw["isamount"]);
                            w.GoQNo = Convert.ToInt32(rw["goqno"]);
                            q.surveyWList.Add(w);
                        }
                    }
                    // A note question keeps its text in its first answer entry.
                    if (q.QType == 2 && q.surveyWList.Count == 0)
                        q.surveyWList.Add(new TSurveyW() { Id = -q.Id, IsTxt = true });
                    // Questions are added in file order. A note question's placeholder answer has
                    // the negated question id as its Id, so question 42 gets -42. SaveSurvey
                    // stores that as surveyqwid, and the load below matches it back.
                    surveyQList.Add(q);
                }
            }
            // List.Sort is not stable, so questions that share an OrdNo may end up in any order
            // relative to each other.
            surveyQList.Sort((a, b) => a.OrdNo.CompareTo(b.OrdNo));

            // Saved answers overwrite IsChecked, WAmount and WTxt on the option with the same
            // question id and answer id. Saved rows whose question or option is no longer loaded
            // are skipped.
            using (TConnection conn = new TConnection())
            {
                conn.Conn_Ac();
                using (SqliteCommand cmd = conn.sqlConn.CreateCommand())
                {
                    cmd.CommandText = "select surveyqid, surveyqwid, ischecked, wamount, wtxt from OutSurvey where surveyid = ? and poiid = ?";
                    cmd.Parameters.Add("@surveyid", DbType.Int32).Value = surveyid;
                    cmd.Parameters.Add("@poiid", DbType.Int32).Value = poiid;
                    using (SqliteDataReader rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            foreach (TSurveyQ q in surveyQList)
                            {
                                if (q.Id != Convert.ToInt32(rd["surveyqid"]))
                                    continue;
                                foreach (TSurveyW w in q.surveyWList)
                                {
                                    if (w.Id == Convert.ToInt32(rd["surveyqwid"]))
                                    {
                                        w.IsChecked = Convert.ToBoolean(rd["ischecked"]);
                                        w.WAmount = Convert.ToDouble(rd["wamount"]);
                                        w.WTxt = Convert.ToString(rd["wtxt"]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Index of the question before OrdNo ordNo, or -1 when there is none.
        /// </summary>
        public int GetPriorQuestion(int ordNo)
        {
            // Every question is checked and the last index with a smaller OrdNo is kept: for
            // OrdNos 1, 3, 5, an ordNo of 5 gives 1 and an ordNo of 1 gives -1.
            int idx = -1;
            for (int i = 0; i < surveyQList.Count; i++)
            {
                if (surveyQList[i].OrdNo < ordNo)
                    idx = i;
            }
            return idx;
        }

        /// <summary>
        /// Index of the question after OrdNo ordNo, or -1 when there is none.
        /// </summary>
        public int GetNextQuestion(int ordNo)
        {
            // Returns the first index with a larger OrdNo: for OrdNos 1, 3, 5, an ordNo of 3 gives
            // 2 and 5 gives -1.
            for (int i = 0; i < surveyQList.Count; i++)
            {
                if (surveyQList[i].OrdNo > ordNo)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Index of the question with OrdNo ordNo, or of the first one after it.
        /// </summary>
        public int GetQuestionByOrdNo(int ordNo)
        {
            // For OrdNos 1, 3, 5, an ordNo of 4 gives 2 (the question with OrdNo 5), and 6 gives
            // -1.
            for (int i = 0; i < surveyQList.Count; i++)
            {
                if (surveyQList[i].OrdNo >= ordNo)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Replaces the point's earlier answers to this survey in OutSurvey with the checked, typed
        /// or counted answers, one save under one IDD, and records the photos. Runs off the UI
        /// thread in surveyForm; a failure is shown through RunOnUiThread and gives false.
        /// </summary>
        public bool SaveSurvey(int poiid, Activity act)
        {
            try
            {
                using (TConnection conn = new TConnection())
                {
                    conn.Conn_Ac();
                    using (SqliteTransaction tr = conn.sqlConn.BeginTransaction())
                    using (TQuery q = new TQuery(conn))
                    {
                        // One IDD is shared by every answer row and photo record of this save.
                        string idd = Guid.NewGuid().ToString();
                        // The old answers are deleted first so the inserts replace them. If
                        // anything throws before Commit, the uncommitted transaction is rolled
                        // back on dispose and the earlier answers stay.
                        q.Sp_Prepare("delete from OutSurvey where surveyid = ? and poiid = ?");
                        q.Sp_AddParameter("@surveyid", DbType.Int32, surveyid);
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        foreach (TSurveyQ sq in surveyQList)
                        {
                            foreach (TSurveyW w in sq.surveyWList)
                            {
                                // An option that is unchecked, has blank text and a zero amount is
                                // not stored, so on the next load it keeps its defaults.
                                if (!w.IsChecked && w.WTxt.Trim() == "" && w.WAmount == 0)
                                    continue;
                                q.Sp_Prepare("insert into OutSurvey(IDD,surveyid,surveyqid,surveyqwid,ischecked,wamount,wdate,wtxt,poiid,issend)values(?,?,?,?,?,?,?,?,?,?)");
                                q.Sp_AddParameter("@IDD", DbType.String, 100, idd);
                                q.Sp_AddParameter("@surveyid", DbType.Int32, surveyid);
                                q.Sp_AddParameter("@surveyqid", DbType.Int32, sq.Id);
                                q.Sp_AddParameter("@surveyqwid", DbType.Int32, w.Id);
                                q.Sp_AddParameter("@ischecked", DbType.Boolean, w.IsChecked);
                                q.Sp_AddParameter("@wamount", DbType.Double, w.WAmount);
                                q.Sp_AddParameter("@wdate", DbType.DateTime, DateTime.Now);
                                q.Sp_AddParameter("@wtxt", DbType.String, w.WTxt);
                                q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                                q.Sp_AddParameter("@issend", DbType.Int32, 0);
                                q.Sp_Execute();
                                q.Sp_ClearParameters();
                            }
                            // Each photo file of the question is recorded through PhotoControl
                            // with the same TQuery and IDD, on this connection before Commit.
                            foreach (string fn in sq.PhotoFile)
                                PhotoControl.AddPhotoRecord(sq.Id, surveyid, -1, -1, -1, -1, fn, poiid, q, idd);
                        }
                        tr.Commit();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                act.RunOnUiThread(() =>
                {
                    Toast.MakeText(act, e.Message, ToastLength.Long).Show();
                });
                // The toast is only queued for the UI thread, so false can come back before the
                // toast shows.
                return false;
            }
        }
    }
}
