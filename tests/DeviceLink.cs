using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Flash_Utility.Tests
{
    /// <summary>
    /// A pseudo-terminal that socat links at a /dev/ttyUSB name, as stubs/device.sh does. Behind it
    /// is either the device stand-in (its log lines are collected) or, for the error paths, the
    /// test itself, which reads the frames and writes the replies.
    /// </summary>
    sealed class DeviceLink : IDisposable
    {
        static int count;
        public readonly string Port = "/dev/ttyUSB" + Process.GetCurrentProcess().Id + "t" + Interlocked.Increment(ref count);
        readonly Process socat;
        readonly List<string> log = new List<string>();

        public DeviceLink(bool standIn = true)
        {
            string bootloader = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bootloader.exe");
            var start = new ProcessStartInfo("socat", "-d -d pty,link=" + Port + ",raw,echo=0 " + (standIn ? "\"EXEC:mono " + bootloader + "\"" : "STDIO"))
            {
                UseShellExecute = false,
                RedirectStandardInput = !standIn,
                RedirectStandardOutput = !standIn,
                RedirectStandardError = true,
            };
            socat = Process.Start(start);
            var ready = new ManualResetEventSlim();
            socat.ErrorDataReceived += (s, e) =>
            {
                // socat's own lines tell when the pseudo-terminal has its raw settings; the others are the stand-in's.
                if (e.Data == null)
                    return;
                if (!e.Data.Contains(" socat["))
                    lock (log) log.Add(e.Data);
                else if (e.Data.Contains("starting data transfer loop"))
                    ready.Set();
            };
            socat.BeginErrorReadLine();
            Assert.True(ready.Wait(TimeSpan.FromSeconds(10)), "socat did not make " + Port);
        }

        /// <summary>The stand-in's log lines so far.</summary>
        public string[] Log
        {
            get { lock (log) return log.ToArray(); }
        }

        /// <summary>Waits until the log holds a line (or the given number of lines) that starts so.</summary>
        public string[] WaitForLog(string line, int count = 1)
        {
            for (int i = 0; i < 400 && Log.Count(l => l.StartsWith(line)) < count; i++)
                Thread.Sleep(50);
            Assert.Equal(count, Log.Count(l => l.StartsWith(line)));
            return Log;
        }

        /// <summary>Without the stand-in: reads one frame the program sent and answers it with one byte.</summary>
        public byte[] Answer(byte reply)
        {
            Stream fromProgram = socat.StandardOutput.BaseStream;
            Assert.Equal('$', fromProgram.ReadByte());
            var frame = new byte[fromProgram.ReadByte()];
            for (int read = 0; read < frame.Length;)
                read += fromProgram.Read(frame, read, frame.Length - read);
            socat.StandardInput.BaseStream.WriteByte(reply);
            socat.StandardInput.BaseStream.Flush();
            return frame;
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            File.Delete(Port);
        }
    }
}
