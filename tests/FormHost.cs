using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flash_Utility.Tests
{
    /// <summary>Runs the main window on its own UI thread, as Program.Main does, for a test to drive.</summary>
    sealed class FormHost : IDisposable
    {
        public readonly serialFlasher Form;
        readonly Thread thread;

        public FormHost()
        {
            var shown = new ManualResetEventSlim();
            serialFlasher form = null;
            thread = new Thread(() =>
            {
                form = new serialFlasher();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(30)), "the window did not show");
            Form = form;
        }

        public T Do<T>(Func<serialFlasher, T> f) => (T)Form.Invoke(f, Form);

        public void Do(Action<serialFlasher> a) => Form.Invoke(a, Form);

        /// <summary>The menu item reached by its texts, e.g. "Help", "About".</summary>
        public ToolStripMenuItem Menu(params string[] path)
        {
            var items = Form.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        public void WaitFor(Func<serialFlasher, bool> condition, string what)
        {
            var deadline = DateTime.Now.AddSeconds(20);
            while (!Do(condition))
            {
                Assert.True(DateTime.Now < deadline, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public bool Closed(TimeSpan timeout) => thread.Join(timeout);

        public void Dispose()
        {
            if (thread.IsAlive)
                Form.BeginInvoke((Action)Form.Close);
            thread.Join(TimeSpan.FromSeconds(10));
        }
    }
}
