/*
 * Starts a single-instance Windows Forms application and handles its unhandled UI-thread
 * exceptions. Main claims a named mutex, and a second launch in the same session returns at once.
 * It then hooks the exception handler, sets rendering and culture defaults, and runs the main
 * form. The handler appends a formatted error entry to a log file named in configuration, shows an
 * error box and exits the application.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Management;

namespace Pelvotra.Manager
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays reachable, and so stays held, for as long as
        /// the process runs.
        /// </summary>
        private static Mutex _mutex;
        [STAThread]
        static void Main()
        {
            bool isNewInstance;
            // The "Local\\" prefix scopes the name to the current session; isNewInstance is false
            // when another process in that session already created it.
            _mutex = new Mutex(false, "Local\\Pelvotra.Manager.exe{cb021a08-8547-4d4c-9bbc-b723809be802}", out isNewInstance );
            if (!isNewInstance)
            {
                return;
            }

            // Attached before Run so exceptions on the UI thread reach the handler; it does not
            // cover exceptions on other threads.
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(h_Application_ThreadException);
            System.Windows.Forms.Application.EnableVisualStyles();
            // Must run before any window is created.
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.CurrentCulture = CultureInfo.InvariantCulture;
            System.Windows.Forms.Application.Run(new FrmMain());
        }

        private static void h_Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            string path = Application.StartupPath + "\\" + TrmCConfig.GetValue(TrmSAppSettingsKeys.ErrorEvents);
            // FileMode.Append creates the file if it is missing and writes at its end, so entries
            // accumulate.
            FileStream fs = new FileStream(path, FileMode.Append);

            StringBuilder text = new StringBuilder();
            text.Append("----------------------------------------------------------------------------");
            // "hh" with "tt" gives a 12-hour clock with an AM/PM marker.
            text.Append("\r\nDate/Time:   " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt"));
            text.Append("\r\nSystem Info: " + Environment.OSVersion.Platform + "(" + Environment.OSVersion.ServicePack + ") " + Environment.OSVersion.VersionString);
            text.Append("\r\nMessage:     " + e.Exception.Message);
            if (e.Exception.InnerException != null) { text.Append("\r\nAdditional Info:     " + e.Exception.InnerException.Message); }
            text.Append("\r\nLocation In Code:    " + e.Exception.StackTrace);
            text.Append("\r\n----------------------------------------------------------------------------");

            // Encoding.Unicode writes UTF-16 little-endian bytes with no byte-order mark.
            byte[] tmpByte = System.Text.Encoding.Unicode.GetBytes(text.ToString());
            fs.Write(tmpByte, 0, tmpByte.Length);
            fs.Close();

            MessageBox.Show("An error occured in the application. Please contact Pelvotra Support through our hotlines.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Application.Exit();

        }

    }
}
