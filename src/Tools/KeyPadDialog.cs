using System;
using System.Globalization;
using Android.App;
using Android.Widget;

namespace SolriRel.Tools
{
    /// <summary>
    /// Number pad for the form's number fields, shown as soon as it is created. On OK the typed
    /// number is written into the field (when pwrite is set) and the dialog closes; the caller
    /// disposes it on DismissEvent.
    /// </summary>
    public class KeyPadDialog : IDisposable
    {
        public Dialog dlg;
        public EditText _activecontrol;
        protected TextView display;
        protected Button btnsep;
        protected bool iswrite;

        public KeyPadDialog(Activity pactivity, EditText ptarget, bool pwrite)
        {
            _activecontrol = ptarget;
            iswrite = pwrite;
            dlg = new Dialog(pactivity, Resource.Style.dialog);
            dlg.SetContentView(Resource.Layout.keypad);
            display = dlg.FindViewById<TextView>(Resource.Id.keypad_display);
            display.Text = "";

            int[] keys = { Resource.Id.keypad_0, Resource.Id.keypad_1, Resource.Id.keypad_2, Resource.Id.keypad_3, Resource.Id.keypad_4,
                Resource.Id.keypad_5, Resource.Id.keypad_6, Resource.Id.keypad_7, Resource.Id.keypad_8, Resource.Id.keypad_9 };
            for (int i = 0; i < keys.Length; i++)
            {
                dlg.FindViewById<Button>(keys[i]).Click += (s, e) =>
                {
                    display.Text = display.Text + ((Button)s).Text;
                };
            }
            // The separator is the current culture's, the one Save parses the text with.
            string sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            btnsep = dlg.FindViewById<Button>(Resource.Id.keypad_sep);
            btnsep.Text = sep;
            btnsep.Click += (s, e) =>
            {
                if (display.Text.IndexOf(sep) == -1)
                    display.Text = display.Text + sep;
            };
            dlg.FindViewById<Button>(Resource.Id.keypad_del).Click += (s, e) =>
            {
                if (display.Text.Length > 0)
                    display.Text = display.Text.Substring(0, display.Text.Length - 1);
            };
            dlg.FindViewById<Button>(Resource.Id.keypad_ok).Click += (s, e) => { Close(true); };
            dlg.FindViewById<Button>(Resource.Id.keypad_cancel).Click += (s, e) => { Close(false); };
            dlg.Show();
        }

        protected virtual void Close(bool pok)
        {
            if (pok && iswrite)
                _activecontrol.Text = display.Text;
            dlg.Dismiss();
        }

        public void Dispose()
        {
            if (dlg != null)
                dlg.Dispose();
            dlg = null;
        }
    }
}
