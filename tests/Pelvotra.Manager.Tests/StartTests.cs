/*
 * Checks the main window's start with no device plugged in, through its log box and the status log
 * file, and the fields of the About box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// Jobs that need no device: the start with nothing plugged in, and About.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MainWindow_StartsWithNoDevice_LogsTheSearchToWindowAndStatusLog()
        {
            using (Workspace ws = new Workspace())
            using (FrmMain frm = new FrmMain())
            {
                frm.Show();
                // Processes the pending window messages so the start-up log lines are in place
                // before they are read.
                Application.DoEvents();
                string sLog = Ui.Field<RichTextBox>(frm, "q_rtbLogs").Text;
                Assert.Contains("Application Started...", sLog);
                Assert.Contains("Searching Devices...", sLog);
                Assert.Contains("0 Pelvotra/s found...", sLog);
                // The status log file must end with the same line as the window's search result.
                string[] asStatus = File.ReadAllLines(ws.LogFile("StatusLog"));
                Assert.EndsWith("0 Pelvotra/s found...", asStatus[asStatus.Length - 1]);
                // A device manager that found no device opened no port to close.
                new TrmCDeviceManager().Dispose();
                frm.Close();
            }
        }

        [Fact]
        public void AboutBox_ShowsNameVersionAndCopyright()
        {
            using (frmAboutBox frm = new frmAboutBox())
            {
                Assert.Equal("About Pelvotra Manager", frm.Text);
                // The label is expected to show the program assembly's version.
                Assert.Equal("Version " + typeof(FrmMain).Assembly.GetName().Version, Ui.Field<Label>(frm, "lblVersion").Text);
                Assert.Contains("Copyright", Ui.Field<Label>(frm, "lblCopyright").Text);
            }
        }
    }
}
