namespace Magellano.Tools
{
    partial class FlangeConfigurator
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tCaption = new System.Windows.Forms.Label();
            this.scw_left = new System.Windows.Forms.Label();
            this.sce_left = new System.Windows.Forms.Label();
            this.sce_right = new System.Windows.Forms.Label();
            this.scw_right = new System.Windows.Forms.Label();
            this.legendBox = new System.Windows.Forms.GroupBox();
            this.legend_label_sce = new System.Windows.Forms.Label();
            this.legend_label_scw = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.legend_fl_null = new System.Windows.Forms.Panel();
            this.legend_fl_200 = new System.Windows.Forms.Panel();
            this.legend_fl_160 = new System.Windows.Forms.Panel();
            this.legend_label_fl_200 = new System.Windows.Forms.Label();
            this.legend_fl_125 = new System.Windows.Forms.Panel();
            this.legend_label_fl_160 = new System.Windows.Forms.Label();
            this.legend_fl_100 = new System.Windows.Forms.Panel();
            this.legend_label_fl_125 = new System.Windows.Forms.Label();
            this.legend_ap_200 = new System.Windows.Forms.Panel();
            this.legend_label_fl_100 = new System.Windows.Forms.Label();
            this.legend_ap_125 = new System.Windows.Forms.Panel();
            this.legend_label_ap_200 = new System.Windows.Forms.Label();
            this.legend_label_ap_125 = new System.Windows.Forms.Label();
            this.legend_label_null = new System.Windows.Forms.Label();
            this.label_errors = new System.Windows.Forms.Label();
            this.fl_bottom_right = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.fl_bottom_left = new System.Windows.Forms.Panel();
            this.label12 = new System.Windows.Forms.Label();
            this.fl_top_right = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.fl_top_left = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.fl_bottom_4 = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.fl_top_4 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.fl_bottom_3 = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.fl_top_3 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.fl_bottom_2 = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.fl_bottom_1 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.fl_top_2 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.fl_top_1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.unit_delivery = new System.Windows.Forms.Label();
            this.unit_suction = new System.Windows.Forms.Label();
            this.tipsBox = new System.Windows.Forms.GroupBox();
            this.label_tips = new System.Windows.Forms.Label();
            this.errorsBox = new System.Windows.Forms.GroupBox();
            this.panelUnit = new System.Windows.Forms.Panel();
            this.legendBox.SuspendLayout();
            this.fl_bottom_right.SuspendLayout();
            this.fl_bottom_left.SuspendLayout();
            this.fl_top_right.SuspendLayout();
            this.fl_top_left.SuspendLayout();
            this.fl_bottom_4.SuspendLayout();
            this.fl_top_4.SuspendLayout();
            this.fl_bottom_3.SuspendLayout();
            this.fl_top_3.SuspendLayout();
            this.fl_bottom_2.SuspendLayout();
            this.fl_bottom_1.SuspendLayout();
            this.fl_top_2.SuspendLayout();
            this.fl_top_1.SuspendLayout();
            this.tipsBox.SuspendLayout();
            this.errorsBox.SuspendLayout();
            this.panelUnit.SuspendLayout();
            this.SuspendLayout();
            // 
            // tCaption
            // 
            this.tCaption.AutoSize = true;
            this.tCaption.BackColor = System.Drawing.Color.Transparent;
            this.tCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.tCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.tCaption.Location = new System.Drawing.Point(7, 7);
            this.tCaption.Name = "tCaption";
            this.tCaption.Size = new System.Drawing.Size(54, 17);
            this.tCaption.TabIndex = 1;
            this.tCaption.Text = "caption";
            // 
            // scw_left
            // 
            this.scw_left.BackColor = System.Drawing.Color.LightGray;
            this.scw_left.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.scw_left.Location = new System.Drawing.Point(35, 133);
            this.scw_left.Name = "scw_left";
            this.scw_left.Size = new System.Drawing.Size(41, 21);
            this.scw_left.TabIndex = 68;
            this.scw_left.Text = "hc";
            this.scw_left.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sce_left
            // 
            this.sce_left.BackColor = System.Drawing.Color.LightGray;
            this.sce_left.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sce_left.Location = new System.Drawing.Point(49, 160);
            this.sce_left.Name = "sce_left";
            this.sce_left.Size = new System.Drawing.Size(27, 36);
            this.sce_left.TabIndex = 67;
            this.sce_left.Text = "eb";
            this.sce_left.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sce_right
            // 
            this.sce_right.BackColor = System.Drawing.Color.LightGray;
            this.sce_right.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sce_right.Location = new System.Drawing.Point(391, 160);
            this.sce_right.Name = "sce_right";
            this.sce_right.Size = new System.Drawing.Size(27, 36);
            this.sce_right.TabIndex = 66;
            this.sce_right.Text = "eb";
            this.sce_right.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // scw_right
            // 
            this.scw_right.BackColor = System.Drawing.Color.LightGray;
            this.scw_right.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.scw_right.Location = new System.Drawing.Point(391, 133);
            this.scw_right.Name = "scw_right";
            this.scw_right.Size = new System.Drawing.Size(41, 21);
            this.scw_right.TabIndex = 65;
            this.scw_right.Text = "hc";
            this.scw_right.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // legendBox
            // 
            this.legendBox.Controls.Add(this.legend_label_sce);
            this.legendBox.Controls.Add(this.legend_label_scw);
            this.legendBox.Controls.Add(this.label18);
            this.legendBox.Controls.Add(this.label17);
            this.legendBox.Controls.Add(this.legend_fl_null);
            this.legendBox.Controls.Add(this.legend_fl_200);
            this.legendBox.Controls.Add(this.legend_fl_160);
            this.legendBox.Controls.Add(this.legend_label_fl_200);
            this.legendBox.Controls.Add(this.legend_fl_125);
            this.legendBox.Controls.Add(this.legend_label_fl_160);
            this.legendBox.Controls.Add(this.legend_fl_100);
            this.legendBox.Controls.Add(this.legend_label_fl_125);
            this.legendBox.Controls.Add(this.legend_ap_200);
            this.legendBox.Controls.Add(this.legend_label_fl_100);
            this.legendBox.Controls.Add(this.legend_ap_125);
            this.legendBox.Controls.Add(this.legend_label_ap_200);
            this.legendBox.Controls.Add(this.legend_label_ap_125);
            this.legendBox.Controls.Add(this.legend_label_null);
            this.legendBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.legendBox.Location = new System.Drawing.Point(7, 532);
            this.legendBox.Name = "legendBox";
            this.legendBox.Size = new System.Drawing.Size(551, 291);
            this.legendBox.TabIndex = 4;
            this.legendBox.TabStop = false;
            this.legendBox.Text = "legenda";
            // 
            // legend_label_sce
            // 
            this.legend_label_sce.Location = new System.Drawing.Point(82, 250);
            this.legend_label_sce.Name = "legend_label_sce";
            this.legend_label_sce.Size = new System.Drawing.Size(446, 21);
            this.legend_label_sce.TabIndex = 50;
            this.legend_label_sce.Text = "connessioni elettriche";
            this.legend_label_sce.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_label_scw
            // 
            this.legend_label_scw.Location = new System.Drawing.Point(82, 223);
            this.legend_label_scw.Name = "legend_label_scw";
            this.legend_label_scw.Size = new System.Drawing.Size(446, 21);
            this.legend_label_scw.TabIndex = 49;
            this.legend_label_scw.Text = "connessioni idrauliche";
            this.legend_label_scw.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label18
            // 
            this.label18.BackColor = System.Drawing.Color.LightGray;
            this.label18.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label18.Location = new System.Drawing.Point(15, 250);
            this.label18.Margin = new System.Windows.Forms.Padding(3);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(61, 21);
            this.label18.TabIndex = 48;
            this.label18.Text = "eb";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label17
            // 
            this.label17.BackColor = System.Drawing.Color.LightGray;
            this.label17.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label17.Location = new System.Drawing.Point(15, 223);
            this.label17.Margin = new System.Windows.Forms.Padding(3);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(61, 21);
            this.label17.TabIndex = 47;
            this.label17.Text = "hy";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // legend_fl_null
            // 
            this.legend_fl_null.BackColor = System.Drawing.Color.Transparent;
            this.legend_fl_null.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_fl_null.Location = new System.Drawing.Point(15, 34);
            this.legend_fl_null.Name = "legend_fl_null";
            this.legend_fl_null.Size = new System.Drawing.Size(61, 21);
            this.legend_fl_null.TabIndex = 3;
            // 
            // legend_fl_200
            // 
            this.legend_fl_200.BackColor = System.Drawing.Color.Gold;
            this.legend_fl_200.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_fl_200.Location = new System.Drawing.Point(15, 61);
            this.legend_fl_200.Name = "legend_fl_200";
            this.legend_fl_200.Size = new System.Drawing.Size(61, 21);
            this.legend_fl_200.TabIndex = 1;
            // 
            // legend_fl_160
            // 
            this.legend_fl_160.BackColor = System.Drawing.Color.YellowGreen;
            this.legend_fl_160.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_fl_160.Location = new System.Drawing.Point(15, 88);
            this.legend_fl_160.Name = "legend_fl_160";
            this.legend_fl_160.Size = new System.Drawing.Size(61, 21);
            this.legend_fl_160.TabIndex = 3;
            // 
            // legend_label_fl_200
            // 
            this.legend_label_fl_200.Location = new System.Drawing.Point(82, 61);
            this.legend_label_fl_200.Name = "legend_label_fl_200";
            this.legend_label_fl_200.Size = new System.Drawing.Size(446, 21);
            this.legend_label_fl_200.TabIndex = 2;
            this.legend_label_fl_200.Text = "Ø 200 (flangia)";
            this.legend_label_fl_200.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_fl_125
            // 
            this.legend_fl_125.BackColor = System.Drawing.Color.MistyRose;
            this.legend_fl_125.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_fl_125.Location = new System.Drawing.Point(15, 115);
            this.legend_fl_125.Name = "legend_fl_125";
            this.legend_fl_125.Size = new System.Drawing.Size(61, 21);
            this.legend_fl_125.TabIndex = 5;
            // 
            // legend_label_fl_160
            // 
            this.legend_label_fl_160.Location = new System.Drawing.Point(82, 88);
            this.legend_label_fl_160.Name = "legend_label_fl_160";
            this.legend_label_fl_160.Size = new System.Drawing.Size(446, 21);
            this.legend_label_fl_160.TabIndex = 4;
            this.legend_label_fl_160.Text = "Ø 160 (flangia)";
            this.legend_label_fl_160.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_fl_100
            // 
            this.legend_fl_100.BackColor = System.Drawing.Color.IndianRed;
            this.legend_fl_100.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_fl_100.Location = new System.Drawing.Point(15, 142);
            this.legend_fl_100.Name = "legend_fl_100";
            this.legend_fl_100.Size = new System.Drawing.Size(61, 21);
            this.legend_fl_100.TabIndex = 7;
            // 
            // legend_label_fl_125
            // 
            this.legend_label_fl_125.Location = new System.Drawing.Point(82, 115);
            this.legend_label_fl_125.Name = "legend_label_fl_125";
            this.legend_label_fl_125.Size = new System.Drawing.Size(446, 21);
            this.legend_label_fl_125.TabIndex = 6;
            this.legend_label_fl_125.Text = "Ø 125 (flangia)";
            this.legend_label_fl_125.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_ap_200
            // 
            this.legend_ap_200.BackColor = System.Drawing.Color.Plum;
            this.legend_ap_200.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_ap_200.Location = new System.Drawing.Point(15, 169);
            this.legend_ap_200.Name = "legend_ap_200";
            this.legend_ap_200.Size = new System.Drawing.Size(61, 21);
            this.legend_ap_200.TabIndex = 9;
            // 
            // legend_label_fl_100
            // 
            this.legend_label_fl_100.Location = new System.Drawing.Point(82, 142);
            this.legend_label_fl_100.Name = "legend_label_fl_100";
            this.legend_label_fl_100.Size = new System.Drawing.Size(446, 21);
            this.legend_label_fl_100.TabIndex = 8;
            this.legend_label_fl_100.Text = "Ø 100 (flangia)";
            this.legend_label_fl_100.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_ap_125
            // 
            this.legend_ap_125.BackColor = System.Drawing.Color.SandyBrown;
            this.legend_ap_125.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legend_ap_125.Location = new System.Drawing.Point(15, 196);
            this.legend_ap_125.Name = "legend_ap_125";
            this.legend_ap_125.Size = new System.Drawing.Size(61, 21);
            this.legend_ap_125.TabIndex = 11;
            // 
            // legend_label_ap_200
            // 
            this.legend_label_ap_200.Location = new System.Drawing.Point(82, 169);
            this.legend_label_ap_200.Name = "legend_label_ap_200";
            this.legend_label_ap_200.Size = new System.Drawing.Size(446, 21);
            this.legend_label_ap_200.TabIndex = 10;
            this.legend_label_ap_200.Text = "Ø 200 (apertura)";
            this.legend_label_ap_200.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_label_ap_125
            // 
            this.legend_label_ap_125.Location = new System.Drawing.Point(82, 196);
            this.legend_label_ap_125.Name = "legend_label_ap_125";
            this.legend_label_ap_125.Size = new System.Drawing.Size(446, 21);
            this.legend_label_ap_125.TabIndex = 12;
            this.legend_label_ap_125.Text = "Ø 125 (apertura)";
            this.legend_label_ap_125.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // legend_label_null
            // 
            this.legend_label_null.Location = new System.Drawing.Point(82, 34);
            this.legend_label_null.Name = "legend_label_null";
            this.legend_label_null.Size = new System.Drawing.Size(446, 21);
            this.legend_label_null.TabIndex = 4;
            this.legend_label_null.Text = "chiuso";
            this.legend_label_null.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_errors
            // 
            this.label_errors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_errors.Location = new System.Drawing.Point(3, 16);
            this.label_errors.Name = "label_errors";
            this.label_errors.Padding = new System.Windows.Forms.Padding(3);
            this.label_errors.Size = new System.Drawing.Size(545, 81);
            this.label_errors.TabIndex = 62;
            this.label_errors.Text = "label1";
            // 
            // fl_bottom_right
            // 
            this.fl_bottom_right.BackColor = System.Drawing.Color.Transparent;
            this.fl_bottom_right.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_bottom_right.Controls.Add(this.label11);
            this.fl_bottom_right.Location = new System.Drawing.Point(391, 208);
            this.fl_bottom_right.Margin = new System.Windows.Forms.Padding(0);
            this.fl_bottom_right.Name = "fl_bottom_right";
            this.fl_bottom_right.Size = new System.Drawing.Size(21, 61);
            this.fl_bottom_right.TabIndex = 54;
            // 
            // label11
            // 
            this.label11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label11.Location = new System.Drawing.Point(0, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(19, 59);
            this.label11.TabIndex = 2;
            this.label11.Text = "D 1";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_bottom_left
            // 
            this.fl_bottom_left.BackColor = System.Drawing.Color.Transparent;
            this.fl_bottom_left.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_bottom_left.Controls.Add(this.label12);
            this.fl_bottom_left.Location = new System.Drawing.Point(55, 208);
            this.fl_bottom_left.Margin = new System.Windows.Forms.Padding(0);
            this.fl_bottom_left.Name = "fl_bottom_left";
            this.fl_bottom_left.Size = new System.Drawing.Size(21, 61);
            this.fl_bottom_left.TabIndex = 50;
            // 
            // label12
            // 
            this.label12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label12.Location = new System.Drawing.Point(0, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(19, 59);
            this.label12.TabIndex = 2;
            this.label12.Text = "S 1";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_top_right
            // 
            this.fl_top_right.BackColor = System.Drawing.Color.Transparent;
            this.fl_top_right.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_top_right.Controls.Add(this.label10);
            this.fl_top_right.Location = new System.Drawing.Point(391, 65);
            this.fl_top_right.Margin = new System.Windows.Forms.Padding(0);
            this.fl_top_right.Name = "fl_top_right";
            this.fl_top_right.Size = new System.Drawing.Size(21, 61);
            this.fl_top_right.TabIndex = 52;
            // 
            // label10
            // 
            this.label10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label10.Location = new System.Drawing.Point(0, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(19, 59);
            this.label10.TabIndex = 2;
            this.label10.Text = "D 2";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_top_left
            // 
            this.fl_top_left.BackColor = System.Drawing.Color.Transparent;
            this.fl_top_left.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_top_left.Controls.Add(this.label13);
            this.fl_top_left.Location = new System.Drawing.Point(55, 65);
            this.fl_top_left.Margin = new System.Windows.Forms.Padding(0);
            this.fl_top_left.Name = "fl_top_left";
            this.fl_top_left.Size = new System.Drawing.Size(21, 61);
            this.fl_top_left.TabIndex = 48;
            // 
            // label13
            // 
            this.label13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label13.Location = new System.Drawing.Point(0, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(19, 59);
            this.label13.TabIndex = 2;
            this.label13.Text = "S 2";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_bottom_4
            // 
            this.fl_bottom_4.BackColor = System.Drawing.Color.Transparent;
            this.fl_bottom_4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_bottom_4.Controls.Add(this.label9);
            this.fl_bottom_4.Location = new System.Drawing.Point(423, 280);
            this.fl_bottom_4.Margin = new System.Windows.Forms.Padding(0);
            this.fl_bottom_4.Name = "fl_bottom_4";
            this.fl_bottom_4.Size = new System.Drawing.Size(61, 21);
            this.fl_bottom_4.TabIndex = 58;
            // 
            // label9
            // 
            this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label9.Location = new System.Drawing.Point(0, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(59, 19);
            this.label9.TabIndex = 2;
            this.label9.Text = "A4";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_top_4
            // 
            this.fl_top_4.BackColor = System.Drawing.Color.Transparent;
            this.fl_top_4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_top_4.Controls.Add(this.label5);
            this.fl_top_4.Location = new System.Drawing.Point(423, 31);
            this.fl_top_4.Margin = new System.Windows.Forms.Padding(0);
            this.fl_top_4.Name = "fl_top_4";
            this.fl_top_4.Size = new System.Drawing.Size(61, 21);
            this.fl_top_4.TabIndex = 53;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 19);
            this.label5.TabIndex = 1;
            this.label5.Text = "M4";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_bottom_3
            // 
            this.fl_bottom_3.BackColor = System.Drawing.Color.Transparent;
            this.fl_bottom_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_bottom_3.Controls.Add(this.label8);
            this.fl_bottom_3.Location = new System.Drawing.Point(313, 280);
            this.fl_bottom_3.Margin = new System.Windows.Forms.Padding(0);
            this.fl_bottom_3.Name = "fl_bottom_3";
            this.fl_bottom_3.Size = new System.Drawing.Size(61, 21);
            this.fl_bottom_3.TabIndex = 57;
            // 
            // label8
            // 
            this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Location = new System.Drawing.Point(0, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 19);
            this.label8.TabIndex = 2;
            this.label8.Text = "A3";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_top_3
            // 
            this.fl_top_3.BackColor = System.Drawing.Color.Transparent;
            this.fl_top_3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_top_3.Controls.Add(this.label4);
            this.fl_top_3.Location = new System.Drawing.Point(313, 31);
            this.fl_top_3.Margin = new System.Windows.Forms.Padding(0);
            this.fl_top_3.Name = "fl_top_3";
            this.fl_top_3.Size = new System.Drawing.Size(61, 21);
            this.fl_top_3.TabIndex = 51;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 19);
            this.label4.TabIndex = 1;
            this.label4.Text = "M3";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_bottom_2
            // 
            this.fl_bottom_2.BackColor = System.Drawing.Color.Transparent;
            this.fl_bottom_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_bottom_2.Controls.Add(this.label7);
            this.fl_bottom_2.Location = new System.Drawing.Point(203, 280);
            this.fl_bottom_2.Margin = new System.Windows.Forms.Padding(0);
            this.fl_bottom_2.Name = "fl_bottom_2";
            this.fl_bottom_2.Size = new System.Drawing.Size(61, 21);
            this.fl_bottom_2.TabIndex = 56;
            // 
            // label7
            // 
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 19);
            this.label7.TabIndex = 2;
            this.label7.Text = "A2";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_bottom_1
            // 
            this.fl_bottom_1.BackColor = System.Drawing.Color.Transparent;
            this.fl_bottom_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_bottom_1.Controls.Add(this.label6);
            this.fl_bottom_1.Location = new System.Drawing.Point(93, 280);
            this.fl_bottom_1.Margin = new System.Windows.Forms.Padding(0);
            this.fl_bottom_1.Name = "fl_bottom_1";
            this.fl_bottom_1.Size = new System.Drawing.Size(61, 21);
            this.fl_bottom_1.TabIndex = 55;
            // 
            // label6
            // 
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Location = new System.Drawing.Point(0, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 19);
            this.label6.TabIndex = 1;
            this.label6.Text = "A1";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_top_2
            // 
            this.fl_top_2.BackColor = System.Drawing.Color.Transparent;
            this.fl_top_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_top_2.Controls.Add(this.label3);
            this.fl_top_2.Location = new System.Drawing.Point(203, 31);
            this.fl_top_2.Margin = new System.Windows.Forms.Padding(0);
            this.fl_top_2.Name = "fl_top_2";
            this.fl_top_2.Size = new System.Drawing.Size(61, 21);
            this.fl_top_2.TabIndex = 49;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 19);
            this.label3.TabIndex = 1;
            this.label3.Text = "M2";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // fl_top_1
            // 
            this.fl_top_1.BackColor = System.Drawing.Color.Transparent;
            this.fl_top_1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fl_top_1.Controls.Add(this.label2);
            this.fl_top_1.Location = new System.Drawing.Point(93, 31);
            this.fl_top_1.Margin = new System.Windows.Forms.Padding(0);
            this.fl_top_1.Name = "fl_top_1";
            this.fl_top_1.Size = new System.Drawing.Size(61, 21);
            this.fl_top_1.TabIndex = 47;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 19);
            this.label2.TabIndex = 0;
            this.label2.Text = "M1";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // unit_delivery
            // 
            this.unit_delivery.BackColor = System.Drawing.Color.CornflowerBlue;
            this.unit_delivery.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.unit_delivery.Font = new System.Drawing.Font("Wingdings", 52F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.unit_delivery.ForeColor = System.Drawing.Color.White;
            this.unit_delivery.Location = new System.Drawing.Point(75, 51);
            this.unit_delivery.Margin = new System.Windows.Forms.Padding(0);
            this.unit_delivery.Name = "unit_delivery";
            this.unit_delivery.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.unit_delivery.Size = new System.Drawing.Size(317, 145);
            this.unit_delivery.TabIndex = 60;
            this.unit_delivery.Text = "ñ";
            this.unit_delivery.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // unit_suction
            // 
            this.unit_suction.BackColor = System.Drawing.Color.Salmon;
            this.unit_suction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.unit_suction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.unit_suction.ForeColor = System.Drawing.Color.White;
            this.unit_suction.Location = new System.Drawing.Point(75, 196);
            this.unit_suction.Margin = new System.Windows.Forms.Padding(0);
            this.unit_suction.Name = "unit_suction";
            this.unit_suction.Size = new System.Drawing.Size(317, 85);
            this.unit_suction.TabIndex = 59;
            this.unit_suction.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tipsBox
            // 
            this.tipsBox.Controls.Add(this.label_tips);
            this.tipsBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.tipsBox.Location = new System.Drawing.Point(7, 353);
            this.tipsBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 25);
            this.tipsBox.Name = "tipsBox";
            this.tipsBox.Size = new System.Drawing.Size(551, 79);
            this.tipsBox.TabIndex = 3;
            this.tipsBox.TabStop = false;
            this.tipsBox.Text = "avvisi";
            // 
            // label_tips
            // 
            this.label_tips.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_tips.Location = new System.Drawing.Point(3, 16);
            this.label_tips.Name = "label_tips";
            this.label_tips.Padding = new System.Windows.Forms.Padding(3);
            this.label_tips.Size = new System.Drawing.Size(545, 60);
            this.label_tips.TabIndex = 63;
            this.label_tips.Text = "label1";
            // 
            // errorsBox
            // 
            this.errorsBox.Controls.Add(this.label_errors);
            this.errorsBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.errorsBox.Location = new System.Drawing.Point(7, 432);
            this.errorsBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 25);
            this.errorsBox.Name = "errorsBox";
            this.errorsBox.Size = new System.Drawing.Size(551, 100);
            this.errorsBox.TabIndex = 3;
            this.errorsBox.TabStop = false;
            this.errorsBox.Text = "errori";
            // 
            // panelUnit
            // 
            this.panelUnit.Controls.Add(this.fl_top_1);
            this.panelUnit.Controls.Add(this.unit_suction);
            this.panelUnit.Controls.Add(this.unit_delivery);
            this.panelUnit.Controls.Add(this.fl_top_2);
            this.panelUnit.Controls.Add(this.scw_left);
            this.panelUnit.Controls.Add(this.fl_bottom_1);
            this.panelUnit.Controls.Add(this.sce_left);
            this.panelUnit.Controls.Add(this.fl_bottom_2);
            this.panelUnit.Controls.Add(this.sce_right);
            this.panelUnit.Controls.Add(this.fl_top_3);
            this.panelUnit.Controls.Add(this.scw_right);
            this.panelUnit.Controls.Add(this.fl_bottom_3);
            this.panelUnit.Controls.Add(this.fl_bottom_right);
            this.panelUnit.Controls.Add(this.fl_top_4);
            this.panelUnit.Controls.Add(this.fl_bottom_left);
            this.panelUnit.Controls.Add(this.fl_bottom_4);
            this.panelUnit.Controls.Add(this.fl_top_right);
            this.panelUnit.Controls.Add(this.fl_top_left);
            this.panelUnit.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelUnit.Location = new System.Drawing.Point(7, 24);
            this.panelUnit.Name = "panelUnit";
            this.panelUnit.Size = new System.Drawing.Size(551, 329);
            this.panelUnit.TabIndex = 2;
            // 
            // FlangeConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.legendBox);
            this.Controls.Add(this.errorsBox);
            this.Controls.Add(this.tipsBox);
            this.Controls.Add(this.panelUnit);
            this.Controls.Add(this.tCaption);
            this.MinimumSize = new System.Drawing.Size(565, 50);
            this.Name = "FlangeConfigurator";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.Size = new System.Drawing.Size(565, 830);
            this.legendBox.ResumeLayout(false);
            this.fl_bottom_right.ResumeLayout(false);
            this.fl_bottom_left.ResumeLayout(false);
            this.fl_top_right.ResumeLayout(false);
            this.fl_top_left.ResumeLayout(false);
            this.fl_bottom_4.ResumeLayout(false);
            this.fl_top_4.ResumeLayout(false);
            this.fl_bottom_3.ResumeLayout(false);
            this.fl_top_3.ResumeLayout(false);
            this.fl_bottom_2.ResumeLayout(false);
            this.fl_bottom_1.ResumeLayout(false);
            this.fl_top_2.ResumeLayout(false);
            this.fl_top_1.ResumeLayout(false);
            this.tipsBox.ResumeLayout(false);
            this.errorsBox.ResumeLayout(false);
            this.panelUnit.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label tCaption;
        private System.Windows.Forms.Label scw_left;
        private System.Windows.Forms.Label sce_left;
        private System.Windows.Forms.Label sce_right;
        private System.Windows.Forms.Label scw_right;
        private System.Windows.Forms.GroupBox legendBox;
        private System.Windows.Forms.Label legend_label_sce;
        private System.Windows.Forms.Label legend_label_scw;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Panel legend_fl_null;
        private System.Windows.Forms.Panel legend_fl_200;
        private System.Windows.Forms.Panel legend_fl_160;
        private System.Windows.Forms.Label legend_label_fl_200;
        private System.Windows.Forms.Panel legend_fl_125;
        private System.Windows.Forms.Label legend_label_fl_160;
        private System.Windows.Forms.Panel legend_fl_100;
        private System.Windows.Forms.Label legend_label_fl_125;
        private System.Windows.Forms.Panel legend_ap_200;
        private System.Windows.Forms.Label legend_label_fl_100;
        private System.Windows.Forms.Panel legend_ap_125;
        private System.Windows.Forms.Label legend_label_ap_200;
        private System.Windows.Forms.Label legend_label_ap_125;
        private System.Windows.Forms.Label legend_label_null;
        private System.Windows.Forms.Label label_errors;
        private System.Windows.Forms.Panel fl_bottom_right;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Panel fl_bottom_left;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel fl_top_right;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel fl_top_left;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel fl_bottom_4;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Panel fl_top_4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel fl_bottom_3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel fl_top_3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel fl_bottom_2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel fl_bottom_1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel fl_top_2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel fl_top_1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label unit_delivery;
        private System.Windows.Forms.Label unit_suction;
        private System.Windows.Forms.GroupBox tipsBox;
        private System.Windows.Forms.Label label_tips;
        private System.Windows.Forms.GroupBox errorsBox;
        private System.Windows.Forms.Panel panelUnit;
    }
}
