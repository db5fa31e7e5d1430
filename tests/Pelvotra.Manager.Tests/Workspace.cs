using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// A temporary working folder for one test: the stand-ins' COM and WMI files live there, and
    /// the program's log files are pointed into it through the test's copy of the config.
    /// </summary>
    public sealed class Workspace : IDisposable
    {
        private static readonly string[] s_logKeys = { "ErrorEvents", "StatusLog", "T22DebugFile" };
        /// <summary>
        /// Each test plugs its devices in under new port names: a port a test left open stays
        /// open for the whole process, as on Windows.
        /// </summary>
        private static int s_nNextPort = 10;
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Device state of a T22 that already has this PC as its owner.
        /// </summary>
        public const string Owned = "{\"owner\": true}";
        private readonly string m_sOldDirectory = Environment.CurrentDirectory;
        public readonly string Dir;

        public Workspace()
        {
            Dir = Path.Combine(Path.GetTempPath(), "pelvotra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            File.WriteAllText(Path.Combine(Dir, "Win32_Processor.txt"), "ProcessorId=BFEBFBFF000906EA\n");
            // The program writes its logs at Application.StartupPath\<setting>.
            Uri uriStartup = new Uri(Application.StartupPath.TrimEnd('/') + "/");
            foreach (string sKey in s_logKeys)
            {
                string sRelative = Uri.UnescapeDataString(uriStartup.MakeRelativeUri(new Uri(Path.Combine(Dir, sKey + ".log"))).ToString());
                TrmCConfig.Set(sKey, sRelative);
            }
        }

        private static string FindRoot()
        {
            string sDir = Path.GetDirectoryName(new Uri(typeof(Workspace).Assembly.CodeBase).LocalPath);
            while (!File.Exists(Path.Combine(sDir, "stubs", "standins.sh")))
                sDir = Path.GetDirectoryName(sDir);
            return sDir;
        }

        /// <summary>
        /// Plugs a T22 stand-in in under a new port name, with the given JSON state, and returns
        /// the port name.
        /// </summary>
        public string Plug(string sStateJson = null)
        {
            string sPort = "COM" + s_nNextPort++;
            if (sStateJson != null)
                File.WriteAllText(Path.Combine(Dir, sPort + ".json"), "{\"imei\": \"" + Imei(sPort) + "\", " + sStateJson.Substring(1));
            Run("plug", Dir, sPort);
            return sPort;
        }

        /// <summary>
        /// The IMEI that the plug step gives the device on that port.
        /// </summary>
        public static string Imei(string sPort)
        {
            return "3569380356438" + sPort.Substring(3).PadLeft(2, '0');
        }

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on now.
        /// </summary>
        public static int FreePort()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return nPort;
        }

        /// <summary>
        /// Starts the update server stand-in on the port, serving Dir/updates.
        /// </summary>
        public void ServeUpdates(int nPort)
        {
            Directory.CreateDirectory(Path.Combine(Dir, "updates", "firmware"));
            Run("updates", Dir, nPort.ToString());
        }

        public string DeviceState(string sPort)
        {
            return File.ReadAllText(Path.Combine(Dir, sPort + ".json"));
        }

        public static void Run(params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "stubs", "standins.sh") + "\" " + string.Join(" ", args));
            psi.UseShellExecute = false;
            using (Process proc = Process.Start(psi))
            {
                proc.WaitForExit();
                Assert.Equal(0, proc.ExitCode);
            }
        }

        public string LogFile(string sKey)
        {
            return Path.Combine(Dir, sKey + ".log");
        }

        public void Dispose()
        {
            foreach (string sKey in s_logKeys)
                TrmCConfig.Set(sKey, sKey + ".log");
            Run("down", Dir);
            // Images of the closed forms are finalized now, while GDI+ is still up.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Environment.CurrentDirectory = m_sOldDirectory;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Reaches the forms' private controls and handlers, as a user's clicks would.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Field<T>(object target, string sName)
        {
            return (T)target.GetType().GetField(sName, c_flags).GetValue(target);
        }

        public static object Call(object target, string sName, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(sName, c_flags).Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Clicks a button of the form through its handler, posted so that a dialog the handler
        /// opens does not hold up the script.
        /// </summary>
        public static bool Click(Form frm, string sHandler)
        {
            frm.BeginInvoke((MethodInvoker)delegate { Call(frm, sHandler, null, EventArgs.Empty); });
            return true;
        }

        /// <summary>
        /// The text of the main window's log.
        /// </summary>
        public static string Log(FrmMain frm)
        {
            return Field<RichTextBox>(frm, "q_rtbLogs").Text;
        }

        /// <summary>
        /// The open form of the given type, or null.
        /// </summary>
        public static T Open<T>() where T : Form
        {
            foreach (Form frm in Application.OpenForms)
                if (frm is T && frm.Visible) return (T)frm;
            return null;
        }

        /// <summary>
        /// The text of the message box that is open, or null.
        /// </summary>
        public static string MessageBoxText()
        {
            foreach (Form frm in Application.OpenForms)
                if (frm.GetType().Name == "MessageBoxForm" && frm.Visible)
                    return (string)frm.GetType().GetField("msgbox_text", c_flags).GetValue(frm);
            return null;
        }

        /// <summary>
        /// Runs the handler, answers the message box it leads to and returns its text.
        /// </summary>
        public static string MessageOf(Action open, DialogResult drAnswer, int nSeconds)
        {
            string sMessage = null;
            Script(nSeconds, () => (sMessage = MessageBoxText()) != null, () => { AnswerMessageBox(drAnswer); return true; });
            open();
            return sMessage;
        }

        /// <summary>
        /// Answers the open message box as if its button had been pressed.
        /// </summary>
        public static void AnswerMessageBox(DialogResult dr)
        {
            foreach (Form frm in Application.OpenForms)
                if (frm.GetType().Name == "MessageBoxForm")
                {
                    frm.DialogResult = dr;
                    return;
                }
        }

        /// <summary>
        /// Types the path into the open file dialog and presses its Open or Save button.
        /// </summary>
        public static bool ChooseFile(string sPath)
        {
            foreach (Form frm in Application.OpenForms)
            {
                if (!frm.Visible || frm.GetType().Name != "DialogForm") continue;
                ComboBox cboName = null;
                Button btnAccept = null;
                Find(frm, ref cboName, ref btnAccept);
                cboName.Text = sPath;
                btnAccept.PerformClick();
                return true;
            }
            return false;
        }

        private static void Find(Control parent, ref ComboBox cboName, ref Button btnAccept)
        {
            foreach (Control ctl in parent.Controls)
            {
                if (ctl is ComboBox && cboName == null && ((ComboBox)ctl).DropDownStyle == ComboBoxStyle.DropDown) cboName = (ComboBox)ctl;
                if (ctl is Button && (ctl.Text == "&Save" || ctl.Text == "&Open" || ctl.Text == "Save" || ctl.Text == "Open")) btnAccept = (Button)ctl;
                Find(ctl, ref cboName, ref btnAccept);
            }
        }

        public static void CloseMessageBox()
        {
            foreach (Form frm in Application.OpenForms)
                if (frm.GetType().Name == "MessageBoxForm")
                {
                    frm.Close();
                    return;
                }
        }

        /// <summary>
        /// Runs the steps in turn from a timer while the caller is held by a modal dialog: a step
        /// is tried every tick until it returns true. After the time is up every open dialog is
        /// closed, so a failing test does not hang.
        /// </summary>
        public static Timer Script(int nSeconds, params Func<bool>[] steps)
        {
            Timer tmr = new Timer();
            int nStep = 0;
            DateTime dtEnd = DateTime.Now.AddSeconds(nSeconds);
            tmr.Interval = 100;
            tmr.Tick += delegate
            {
                bool bFailed = false;
                try
                {
                    if (nStep < steps.Length && steps[nStep]()) nStep++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Script step " + nStep + " failed: " + ex);
                    bFailed = true;
                }
                if (nStep >= steps.Length) tmr.Stop();
                else if (bFailed || DateTime.Now > dtEnd)
                {
                    tmr.Stop();
                    foreach (Form frm in new System.Collections.ArrayList(Application.OpenForms))
                        if (frm.Modal) frm.Close();
                }
            };
            tmr.Start();
            return tmr;
        }

        /// <summary>
        /// Pumps the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int nSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(nSeconds);
            while (!condition())
            {
                if (DateTime.Now > dtEnd) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }
    }
}
