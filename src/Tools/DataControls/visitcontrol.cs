/*
 * Writes visit records for a store into OutVisit, matching them by poiid, today's date as a
 * yyyyMMdd string and today's weekday number. StartVisit posts a wall entry and inserts an open
 * visit. EndVisit posts another entry and closes today's open visits for the store, or inserts a
 * completed one if none is open. StartAndEndVisit inserts a completed visit in one step, and
 * IsVisited reports whether a completed visit exists today. Insert and update errors are shown as
 * a long toast on the UI thread instead of being thrown.
 */
using System;
using System.Linq;
using System.Data;

using Android.App;
using Android.Views;
using Android.Widget;

namespace SolriRel.Tools.DataControls
{
    public class VisitControl
    {
        /// <summary>
        /// Records a visit that starts at pstart and ends now, with the same coordinates for start
        /// and end. A failure outside the insert, such as opening the database, is swallowed by the
        /// outer catch with no message.
        /// </summary>
        public static void StartAndEndVisit(Activity act, int poiid, double latitude, double longitude, DateTime pstart)
        {
            try
            {

                using (TConnection conn = new TConnection())
                {
                    conn.Conn_Ac();
                    using (TQuery q = new TQuery(conn))
                    {
                        DateTime dt = System.DateTime.Now;

                        q.Sp_Prepare("insert into OutVisit (wdate,poiid,sdate,edate,sgpslat,sgpslong,egpslat,egpslong,iday,issend,isvisitcomplete)values(?,?,?,?,?,?,?,?,?,?,?)");
                        // wdate and iday come from today, not from pstart; DayOfWeek counts Sunday
                        // as 0, so a Wednesday stores 3.
                        q.Sp_AddParameter("@wdate", DbType.String, string.Format("{0:yyyyMMdd}", DateTime.Today));
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_AddParameter("@sdate", DbType.DateTime, pstart);
                        q.Sp_AddParameter("@edate", DbType.DateTime, System.DateTime.Now);
                        q.Sp_AddParameter("@sgpslat", DbType.Double, latitude);
                        q.Sp_AddParameter("@sgpslong", DbType.Double, longitude);
                        q.Sp_AddParameter("@egpslat", DbType.Double, latitude);
                        q.Sp_AddParameter("@egpslong", DbType.Double, longitude);
                        q.Sp_AddParameter("@iday", DbType.Int32, Convert.ToInt32(DateTime.Today.DayOfWeek));
                        q.Sp_AddParameter("@issend", DbType.Boolean, false);
                        q.Sp_AddParameter("@isvisitcomplete", DbType.Boolean, true);
                        try
                        {
                            q.Sp_Execute();
                        }
                        catch (Exception e)
                        {
                            act.RunOnUiThread(() =>
                            {
                                act.OnContentChanged();
                                Toast.MakeText(act, e.Message, ToastLength.Long).Show();
                            });
                        }
                        // Runs even after a failed insert, leaving the command's parameter list
                        // empty.
                        q.Sp_ClearParameters();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Inserts an open visit: the end time equals the start time, the end coordinates are 0,
        /// and isvisitcomplete stays false until EndVisit updates it.
        /// </summary>
        public static void StartVisit(Activity act, int poiid, double latitude, double longitude)
        {
            try
            {
                // The wall entry is sent before the insert, so if it throws, the outer catch skips
                // the insert silently. The message ends with a carriage return and a line feed.
                TransferControl.WallCommand(enumWallType.wtStartVisit, App.Current.activepoi_description + " Mağazası ziyaret ediliyor." +
                    Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString(), latitude, longitude, "", poiid, -1);
                using (TConnection conn = new TConnection())
                {
                    conn.Conn_Ac();
                    using (TQuery q = new TQuery(conn))
                    {
                        DateTime dt = System.DateTime.Now;

                        q.Sp_Prepare("insert into OutVisit (wdate,poiid,sdate,edate,sgpslat,sgpslong,egpslat,egpslong,iday,issend,isvisitcomplete)values(?,?,?,?,?,?,?,?,?,?,?)");
                        q.Sp_AddParameter("@wdate", DbType.String, string.Format("{0:yyyyMMdd}", DateTime.Today));
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_AddParameter("@sdate", DbType.DateTime, dt);
                        q.Sp_AddParameter("@edate", DbType.DateTime, dt);
                        q.Sp_AddParameter("@sgpslat", DbType.Double, latitude);
                        q.Sp_AddParameter("@sgpslong", DbType.Double, longitude);
                        q.Sp_AddParameter("@egpslat", DbType.Double, 0);
                        q.Sp_AddParameter("@egpslong", DbType.Double, 0);
                        q.Sp_AddParameter("@iday", DbType.Int32, Convert.ToInt32(DateTime.Today.DayOfWeek));
                        q.Sp_AddParameter("@issend", DbType.Boolean, false);
                        q.Sp_AddParameter("@isvisitcomplete", DbType.Boolean, false);
                        try
                        {
                            q.Sp_Execute();
                        }
                        catch (Exception e)
                        {
                            act.RunOnUiThread(() =>
                            {
                                act.OnContentChanged();
                                Toast.MakeText(act, e.Message, ToastLength.Long).Show();
                            });
                        }
                        q.Sp_ClearParameters();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Has no outer catch, so failures in the wall call, in opening the connection or in the
        /// select reach the caller; only insert and update errors become toasts.
        /// </summary>
        public static void EndVisit(Activity act, int poiid, double latitude, double longitude)
        {
            TransferControl.WallCommand(enumWallType.wtStartVisit, App.Current.activepoi_description + " Mağazası ziyaret sonlandırıldı." +
                Convert.ToChar(13).ToString() + Convert.ToChar(10).ToString(), latitude, longitude, "", poiid, -1);
            using (TConnection conn = new TConnection())
            {
                conn.Conn_Ac();
                using (TQuery q = new TQuery(conn))
                {
                    // Looks for an open visit of this store made today; only whether a row exists
                    // matters here.
                    q.Open("select * from OutVisit " +
                        " where poiid = " + poiid.ToString() +
                        "   and isvisitcomplete = 0 " +
                        "   and iday = " + Convert.ToInt32(DateTime.Today.DayOfWeek).ToString() +
                        "   and wdate = '" + string.Format("{0:yyyyMMdd}", DateTime.Today ) + "' " +
                        "   order by sdate desc ");
                    if (q.NextRecord())
                    {
                        // Close disposes the reader and the command, so the Sp_Prepare below
                        // builds a new command instead of reusing the one tied to the reader.
                        q.Close();
                        // Closes every open visit of the store for today, not only the most recent
                        // one.
                        q.Sp_Prepare("update OutVisit " +
                            " set edate = ?, egpslat=?, egpslong=?, issend=?, isvisitcomplete=? " +
                            " where poiid = ? " +
                            "   and iday = ? " +
                            "   and isvisitcomplete = 0 " +
                            "   and wdate = ? ");
                        q.Sp_AddParameter("@edate", DbType.DateTime, DateTime.Now);
                        q.Sp_AddParameter("@egpslat", DbType.Double, latitude);
                        q.Sp_AddParameter("@egpslong", DbType.Double, longitude);
                        q.Sp_AddParameter("@issend", DbType.Boolean, false);
                        q.Sp_AddParameter("@isvisitcomplete", DbType.Boolean, true);
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_AddParameter("@iday", DbType.Int32, Convert.ToInt32(DateTime.Today.DayOfWeek));
                        q.Sp_AddParameter("@wdate", DbType.String, string.Format("{0:yyyyMMdd}", DateTime.Today));
                        try
                        {
                            q.Sp_Execute();
                        }
                        catch (Exception e)
                        {
                            act.RunOnUiThread(() =>
                            {
                                act.OnContentChanged();
                                Toast.MakeText(act, e.Message, ToastLength.Long).Show();
                            });
                        }
                        q.Sp_ClearParameters();

                    }
                    else
                    {
                        // With no open visit, a completed visit is inserted whose start and end
                        // are both now, with start coordinates from the arguments and end
                        // coordinates 0.
                        q.Close();
                        DateTime pstart = System.DateTime.Now;
                        q.Sp_Prepare("insert into OutVisit (wdate,poiid,sdate,edate,sgpslat,sgpslong,egpslat,egpslong,iday,issend,isvisitcomplete)values (?,?,?,?,?,?,?,?,?,?,?)");
                        q.Sp_AddParameter("@wdate", DbType.String, string.Format("{0:yyyyMMdd}", DateTime.Today));
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_AddParameter("@sdate", DbType.DateTime, pstart);
                        q.Sp_AddParameter("@edate", DbType.DateTime, System.DateTime.Now);
                        q.Sp_AddParameter("@sgpslat", DbType.Double, latitude);
                        q.Sp_AddParameter("@sgpslong", DbType.Double, longitude);
                        q.Sp_AddParameter("@egpslat", DbType.Double, 0);
                        q.Sp_AddParameter("@egpslong", DbType.Double, 0);
                        q.Sp_AddParameter("@iday", DbType.Int32, Convert.ToInt32(DateTime.Today.DayOfWeek));
                        q.Sp_AddParameter("@issend", DbType.Boolean, false);
                        q.Sp_AddParameter("@isvisitcomplete", DbType.Boolean, true);
                        try
                        {
                            q.Sp_Execute();
                        }
                        catch (Exception e)
                        {
                            act.RunOnUiThread(() =>
                            {
                                act.OnContentChanged();
                                Toast.MakeText(act, e.Message, ToastLength.Long).Show();
                            });
                        }
                        q.Sp_ClearParameters();
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 when a completed visit for the store exists today and 0 otherwise. The caller
        /// owns conn: TQuery.Open opens it if it is closed, and it is left open afterwards.
        /// </summary>
        public static int IsVisited(int poiid, TConnection conn)
        {
            int result = 0;
            using (TQuery q = new TQuery(conn))
            {
                    q.Open("select * from OutVisit " +
                        " where poiid = " + poiid.ToString() +
                        "   and isvisitcomplete = 1 " +
                        "   and iday = " + Convert.ToInt32( DateTime.Today.DayOfWeek).ToString() +
                        "   and wdate = '" + string.Format( "{0:yyyyMMdd}", DateTime.Today ) + "'");
                    if (q.NextRecord())
                    {
                        result = 1;
                    }
                q.Close();
            }
            return result;
        }


    }
}
