using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Widget;
using SolriRel.Tools.DataControls;

namespace SolriRel.Tools
{
    /// <summary>
    /// Talks to the head-office server at ParameterData.url ("host:port") from the local
    /// settings. Every request runs on a worker thread, so the UI thread never does network I/O.
    /// </summary>
    public static class TransferControl
    {
        /// <summary>
        /// Tables with an issend column: only rows with issend = 0 go, and they get issend = 1 once
        /// the server took them.
        /// </summary>
        static readonly string[] issendtables = { "OutVisit", "OutMobileData", "OutDuties", "OutPoiGPS", "OutSurvey", "OutGPS" };
        /// <summary>
        /// Tables without one: every row goes, and it is deleted once the server took it.
        /// OutPhotos comes last, after the photo files it names.
        /// </summary>
        static readonly string[] outboxtables = { "OutNotVisitReason", "OutOffGPS", "OutPhotos" };
        /// <summary>
        /// The largest difference between the device clock and the server's that is accepted.
        /// </summary>
        const int maxclockdiffminutes = 15;

        static string personal = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        /// <summary>
        /// Sends the unsent rows, then downloads the definition files (isgetdef) and the point and
        /// route data (isgetlastdata), then goes where vtyp says. An error stops the sync, is shown
        /// as a toast, and the screen still moves on, so the transfer screen never stays open.
        /// </summary>
        public static void Sync_DataEx(Activity act, int vtyp, bool isgetlastdata, bool isgetdef, bool ismerch, int mid, bool ismanager)
        {
            ProgressDialog dlg = ProgressDialog.Show(act, "Veri Aktarımı", "Veriler gönderiliyor...", true, false);
            new Thread(new ThreadStart(delegate()
            {
                string hata = null;
                try
                {
                    SendData(dlg);
                    if (isgetdef == true || isgetlastdata == true)
                    {
                        GetData(dlg, isgetdef, isgetlastdata);
                    }
                }
                catch (Exception ex)
                {
                    hata = ex.Message;
                }
                act.RunOnUiThread(() =>
                {
                    dlg.Dismiss();
                    dlg.Dispose();
                    act.OnContentChanged();
                    if (hata == null)
                        Toast.MakeText(act, "Veri aktarımı tamamlandı.", ToastLength.Long).Show();
                    else
                        Toast.MakeText(act, "HATA!! Veri aktarımı yapılamadı: " + hata, ToastLength.Long).Show();
                    GoNext(act, vtyp);
                });
            })).Start();
        }

        /// <summary>
        /// From the transfer screen: vtyp 0 (main menu) back to the main screen, the form type back
        /// to the visit screen, any other (the visit end) to the point list. Called from the visit
        /// screen itself (vtyp 8), the visit screen is built again with the new data.
        /// </summary>
        static void GoNext(Activity act, int vtyp)
        {
            if (act is TransferActivity)
            {
                if (vtyp == (int)enumVisitType.visit_aftervisit_form)
                    act.StartActivity(new Intent(act, typeof(VisitActivity)));
                else if (vtyp != 0)
                    act.StartActivity(new Intent(act, typeof(PoiActivity)));
                act.Finish();
            }
            else if (act is VisitActivity)
            {
                ((VisitActivity)act).form_visit.OpenPage();
                ((VisitActivity)act).form_visit.FillVisitMenu();
            }
        }

        /// <summary>
        /// Uploads each Out* table's rows as DataSet XML. The server answers with the number of rows
        /// it stored; only then are the rows marked sent (or deleted).
        /// </summary>
        static void SendData(ProgressDialog dlg)
        {
            using (TConnection conn = new TConnection())
            using (TQuery q = new TQuery(conn))
            {
                foreach (string tbl in issendtables)
                {
                    dlg.SetMessage(tbl + " gönderiliyor...");
                    SendTable(q, tbl, "select rowid as rid, * from " + tbl + " where issend = 0", "update " + tbl + " set issend = 1 where rowid = ?");
                }
                foreach (string tbl in outboxtables)
                {
                    dlg.SetMessage(tbl + " gönderiliyor...");
                    SendTable(q, tbl, "select rowid as rid, * from " + tbl, "delete from " + tbl + " where rowid = ?");
                }
            }
        }

