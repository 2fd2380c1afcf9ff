using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace P11_Demo.Tests
{
    /// <summary>
    /// Base of the tests that write cspOJSC.ini into the startup folder: removes it after each test.
    /// </summary>
    public abstract class UITest : IDisposable
    {
        public void Dispose() => File.Delete(TestUI.IniFile);
    }

    /// <summary>
    /// Shows the real main window and works its controls as a user would.
    /// </summary>
    static class TestUI
    {
        public static string IniFile => Path.Combine(Application.StartupPath, "cspOJSC.ini");

        public static Form1 Show(string ini)
        {
            if (ini == null) File.Delete(IniFile); else File.WriteAllText(IniFile, ini);
            var form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

        public static string Log(Form form) => Find(form, "txtLog").Text;

        /// <summary>Clicks a button and pumps messages until the log grows or ten seconds pass.</summary>
        public static string Click(Form form, string button)
        {
            int before = Log(form).Length;
            ((Button)Find(form, button)).PerformClick();
            var clock = Stopwatch.StartNew();
            while (Log(form).Length == before && clock.ElapsedMilliseconds < 10000) Application.DoEvents();
            return Log(form).Substring(before);
        }
    }
}
