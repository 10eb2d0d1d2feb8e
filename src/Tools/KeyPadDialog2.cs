using System;
using Android.App;
using Android.Views;
using Android.Widget;
using SolriRel.Adapters.Custom;

namespace SolriRel.Tools
{
    /// <summary>
    /// Whole-number pad for grid cells. One instance serves every cell of a grid: Show opens it
    /// again for another cell. OK and cancel only raise OnDlgClose (isresultok tells which, and
    /// resultint holds the number); the grid hides the dialog and stores the value into lstdata at
    /// lstinx.
    /// </summary>
    public class KeyPadDialog2 : KeyPadDialog
    {
        public bool isautodigit;
        public bool isresultok;
        public int resultint;
        public CustomListData lstdata;
        public int lstinx;
        public event EventHandler OnDlgClose;

        public KeyPadDialog2(Activity pactivity, EditText ptarget, bool pwrite) : base(pactivity, ptarget, pwrite)
        {
            btnsep.Visibility = ViewStates.Gone;
        }

        public void Show(EditText ptarget)
        {
            _activecontrol = ptarget;
            display.Text = "";
            dlg.Show();
        }

        protected override void Close(bool pok)
        {
            isresultok = pok;
            resultint = 0;
            int.TryParse(display.Text, out resultint);
            if (pok && iswrite)
                _activecontrol.Text = resultint.ToString();
            if (OnDlgClose != null)
                OnDlgClose(this, EventArgs.Empty);
        }
    }
}
