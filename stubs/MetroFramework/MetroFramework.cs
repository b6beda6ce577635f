// Stand-in for MetroFramework (namespace MetroFramework: the style enums, MetroFonts, MetroColors) as the
// program uses them. The library is served by no registry here.
using System.Drawing;

namespace MetroFramework
{
    public enum MetroColorStyle { Default, Silver, Blue, Green, Lime, Brown, Orange, Pink, Purple, Red, Yellow }

    public enum MetroThemeStyle { Default, Light }

    public enum MetroTileTextSize { Small, Medium }

    public enum MetroTileTextWeight { Light, Regular, Bold }

    public enum MetroLabelSize { Small, Medium, Tall }

    public enum MetroLabelWeight { Light, Regular, Bold }

    public enum MetroTextBoxSize { Small }

    public enum MetroTextBoxWeight { Regular = 1 }

    public enum MetroComboBoxSize { Medium = 1 }

    public enum MetroComboBoxWeight { Regular = 1 }

    public enum MetroCheckBoxSize { Small, Medium }

    /// <summary>Segoe UI in pixels: sizes 12, 14, 18 for Small, Medium, Tall; weights Light, Regular, Bold.</summary>
    public static class MetroFonts
    {
        private static Font Get(object size, object weight)
        {
            float px = new[] { 12f, 14f, 18f }[(int)size];
            switch ((int)weight)
            {
                case 0: return new Font("Segoe UI Light", px, FontStyle.Regular, GraphicsUnit.Pixel);
                case 2: return new Font("Segoe UI", px, FontStyle.Bold, GraphicsUnit.Pixel);
                default: return new Font("Segoe UI", px, FontStyle.Regular, GraphicsUnit.Pixel);
            }
        }

        public static Font Tile(MetroTileTextSize size, MetroTileTextWeight weight) => Get(size, weight);
        public static Font Label(MetroLabelSize size, MetroLabelWeight weight) => Get(size, weight);
        public static Font TextBox(MetroTextBoxSize size, MetroTextBoxWeight weight) => Get(size, weight);
        public static Font ComboBox(MetroComboBoxSize size, MetroComboBoxWeight weight) => Get(size, weight);
        internal static Font CheckBox(MetroCheckBoxSize size) => Get(size, MetroLabelWeight.Regular);
    }

    public static class MetroColors
    {
        public static Color Teal => Color.FromArgb(0, 170, 173);

        /// <summary>The colour a style paints with (Default is Blue).</summary>
        internal static Color Of(MetroColorStyle style)
        {
            switch (style)
            {
                case MetroColorStyle.Silver: return Color.FromArgb(85, 85, 85);
                case MetroColorStyle.Green: return Color.FromArgb(0, 177, 89);
                case MetroColorStyle.Lime: return Color.FromArgb(142, 188, 0);
                case MetroColorStyle.Brown: return Color.FromArgb(165, 81, 0);
                case MetroColorStyle.Orange: return Color.FromArgb(243, 119, 53);
                case MetroColorStyle.Pink: return Color.FromArgb(231, 113, 189);
                case MetroColorStyle.Purple: return Color.FromArgb(124, 65, 153);
                case MetroColorStyle.Red: return Color.FromArgb(209, 17, 65);
                case MetroColorStyle.Yellow: return Color.FromArgb(255, 196, 37);
                default: return Color.FromArgb(0, 174, 219);
            }
        }
    }
}

// The code names these namespaces in using lines only; nothing in them is called.
namespace MetroFramework.Forms { internal static class Namespace { } }
namespace MetroFramework.Components { internal static class Namespace { } }
namespace MetroFramework.Drawing { internal static class Namespace { } }