        static void SendTable(TQuery q, string tbl, string selectsql, string marksql)
        {
            DataTable dt = ReadTable(q, selectsql, tbl);
            if (dt.Rows.Count == 0)
                return;
            if (tbl == "OutPhotos")
            {
                foreach (DataRow row in dt.Rows)
                {
                    string filenm = Convert.ToString(row["filenm"]);
                    string path = Path.Combine(personal, filenm);
                    if (File.Exists(path))
                    {
                        string cevap = Request("sendphoto.aspx?file=" + Uri.EscapeDataString(Path.GetFileName(filenm)), File.ReadAllBytes(path));
                        if (cevap != "OK")
                            throw new Exception(filenm + ": " + cevap);
                    }
                }
            }
            string answer = Request("senddata.aspx?tbl=" + tbl, ToXml(dt));
            if (answer != dt.Rows.Count.ToString())
                throw new Exception(tbl + ": " + answer);
            q.Sp_Prepare(marksql);
            foreach (DataRow row in dt.Rows)
            {
                q.Sp_AddParameter("@rid", DbType.Int64, row["rid"]);
                q.Sp_Execute();
                q.Sp_ClearParameters();
            }
            q.Close();
        }

        /// <summary>
        /// Reads a query into a DataTable named tbl, with the column types SQLite reports.
        /// </summary>
        static DataTable ReadTable(TQuery q, string sql, string tbl)
        {
            DataTable dt = new DataTable(tbl);
            q.Open(sql);
            for (int i = 0; i < q.sqlReader.FieldCount; i++)
            {
                Type t = q.sqlReader.GetFieldType(i);
                dt.Columns.Add(q.sqlReader.GetName(i), t == typeof(object) ? typeof(string) : t);
            }
            while (q.NextRecord())
            {
                object[] vals = new object[q.sqlReader.FieldCount];
                q.sqlReader.GetValues(vals);
                dt.Rows.Add(vals);
            }
            q.Close();
            return dt;
        }

        /// <summary>
        /// The rows as DataSet XML with an inline schema, without the local rid column.
        /// </summary>
        static byte[] ToXml(DataTable dt)
        {
            DataSet ds = new DataSet();
            DataTable send = dt.Copy();
            if (send.Columns.Contains("rid"))
                send.Columns.Remove("rid");
            ds.Tables.Add(send);
            using (StringWriter sw = new StringWriter())
            {
                ds.WriteXml(sw, XmlWriteMode.WriteSchema);
                return Encoding.UTF8.GetBytes(sw.ToString());
            }
        }

        /// <summary>
        /// Reads the server's file list (filenm, isdef) and saves each listed file into
        /// the Personal folder: definitions when isgetdef, point and route data when isgetlastdata.
        /// </summary>
        static void GetData(ProgressDialog dlg, bool isgetdef, bool isgetlastdata)
        {
            dlg.SetMessage("Dosya listesi alınıyor...");
            DataSet files = new DataSet();
            files.ReadXml(new StringReader(Request("filelist.aspx", null)));
            if (files.Tables.Count == 0)
                return;
            foreach (DataRow row in files.Tables[0].Rows)
            {
                bool isdef = Convert.ToBoolean(row["isdef"]);
                if ((isdef == true && isgetdef == true) || (isdef == false && isgetlastdata == true))
                {
                    string filenm = Convert.ToString(row["filenm"]);
                    dlg.SetMessage(filenm + " alınıyor...");
                    File.WriteAllBytes(Path.Combine(personal, filenm), Download(filenm));
                }
            }
        }

        static byte[] Download(string filenm)
        {
            byte[] result = null;
            RunRequest(delegate()
            {
                using (WebClient wc = new WebClient())
                {
                    result = wc.DownloadData(ServerUrl() + "//agent//XFiles//" + filenm);
                }
            });
            return result;
        }

        /// <summary>
        /// Posts data to a page of the server and returns its text answer.
        /// </summary>
        static string Request(string page, byte[] data)
        {
            string result = null;
            RunRequest(delegate()
            {
                using (WebClient wc = new WebClient())
                {
                    if (data == null)
                        result = Encoding.UTF8.GetString(wc.DownloadData(ServerUrl() + "//agent//" + page));
                    else
                        result = Encoding.UTF8.GetString(wc.UploadData(ServerUrl() + "//agent//" + page, "POST", data));
                }
            });
            return result;
        }

