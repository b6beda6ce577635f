/*
 * Shows a captioned group of radio buttons that Setup builds, with an optional value per button
 * kept in _values at the same index, and one button checked once Setup has items. When the
 * selection changes, focus moves to the nearest auto-scrolling Panel ancestor and CheckedChanged
 * reports the newly selected button's index, text and value. SelectedIndex reads and sets the
 * choice through the buttons themselves, and the row's height follows the flow panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Controls;

namespace Magellano.Tools
{
    public partial class BasicRadioRow : UserControl
    { 
        /// <summary>
        /// Event data for the newly selected button; Index is its position in both flow.Controls
        /// and _values.
        /// </summary>
        public class CheckedState : EventArgs
        {
            public int Index { get; set; }
            public string Text { get; set; }
            public object Value { get; set; }
        }

        /// <summary>
        /// A public delegate field rather than an event, so assigning it with = replaces handlers
        /// already attached.
        /// </summary>
        public EventHandler<CheckedState> CheckedChanged;

        /// <summary>
        /// TopDown stacks buttons in one unwrapped column; any other value, for example
        /// RightToLeft, is stored as LeftToRight with wrapping on.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get { return flow.FlowDirection; }
            set
            {
                if (value == FlowDirection.TopDown)
                {
                    flow.FlowDirection = FlowDirection.TopDown;
                    flow.WrapContents = false;
                }
                else
                {
                    flow.FlowDirection = FlowDirection.LeftToRight;
                    flow.WrapContents = true;
                }
            }
        }
        /// <summary>
        /// One entry per button in flow.Controls order, null when Setup got no values.
        /// </summary>
        private List<object> _values = new List<object>();
        /// <summary>
        /// True while Setup adds buttons; the starting selection is made after it is cleared, so
        /// that selection does raise CheckedChanged.
        /// </summary>
        private bool isLoading;

        public BasicRadioRow()
        {
            InitializeComponent();
            flow.FlowDirection = FlowDirection.LeftToRight;
            flow.SizeChanged += Flow_SizeChanged;
        }

        public string Caption
        {
            get { return tCaption.Text; }
            set { tCaption.Text = value; }
        }
        public override string Text
        {
            set { tCaption.Text = value; }
        }

        /// <summary>
        /// Returns the button text and its value, or null for an index outside the list, such as -1
        /// or Count.
        /// </summary>
        public Tuple<string, object> ItemState(int index)
        {
            if (index < 0 || index >= _values.Count ) {
                return null;
            }
            return new Tuple<string, object>(flow.Controls[index].Text, _values[index]);
        }

        /// <summary>
        /// The getter returns the first checked button's position, or Count when none is checked: 3
        /// for three unchecked buttons, 0 for an empty row.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                int index;
                for (index = 0; index < flow.Controls.Count; index++)
                    if (((RadioButton)flow.Controls[index]).Checked) break;
                return index;
            }
            set
            {
                if (flow.Controls.Count == 0) return;
                // Out-of-range values are ignored; a valid one checks that button, which unchecks
                // the previous one and raises CheckedChanged if the selection actually changes.
                if (value < 0 || value >= flow.Controls.Count) return;
                ((RadioButton)flow.Controls[value]).Checked = true;
            }
        }

        public void Setup(string[] items)
        {
            Setup(items, (object[])null, 0);
        }
        public void Setup(string[] items, object[] values)
        {
            Setup(items, values, 0);
        }
        public void Setup(string[] items, object[] values, int checkedItem)
        {
            // Clears the values and the existing buttons, so a second Setup replaces the old
            // items and indexes stay in line with _values.
            _values.Clear();
            while (flow.Controls.Count > 0) flow.Controls[0].Dispose();
            // Returning here matters because the last line of this method indexes flow.Controls
            // and would fail with no buttons.
            if (items.Length == 0) return;
            if (values != null && (items.Length != values.Length))
                throw new Exception("BasicRadioRow: values array length mismatch!");
            // An out-of-range choice falls back to the first button, so three items with
            // checkedItem 5 check button 0.
            if (checkedItem < 0 || checkedItem >= items.Length) checkedItem = 0;
            isLoading = true;
            for (int i = 0; i < items.Length; i++)
            {
                if (values == null) _values.Add(null);
                else _values.Add(values[i]);
                MetroRadioButton control = new MetroRadioButton()
                {
                    AutoSize = true,
                    Text = items[i],
                    Margin = new Padding(3, 3, 16, 3),
                };
                control.CheckedChanged += RadioButton_CheckedChanged;
                flow.Controls.Add(control);
            }
            // Cleared before the starting check so listeners get one CheckedChanged for the
            // initial selection.
            isLoading = false;
            ((RadioButton)flow.Controls[checkedItem]).Checked = true;
        }
        public void Setup(string caption, string[] items)
        {
            Caption = caption;
            Setup(items, (object[])null, 0);
        }
        public void Setup(string caption, string[] items, object[] values)
        {
            Caption = caption;
            Setup(items, values, 0);
        }
        public void Setup(string caption, string[] items, object[] values, int checkedItem)
        {
            Caption = caption;
            Setup(items, values, checkedItem);
        }
        /// <summary>
        /// Keeps a fixed gap between the row and its flow panel: with the designer sizes 61 and 29
        /// the gap is 32, so a flow panel grown to 58 makes the row 90 high.
        /// </summary>
        private void Flow_SizeChanged(object sender, EventArgs e)
        {
            Height = flow.Height + (MinimumSize.Height - flow.MinimumSize.Height);
        }
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            Control ctrl = Parent;
            // Checking one button unchecks the previous one and both raise CheckedChanged;
            // dropping the unchecked one means each change is reported once, for the new
            // selection.
            if (isLoading || !((RadioButton)sender).Checked) return;
            while (ctrl != null)
            {
                if (ctrl is Panel && ((Panel)ctrl).AutoScroll) {
                    ctrl.Focus();
                    break;
                }
                ctrl = ctrl.Parent;
            }
            OnItemChanged(sender);
        }
        /// <summary>
        /// Finds the button by its position in flow.Controls, which lines up with _values because
        /// Setup fills both in the same order; the handler is copied first so it cannot become null
        /// between the check and the call.
        /// </summary>
        protected virtual void OnItemChanged(object sender)
        {
            var handler = CheckedChanged;
            CheckedState args = new CheckedState()
            {
                Index = flow.Controls.IndexOf((Control)sender),
            };
            args.Text = flow.Controls[args.Index].Text;
            args.Value = _values[args.Index];
            if (handler != null) handler(this, args);
        }
    }
}
