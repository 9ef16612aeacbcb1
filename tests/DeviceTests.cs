using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Flash_Utility.Tests.ParserTests;

namespace Flash_Utility.Tests
{
    /// <summary>The device jobs, run from the window against the stand-in over a socat link.</summary>
    public class DeviceTests
    {
        /// <summary>
        /// Forty bytes of i*7 cut to a byte, so values wrap (39*7 = 273 becomes 17); a misplaced
        /// byte shows up in the comparison.
        /// </summary>
        static readonly byte[] code = Enumerable.Range(0, 40).Select(i => (byte)(i * 7)).ToArray();

        static void Connect(FormHost host, DeviceLink link)
        {
            // The port must already be listed; only Refresh adds ports that appeared after the
            // window opened.
            host.Do(f => f.cbCOMPort.SelectedItem = link.Port);
            host.Do(f => f.btnConnectDisconnect.PerformClick());
            host.WaitFor(f => f.lblResult.Text == "Connected", "Connected");
        }

        /// <summary>
        /// Browse opens Mono's own file dialog; the test types the path of a file (by default a
        /// reset jump at 0x0000 and code at 0x0800) into its file name box and presses Open, as a
        /// user does.
        /// </summary>
        static void OpenHexFile(FormHost host, params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines.Length > 0 ? lines : new[] { Record(0, 0x0000, 0x02, 0x08, 0x00), Record(0, 0x0800, code), Record(1, 0) });
            // BeginInvoke, not Invoke: the click opens a modal dialog, and Invoke would wait until
            // it closed, so the test could never answer it.
            host.Form.BeginInvoke((Action)(() => host.Form.btnBrowse.PerformClick()));
            var dialog = host.WaitForDialog();
            // The file name box is taken to be the first editable combo box in the dialog.
            host.Do(f => FormHost.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file);
            host.Answer(dialog, "Open");
            host.WaitFor(f => f.lblResult.Text == "HexFile Parsed", "HexFile Parsed");
            // Deleted only after parsing has finished; a timeout above leaves the file in the temp
            // folder.
            File.Delete(file);
        }

        /// <summary>Flashes and returns the texts that the result label showed.</summary>
        static List<string> Flash(FormHost host, DeviceLink link)
        {
            var results = new List<string>();
            // Attached before the click so no text is missed; it runs on the UI thread and stays
            // attached for the host's life.
            host.Do(f => f.lblResult.TextChanged += (s, e) => results.Add(f.lblResult.Text));
            host.Do(f => f.btnFlash.PerformClick());
            // The link's last frame comes first, then the window's final label.
            link.WaitForLog("run application");
            host.WaitFor(f => f.lblResult.Text == "Flash Complete", "Flash Complete");
            return results;
        }

        /// <summary>
        /// Log lines that start with the command text, e.g. every write frame.
        /// </summary>
        static string[] Frames(DeviceLink link, string command) => link.Log.Where(l => l.StartsWith(command)).ToArray();

        [Fact]
        public void RefreshListsNewPortsAndTheMenuSelectsOne()
        {
            using (var host = new FormHost())
            using (var link = new DeviceLink())
            {
                Assert.DoesNotContain(link.Port, host.Do(f => f.cbCOMPort.Items.Cast<string>().ToArray()));
                // Choosing Refresh rescans the ports.
                host.Do(f => f.cbCOMPort.SelectedItem = "Refresh");
                Assert.Contains(link.Port, host.Do(f => f.cbCOMPort.Items.Cast<string>().ToArray()));
                // The COM Port menu and the combo box share one selection.
                host.Do(f => host.Menu("Settings", "COM Port", link.Port).PerformClick());
                Assert.Equal(link.Port, host.Do(f => f.cbCOMPort.SelectedItem));
            }
        }

        [Fact]
        public void ConnectIdentifiesTheDevice()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                // The debug box exists only while debug output is on, and the port message is read
                // from it.
                host.Do(f => host.Menu("Settings", "Enable debug output").PerformClick());
                host.Do(f => f.cbCOMPort.SelectedIndex = -1);
                host.Do(f => f.btnConnectDisconnect.PerformClick());
                host.WaitFor(f => f.Controls["tbDebugInfo"].Text.Contains("Please select port settings"), "the port message");

                // A port that was listed and has gone away since.
                using (var gone = new DeviceLink())
                {
                    host.Do(f => f.cbCOMPort.SelectedItem = "Refresh");
                    host.Do(f => f.cbCOMPort.SelectedItem = gone.Port);
                }
                // The link behind this port has been closed, so opening it fails.
                host.Do(f => f.btnConnectDisconnect.PerformClick());
                Assert.Equal("Failed!! Port opening", host.Do(f => f.lblResult.Text));

