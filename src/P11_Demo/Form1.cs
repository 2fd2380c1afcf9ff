using System;
using System.Windows.Forms;

namespace P11_Demo
{
    public partial class Form1 : Form
    {
        public Config AppConfig = new Config();

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            AppConfig.load(Application.StartupPath + @"\cspOJSC.ini");
            Log(AppConfig.loaded ? "Настройки загружены из cspOJSC.ini" : "Файл настроек cspOJSC.ini не найден");
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            new settings(this).ShowDialog();
        }

        private void Log(string text)
        {
            txtLog.AppendText(text + Environment.NewLine);
        }
    }
}
