using System;
using System.Data;
using System.IO;

namespace SolriRel.Tools
{
    /// <summary>
    /// Reads the DataSet XML files the sync keeps in the Personal folder.
    /// </summary>
    public static class DataTools
    {
        static string FilePath(string fileName)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);
        }

        /// <summary>
        /// A missing file gives an empty DataSet (no tables), so callers treat it as "no rows".
        /// </summary>
        public static DataSet ConvertToDataSet(string fileName)
        {
            DataSet ds = new DataSet();
            string fl = FilePath(fileName);
            if (File.Exists(fl))
            {
                ds.ReadXml(fl);
            }
            return ds;
        }

        public static bool FileExists(string fileName)
        {
            return File.Exists(FilePath(fileName));
        }

        /// <summary>
        /// True when the form's mobileforms.xml row has isaftersenddata true: its save starts a
        /// data transfer.
        /// </summary>
        public static bool IsFormAfterSendData(int formid)
        {
            using (DataSet ds = ConvertToDataSet("mobileforms.xml"))
            {
                if (ds.Tables.Count == 0 || !ds.Tables[0].Columns.Contains("isaftersenddata"))
                {
                    return false;
                }
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (Convert.ToInt32(row["id"]) == formid && row["isaftersenddata"] != DBNull.Value)
                    {
                        return Convert.ToBoolean(row["isaftersenddata"]);
                    }
                }
            }
            return false;
        }
    }
}
