using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace SolriRel.Tools
{
    /// <summary>
    /// Keeps App.Current's fields in sessions.txt in the Personal folder, one "name=value" line
    /// each, so a screen started again after the process died gets the same state back.
    /// </summary>
    public static class SessionValueMethods
    {
        static string FilePath()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sessions.txt");
        }

        public static void SaveSessions()
        {
            using (StreamWriter sw = new StreamWriter(FilePath(), false))
            {
                foreach (FieldInfo f in typeof(App).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    sw.WriteLine(f.Name + "=" + Convert.ToString(f.GetValue(App.Current), CultureInfo.InvariantCulture).Replace("\r", " ").Replace("\n", " "));
                }
            }
        }

        /// <summary>
        /// Without a saved file App.Current stays as it is.
        /// </summary>
        public static void LoadSessions()
        {
            if (!File.Exists(FilePath()))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(FilePath()))
            {
                int inx = line.IndexOf('=');
                FieldInfo f = typeof(App).GetField(line.Substring(0, inx), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(App.Current, Convert.ChangeType(line.Substring(inx + 1), f.FieldType, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
