namespace Magellano.Tools
{
    partial class Certifications
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label DescLabel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label Eurovent_title;
        private System.Windows.Forms.Label Eurovent_description;
        private System.Windows.Forms.Button Eurovent_FCU;
        private System.Windows.Forms.Button Eurovent_LCP;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DescLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.Eurovent_title = new System.Windows.Forms.Label();
            this.Eurovent_description = new System.Windows.Forms.Label();
            this.Eurovent_FCU = new System.Windows.Forms.Button();
            this.Eurovent_LCP = new System.Windows.Forms.Button();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.flowLayoutPanel1);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 242);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 591);
            // 
            // pagination
            // 
            this.pagination.Location = new System.Drawing.Point(363, 478);
            this.pagination.Size = new System.Drawing.Size(528, 18);
            // 
            // DescLabel
            // 
            this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DescLabel.Location = new System.Drawing.Point(0, 25);
            this.DescLabel.Name = "DescLabel";
            this.DescLabel.Size = new System.Drawing.Size(512, 45);
            this.DescLabel.TabIndex = 0;
            this.DescLabel.Text = "Per il calcolo dell'EGR inserire la sigla commerciale oppure selezionare la tipologia di unità e compilare il configuratore.";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.Eurovent_title);
            this.flowLayoutPanel1.Controls.Add(this.Eurovent_description);
            this.flowLayoutPanel1.Controls.Add(this.Eurovent_FCU);
            this.flowLayoutPanel1.Controls.Add(this.Eurovent_LCP);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 70);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 16, 0, 16);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(512, 156);
            this.flowLayoutPanel1.TabIndex = 6;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // Eurovent_title
            // 
            this.Eurovent_title.AutoSize = true;
            this.Eurovent_title.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Eurovent_title.Location = new System.Drawing.Point(0, 16);
            this.Eurovent_title.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.Eurovent_title.Name = "Eurovent_title";
            this.Eurovent_title.Padding = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.Eurovent_title.Size = new System.Drawing.Size(73, 23);
            this.Eurovent_title.TabIndex = 6;
            this.Eurovent_title.Text = "Eurovent";
            // 
            // Eurovent_description
            // 
            this.Eurovent_description.AutoSize = true;
            this.Eurovent_description.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Eurovent_description.Location = new System.Drawing.Point(0, 39);
            this.Eurovent_description.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.Eurovent_description.Name = "Eurovent_description";
            this.Eurovent_description.Padding = new System.Windows.Forms.Padding(0, 0, 0, 16);
            this.Eurovent_description.Size = new System.Drawing.Size(80, 33);
            this.Eurovent_description.TabIndex = 7;
            this.Eurovent_description.Text = "descrizione";
            // 
            // Eurovent_FCU
            // 
            this.Eurovent_FCU.AutoSize = true;
            this.Eurovent_FCU.Location = new System.Drawing.Point(3, 79);
            this.Eurovent_FCU.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
            this.Eurovent_FCU.Name = "Eurovent_FCU";
            this.Eurovent_FCU.Size = new System.Drawing.Size(75, 25);
            this.Eurovent_FCU.TabIndex = 8;
            this.Eurovent_FCU.Text = "button1";
            this.Eurovent_FCU.UseVisualStyleBackColor = true;
            // 
            // Eurovent_LCP
            // 
            this.Eurovent_LCP.AutoSize = true;
            this.Eurovent_LCP.Location = new System.Drawing.Point(3, 114);
            this.Eurovent_LCP.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
            this.Eurovent_LCP.Name = "Eurovent_LCP";
            this.Eurovent_LCP.Size = new System.Drawing.Size(75, 23);
            this.Eurovent_LCP.TabIndex = 9;
            this.Eurovent_LCP.Text = "button2";
            this.Eurovent_LCP.UseVisualStyleBackColor = true;
            // 
            // Certifications
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "Certifications";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