                Connect(host, link);
                // Connecting logs exactly one frame, the identify.
                Assert.Equal(new[] { "identify id=0x25D2" }, link.WaitForLog("identify"));
                // Connecting enables this set of controls; disconnecting disables the same set.
                Assert.True(host.Do(f => f.btnBrowse.Enabled && host.Menu("File", "Open").Enabled && f.tbFileName.Enabled
                    && f.chbVerifyAfterWrite.Enabled && host.Menu("Settings", "Verify after write").Enabled
                    && f.chbDateTime.Enabled && host.Menu("Settings", "Clear Register Settings").Enabled));
                Assert.Equal("Disconnect", host.Do(f => f.btnConnectDisconnect.Text));
            }
        }

        [Fact]
        public void DisconnectClosesThePortAndConnectWorksAgain()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                Connect(host, link);
                host.Do(f => f.btnConnectDisconnect.PerformClick());
                Assert.Equal("Port is closed", host.Do(f => f.lblResult.Text));
                Assert.Equal("Connect", host.Do(f => f.btnConnectDisconnect.Text));
                Assert.False(host.Do(f => f.btnBrowse.Enabled || host.Menu("File", "Open").Enabled || f.tbFileName.Enabled
                    || f.chbVerifyAfterWrite.Enabled || host.Menu("Settings", "Verify after write").Enabled
                    || f.chbDateTime.Enabled || host.Menu("Settings", "Clear Register Settings").Enabled));

                Connect(host, link);
                // A second identify shows that the reconnect reached the device.
                link.WaitForLog("identify id=0x25D2", 2);
            }
        }

        [Fact]
        public void FlashWritesEveryRowAtTheChosenBaudrate()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                Connect(host, link);
                host.Do(f => host.Menu("Settings", "Baudrate", "57600").PerformClick());
                // The baudrates act as one choice: exactly one item is checked.
                Assert.Equal(new[] { "57600" }, host.Do(f => host.Menu("Settings", "Baudrate").DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Checked).Select(i => i.Text).ToArray()));
                OpenHexFile(host);

                var results = Flash(host, link);

                Assert.Equal(new[] { "Writing Flash", "Success!!", "Flash Complete" }, results);
                var expected = new List<string> { "baudrate 57600" };
                // The image covers 0x0000 to 0x0827, rows 0 to 16 of 128 bytes. Every eighth row
                // starts a 1024-byte page and is erased first: 0x000, 0x400, 0x800. Empty rows are
                // still written.
                for (uint row = 0; row <= 16; row++)
                {
                    if (row % 8 == 0)
                        expected.Add(string.Format("erase address=0x{0:X8}", row * 128));
                    expected.Add(string.Format("write address=0x{0:X8}", row * 128));
                }
                // After the writes the rate returns to 9600 before the application is started.
                expected.Add("baudrate 9600");
                expected.Add("run application");
                // Skips the identify from connecting, and compares only the command and address
                // words, not length or data.
                Assert.Equal(expected, link.Log.Skip(1).Select(l => string.Join(" ", l.Split(' ').Take(2))));

                // Bytes the file leaves unset are expected as 0xFF.
                var flash = Enumerable.Repeat((byte)0xFF, 17 * 128).ToArray();
                new byte[] { 0x02, 0x08, 0x00 }.CopyTo(flash, 0);
                code.CopyTo(flash, 0x800);
                // Each write frame carries its 128 bytes as 256 hex digits after "data=".
                var written = Frames(link, "write").SelectMany(l => Enumerable.Range(0, 128).Select(i => byte.Parse(l.Substring(l.IndexOf("data=") + 5 + 2 * i, 2), NumberStyles.HexNumber)));
                Assert.Equal(flash, written);
            }
        }

        [Fact]
        public void FlashOfAnImageThatEndsOnAPageStopsThere()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                Connect(host, link);
                // 64 records of 16 bytes fill 0x000 to 0x3FF, exactly one page: one erase and 8
                // row writes, none for the next page.
                OpenHexFile(host, Enumerable.Range(0, 64).Select(i => Record(0, (ushort)(i * 16), code.Take(16).ToArray())).Concat(new[] { Record(1, 0) }).ToArray());

                Flash(host, link);

                Assert.Equal(new[] { "erase address=0x00000000 length=1024" }, Frames(link, "erase"));
                Assert.Equal(8, Frames(link, "write").Length);
            }
        }

        [Fact]
        public void VerifyAfterWriteSendsTheCrcOfTheFile()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                Connect(host, link);
                host.Do(f => f.chbVerifyAfterWrite.Checked = true);
                Assert.True(host.Do(f => host.Menu("Settings", "Verify after write").Checked));
                // The checkbox and the menu item mirror each other in both directions.
                host.Do(f => host.Menu("Settings", "Verify after write").PerformClick());
                Assert.False(host.Do(f => f.chbVerifyAfterWrite.Checked));
                host.Do(f => host.Menu("Settings", "Verify after write").PerformClick());
                Assert.True(host.Do(f => f.chbVerifyAfterWrite.Checked));
                OpenHexFile(host);

                Flash(host, link);

                string verify = Assert.Single(Frames(link, "verify"));
                // 3072 is three whole pages, since the image ends at 0x827 inside the third page.
                Assert.StartsWith("verify address=0x00000000 length=3072 ", verify);
                // The CRC the window sent must equal the value the link logged after own=.
                Assert.Equal(verify.Substring(verify.IndexOf("crc=") + 4, 6), verify.Substring(verify.IndexOf("own=") + 4, 6));
            }
        }

        [Fact]
        public void SyncDateAndTimeSendsTheCurrentTime()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                Connect(host, link);
                host.Do(f => f.chbDateTime.Checked = true);
                OpenHexFile(host);

                Flash(host, link);

                // Field order in the frame: second, minute, hour, day, month, year after 2000.
                var values = Assert.Single(Frames(link, "datetime")).Split(' ').Skip(1).Select(v => int.Parse(v.Split('=')[1])).ToArray();
                var sent = new DateTime(2000 + values[5], values[4], values[3], values[2], values[1], values[0]);
                // Allows two minutes for the run; the sent time must not be later than now.
                Assert.InRange(sent, DateTime.Now.AddMinutes(-2), DateTime.Now);
            }
        }

        [Fact]
        public void DebugOutputShowsFramesAndResponses()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                int height = host.Do(f => f.Height);
                host.Do(f => host.Menu("Settings", "Enable debug output").PerformClick());
                // Debug output adds 210 pixels to the window's height, and turning it off takes
                // them back.
                Assert.Equal(height + 210, host.Do(f => f.Height));

                Connect(host, link);
                // The identify frame as hex bytes, and the logged reply.
                host.WaitFor(f => f.Controls["tbDebugInfo"].Text.Contains("24 03 30 25 D2") && f.Controls["tbDebugInfo"].Text.Contains("Response ::: 0x40"), "the frame and response");

                host.Do(f => host.Menu("Settings", "Enable debug output").PerformClick());
                // Turning debug output off removes the box rather than hiding it.
                Assert.Null(host.Do(f => f.Controls["tbDebugInfo"]));
                Assert.Equal(height, host.Do(f => f.Height));
            }
        }

        [Fact]
        public void ClearRegisterSettingsAsksFirst()
        {
            using (var link = new DeviceLink())
            using (var host = new FormHost())
            {
                Connect(host, link);
                // The confirmation is Mono's own message box: the test presses its No, then its Yes.
                foreach (string answer in new[] { "No", "Yes" })
                {
                    // BeginInvoke because the confirmation is modal; Invoke would block until it
                    // closed.
                    host.Form.BeginInvoke((Action)(() => host.Menu("Settings", "Clear Register Settings").PerformClick()));
                    var dialog = host.WaitForDialog();
                    host.Answer(dialog, answer);
                }
                host.WaitFor(f => f.lblResult.Text == "Settings Cleared", "Settings Cleared");
                // Only one clear frame: answering No sent nothing.
                Assert.Equal(new[] { "identify id=0x25D2", "clear all settings" }, link.WaitForLog("clear all settings"));
            }
        }

        [Fact]
        public void ErrorRepliesEnableFlashAgain()
        {
            // The test answers on the link itself, since the stand-in acknowledges every good frame.
            using (var link = new DeviceLink(standIn: false))
            using (var host = new FormHost())
            {
                // Each error reply byte and the label text it must produce.
                foreach (var error in new[] { ((char)0x90, "Failed!! unknown command"), ('B', "Failed!! BADID error"), ('A', "Failed!! Range error") })
                {
                    // Flash is disabled first, so the wait proves that the error reply enabled it
                    // again.
                    host.Do(f => f.btnFlash.Enabled = false);
                    host.Do(f => f.cbCOMPort.SelectedItem = link.Port);
                    host.Do(f => f.btnConnectDisconnect.PerformClick());
                    // The window's frame must begin with '0'; the error byte is sent back as the
                    // reply.
                    Assert.Equal((byte)'0', link.Answer((byte)error.Item1)[0]);
                    host.WaitFor(f => f.lblResult.Text == error.Item2 && f.btnFlash.Enabled, error.Item2);
                }
            }
        }
    }
}
