/*
 * Shows and saves the answer to one duty for one point. OpenPage replaces the activity's content,
 * fills the duty text from duties.xml and any stored answer from OutDuties, and wires the back,
 * camera and save buttons. The constructor builds nothing, so OpenPage must run before any button
 * can call Save. Photo file names gathered by the camera button are held until Save records them
 * after the duty row.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Android.Widget;
using Mono.Data.Sqlite;
using SolriRel.Tools;
using SolriRel.Tools.DataControls;


namespace SolriRel.Forms
{
    /// <summary>
    /// One duty from duties.xml: its answer, a description and photos, saved as the duty's
    /// OutDuties row for the point (an earlier answer is replaced). Back and save return to the
    /// duty list.
    /// </summary>
    public class dutyForm : IDisposable
    {
        DutyActivity activity;
        int dutyid;
        bool _ispublic;
        int poiid;
        EditText edtanswer;
        EditText edtdesc;
        /// <summary>
        /// File names of the photos taken on this page, in order; only Save writes them to the
        /// database.
        /// </summary>
        List<string> photos = new List<string>();

        public dutyForm(DutyActivity pactivity, int pdutyid, bool pispublic, int ppoiid)
        {
            activity = pactivity;
            dutyid = pdutyid;
            _ispublic = pispublic;
            poiid = ppoiid;
        }

        public void Dispose()
        {
            CallDispose();
        }

        private void CallDispose()
        {
            photos = null;
            edtanswer = null;
            edtdesc = null;
        }

        /// <summary>
        /// Checks the answer, rewrites the duty row, records the photos through the same query and
        /// returns to the duty list. An exception is shown as a toast and leaves this page open.
        /// </summary>
        private void Save()
        {
            // Trim makes an answer of only spaces count as empty, so nothing is written and the
            // page stays.
            if (edtanswer.Text.Trim() == "")
            {
                Toast.MakeText(activity, "Cevap girmelisiniz!", ToastLength.Long).Show();
                return;
            }
            try
            {
                using (TConnection conn = new TConnection())
                {
                    conn.Conn_Ac();
                    using (TQuery q = new TQuery(conn))
                    {
                        q.Sp_Prepare("delete from OutDuties where dutyid = ? and poiid = ?");
                        q.Sp_AddParameter("@dutyid", DbType.Int32, dutyid);
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        // issend false marks the new row as not yet sent, and wdate stamps the
                        // time of this save.
                        q.Sp_Prepare("insert into OutDuties(dutyid,poiid,wdate,answerstr,description,issend)values(?,?,?,?,?,?)");
                        q.Sp_AddParameter("@dutyid", DbType.Int32, dutyid);
                        q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
                        q.Sp_AddParameter("@wdate", DbType.DateTime, DateTime.Now);
                        q.Sp_AddParameter("@answerstr", DbType.String, 50, edtanswer.Text);
                        q.Sp_AddParameter("@description", DbType.String, edtdesc.Text);
                        q.Sp_AddParameter("@issend", DbType.Boolean, false);
                        q.Sp_Execute();
                        q.Sp_ClearParameters();
                        // Each photo name is recorded with dutyid and the point, passing -1 for
                        // the other id arguments, through the query already open.
                        for (int i = 0; i < photos.Count; i++)
                            PhotoControl.AddPhotoRecord(dutyid, -1, -1, -1, -1, -1, photos[i], poiid, q, "");
                    }
                }
                activity.form_dutylist.OpenPage();
            }
            catch (Exception e)
            {
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, e.Message, ToastLength.Long).Show();
                });
            }
        }

        /// <summary>
        /// The edit boxes are looked up before the data load, so the stored answer can be put into
        /// them and Save can read them even when loading fails.
        /// </summary>
        public void OpenPage()
        {
            activity.SetContentView(Resource.Layout.dutyform);
            edtanswer = activity.FindViewById<EditText>(Resource.Id.edtdutyanswer);
            edtdesc = activity.FindViewById<EditText>(Resource.Id.edtdutydesc);
            try
            {
                using (DataSet ds = DataTools.ConvertToDataSet("duties.xml"))
                {
                    if (ds.Tables.Count == 0)
                        throw new Exception(Messages.WARN_FILENOTFOUND());
                    // Every row is scanned; with repeated ids the last match sets the text, and
                    // with no match the text view keeps what the layout gives it.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        if (Convert.ToInt32(ds.Tables[0].Rows[i]["id"]) == dutyid)
                            activity.FindViewById<TextView>(Resource.Id.txtduty).Text = Convert.ToString(ds.Tables[0].Rows[i]["description"]);
                    }
                }
                // An earlier answer for the duty and point is shown for editing.
                using (TConnection conn = new TConnection())
                {
                    conn.Conn_Ac();
                    using (SqliteCommand cmd = conn.sqlConn.CreateCommand())
                    {
                        cmd.CommandText = "select answerstr, description from OutDuties where dutyid = ? and poiid = ?";
                        cmd.Parameters.Add("@dutyid", DbType.Int32).Value = dutyid;
                        cmd.Parameters.Add("@poiid", DbType.Int32).Value = poiid;
                        using (SqliteDataReader rd = cmd.ExecuteReader())
                        {
                            // Only the first matching row is read; Save's delete-then-insert keeps
                            // one row per duty and point.
                            if (rd.Read())
                            {
                                edtanswer.Text = Convert.ToString(rd["answerstr"]);
                                edtdesc.Text = Convert.ToString(rd["description"]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                activity.RunOnUiThread(() =>
                {
                    activity.OnContentChanged();
                    Toast.MakeText(activity, e.Message, ToastLength.Long).Show();
                });
            }

            // The buttons are wired after the try, so back, camera and save still work when
            // loading failed.
            activity.FindViewById<Button>(Resource.Id.btndutyback).Click += (sender1, e1) =>
            {
                activity.form_dutylist.OpenPage();
            };
            activity.FindViewById<Button>(Resource.Id.btndutycam).Click += (sender1, e1) =>
            {
                // iscameraopened stops a second tap from starting another camera; the flag is read
                // again after TakeAPicture to learn whether a camera started.
                if (!activity.iscameraopened)
                {
                    activity.iscameraopened = true;
                    string fn = String.Format("ph{0}.jpg", System.Guid.NewGuid());
                    activity.TakeAPicture(fn);
                    // No camera app: nothing started, so no photo is recorded.
                    if (!activity.iscameraopened)
                        return;
                    // The name is added as soon as the camera starts, and the toast counts it, so
                    // the third shot shows 3.
                    photos.Add(fn);
                    Toast.MakeText(activity, photos.Count.ToString() + ". Fotoğrafı çekiyorsunuz.", ToastLength.Long).Show();
                }
            };
            activity.FindViewById<Button>(Resource.Id.btndutysave).Click += (sender1, e1) =>
            {
                Save();
            };
        }
    }
}
