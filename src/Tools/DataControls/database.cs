/*
 * Manages the app's local SQLite file agent.db3 in the personal folder. TDatabase knows the file's
 * path, the schema version and the script that builds all tables, and it can tell whether the
 * stored version differs from the expected one. TConnection wraps one SqliteConnection to that
 * file, opened on demand. TQuery runs statements on a TConnection's connection and holds one
 * command and one reader at a time. Plain SQL goes through Open and Execute, and parameterized SQL
 * goes through Sp_Prepare, Sp_AddParameter and Sp_Execute; because Sp_Prepare reuses any existing
 * command, Close is needed between a read and a following Sp_Prepare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using System.Data;



namespace SolriRel.Tools.DataControls
{
    public class TDatabase
    {
        private const string dbname = "agent.db3";
        public List<string> dbScriptList;
        private string databaseName;
        public string DatabaseName
        {
            get { return databaseName; }
        }
        /// <summary>
        /// Schema version that the script writes into TBLDBVER and that IsVeritabaniDegisik
        /// compares against.
        /// </summary>
        int version = 8;

        public bool isfirst = true;

        public TDatabase()
        {
            string fpath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string dbpath = Path.Combine(fpath, dbname);
            databaseName = dbpath;
        }

        /// <summary>
        /// Ols_Database runs these statements in list order; TBLDBVER is created before its single
        /// version row is inserted.
        /// </summary>
        public void Ols_ScriptList()
        {
            dbScriptList = new List<string>();
            dbScriptList.Add("CREATE TABLE TBLDBVER ( VER integer , PRIMARY KEY  ( VER ) )");
            dbScriptList.Add(" INSERT INTO TBLDBVER(VER)VALUES(" + version.ToString() + ")");

            dbScriptList.Add("CREATE TABLE OutMobileData( uniqueid nvarchar(50), poiid integer, keyid integer, formid integer, layoutid integer, masterlayoutid integer, masterkeyid integer, masterformid integer, intval1 integer, intval2 integer, intval3 integer, intval4 integer, intval5 integer, dblval1 float, dblval2 float, dblval3 float, dblval4 float, dblval5 float, chkval1 boolean, chkval2 boolean, chkval3 boolean, strval1 nvarchar(50), strval2 nvarchar(50), strval3 nvarchar(50), dtval1 datetime, dtval2 datetime, dtval3 datetime, notval nvarchar(255), rtyp integer,  issend boolean,  PRIMARY KEY  ( uniqueid, poiid, keyid, formid, layoutid, masterlayoutid, masterkeyid, masterformid ) )");
            // The (dutyid, poiid) key allows at most one stored answer per duty and store.
            dbScriptList.Add("CREATE TABLE OutDuties( dutyid int, poiid int, wdate datetime, answerstr nvarchar(50), description ntext, issend boolean,  PRIMARY KEY  ( dutyid, poiid ) )");
            // id is an INTEGER PRIMARY KEY, so SQLite assigns it when an insert leaves it out, as
            // PhotoControl does.
            dbScriptList.Add("CREATE TABLE OutPhotos( id INTEGER PRIMARY KEY, wdate datetime, poiid int, filenm nvarchar(255), uniqueid nvarchar(100), keyid int, formid int, layoutid int, masterlayoutid integer, masterkeyid integer, masterformid integer )");
            dbScriptList.Add("CREATE TABLE OutNotVisitReason( poiid int, notvisitreasonid int,wdate datetime, description ntext,  PRIMARY KEY  ( poiid ) )");
            // wdate holds an eight-character yyyyMMdd string and iday a weekday number;
            // VisitControl matches visits on both.
            dbScriptList.Add("CREATE TABLE OutVisit( id INTEGER PRIMARY KEY  , wdate nvarchar(8), poiid integer, sdate datetime, edate datetime, sgpslat float, sgpslong float, egpslat float, egpslong float, iday integer, isvisitcomplete bit,  issend boolean )");
            dbScriptList.Add("CREATE TABLE OutGPS( id INTEGER PRIMARY KEY  , wdate nvarchar(8), gpslat float, gpslong float, issend boolean )");
            dbScriptList.Add("CREATE TABLE OutPoiGPS( poiid integer, gpslat float, gpslong float, issend,  PRIMARY KEY  ( poiid ) )");
            dbScriptList.Add("CREATE TABLE OutSurvey ( IDD varchar(100),  surveyid integer,  surveyqid integer,  surveyqwid integer,  ischecked boolean,  wamount float,  wdate datetime,  wtxt ntext,  poiid integer,  issend int,  PRIMARY KEY  ( surveyqwid, poiid, IDD )  )");
            dbScriptList.Add("CREATE TABLE CrashCommand ( cm integer , PRIMARY KEY  ( cm ) )");
            // CrashCommand starts with a single row holding 0.
            dbScriptList.Add(" INSERT INTO CrashCommand(cm)VALUES(0)");

            dbScriptList.Add("CREATE TABLE OutOffGPS( id nvarchar(50), wdate datetime, gpslat float, gpslong float )");

        }

        /// <summary>
        /// Returns true when the stored version is missing or differs. Example: a TBLDBVER row
        /// holding 7 gives 7 != 8, so true; an empty table leaves 0 and a failed read sets -99, and
        /// both of these also give true.
        /// </summary>
        public bool IsVeritabaniDegisik()
        {
            int veritabaniver = 0;
            using (TConnection conn = new TConnection())
            {
                using (TQuery q = new TQuery(conn))
                {
                    try
                    {

                        q.Open("SELECT * FROM TBLDBVER");
                        if (q.NextRecord())
                        {
                            veritabaniver = Convert.ToInt32(q.GetValue("VER"));
                        }
                    }
                    catch
                    {
                        veritabaniver = -99;
                    }
                }
            }
            return version != veritabaniver;
        }

        /// <summary>
        /// Deletes any existing file and builds a new one from the script, so every stored row is
        /// lost. If any step fails, the partly built file is deleted and a new exception with the
        /// same message is thrown, so the method either returns true or throws.
        /// </summary>
        public bool Ols_Database()
        {
            bool result = false;
            try
            {
                if (File.Exists(databaseName))
                {
                    File.Delete(databaseName);
                }
                Mono.Data.Sqlite.SqliteConnection.CreateFile(databaseName);
                Ols_ScriptList();
                using (TConnection conn = new TConnection())
                {
                    using (TQuery q = new TQuery(conn))
                    {
                        for (int i = 0; i < dbScriptList.Count; i++)
                        {
                            q.Execute(dbScriptList[i].ToString());
                        }
                    }
                }
                result = true;
            }
            catch (Exception e)
            {

                File.Delete(databaseName);
                throw new Exception(e.Message);
            }
            return result;
        }
    }

    public class TConnection : IDisposable
    {

        public SqliteConnection sqlConn;

        public string baglantiStr = "";

        /// <summary>
        /// Only builds the connection string from TDatabase's path; the connection stays closed
        /// until Conn_Ac or a TQuery call opens it.
        /// </summary>
        public TConnection()
        {
            TDatabase dbName = new TDatabase();
            baglantiStr = "Data Source=" + dbName.DatabaseName;
            dbName = null;
            sqlConn = new SqliteConnection(baglantiStr);
        }

        /// <summary>
        /// TQuery objects made on this connection hold the same SqliteConnection, so they must not
        /// be used after this runs.
        /// </summary>
        public void Dispose()
        {
            if (sqlConn != null)
            {
                sqlConn.Close();
                sqlConn.Dispose();
            }
            sqlConn = null;
        }

        public void Conn_Ac()
        {
            sqlConn.Open();
        }

        public void Conn_Kapa()
        {
            sqlConn.Close();
        }

    }

    public class TQuery : IDisposable
    {

        TConnection connection;
        SqliteConnection sqlConn;
        SqliteCommand sqlComm;

        public SqliteDataReader sqlReader;

        public TQuery(TConnection pConnection)
        {
            connection = pConnection;
            sqlConn = connection.sqlConn;
        }

        public void Dispose()
        {
            if (sqlReader != null)
            {
                sqlReader.Close();
                sqlReader.Dispose();
            }
            sqlReader = null;
            if (sqlComm != null)
            {
                sqlComm.Dispose();
            }
            sqlComm = null;
        }


        /// <summary>
        /// Opens a closed connection and disposes the previous reader and command. It then runs
        /// pSql and keeps the new reader for NextRecord and GetValue.
        /// </summary>
        public SqliteDataReader Open(string pSql)
        {

            sqlConn = connection.sqlConn;
            if (sqlConn.State == System.Data.ConnectionState.Closed)
            {
                sqlConn.Open();
            }

            if (sqlReader != null)
            {
                sqlReader.Close();
                sqlReader.Dispose();
            }
            sqlReader = null;
            if (sqlComm != null)
            {
                sqlComm.Dispose();
            }
            sqlComm = null;

            sqlComm = sqlConn.CreateCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = pSql;
            sqlReader = sqlComm.ExecuteReader();
            return sqlReader;
        }


        /// <summary>
        /// Advances the reader from the last Open: the first call moves to the first row, and false
        /// means there are no more rows.
        /// </summary>
        public bool NextRecord()
        {
            return sqlReader.Read();
        }

        /// <summary>
        /// Reads a column by name from the current row, so NextRecord must have returned true
        /// first.
        /// </summary>
        public object GetValue(string pField)
        {
            return sqlReader[pField];
        }

        /// <summary>
        /// Like Open but for statements without results; it replaces the command but leaves any
        /// current reader in place.
        /// </summary>
        public bool Execute(string pSql)
        {
            sqlConn = connection.sqlConn;
            if (sqlConn.State == System.Data.ConnectionState.Closed)
            {
                sqlConn.Open();
            }
            if (sqlComm != null)
            {
                sqlComm.Dispose();
            }
            sqlComm = null;
            sqlComm = sqlConn.CreateCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = pSql;
            sqlComm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Reuses the current command, or makes one, without opening the connection, so the
        /// connection must already be open.
        /// </summary>
        public bool Execute2(string pSql)
        {
            if (sqlComm == null)
            {
                sqlComm = sqlConn.CreateCommand();
                sqlComm.CommandType = CommandType.Text;
            }

            sqlComm.CommandText = pSql;
            sqlComm.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Clearing both fields makes the next Sp_Prepare build a fresh command with no parameters.
        /// </summary>
        public void Close()
        {
            if (sqlReader != null)
            {
                sqlReader.Close();
                sqlReader.Dispose();
            }
            sqlReader = null;
            if (sqlComm != null)
            {
                sqlComm.Dispose();
            }
            sqlComm = null;
        }

        /// <summary>
        /// Keeps an existing command along with its parameters and only swaps the SQL text. Callers
        /// therefore clear parameters after executing, or Close before preparing, so old parameters
        /// do not carry over. The connection is not opened here.
        /// </summary>
        public bool Sp_Prepare(string pSQL)
        {
            sqlConn = connection.sqlConn;
            if (sqlComm == null)
            {
                sqlComm = sqlConn.CreateCommand();
            }

            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = pSQL;

            return true;
        }

        public void Sp_ClearParameters()
        {
            SqliteParameterCollection parameters = sqlComm.Parameters;
            parameters.Clear();
        }

        /// <summary>
        /// Callers add parameters in the same order as the ? placeholders in the prepared SQL.
        /// </summary>
        public void Sp_AddParameter(string pParamAd, DbType pType, object pParamVal)
        {
            sqlComm.Parameters.Add(pParamAd, pType).Value = pParamVal;
        }

        public void Sp_AddParameter(string pParamAd, DbType pType, int pSize, object pParamVal)
        {
            sqlComm.Parameters.Add(pParamAd, pType, pSize).Value = pParamVal;
        }

        /// <summary>
        /// Parameters stay on the command after execution until Sp_ClearParameters or Close removes
        /// them.
        /// </summary>
        public bool Sp_Execute()
        {
            sqlComm.Prepare();
            sqlComm.ExecuteNonQuery();
            return true;
        }
    }

}
