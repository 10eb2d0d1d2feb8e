using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Android.App;
using Android.Content;
using Android.Locations;
using SolriRel.Tools.DataControls;

namespace SolriRel.Tools
{
    /// <summary>
    /// The head-office parameters (parameters.xml, one entry per row in column param, for example
    /// "GPSAR_150" or "FRMCNT_0000042_0000005"), the local settings file and the restart command.
    /// </summary>
    public static class Parameters
    {
        /// <summary>
        /// Local settings in the Personal folder: one settings row with url ("host:port") and
        /// themeid.
        /// </summary>
        const string LocalSettingsFile = "settings.xml";

        static List<string> GetParams()
        {
            List<string> lst = new List<string>();
            using (DataSet ds = DataTools.ConvertToDataSet("parameters.xml"))
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        lst.Add(Convert.ToString(row["param"]));
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// True when some entry contains key.
        /// </summary>
        public static bool IsParamIndexExists(string key)
        {
            return IsParamIndexVal(key) != "";
        }

        /// <summary>
        /// The whole first entry that contains key (the caller reads the value out of it), or "".
        /// </summary>
        public static string IsParamIndexVal(string key)
        {
            foreach (string prm in GetParams())
            {
                if (prm.IndexOf(key) != -1)
                {
                    return prm;
                }
            }
            return "";
        }

        /// <summary>
        /// True when some entry is exactly key.
        /// </summary>
        public static bool IsParamExists(string key)
        {
            return GetParams().Contains(key);
        }

        /// <summary>
        /// The user is a manager when the entry "ISMANAGER" exists.
        /// </summary>
        public static bool IsManager()
        {
            return IsParamExists("ISMANAGER");
        }

        /// <summary>
        /// The pois.xml column a manager's point list is grouped by, from the entry
        /// "MNGRPFLD_column". "" when there is none.
        /// </summary>
        public static string GetParamManagerGroupField()
        {
            string prm = IsParamIndexVal("MNGRPFLD_");
            if (prm == "")
            {
                return "";
            }
            return prm.Substring(prm.IndexOf("MNGRPFLD_") + 9);
        }

        public static ParameterData GetLocalParameters()
        {
            ParameterData param = new ParameterData();
            using (DataSet ds = DataTools.ConvertToDataSet(LocalSettingsFile))
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    DataColumnCollection cols = ds.Tables[0].Columns;
                    if (cols.Contains("url")) param.url = Convert.ToString(row["url"]).Trim();
                    if (cols.Contains("themeid")) param.themeid = Convert.ToInt32(row["themeid"]);
                }
            }
            return param;
        }

        /// <summary>
        /// The grey theme (themeid 1) is applied before the activity builds its views; otherwise
        /// the activity keeps the theme its attribute names.
        /// </summary>
        public static void SetTheme(Activity act)
        {
            if (App.Current.themeid == Convert.ToInt32(App.THEME.GRAY))
            {
                act.SetTheme(Resource.Style.Theme_Gray);
            }
        }

        /// <summary>
        /// True when the GPS provider is on. With isopensettings, an off provider also opens the
        /// location settings so the user can turn it on.
        /// </summary>
        public static bool IsGpsServiceEnabled(Activity act, bool isopensettings)
        {
            LocationManager locMgr = act.GetSystemService(Context.LocationService) as LocationManager;
            bool isenabled = locMgr != null && locMgr.IsProviderEnabled(LocationManager.GpsProvider);
            if (!isenabled && isopensettings)
            {
                act.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
            }
            return isenabled;
        }

        /// <summary>
        /// Stores the command MainActivity runs at the next start.
        /// </summary>
        public static void WriteCrashCommand(enumCrashCommand cmd)
        {
            using (TConnection conn = new TConnection())
            {
                conn.Conn_Ac();
                using (TQuery q = new TQuery(conn))
                {
                    q.Sp_Prepare("update CrashCommand set cm = ?");
                    q.Sp_AddParameter("@cm", DbType.Int32, (int)cmd);
                    q.Sp_Execute();
                    q.Sp_ClearParameters();
                }
            }
        }

        public static enumCrashCommand ReadCrashCommand()
        {
            using (TConnection conn = new TConnection())
            {
                using (TQuery q = new TQuery(conn))
                {
                    q.Open("select cm from CrashCommand");
                    if (q.NextRecord())
                    {
                        return (enumCrashCommand)Convert.ToInt32(q.GetValue("cm"));
                    }
                }
            }
            return enumCrashCommand.cmnone;
        }

        /// <summary>
        /// Closes every screen and starts again at MainActivity, which then runs the crash command.
        /// </summary>
        public static void ResetApp()
        {
            Intent intent = new Intent(App.Current, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            App.Current.StartActivity(intent);
        }

        /// <summary>
        /// Appends a timed line to agent.log in the Personal folder.
        /// </summary>
        public static void AddLog(string text)
        {
            string fl = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "agent.log");
            File.AppendAllText(fl, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + System.Environment.NewLine);
        }
    }
}
