/*
 * Checks that the build leaves the compiled help file beside the test binaries, and that the chmls
 * tool's listing of it includes the guide page and the table of contents.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Flash_Utility.Tests
{
    public class HelpTests
    {
        [Fact]
        public void GuideShipsBesideTheProgram()
        {
            // The test's folder holds the built program and what the build puts beside it.
            string chm = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlashUtility.chm");
            Assert.True(File.Exists(chm), chm + " is missing");
            // Standard output is redirected so the listing can be read, and it is read to the end
            // before WaitForExit so a full output pipe cannot stall the child process.
            var chmls = Process.Start(new ProcessStartInfo("chmls", "-n list \"" + chm + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string pages = chmls.StandardOutput.ReadToEnd();
            chmls.WaitForExit();
            Assert.Contains("/guide.html", pages);
            Assert.Contains("/toc.hhc", pages);
        }
    }
}
