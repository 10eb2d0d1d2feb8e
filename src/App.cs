using System;
using Android.App;

namespace SolriRel
{
    /// <summary>
    /// The session state every screen reads. SessionValueMethods saves these fields on pause and
    /// reloads them, so a screen recreated after the process died can go on.
    /// </summary>
    [Application]
    public class App : Application
    {
        public enum THEME
        {
            NORMAL = 0,
            GRAY = 1
        }

        public static App Current { get; private set; }

        // -1 = no active point (or a new point), no form, no survey.
        public int activepoi_id = -1;
        public string activepoi_description = "";
        public int poi_customformid = -1;
        public bool iscustomerinfo;
        public bool ismerchinfo;
        public int customid = -1;
        public string customdescription = "";
        public bool iscustommulti;
        public bool isvisitwithsaveoption;
        public bool iscustomopened;
        public bool isfirstvisit;
        public bool isaftervisitactive;
        public bool isvisitfirstscreen;
        public bool ispublicduty;
        public double lat;
        public double lng;
        public int themeid;
        public int langinx;

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;

            using (Tools.ParameterData param = Tools.Parameters.GetLocalParameters())
            {
                themeid = param.themeid;
            }
        }
    }
}
