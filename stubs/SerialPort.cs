// Replacement for System.IO.Ports.SerialPort, compiled into the program only when the build does
// not run on Windows (see src/Flash_Utility.csproj); a Windows build keeps the framework's class.
// Mono's own SerialPort can't serve the program on Linux: it never raises DataReceived (nothing
// in Mono's System.dll calls OnDataReceived), and its Open() on a pseudo-terminal fails with
// "Inappropriate ioctl for device" (its native set_signal forgives only EINVAL from TIOCMGET,
// and current kernels answer ENOTTY). This one opens the port's device file, and a reader
// thread raises DataReceived when bytes arrive. It has only the members that src/ uses; the
// baud rate and the other settings are kept and have no effect on a pseudo-terminal.
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public class SerialPort : Component
    {
        private int fd = -1;
        private Thread reader;
        private volatile bool reading;
        private readonly MemoryStream received = new MemoryStream();

        public SerialPort(IContainer container)
        {
            container.Add(this);
        }

        public string PortName { get; set; }
        public int BaudRate { get; set; } = 9600;
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; } = StopBits.One;
        public Handshake Handshake { get; set; }
        public Encoding Encoding { get; set; } = Encoding.ASCII;
        public bool IsOpen => fd >= 0;

        /// <summary>Raised on the reader thread with the port as sender; the event data is not filled in.</summary>
        public event SerialDataReceivedEventHandler DataReceived;

        public static string[] GetPortNames()
        {
            return new[] { "ttyS*", "ttyUSB*", "ttyACM*" }.SelectMany(p => Directory.GetFiles("/dev", p).OrderBy(n => n)).ToArray();
        }

        public void Open()
        {
            fd = open(PortName, O_RDWR | O_NOCTTY);
            if (fd < 0)
                throw new IOException("Cannot open " + PortName + ", errno " + Marshal.GetLastWin32Error());
            reading = true;
            reader = new Thread(Read) { IsBackground = true };
            reader.Start();
        }

        /// <summary>Stops the reader before the file is closed, so that no reader is left on it to take the next port's bytes.</summary>
        public void Close()
        {
            if (fd < 0)
                return;
            reading = false;
            reader.Join();
            close(fd);
            fd = -1;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if ((int)write(fd, buffer.Skip(offset).Take(count).ToArray(), (IntPtr)count) != count)
                throw new IOException("Cannot write to " + PortName + ", errno " + Marshal.GetLastWin32Error());
        }

        /// <summary>The bytes received since the last call, decoded with Encoding (ASCII unless set, like the framework's).</summary>
        public string ReadExisting()
        {
            lock (received)
            {
                string text = Encoding.GetString(received.ToArray());
                received.SetLength(0);
                return text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        private void Read()
        {
            var ready = new PollFd { fd = fd, events = POLLIN };
            byte[] buffer = new byte[4096];
            while (reading)
            {
                // Waits at most 100 ms at a time, so that Close() can end the loop.
                if (poll(ref ready, 1, 100) <= 0)
                    continue;
                int count = (int)read(fd, buffer, (IntPtr)buffer.Length);
                if (count <= 0)
                    continue;
                lock (received)
                    received.Write(buffer, 0, count);
                DataReceived?.Invoke(this, null);
            }
        }

        private const int O_RDWR = 2, O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern int close(int fd);

        [DllImport("libc")]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc")]
        private static extern int poll(ref PollFd fds, uint nfds, int timeout);
    }
}
