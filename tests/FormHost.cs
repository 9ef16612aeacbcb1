using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flash_Utility.Tests
{
    /// <summary>
    /// Shows a main window for a test to drive. All windows live on one UI thread that runs a
    /// message loop for the whole test run, as Program.Main's thread does for the program.
    /// </summary>
    sealed class FormHost : IDisposable
    {
        /// <summary>
        /// Started once, on first use, and shared by every test; tests never run in parallel, so
        /// there is one window at a time.
        /// </summary>
        static readonly Control ui = StartUiThread();
        public readonly serialFlasher Form;
        readonly ManualResetEventSlim closed = new ManualResetEventSlim();

        static Control StartUiThread()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                // Forces the handle, so Invoke on this control works before any window exists.
                control.CreateControl();
                ready.Set();
                // Runs until the process ends; IsBackground lets the test run exit without
                // stopping it.
                Application.Run();
            }) { IsBackground = true };
            // Windows Forms windows and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the control's handle exists on the new thread.
            ready.Wait();
            return control;
        }

        public FormHost()
        {
            var shown = new ManualResetEventSlim();
            // The window must be created on the UI thread, so it is built inside Invoke.
            Form = (serialFlasher)ui.Invoke((Func<serialFlasher>)(() =>
            {
                var form = new serialFlasher();
                form.Shown += (s, e) => shown.Set();
                form.FormClosed += (s, e) => closed.Set();
                form.Show();
                return form;
            }));
            Assert.True(shown.Wait(TimeSpan.FromSeconds(30)), "the window did not show");
        }

        /// <summary>
        /// Invoke runs the call on the UI thread and blocks the test thread until it returns.
        /// </summary>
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
            // Polls every 50 ms for up to 20 s; the condition itself runs on the UI thread.
            var deadline = DateTime.Now.AddSeconds(20);
            while (!Do(condition))
            {
                Assert.True(DateTime.Now < deadline, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>The modal dialog that the window opened.</summary>
        public Form WaitForDialog()
        {
            Form dialog = null;
            // Any visible open form other than the main window counts as the dialog.
            WaitFor(f => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(d => d != f && d.Visible)) != null, "a dialog");
            return dialog;
        }

        /// <summary>Presses a dialog's button and waits until the dialog has gone.</summary>
        public void Answer(Form dialog, string button)
        {
            Do(f => All(dialog).OfType<Button>().First(b => b.Text == button).PerformClick());
            WaitFor(f => !Application.OpenForms.Cast<Form>().Contains(dialog), "the dialog to close");
        }

        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public bool Closed(TimeSpan timeout) => closed.Wait(timeout);

        public void Dispose()
        {
            // A closed window is disposed, and invoking on it would throw.
            if (!closed.IsSet)
                Do(f => f.Close());
        }
    }
}