        /// <summary>
        /// Runs the request on a worker thread and waits for it; its error is thrown here.
        /// </summary>
        static void RunRequest(ThreadStart work)
        {
            Exception error = null;
            Thread t = new Thread(delegate()
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            t.Start();
            t.Join();
            if (error != null)
                throw error;
        }

        static string ServerUrl()
        {
            using (ParameterData param = Parameters.GetLocalParameters())
            {
                return "http://" + param.url;
            }
        }

        /// <summary>
        /// Posts a wall (activity feed) entry. It runs in the background and a failure is dropped,
        /// so a visit can start and end without a connection.
        /// </summary>
        public static void WallCommand(enumWallType type, string text, double lat, double lng, string uniqueid, int poiid, int formid)
        {
            DataTable dt = new DataTable("Wall");
            dt.Columns.Add("wtype", typeof(int));
            dt.Columns.Add("wtxt", typeof(string));
            dt.Columns.Add("gpslat", typeof(double));
            dt.Columns.Add("gpslong", typeof(double));
            dt.Columns.Add("uniqueid", typeof(string));
            dt.Columns.Add("poiid", typeof(int));
            dt.Columns.Add("formid", typeof(int));
            dt.Columns.Add("wdate", typeof(DateTime));
            dt.Rows.Add((int)type, text, lat, lng, uniqueid, poiid, formid, DateTime.Now);
            byte[] data = ToXml(dt);
            new Thread(delegate()
            {
                try
                {
                    Request("wall.aspx", data);
                }
                catch
                {
                }
            }).Start();
        }

        /// <summary>
        /// Sends the new point form's unsent answers (poiid -1) and returns the point id the server
        /// gives it. The answers and their photos then carry that id and the answers read as sent.
        /// On failure a toast says why and -1 is returned.
        /// </summary>
        public static int SendNewPoi(Activity act, int formid)
        {
            try
            {
                using (TConnection conn = new TConnection())
                using (TQuery q = new TQuery(conn))
                {
                    DataTable dt = ReadTable(q, "select rowid as rid, * from OutMobileData where poiid = -1 and issend = 0 and formid = " + formid.ToString(), "OutMobileData");
                    int newpoiid = Convert.ToInt32(Request("newpoi.aspx", ToXml(dt)));
                    q.Sp_Prepare("update OutMobileData set poiid = ?, issend = 1 where rowid = ?");
                    foreach (DataRow row in dt.Rows)
                    {
                        q.Sp_AddParameter("@poiid", DbType.Int32, newpoiid);
                        q.Sp_AddParameter("@rid", DbType.Int64, row["rid"]);
                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                    }
                    q.Sp_Prepare("update OutPhotos set poiid = ? where poiid = -1 and formid = ?");
                    q.Sp_AddParameter("@poiid", DbType.Int32, newpoiid);
                    q.Sp_AddParameter("@formid", DbType.Int32, formid);
                    q.Sp_Execute();
                    q.Sp_ClearParameters();
                    q.Close();
                    return newpoiid;
                }
            }
            catch (Exception ex)
            {
                act.RunOnUiThread(() =>
                {
                    act.OnContentChanged();
                    Toast.MakeText(act, "HATA!! Yeni nokta gönderilemedi: " + ex.Message, ToastLength.Long).Show();
                });
                return -1;
            }
        }

        /// <summary>
        /// True when the server answers its connection check.
        /// </summary>
        public static bool IsConnectionSuccess()
        {
            try
            {
                return Request("connection.aspx", null) == "OK";
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the device clock with the server's. When they differ by more than
        /// maxclockdiffminutes a toast says so and false is returned. When the server cannot be
        /// reached the clock cannot be checked and the visit may go on (the connection itself is
        /// checked by INTRMH).
        /// </summary>
        public static bool CheckSystemDateTimeIsExceptable(Activity act)
        {
            DateTime servertime;
            try
            {
                servertime = DateTime.ParseExact(Request("datetime.aspx", null), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return true;
            }
            if (Math.Abs((DateTime.Now - servertime).TotalMinutes) <= maxclockdiffminutes)
                return true;
            act.RunOnUiThread(() =>
            {
                act.OnContentChanged();
                Toast.MakeText(act, "Cihazın tarih/saati hatalı! Sunucu saati: " + servertime.ToString("dd.MM.yyyy HH:mm"), ToastLength.Long).Show();
            });
            return false;
        }
    }
}
