/*
 * Drives the main serialFlasher window through FormHost. Do evaluates a delegate against the form
 * and returns its result. Menu finds an item by its menu path, and dialog and close helpers let a
 * test wait on what a click causes. The tests check the window's title, icon, baud rate and port
 * lists, the About dialog's text, and the two ways of closing the window.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Flash_Utility.Tests
{
    public class WindowTests
    {
        [Fact]
        public void StartShowsTheWindowWithBaudratesAndPortList()
        {
            using (var host = new FormHost())
            {
                Assert.Equal("Flash Utility", host.Do(f => f.Text));
                Assert.NotNull(host.Do(f => f.Icon));
                var rates = host.Do(f => host.Menu("Settings", "Baudrate").DropDownItems.OfType<ToolStripMenuItem>().ToArray());
                Assert.Equal(new[] { "9600", "19200", "38400", "57600", "115200" }, rates.Select(r => r.Text));
                // Exactly one rate is checked, and it is 115200.
                Assert.Equal(new[] { "115200" }, rates.Where(r => r.Checked).Select(r => r.Text));
                // Whatever ports are found, "Refresh" stays the last entry in both the combo box
                // and the COM Port menu.
                Assert.Equal("Refresh", host.Do(f => f.cbCOMPort.Items[f.cbCOMPort.Items.Count - 1]));
                Assert.Equal("Refresh", host.Do(f => host.Menu("Settings", "COM Port").DropDownItems.Cast<ToolStripItem>().Last().Text));
            }
        }

        [Fact]
        public void AboutShowsNameAndVersion()
        {
            using (var host = new FormHost())
            {
                // The click is queued with BeginInvoke rather than run through Do, so the test
                // thread is not held up and can wait for the dialog the click opens.
                host.Form.BeginInvoke((Action)(() => host.Menu("Help", "About").PerformClick()));
                var dialog = (about)host.WaitForDialog();
                Assert.Equal("Flash Utility", host.Do(f => dialog.lblName.Text));
                Assert.Equal("Version " + typeof(serialFlasher).Assembly.GetName().Version, host.Do(f => dialog.lblVersion.Text));
                // The dialog is dismissed with OK so the host can shut down.
                host.Answer(dialog, "OK");
            }
        }

        [Fact]
        public void ExitButtonAndMenuCloseTheWindow()
        {
            using (var host = new FormHost())
            {
                host.Do(f => f.btnExit.PerformClick());
                Assert.True(host.Closed(TimeSpan.FromSeconds(10)));
            }
            // A fresh host is needed because the first window is already closed.
            using (var host = new FormHost())
            {
                host.Do(f => host.Menu("File", "Exit").PerformClick());
                Assert.True(host.Closed(TimeSpan.FromSeconds(10)));
            }
        }
    }
}
