namespace ServerMangementSys
{
    partial class MainForm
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

        private void InitializeComponent()
        {
            this.serverNameLabel = new System.Windows.Forms.Label();
            this.serverNameBox = new System.Windows.Forms.TextBox();
            this.connectButton = new System.Windows.Forms.Button();
            this.userNoLabel = new System.Windows.Forms.Label();
            this.activatedLabel = new System.Windows.Forms.Label();
            this.keyBox = new System.Windows.Forms.TextBox();
            this.activateButton = new System.Windows.Forms.Button();
            this.writeServiceButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // serverNameLabel
            // 
            this.serverNameLabel.Location = new System.Drawing.Point(12, 15);
            this.serverNameLabel.Size = new System.Drawing.Size(80, 20);
            this.serverNameLabel.Text = "SQL Server:";
            // 
            // serverNameBox
            // 
            this.serverNameBox.Location = new System.Drawing.Point(98, 12);
            this.serverNameBox.Size = new System.Drawing.Size(200, 20);
            // 
            // connectButton
            // 
            this.connectButton.Location = new System.Drawing.Point(304, 10);
            this.connectButton.Size = new System.Drawing.Size(120, 24);
            this.connectButton.Text = "Connect";
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // userNoLabel
            // 
            this.userNoLabel.Location = new System.Drawing.Point(12, 45);
            this.userNoLabel.Size = new System.Drawing.Size(412, 20);
            // 
            // activatedLabel
            // 
            this.activatedLabel.Location = new System.Drawing.Point(12, 70);
            this.activatedLabel.Size = new System.Drawing.Size(412, 20);
            // 
            // keyBox
            // 
            this.keyBox.Location = new System.Drawing.Point(12, 97);
            this.keyBox.Size = new System.Drawing.Size(286, 20);
            // 
            // activateButton
            // 
            this.activateButton.Location = new System.Drawing.Point(304, 95);
            this.activateButton.Size = new System.Drawing.Size(120, 24);
            this.activateButton.Text = "Activate";
            this.activateButton.Click += new System.EventHandler(this.activateButton_Click);
            // 
            // writeServiceButton
            // 
            this.writeServiceButton.Location = new System.Drawing.Point(12, 130);
            this.writeServiceButton.Size = new System.Drawing.Size(412, 24);
            this.writeServiceButton.Text = "Write out the backup service";
            this.writeServiceButton.Click += new System.EventHandler(this.writeServiceButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 165);
            this.statusLabel.Size = new System.Drawing.Size(412, 60);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(436, 235);
            this.Controls.Add(this.serverNameLabel);
            this.Controls.Add(this.serverNameBox);
            this.Controls.Add(this.connectButton);
            this.Controls.Add(this.userNoLabel);
            this.Controls.Add(this.activatedLabel);
            this.Controls.Add(this.keyBox);
            this.Controls.Add(this.activateButton);
            this.Controls.Add(this.writeServiceButton);
            this.Controls.Add(this.statusLabel);
            this.Text = "Server Management";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label serverNameLabel;
        internal System.Windows.Forms.TextBox serverNameBox;
        internal System.Windows.Forms.Button connectButton;
        internal System.Windows.Forms.Label userNoLabel;
        internal System.Windows.Forms.Label activatedLabel;
        internal System.Windows.Forms.TextBox keyBox;
        internal System.Windows.Forms.Button activateButton;
        internal System.Windows.Forms.Button writeServiceButton;
        internal System.Windows.Forms.Label statusLabel;
    }
}
