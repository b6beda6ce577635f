/*
 * Shows a captioned row of check boxes that Setup builds at run time, each paired with an optional
 * value kept in _values at the same index. Toggling a box moves focus to the nearest
 * auto-scrolling Panel ancestor, then raises CheckedChanged with the box's index, text, value and
 * new state. The row's height follows the inner flow panel, so boxes that wrap or stack make the
 * whole row taller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Controls;

namespace Magellano.Tools
{
    public partial class BasicCheckRow : UserControl
    {
        /// <summary>
        /// Event data for one toggled box; Index is its position in both flow.Controls and _values.
        /// </summary>
        public class CheckedState : EventArgs
        {
            public int Index { get; set; }
            public string Text { get; set; }
            public object Value { get; set; }
            public bool State { get; set; }
        }

        /// <summary>
        /// This is a public delegate field rather than an event, so assigning it with = replaces
        /// any handlers already attached.
        /// </summary>
        public EventHandler<CheckedState> CheckedChanged;

        /// <summary>
        /// TopDown stacks boxes in one unwrapped column; any other value, for example RightToLeft,
        /// is stored as LeftToRight with wrapping on.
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
        /// Holds one entry per box in the same order as flow.Controls, or null when Setup got no
        /// values; ItemState and OnItemChanged rely on that alignment.
        /// </summary>
        private List<object> _values = new List<object>();
        /// <summary>
        /// True only while Setup adds boxes, so setting their starting Checked state raises no
        /// CheckedChanged.
        /// </summary>
        private bool isLoading;

        public BasicCheckRow()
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
        /// Returns the box text and its value, or null for an index outside the list, such as -1 or
        /// Count.
        /// </summary>
        public Tuple<string, object> ItemState(int index)
        {
            if (index < 0 || index >= _values.Count ) {
                return null;
            }
            return new Tuple<string, object>(flow.Controls[index].Text, _values[index]);
        }

        public void Setup(string[] items)
        {
            Setup(items, (object[])null, (bool[])null);
        }
        public void Setup(string[] items, object[] values)
        {
            Setup(items, values, (bool[])null);
        }
        public void Setup(string[] items, object[] values, bool[] checkedItems)
        {
            // Clears the values and the existing boxes, so calling Setup again replaces the items.
            _values.Clear();
            while (flow.Controls.Count > 0) flow.Controls[0].Dispose();
            // An empty array leaves the row with no boxes; the length checks run after the old
            // items are removed, so a mismatch throws with the row already empty.
            if (items.Length == 0) return;
            if (values != null && (items.Length != values.Length))
                throw new Exception("BasicCheckRow: values array length mismatch!");
            if (checkedItems != null && (items.Length != checkedItems.Length))
                throw new Exception("BasicCheckRow: checkedItems array length mismatch!");
            isLoading = true;
            for (int i = 0; i < items.Length; i++)
            {
                if (values == null) _values.Add(null);
                else _values.Add(values[i]);
                MetroCheckBox control = new MetroCheckBox()
                {
                    AutoSize = true,
                    Text = items[i],
                    Margin = new Padding(3, 3, 16, 3),
                };
                control.CheckedChanged += CheckBox_CheckedChanged;
                // Without checkedItems every box starts unchecked.
                if (checkedItems != null) control.Checked = checkedItems[i];
                flow.Controls.Add(control);
            }
            isLoading = false;
        }
        public void Setup(string caption, string[] items)
        {
            Caption = caption;
            Setup(items, (object[])null, (bool[])null);
        }
        public void Setup(string caption, string[] items, object[] values)
        {
            Caption = caption;
            Setup(items, values, (bool[])null);
        }
        public void Setup(string caption, string[] items, object[] values, bool[] checkedItems)
        {
            Caption = caption;
            Setup(items, values, checkedItems);
        }
        /// <summary>
        /// Keeps a fixed gap between the row and its flow panel: with the designer sizes 61 and 29
        /// the gap is 32, so a flow panel grown to 58 makes the row 90 high.
        /// </summary>
        private void Flow_SizeChanged(object sender, EventArgs e)
        {
            Height = flow.Height + (MinimumSize.Height - flow.MinimumSize.Height);
        }
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Control ctrl = Parent;
            // Toggles made by Setup while loading are ignored here.
            if (isLoading) return;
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
        /// Finds the box by its position in flow.Controls, which matches _values because Setup
        /// fills both in the same order; the handler is copied first so it cannot become null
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
            args.State = ((CheckBox)flow.Controls[args.Index]).Checked;
            if (handler != null) handler(this, args);
        }
    }
}
