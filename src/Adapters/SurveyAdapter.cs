/*
 * Builds the answer rows of one survey question for a list view. Each row is made once in GetView
 * and cached by position. Its check box is kept in a parallel list, so a click on one row can
 * clear the boxes of rows already built. Rows not built yet take their state from the answer
 * objects when they are made. Typed text and amounts go straight into the answer objects, which
 * are also handed their edit boxes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using SolriRel.Tools;

namespace SolriRel.Adapters
{
    /// <summary>
    /// The answer rows of one survey question: a check with the answer's text, a text box for
    /// IsTxt answers and an amount box for IsAmount answers. The model follows every change, and a
    /// QType 0 question keeps one check at a time.
    /// </summary>
    public class SurveyAdapter : BaseAdapter<TSurveyW>
    {
        Activity activity;
        TSurveyQ q;
        /// <summary>
        /// Both lists are filled with nulls in the constructor, one per answer, so they can be
        /// indexed by position before any row exists.
        /// </summary>
        List<View> rows = new List<View>();
        List<CheckBox> checks = new List<CheckBox>();

        public SurveyAdapter(Activity pactivity, TSurveyQ pq)
        {
            activity = pactivity;
            q = pq;
            for (int i = 0; i < q.surveyWList.Count; i++)
            {
                rows.Add(null);
                checks.Add(null);
            }
        }

        public override TSurveyW this[int position]
        {
            get { return q.surveyWList[position]; }
        }

        public override int Count
        {
            get { return q.surveyWList.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// convertView is never reused; the cached row for the position is returned instead.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Each row is built once, so the answer keeps the boxes the person types into.
            if (rows[position] != null)
                return rows[position];

            TSurveyW w = q.surveyWList[position];
            LinearLayout row = new LinearLayout(activity);
            row.Orientation = Orientation.Horizontal;

            CheckBox chk = new CheckBox(activity);
            chk.Text = w.Description;
            chk.Checked = w.IsChecked;
            chk.Click += (s, e) =>
            {
                w.IsChecked = chk.Checked;
                // Example: with three answers and QType 0, checking the second sets the first and
                // third to false in the model and on any of their boxes already built. Unchecking
                // touches no other row.
                if (q.QType == 0 && chk.Checked)
                {
                    for (int i = 0; i < q.surveyWList.Count; i++)
                    {
                        if (i == position)
                            continue;
                        q.surveyWList[i].IsChecked = false;
                        if (checks[i] != null)
                            checks[i].Checked = false;
                    }
                }
            };
            checks[position] = chk;
            row.AddView(chk);

            if (w.IsTxt)
            {
                EditText edt = new EditText(activity);
                edt.Text = w.WTxt;
                edt.AfterTextChanged += (s, e) => { w.WTxt = edt.Text; };
                w.edtTxt = edt;
                row.AddView(edt);
            }
            if (w.IsAmount)
            {
                EditText adet = new EditText(activity);
                adet.InputType = Android.Text.InputTypes.ClassNumber;
                // Zero shows as an empty box, and clearing the box stores 0 again.
                adet.Text = w.WAmount == 0 ? "" : w.WAmount.ToString();
                adet.AfterTextChanged += (s, e) =>
                {
                    double d;
                    // Text that does not parse leaves the last parsed amount in place.
                    if (adet.Text == "")
                        w.WAmount = 0;
                    else if (double.TryParse(adet.Text, out d))
                        w.WAmount = d;
                };
                w.edtAdet = adet;
                row.AddView(adet);
            }
            rows[position] = row;
            return row;
        }
    }
}
