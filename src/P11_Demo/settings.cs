/*
 * Shows the pfx certificate path held by the main form's AppConfig, lets the user browse for
 * another file, and on save writes that path to an ini file beside the executable and reloads the
 * main form's AppConfig from it.
 */
using System;
using System.Windows.Forms;
using IniParser;

namespace P11_Demo
{
    public partial class settings : Form
    {
        Form1 frmMain;
        public settings(Form1 form1)
        {
            InitializeComponent();
            frmMain = form1;
        }

 

        private void settingBtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void settings_Load(object sender, EventArgs e)
        {
            txtCertificateFile.Text = frmMain.AppConfig.pfxFile;

        }

        private void btnCertificate_Click(object sender, EventArgs e)
        {
           
            // Only OK means a file was picked; on Cancel the dialog still holds the earlier pick, so
            // the current path is kept.
            if (openFileDialogForm.ShowDialog() == DialogResult.OK)
            {
                txtCertificateFile.Text = openFileDialogForm.FileName;
            }

        }

        private void settingsBtnSave_Click(object sender, EventArgs e)
        {
            var parser = new FileIniDataParser();

            string cfgFile = Application.StartupPath + @"\cspOJSC.ini";
            // The writer replaces the whole file, so afterwards it holds only the [config] section
            // with the single pfxFile key.
            System.IO.StreamWriter file = new System.IO.StreamWriter(cfgFile);
            file.WriteLine("[config]");
            file.WriteLine("pfxFile="+txtCertificateFile.Text);
           
            file.Close();
            // Reloading here lets the main form use the new path without a restart.
            frmMain.AppConfig.load(cfgFile);

            MessageBox.Show("Настройки сохранены");

        }
    }
}
