// Stand-in for the head-office server the app syncs with. It serves the files of a data folder
// and stores what the app uploads into <data folder>/upload. Usage: SolriRel.Server.exe PORT FOLDER
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace SolriRel.Server
{
    public static class Program
    {
        /// <summary>
        /// The merchandiser's point and route data; every other file of the folder is a definition.
        /// </summary>
        static readonly string[] lastdatafiles = { "pois.xml", "route.xml", "merch.xml", "chiefmerchvisits.xml" };
        static string data;
        static string upload;

        public static void Main(string[] args)
        {
            Start(Convert.ToInt32(args[0]), args[1]);
            Console.WriteLine("SolriRel server stand-in on http://127.0.0.1:" + args[0] + "/, data " + Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1:port and answers requests one at a time on a background thread.
        /// Stop the returned listener to end it.
        /// </summary>
        public static HttpListener Start(int port, string folder)
        {
            data = Path.GetFullPath(folder);
            upload = Path.Combine(data, "upload");
            Directory.CreateDirectory(Path.Combine(upload, "photos"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch { return; }
                    Handle(ctx);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            byte[] answer;
            try
            {
                // The app writes "//agent//XFiles//name", so repeated slashes count as one.
                string raw = ctx.Request.RawUrl;
                string query = raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : "";
                string[] parts = raw.Split('?')[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string page = string.Join("/", parts).ToLowerInvariant();
                if (page.StartsWith("agent/xfiles/") || page.StartsWith("files/") || page == "agent/requestart.aspx")
                {
                    string name = page == "agent/requestart.aspx" ? Query(query, "url") : Uri.UnescapeDataString(parts[parts.Length - 1]);
                    string file = Path.Combine(data, Path.GetFileName(name));
                    if (File.Exists(file))
                        answer = File.ReadAllBytes(file);
                    else
                    {
                        status = 404;
                        answer = Encoding.UTF8.GetBytes("Dosya yok: " + Path.GetFileName(file));
                    }
                }
                else if (page == "agent/filelist.aspx")
                    answer = FileList();
                else if (page == "agent/connection.aspx")
                    answer = Text("OK");
                else if (page == "agent/datetime.aspx")
                    answer = Text(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                else if (page == "agent/senddata.aspx")
                    answer = Text(Append(Path.GetFileName(Query(query, "tbl")), ReadBody(ctx)).Rows.Count.ToString());
                else if (page == "agent/wall.aspx")
                    answer = Text(Append("Wall", ReadBody(ctx)).Rows.Count.ToString());
                else if (page == "agent/sendphoto.aspx")
                {
                    using (FileStream fs = File.Create(Path.Combine(upload, "photos", Path.GetFileName(Query(query, "file")))))
                        ctx.Request.InputStream.CopyTo(fs);
                    answer = Text("OK");
                }
                else if (page == "agent/newpoi.aspx")
                    answer = Text(NewPoi(ReadBody(ctx)).ToString());
                else
                {
                    status = 404;
                    answer = Text("Sayfa yok: " + page);
                }
            }
            catch (Exception ex)
            {
                status = 500;
                answer = Text(ex.Message);
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = answer.Length;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The data folder's files as DataSet XML: filenm and isdef (false for point and route data).
        /// </summary>
        static byte[] FileList()
        {
            DataTable dt = new DataTable("files");
            dt.Columns.Add("filenm", typeof(string));
            dt.Columns.Add("isdef", typeof(bool));
            foreach (string f in Directory.GetFiles(data, "*.xml"))
                dt.Rows.Add(Path.GetFileName(f), Array.IndexOf(lastdatafiles, Path.GetFileName(f)) == -1);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            using (StringWriter sw = new StringWriter())
            {
                ds.WriteXml(sw);
                return Text(sw.ToString());
            }
        }

        static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        static string Query(string query, string key)
        {
            foreach (string kv in query.Split('&'))
                if (kv.StartsWith(key + "="))
                    return Uri.UnescapeDataString(kv.Substring(key.Length + 1));
            return null;
        }

        /// <summary>
        /// The posted DataSet XML (with its inline schema).
        /// </summary>
        static DataSet ReadBody(HttpListenerContext ctx)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(ctx.Request.InputStream);
            return ds;
        }

        /// <summary>
        /// Appends the posted rows to upload/name.xml and returns the posted table.
        /// </summary>
        static DataTable Append(string name, DataSet posted)
        {
            if (posted.Tables.Count == 0)
                throw new Exception("Tablo yok");
            string file = Path.Combine(upload, name + ".xml");
            DataSet all = new DataSet();
            if (File.Exists(file))
                all.ReadXml(file);
            all.Merge(posted);
            all.WriteXml(file, XmlWriteMode.WriteSchema);
            return posted.Tables[0];
        }

        /// <summary>
        /// Gives the new point the next id after pois.xml's largest, stores the form answers with
        /// that poiid in upload/NewPoi.xml and adds the point to pois.xml as waiting, named by the
        /// first text answer.
        /// </summary>
        static int NewPoi(DataSet posted)
        {
            string poisfile = Path.Combine(data, "pois.xml");
            DataSet pois = new DataSet();
            pois.ReadXml(poisfile);
            DataTable pt = pois.Tables[0];
            int id = 0;
            foreach (DataRow r in pt.Rows)
                id = Math.Max(id, Convert.ToInt32(r["id"]));
            id++;
            string description = null;
            if (posted.Tables.Count > 0)
            {
                foreach (DataRow r in posted.Tables[0].Select("", "layoutid ASC"))
                {
                    r["poiid"] = id;
                    if (description == null && Convert.ToString(r["strval1"]) != "")
                        description = Convert.ToString(r["strval1"]);
                }
                Append("NewPoi", posted);
            }
            DataRow p = pt.NewRow();
            p["id"] = id;
            p["description"] = description ?? "Yeni nokta " + id;
            if (pt.Columns.Contains("iswaiting"))
                p["iswaiting"] = true;
            pt.Rows.Add(p);
            bool hasschema = File.ReadAllText(poisfile).Contains("<xs:schema");
            pois.WriteXml(poisfile, hasschema ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
            return id;
        }
    }
}
