// Stand-in for System.IO.Ports.SerialPort: Mono's SerialPort never raises DataReceived and cannot
// open a pseudo terminal. Compiled into the program where the OS is not Windows, in place of the
// framework's class. Port COMn is the file COMn in the working folder (a pseudo terminal that a
// device stand-in is attached to); like a COM port it can be open in one place at a time. A reader
// thread raises DataReceived; Close works from inside a DataReceived handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public class SerialDataReceivedEventArgs : EventArgs
    {
        private readonly SerialData m_eEventType;

        internal SerialDataReceivedEventArgs(SerialData eEventType)
        {
            m_eEventType = eEventType;
        }

        public SerialData EventType
        {
            get { return m_eEventType; }
        }
    }

    public class SerialPort
    {
        #region Native

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

        #endregion

        /// <summary>
        /// Ports open in this process, by upper-case name.
        /// </summary>
        private static readonly HashSet<string> s_openPorts = new HashSet<string>();

        private readonly object m_lock = new object();
        private readonly List<byte> m_received = new List<byte>();
        private int m_fd = -1;
        private Thread m_reader;
        private volatile bool m_bOpen;

        public event SerialDataReceivedEventHandler DataReceived;

        public SerialPort(string portName)
        {
            PortName = portName;
            Encoding = Encoding.ASCII;
            BaudRate = 9600;
            DataBits = 8;
            Parity = Parity.None;
            StopBits = StopBits.One;
        }

        #region Properties

        public string PortName { get; set; }
        /// <summary>
        /// BaudRate, DataBits, Parity and StopBits are only stored in this stub and never applied
        /// to the terminal, unlike the framework's class, which sets them on the open port.
        /// </summary>
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public Encoding Encoding { get; set; }

        public bool IsOpen
        {
            get { return m_bOpen; }
        }

        public int BytesToRead
        {
            get { lock (m_lock) { return m_received.Count; } }
        }

        #endregion

        /// <summary>
        /// The COM files of the working folder, e.g. COM5 for the file ./COM5.
        /// </summary>
        public static string[] GetPortNames()
        {
            List<string> names = new List<string>();
            foreach (string sPath in Directory.GetFiles(Environment.CurrentDirectory, "COM*"))
            {
                string sName = Path.GetFileName(sPath);
                int nNumber;
                if (int.TryParse(sName.Substring(3), out nNumber))
                    names.Add(sName);
            }
            return names.ToArray();
        }

        public void Open()
        {
            if (m_bOpen)
                throw new InvalidOperationException("The port is already open.");
            string sPath = Path.Combine(Environment.CurrentDirectory, PortName);
            if (!File.Exists(sPath))
                throw new IOException("The port '" + PortName + "' does not exist.");
            lock (s_openPorts)
            {
                if (s_openPorts.Contains(PortName.ToUpper()))
                    throw new UnauthorizedAccessException("Access to the port '" + PortName + "' is denied.");
                m_fd = open(sPath, O_RDWR | O_NOCTTY);
                if (m_fd < 0)
                    throw new IOException("The port '" + PortName + "' cannot be opened.");
                s_openPorts.Add(PortName.ToUpper());
            }
            lock (m_lock) { m_received.Clear(); }
            m_bOpen = true;
            m_reader = new Thread(ReadLoop);
            m_reader.IsBackground = true;
            m_reader.Start(m_fd);
        }

        /// <summary>
        /// Frees the port at once; the reader thread closes its handle when it next wakes, so a
        /// handler that is still running is not waited for.
        /// </summary>
        public void Close()
        {
            lock (s_openPorts)
            {
                if (!m_bOpen)
                    return;
                m_bOpen = false;
                s_openPorts.Remove(PortName.ToUpper());
            }
        }

        public void Write(string text)
        {
            if (!m_bOpen)
                throw new InvalidOperationException("The port is closed.");
            byte[] data = Encoding.GetBytes(text);
            if ((long)write(m_fd, data, (IntPtr)data.Length) < 0)
                throw new IOException("Unable to write to port '" + PortName + "'.");
        }

        /// <summary>
        /// Returns 0 at once when nothing is buffered and never checks that the port is open,
        /// unlike the framework's Read, which blocks until at least one byte arrives or ReadTimeout
        /// passes, and throws InvalidOperationException on a closed port.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            lock (m_lock)
            {
                int n = Math.Min(count, m_received.Count);
                m_received.CopyTo(0, buffer, offset, n);
                m_received.RemoveRange(0, n);
                return n;
            }
        }

        /// <summary>
        /// This stub hands back whatever is still buffered even after Close, since it never checks
        /// IsOpen; the framework's ReadExisting throws InvalidOperationException on a closed port.
        /// </summary>
        public string ReadExisting()
        {
            byte[] data;
            lock (m_lock)
            {
                data = m_received.ToArray();
                m_received.Clear();
            }
            return Encoding.GetString(data);
        }

        private void ReadLoop(object oFd)
        {
            int fd = (int)oFd;
            byte[] buffer = new byte[4096];
            PollFd[] fds = new PollFd[] { new PollFd { fd = fd, events = POLLIN } };
            while (m_bOpen && m_fd == fd)
            {
                fds[0].revents = 0;
                if (poll(fds, 1, 100) <= 0)
                    continue;
                if ((fds[0].revents & POLLIN) == 0)
                {
                    Thread.Sleep(100);
                    continue;
                }
                if (!m_bOpen)
                    break;
                int n = (int)read(fd, buffer, (IntPtr)buffer.Length);
                if (n <= 0)
                    continue;
                lock (m_lock)
                {
                    for (int i = 0; i < n; i++)
                        m_received.Add(buffer[i]);
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                    handler(this, new SerialDataReceivedEventArgs(SerialData.Chars));
            }
            close(fd);
        }
    }
}
