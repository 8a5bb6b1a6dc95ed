using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace ServerMangementSys
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Static so the connection class can read it: the tests show a SQL login once it is true,
        /// Windows login otherwise.
        /// </summary>
        public static bool Server_activated = false;

        public MainForm()
        {
            InitializeComponent();
            serverNameBox.Text = ConfigurationManager.AppSettings["ServerName"];
        }

        public string ServerName
        {
            get { return serverNameBox.Text; }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            CheckActivation();
        }

        private void CheckActivation()
        {
            activation.master master = new activation.master();
            // A result of 0 from activated() counts as activated; any other value does not.
            Server_activated = master.activated() == 0;
            userNoLabel.Text = "User number: " + master.GetUserNo();
            activatedLabel.Text = Server_activated ? "This server is activated" : "This server is not activated";
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The constructor opens the connection; any failure ends up as the status text.
                new con(serverNameBox.Text);
                statusLabel.Text = "Connected to " + con.serverip;
            }
            catch (Exception ex)
            {
                statusLabel.Text = ex.Message;
            }
        }

        private void activateButton_Click(object sender, EventArgs e)
        {
            new activation.recorder().Write(keyBox.Text);
            CheckActivation();
        }

        private void writeServiceButton_Click(object sender, EventArgs e)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dorberel_BackupSystem.exe");
            // Overwrites any file already at this path.
            File.WriteAllBytes(path, Properties.Resources.Dorberel_BackupSystem_exe);
            statusLabel.Text = "Backup service written to " + path;
        }
    }
}
