using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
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
            // Set after the controls are made, which would put WinForms' own context in its place.
            SynchronizationContext.SetSynchronizationContext(loop);
            return form;
        }

        static readonly LoopContext loop = new LoopContext();

        /// <summary>
        /// Stands for the message loop of Application.Run: what an awaiting handler posts to go on
        /// with runs in Click's wait, on the thread that shows the form. (Mono's WinForms context
        /// posts to the thread that first made a control, which an earlier test may have ended.)
        /// </summary>
        class LoopContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback callback, object state) => Posted.Enqueue(() => callback(state));
        }

        public static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

        public static string Log(Form form) => Find(form, "txtLog").Text;

        /// <summary>Clicks a button and pumps messages until the log grows or ten seconds pass.</summary>
        public static string Click(Form form, string button)
        {
            int before = Log(form).Length;
            ((Button)Find(form, button)).PerformClick();
            var clock = Stopwatch.StartNew();
            while (Log(form).Length == before && clock.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                if (loop.Posted.TryDequeue(out Action posted)) posted();
            }
            return Log(form).Substring(before);
        }
    }
}
