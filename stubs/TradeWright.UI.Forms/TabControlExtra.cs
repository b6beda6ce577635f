// Stand-in for TradeWright.UI.Forms (TabControlExtra, TabStyleProvider, TabStyle, BlendStyle): a TabControl
// whose tabs show a closer (x) when the style provider's ShowTabCloser is set; clicking it raises TabClosing
// and removes the tab unless the handler cancels.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TradeWright.UI.Forms
{
    public enum TabStyle { VS2012 }

    public enum BlendStyle { Normal }

    public class TabStyleProvider
    {
        public BlendStyle BlendStyle { get; set; }
        public Color BorderColorDisabled { get; set; }
        public Color BorderColorFocused { get; set; }
        public Color BorderColorHighlighted { get; set; }
        public Color BorderColorSelected { get; set; }
        public Color BorderColorUnselected { get; set; }
        public Color CloserButtonFillColorFocused { get; set; }
        public Color CloserButtonFillColorFocusedActive { get; set; }
        public Color CloserButtonFillColorHighlighted { get; set; }
        public Color CloserButtonFillColorHighlightedActive { get; set; }
        public Color CloserButtonFillColorSelected { get; set; }
        public Color CloserButtonFillColorSelectedActive { get; set; }
        public Color CloserButtonFillColorUnselected { get; set; }
        public Color CloserButtonOutlineColorFocused { get; set; }
        public Color CloserButtonOutlineColorFocusedActive { get; set; }
        public Color CloserButtonOutlineColorHighlighted { get; set; }
        public Color CloserButtonOutlineColorHighlightedActive { get; set; }
        public Color CloserButtonOutlineColorSelected { get; set; }
        public Color CloserButtonOutlineColorSelectedActive { get; set; }
        public Color CloserButtonOutlineColorUnselected { get; set; }
        public Color CloserColorFocused { get; set; }
        public Color CloserColorFocusedActive { get; set; }
        public Color CloserColorHighlighted { get; set; }
        public Color CloserColorHighlightedActive { get; set; }
        public Color CloserColorSelected { get; set; }
        public Color CloserColorSelectedActive { get; set; }
        public Color CloserColorUnselected { get; set; }
        public bool FocusTrack { get; set; }
        public bool HotTrack { get; set; }
        public ContentAlignment ImageAlign { get; set; }
        public float Opacity { get; set; }
        public int Overlap { get; set; }
        public Point Padding { get; set; }
        public Color PageBackgroundColorDisabled { get; set; }
        public Color PageBackgroundColorFocused { get; set; }
        public Color PageBackgroundColorHighlighted { get; set; }
        public Color PageBackgroundColorSelected { get; set; }
        public Color PageBackgroundColorUnselected { get; set; }
        public int Radius { get; set; }
        public bool SelectedTabIsLarger { get; set; }
        public bool ShowTabCloser { get; set; }
        public Color TabColorDisabled1 { get; set; }
        public Color TabColorDisabled2 { get; set; }
        public Color TabColorFocused1 { get; set; }
        public Color TabColorFocused2 { get; set; }
        public Color TabColorHighLighted1 { get; set; }
        public Color TabColorHighLighted2 { get; set; }
        public Color TabColorSelected1 { get; set; }
        public Color TabColorSelected2 { get; set; }
        public Color TabColorUnSelected1 { get; set; }
        public Color TabColorUnSelected2 { get; set; }
        public Padding TabPageMargin { get; set; }
        public int TabPageRadius { get; set; }
        public Color TextColorDisabled { get; set; }
        public Color TextColorFocused { get; set; }
        public Color TextColorHighlighted { get; set; }
        public Color TextColorSelected { get; set; }
        public Color TextColorUnselected { get; set; }
    }

    public class TabControlExtra : TabControl
    {
        private const int CloserSize = 14;

        public TabStyle DisplayStyle { get; set; }

        public TabStyleProvider DisplayStyleProvider { get; } = new TabStyleProvider();

        public event EventHandler<TabControlCancelEventArgs> TabClosing;

        public TabControlExtra()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
            Padding = new Point(Padding.X + CloserSize, Padding.Y);
        }

        private Rectangle CloserRect(int index)
        {
            Rectangle tab = GetTabRect(index);
            return new Rectangle(tab.Right - CloserSize - 2, tab.Top + (tab.Height - CloserSize) / 2, CloserSize, CloserSize);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            TabPage page = TabPages[e.Index];
            Rectangle r = e.Bounds;
            e.Graphics.FillRectangle(e.Index == SelectedIndex ? SystemBrushes.ControlLightLight : SystemBrushes.Control, r);
            if (ImageList != null && (page.ImageIndex >= 0 || !string.IsNullOrEmpty(page.ImageKey)))
            {
                Image image = page.ImageIndex >= 0 && page.ImageIndex < ImageList.Images.Count ? ImageList.Images[page.ImageIndex] : ImageList.Images[page.ImageKey];
                if (image != null)
                {
                    e.Graphics.DrawImage(image, r.Left + 3, r.Top + (r.Height - image.Height) / 2, image.Width, image.Height);
                    r = new Rectangle(r.Left + image.Width + 3, r.Top, r.Width - image.Width - 3, r.Height);
                }
            }
            if (DisplayStyleProvider.ShowTabCloser)
            {
                r.Width -= CloserSize;
                TextRenderer.DrawText(e.Graphics, "×", Font, CloserRect(e.Index), SystemColors.ControlDark, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            TextRenderer.DrawText(e.Graphics, page.Text, Font, r, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!DisplayStyleProvider.ShowTabCloser)
                return;
            for (int i = 0; i < TabCount; i++)
            {
                if (!CloserRect(i).Contains(e.Location))
                    continue;
                TabPage page = TabPages[i];
                var args = new TabControlCancelEventArgs(page, i, false, TabControlAction.Deselecting);
                TabClosing?.Invoke(this, args);
                if (!args.Cancel)
                    TabPages.Remove(page);
                return;
            }
        }
    }
}
