/*
 * Provides a captioned drop-down row whose entries can carry values and can be hidden, with an
 * optional wrapped note beneath. One list of ComboItem records holds every entry in full-list
 * order. The combo shows only the visible entries, and each record's ShownIndex links the two,
 * with -1 marking a hidden entry. Setup and the Hidden setter rebuild the combo from that list,
 * and the selection properties translate between combo positions and full-list positions. A
 * selection change in the combo raises ItemChanged, and the note text sets the row height on
 * resize.
 */
using MetroFramework.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Magellano.Tools {
    public class BasicComboRow : UserControl {
        /// <summary>
        /// This is a public delegate field, not an event, so subscribers attach with +=; each call
        /// gets the full-list index, value and shown text of the new selection.
        /// </summary>
        public EventHandler<SelectedItem> ItemChanged;

        /// <summary>
        /// Holds the combo's font family at 10pt, built in the constructor and used only to check
        /// whether the selected text fits the combo width.
        /// </summary>
        private Font tFont;
        private IContainer components;
        private Label tCaption;
        private BasicToolTip basicToolTip1;
        private MetroComboBox tCombo;
        private Label tNote;
        /// <summary>
        /// Holds every entry, hidden ones included; its order defines the indices used by
        /// SelectedIndex, Value, Hidden, Count and SetItemTextByIndex.
        /// </summary>
        private List<ComboItem> _items = new List<ComboItem>();

        public BasicComboRow() {
            InitializeComponent();
            tNote.Text = String.Empty;
            tFont = new Font(MetroFramework.MetroFonts.ComboBox(tCombo.FontSize, tCombo.FontWeight).FontFamily, 10f);
            tCombo.SelectedIndexChanged += tCombo_SelectedIndexChanged;
            tCombo.DropDown += tCombo_DropDown;
            tCombo.DropDownClosed += tCombo_DropDownClosed;
            Resize += BasicInputRow_Resize;
        }

        #region PROPERTIES
        public bool IsLayoutSuspended
        {
            // Reads the non-public Control.IsLayoutSuspended flag through reflection, since the
            // framework does not expose it (Mono's Control keeps it as the counter layout_suspended).
            get { return (bool?)typeof(Control).GetProperty("IsLayoutSuspended", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this, null)
                    ?? (int)typeof(Control).GetField("layout_suspended", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this) > 0; }
        }
        public string Caption {
            get { return tCaption.Text; }
            set { tCaption.Text = value; }
        }

        /// <summary>
        /// Only the setter is overridden, so writing Text sets the caption label while reading Text
        /// still returns the base control's value.
        /// </summary>
        public override string Text {
            set => tCaption.Text = value;
        }
        public string TextNote {
            get => tNote.Text;
            set {
                // A null note becomes empty and whitespace is trimmed, so a blank note hides the
                // label; OnResize then reruns the height calculation.
                tNote.Text = value == null ? String.Empty : value.Trim();
                tNote.Visible = tNote.Text.Length > 0;
                OnResize(EventArgs.Empty);
            }
        }
        /// <summary>
        /// The getter returns only visible labels, so its positions match combo positions rather
        /// than those of Value or Hidden; the setter replaces all entries, each label being its own
        /// value.
        /// </summary>
        public string[] Items {
            get => _items.Where(o => !o.Hidden).Select(o => o.Label).ToArray();
            set => Setup(value, 0);
        }
        [Browsable(false)]
        public object[] Value {
            // Returns the value of every entry, hidden or not, in full-list order.
            get => _items.Select(o => o.Value).ToArray();
        }
        [Browsable(false)]
        public bool[] Hidden {
            get => _items.Select(o => o.Hidden).ToArray();
            set {
                // A null array or one whose length differs from Count is ignored. Otherwise the
                // rebuild reselects full-list entry 0, or leaves nothing selected if that entry is
                // now hidden.
                if (value == null) return;
                if (value.Length != _items.Count) return;
                for (int x = 0; x < _items.Count; x++)
                    _items[x].Hidden = value[x];
                updateCombo();
            }
        }

        [Browsable(false)]
        public int Count => _items.Count;
        public int SelectedIndex {
            get {
                // Maps the combo position back through ShownIndex; for example, with entries A, B
                // (hidden) and C, combo index 1 gives full-list index 2.
                return _items.FindIndex(o => o.ShownIndex == tCombo.SelectedIndex);
            }
            set {
                // The value is a full-list index, as the getter returns; it is mapped to the item's
                // visible position, and a hidden or out-of-range item clears the selection.
                if (value < 0 || value >= _items.Count)
                    tCombo.SelectedIndex = -1;
                else
                    tCombo.SelectedIndex = _items[value].ShownIndex;
            }
        }
        [Browsable(false)]
        public string SelectItem {
            get {
                if (tCombo.SelectedIndex != -1)
                    return _items[_items.FindIndex(o => o.ShownIndex == tCombo.SelectedIndex)].Label;
                return null;
            }
        }
        [Browsable(false)]
        public object SelectedValue {
            get {
                if (tCombo.SelectedIndex != -1)
                    return _items[_items.FindIndex(o => o.ShownIndex == tCombo.SelectedIndex)].Value;
                return null;
            }
        }

        #endregion

        #region CONTROL FUNCTIONS

        /// <summary>
        /// Searches the combo's own items, so the result is a visible position, which differs from
        /// the full-list index once an earlier entry is hidden.
        /// </summary>
        public int IndexOf(string item) {
            return tCombo.Items.IndexOf(item);
        }

        /// <summary>
        /// Selects the first entry whose value matches under DeepCompare and returns true; on no
        /// match the selection is left unchanged.
        /// </summary>
        public bool SetByValue(object value) {
            for (int x = 0; x < _items.Count; x++) {
                // The loop index is the full-list position, so the item's visible position is
                // what is written to the combo.
                if (zentaVio.Generic.DeepCompare(_items[x].Value, value)) {
                    tCombo.SelectedIndex = _items[x].ShownIndex;
                    // The direct call raises ItemChanged even when the combo index did not change,
                    // so handlers may see it twice. A hidden match sets -1, so the handler only
                    // clears the tool tip.
                    tCombo_SelectedIndexChanged(tCombo, new EventArgs());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a full-list index and rejects blank text; a hidden entry only gets its stored
        /// label changed, which appears once it is shown.
        /// </summary>
        public bool SetItemTextByIndex(string newText, int index) {
            if (index >= 0 && index < _items.Count && !String.IsNullOrWhiteSpace(newText))
            {
                _items[index].Label = newText;
                if (_items[index].ShownIndex >= 0)
                    tCombo.Items[_items[index].ShownIndex] = newText;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Height of the row without a note; the note label also sits at this y offset.
        /// </summary>
        private const int HEIGHT_STANDARD = 61;
        private const int HEIGHT_NOTE_ROW_HEIGHT = 15;

        public void Clear() {
            _items.Clear();
            tCombo.SuspendLayout();
            tCombo.Items.Clear();
            tCombo.ResumeLayout();
        }

        public void Setup(string[] items, int selected_index = 0) {
            // Passing the string array as the value array makes each label serve as its own value.
            object[] oa = items;
            Setup(items, oa, selected_index);
        }

        public void Setup(string[] items, object[] values, int selected_index = 0) {
            Setup(items, values, null, selected_index);
        }

        /// <summary>
        /// The values array may be shorter than items, leaving later values null; a null hidden
        /// array means every entry is visible.
        /// </summary>
        public void Setup(string[] items, object[] values, bool[] hidden, int selected_index) {
            int shownIndex = 0;
            _items.Clear();
            if (hidden == null) hidden = new bool[items?.Length ?? 0];
            // Even a null or empty list rebuilds the combo, so old items are removed.
            if (items == null || items.Length == 0) { updateCombo(); return; }
            for (int x = 0; x < items.Length; x++) {
                // For example, items A, B, C with hidden false, true, false get ShownIndex 0, -1,
                // 1, so the combo shows A and C.
                var i = new ComboItem {
                    Label = items[x],
                    Value = (x < values.Length ? values[x] : null),
                    Hidden = (hidden[x] ? true : false),
                    ShownIndex = (hidden[x] ? -1 : shownIndex++)
                };
                _items.Add(i);
            }
            // An out-of-range selection falls back to full-list entry 0.
            if (selected_index < 0 | selected_index >= items.Length) selected_index = 0;
            updateCombo(selected_index);
        }

        public void Setup(string caption, string[] items, int selected_index = 0) {
            object[] oa = items;
            Setup(caption, items, oa, selected_index);
        }

        public void Setup(string caption, string[] items, object[] values, int selected_index) {
            Caption = caption;
            Setup(items, values, selected_index);
        }
        public void Setup(string caption, string[] items, object[] values, bool[] hidden, int selected_index) {
            Caption = caption;
            Setup(items, values, hidden, selected_index);
        }

        #endregion

        #region HELPERS

        /// <summary>
        /// The row needs one 15 px line per row of note text, and there is always at least one row.
        /// For example, 900 px of text in a 410 px label gives 2.2, which rounds to 2 rows, so the
        /// height is 67 + 30 = 97.
        /// </summary>
        void BasicInputRow_Resize(object sender, EventArgs e) {
            if (tNote.Text.Length == 0) {
                Height = HEIGHT_STANDARD;
                return;
            }
            SizeF size = CreateGraphics().MeasureString(tNote.Text, tNote.Font);
            int rows = (int)Math.Round(size.Width / tNote.Width);
            Height = 67 + HEIGHT_NOTE_ROW_HEIGHT * (rows == 0 ? 1 : rows);
        }

        void updateCombo(int selectedIndex = 0) {
            int index = 0;
            tCombo.SuspendLayout();
            tCombo.Items.Clear();
            tCombo.Items.AddRange(_items.Where(o => !o.Hidden).Select(o => o.Label).ToArray());
            // Renumbers ShownIndex in the same order the labels were added, so the numbers match
            // combo positions and replace the ones Setup computed.
            _items.ForEach(o => o.ShownIndex = o.Hidden ? -1 : index++);
            // The index is a full-list position; out-of-range values fall back to the first item.
            if (selectedIndex < 0 || selectedIndex >= _items.Count) selectedIndex = 0;
            tCombo.ResumeLayout();
            // Selecting through the property maps the full-list index to its combo position.
            SelectedIndex = selectedIndex;
        }
        #endregion

        #region EVENTS
        private void tCombo_SelectedIndexChanged(object sender, EventArgs e) {
            // Moves focus to the nearest ancestor Panel with AutoScroll enabled; the search stops
            // at the first such panel.
            for (Control parent = Parent; parent != null; parent = parent.Parent)
                if (parent is Panel panel) {
                    if (panel.AutoScroll) {
                        parent.Focus();
                        break;
                    }
                }
            // When nothing is selected, the tool tip is cleared and the method returns before
            // ItemChanged, so handlers never receive a -1 selection from here.
            if (tCombo.SelectedIndex == -1) {
                basicToolTip1.RemoveAll();
                return;
            }
            // The full text is set as a tool tip only when its width, measured in tFont, exceeds
            // the combo width.
            if (TextRenderer.MeasureText(((ComboBox)sender).SelectedItem.ToString(), tFont).Width > tCombo.Width)
                basicToolTip1.SetToolTip(tCombo, ((ComboBox)sender).SelectedItem.ToString());
            else
                basicToolTip1.RemoveAll();
            OnItemChanged();
        }
        protected virtual void OnItemChanged() {
            EventHandler<SelectedItem> handler = ItemChanged;
            // Both lookups assume a selection exists, which the shown caller checks first.
            var args = new SelectedItem() {
                NewIndex = _items.FindIndex(o => o.ShownIndex == tCombo.SelectedIndex),
                NewValue = _items[_items.FindIndex(o => o.ShownIndex == tCombo.SelectedIndex)].Value,
                NewText = tCombo.SelectedItem.ToString()
            };
            // Because the delegate is read into a local first, the null check and the call use the
            // same delegate.
            if (handler != null) {
                handler(this, args);
            }
        }
        #endregion
        private void tCombo_DropDown(object sender, EventArgs e) {
            // While the list is open, the shared MainForm.disableMouseWheelScroller holds this
            // combo, and closing the list resets it to null.
            MainForm.disableMouseWheelScroller = new Tuple<bool, Control>(true, tCombo);
        }
        private void tCombo_DropDownClosed(object sender, EventArgs e) {
            MainForm.disableMouseWheelScroller = null;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// tNote starts at y = HEIGHT_STANDARD and is anchored on all sides, so it shows only after
        /// the resize handler makes the row taller.
        /// </summary>
        private void InitializeComponent() {
            tCaption = new Label();
            basicToolTip1 = new BasicToolTip();
            tCombo = new MetroComboBox();
            tNote = new Label();
            SuspendLayout();
            // 
            // tCaption
            // 
            tCaption.AutoSize = true;
            tCaption.BackColor = Color.Transparent;
            tCaption.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tCaption.ForeColor = Color.SteelBlue;
            tCaption.Location = new Point(7, 4);
            tCaption.Name = "tCaption";
            tCaption.Size = new Size(54, 17);
            tCaption.TabIndex = 0;
            tCaption.Text = "caption";
            // 
            // basicToolTip1
            // 
            basicToolTip1.BackColor = Color.White;
            basicToolTip1.Font = new Font("Segoe UI Light", 10F);
            basicToolTip1.ForeColor = Color.Black;
            basicToolTip1.MaximumSize = new Size(600, 600);
            basicToolTip1.OwnerDraw = true;
            // 
            // tCombo
            // 
            tCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tCombo.FormattingEnabled = true;
            tCombo.ItemHeight = 23;
            tCombo.Location = new Point(10, 26);
            tCombo.Name = "tCombo";
            tCombo.Size = new Size(410, 29);
            tCombo.TabIndex = 1;
            tCombo.UseSelectable = true;
            // 
            // tNote
            // 
            tNote.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tNote.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, 0);
            tNote.Location = new Point(10, HEIGHT_STANDARD);
            tNote.Name = "tNote";
            tNote.Size = new Size(410, HEIGHT_NOTE_ROW_HEIGHT);
            tNote.TabIndex = 12;
            tNote.Text = "label1p";
            // 
            // BasicComboRow
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            Controls.Add(tNote);
            Controls.Add(tCombo);
            Controls.Add(tCaption);
            Name = "BasicComboRow";
            Padding = new Padding(7, 16, 7, 7);
            Size = new Size(430, 82);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// NewIndex is the full-list index, and NewText is the label as shown in the combo.
        /// </summary>
        public class SelectedItem : EventArgs {
            public int NewIndex { get; set; }
            public object NewValue { get; set; }
            public string NewText { get; set; }
        }
        /// <summary>
        /// ShownIndex is the entry's position in the combo, or -1 while Hidden is true.
        /// </summary>
        public class ComboItem {
            public string Label;
            public object Value;
            public bool Hidden;
            public int ShownIndex;
        }
    }
}
