using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    // The controls of the fan coil check that its parts use, laid out as in the other Check_* screens.
    partial class Check_FC
    {
        private Panel panel_configurator, Description_box;
        private Label Description_Caption;
        private TextBox Description_Text;
        private BasicComboRow UnitSizeLabel, VersionLabel, ApplicationLabel, PlantType, PowerSupplyType, operationMode, GroupVentilation, Glycol;
        private BasicInputRow FanData_AirFlow, FanData_Heads, soundFucker;
        private FlangeConfigurator flangeConfig;
        private BasicPriceGrid UnitPriceGrid;

        private void InitializeComponent()
        {
            control_container.SuspendLayout();
            Description_Caption = new Label { AutoSize = true, Font = new Font("Microsoft Sans Serif", 10F), ForeColor = Color.SteelBlue, Location = new Point(7, 4), Name = "Description_Caption", Text = "caption" };
            Description_Text = new TextBox { Anchor = AnchorStyles.Left | AnchorStyles.Right, BorderStyle = BorderStyle.None, Location = new Point(8, 7), MaxLength = 255, Name = "Description_Text", Size = new Size(476, 13) };
            var Description_innerBox = new Panel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, BorderStyle = BorderStyle.FixedSingle, Location = new Point(10, 26), Name = "Description_innerBox", Size = new Size(493, 29) };
            Description_innerBox.Controls.Add(Description_Text);
            Description_box = new Panel { Dock = DockStyle.Top, Name = "Description_box", Padding = new Padding(7, 0, 7, 0), Size = new Size(512, 61) };
            Description_box.Controls.Add(Description_innerBox);
            Description_box.Controls.Add(Description_Caption);
            panel_configurator = new Panel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, BackColor = Color.White, Dock = DockStyle.Top, MinimumSize = new Size(0, 16), Name = "panel_configurator", Size = new Size(512, 16) };
            UnitSizeLabel = Combo("UnitSizeLabel");
            VersionLabel = Combo("VersionLabel");
            ApplicationLabel = Combo("ApplicationLabel");
            PlantType = Combo("PlantType");
            PowerSupplyType = Combo("PowerSupplyType");
            operationMode = Combo("operationMode");
            GroupVentilation = Combo("GroupVentilation");
            Glycol = Combo("Glycol");
            FanData_AirFlow = Input("FanData_AirFlow");
            FanData_Heads = Input("FanData_Heads");
            soundFucker = Input("soundFucker");
            flangeConfig = new FlangeConfigurator { Dock = DockStyle.Top, Name = "flangeConfig" };
            UnitPriceGrid = new BasicPriceGrid { AutoSize = true, Dock = DockStyle.Top, Name = "UnitPriceGrid" };
            // docked at the top in reverse order
            control_container.Controls.AddRange(new Control[] { UnitPriceGrid, soundFucker, FanData_Heads, FanData_AirFlow, GroupVentilation, operationMode, Glycol, flangeConfig,
                panel_configurator, PowerSupplyType, PlantType, ApplicationLabel, VersionLabel, UnitSizeLabel, Description_box });
            Name = "Check_FC";
            control_container.MaximumSize = new Size(512, 0);
            control_container.MinimumSize = new Size(512, 0);
            control_container.ResumeLayout(false);
            control_container.PerformLayout();
        }

        private static BasicComboRow Combo(string name) => new BasicComboRow { BackColor = Color.White, Dock = DockStyle.Top, Name = name, Padding = new Padding(7, 16, 7, 7), Size = new Size(512, 61) };

        private static BasicInputRow Input(string name) => new BasicInputRow { BackColor = Color.White, Dock = DockStyle.Top, Name = name, Padding = new Padding(7, 16, 7, 7), Size = new Size(512, 61) };
    }
}
