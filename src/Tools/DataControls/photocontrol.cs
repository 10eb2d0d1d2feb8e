/*
 * Stores one photo reference as a row in OutPhotos through a TQuery the caller supplies.
 */
using System;
using System.Data;

namespace SolriRel.Tools.DataControls
{
    public class PhotoControl
    {
        /// <summary>
        /// Uses the caller's connection, which must already be open because Sp_Prepare does not
        /// open it. id is left for SQLite to assign and wdate is the current time. Parameters are
        /// cleared afterwards so the reused command starts empty.
        /// </summary>
        public static void AddPhotoRecord(int keyid, int formid, int formlayoutid, int masterlayoutid, int masterkeyid, int masterformid, string filename, int poiid, TQuery q, string uniqueid)
        {
            q.Sp_Prepare("insert into OutPhotos(wdate,poiid,filenm,uniqueid,keyid,formid,layoutid,masterlayoutid,masterkeyid,masterformid)values(?,?,?,?,?,?,?,?,?,?)");
            q.Sp_AddParameter("@wdate", DbType.DateTime, DateTime.Now);
            q.Sp_AddParameter("@poiid", DbType.Int32, poiid);
            q.Sp_AddParameter("@filenm", DbType.String, 255, filename);
            q.Sp_AddParameter("@uniqueid", DbType.String, 100, uniqueid);
            q.Sp_AddParameter("@keyid", DbType.Int32, keyid);
            q.Sp_AddParameter("@formid", DbType.Int32, formid);
            q.Sp_AddParameter("@layoutid", DbType.Int32, formlayoutid);
            q.Sp_AddParameter("@masterlayoutid", DbType.Int32, masterlayoutid);
            q.Sp_AddParameter("@masterkeyid", DbType.Int32, masterkeyid);
            q.Sp_AddParameter("@masterformid", DbType.Int32, masterformid);
            q.Sp_Execute();
            q.Sp_ClearParameters();
        }
    }
}
