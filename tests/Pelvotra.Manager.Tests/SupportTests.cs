/*
 * Tests the program update check against a local server, sending logs to support over FTP, the
 * exit menu and the error report of a failing copy of the program. Forms are driven through the Ui
 * helpers, and each message box text is compared as the expected result. Tests that change FTP
 * entries in the config put them back in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// Program update check, sending logs to support by FTP, exit and the error report.
    /// </summary>
    public class SupportTests
    {
        [Fact]
        public void CheckForUpdates_NoServer_NewerVersion_SameVersion_AndAFileWithoutVersion()
        {
            using (Workspace ws = new Workspace())
            using (FrmMain frm = new FrmMain())
            {
                frm.Show();
                Action check = () => Ui.Call(frm, "checkForUpdatesToolStripMenuItem_Click", null, EventArgs.Empty);
                // No server listens at the version file's address yet, so the check cannot
                // connect.
                Assert.Equal(Properties.Resources.UpdateConnectFailure, Ui.MessageOf(check, DialogResult.OK, 30));

                // The version file's address is fixed in the program's resources. A server there
                // that drops the connection fails the check like no server.
                int nPort = new Uri(Properties.Resources.UpdateFileURL).Port;
                // This listener accepts one connection and closes it at once.
                TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
                listener.Start();
                listener.BeginAcceptTcpClient(ar => listener.EndAcceptTcpClient(ar).Close(), null);
                Assert.Equal(Properties.Resources.UpdateConnectFailure, Ui.MessageOf(check, DialogResult.OK, 30));
                listener.Stop();
                // The same port is then served from the workspace's updates folder, where
                // version.txt is read.
                ws.ServeUpdates(nPort);
                string sVersionFile = Path.Combine(ws.Dir, "updates", "version.txt");
                // A version higher than the program's own is expected to ask for an update;
                // answering No starts none.
                File.WriteAllText(sVersionFile, "Pelvotra Manager 9.0.0.0");
                Assert.Equal(Properties.Resources.UpdateMustUpdate, Ui.MessageOf(check, DialogResult.No, 30));
                // The program's own assembly version is expected to count as latest.
                File.WriteAllText(sVersionFile, "Pelvotra Manager " + typeof(FrmMain).Assembly.GetName().Version);
                Assert.Equal(Properties.Resources.UpdateLatest, Ui.MessageOf(check, DialogResult.OK, 30));
                // A line with no version is expected to fail the extraction.
                File.WriteAllText(sVersionFile, "Pelvotra Manager, no version here");
                Assert.Equal("Unable to extract version details from Pelvotra server.", Ui.MessageOf(check, DialogResult.OK, 30));
                frm.Close();
            }
        }

        [Fact]
        public void SendStatusAndErrorLogs_UploadsBothLogs_OrReportsTheError()
        {
            using (Workspace ws = new Workspace())
            {
                int nPort = Workspace.FreePort();
                string sSite = TrmCConfig.GetValue("FTPSiteEventsStatusLog");
                // The earlier error text must reach the server unchanged in the uploaded file.
                File.WriteAllText(ws.LogFile("ErrorEvents"), "earlier error\r\n");
                try
                {
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        Action send = () => Ui.Call(frm, "q_mnuSendStatEvents_Click", null, EventArgs.Empty);
                        // No FTP server listens on the port yet, so sending fails.
                        TrmCConfig.Set("FTPSiteEventsStatusLog", "ftp://127.0.0.1:" + nPort);
                        Assert.Equal("A problem occured while sending logs. Please contact Pelvotra Support through our support hotlines.",
                            Ui.MessageOf(send, DialogResult.OK, 60));

                        // Once an FTP server is run for the workspace on that port, uploaded files
                        // are looked for under the ftp folder.
                        Workspace.Run("ftp", ws.Dir, nPort.ToString());
                        Assert.Equal("Logs successfully sent to Pelvotra Support.", Ui.MessageOf(send, DialogResult.OK, 60));
                        // Both file names end in a part matched by *, so only the fixed start of
                        // each name is compared.
                        string[] asEvents = Directory.GetFiles(Path.Combine(ws.Dir, "ftp"), "TM EventError 2.1.0.0 BFEBFBFF000906EA *.txt");
                        string[] asStatus = Directory.GetFiles(Path.Combine(ws.Dir, "ftp"), "TM Status 2.1.0.0 BFEBFBFF000906EA *.txt");
                        Assert.Equal("earlier error\r\n", File.ReadAllText(asEvents[0]));
                        Assert.Contains("0 Pelvotra/s found...", File.ReadAllText(asStatus[0]));
                        frm.Close();
                    }
                }
                finally
                {
                    TrmCConfig.Set("FTPSiteEventsStatusLog", sSite);
                }
            }
        }

        [Fact]
        public void SendT22DebugLog_ShowsTheDebugOutput_SavesAndUploadsIt()
        {
            using (Workspace ws = new Workspace())
            {
                int nPort = Workspace.FreePort();
                string sSite = TrmCConfig.GetValue("FTPSite");
                // The returned port is used below to build the IMEI expected in the uploaded
                // file's name.
                string sPort = ws.Plug(Workspace.Owned);
                Workspace.Run("ftp", ws.Dir, nPort.ToString());
                TrmCConfig.Set("FTPSite", "ftp://127.0.0.1:" + nPort);
                try
                {
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        Assert.Equal("T22 debug log successfully sent to Pelvotra Support.",
                            Ui.MessageOf(() => Ui.Call(frm, "h_mnuSendDebugLog_Click", null, EventArgs.Empty), DialogResult.OK, 60));
                        // The debug output must be shown in the window, saved to the debug file
                        // and uploaded with the same content.
                        Assert.Contains("DEBUG: GPS fix 3D, 9 satellites", Ui.Log(frm));
                        string sSaved = File.ReadAllText(ws.LogFile("T22DebugFile"));
                        Assert.Contains("DEBUG: debug output off", sSaved);
                        string[] asUploaded = Directory.GetFiles(Path.Combine(ws.Dir, "ftp"), "T22 Debug " + Workspace.Imei(sPort) + " *.txt");
                        Assert.Equal(sSaved, File.ReadAllText(asUploaded[0]));
                        frm.Close();
                    }
                }
                finally
                {
                    TrmCConfig.Set("FTPSite", sSite);
                }
            }
        }

        [Fact]
        public void Exit_ClosesTheMainWindow()
        {
            using (Workspace ws = new Workspace())
            using (FrmMain frm = new FrmMain())
            {
                frm.Show();
                Ui.Call(frm, "h_tspExitMenutItem_Click", null, EventArgs.Empty);
                // Exit is expected to close and dispose the window.
                Assert.True(frm.IsDisposed);
            }
        }

        [Fact]
        public void AnExceptionOnTheUIThread_IsReportedToErrorEvents_AndEndsTheProgram()
        {
            using (Workspace ws = new Workspace())
            {
                // A copy of the program whose StatusLog lies in a folder that does not exist:
                // writing the first log line throws on the UI thread.
                string sApp = Path.Combine(ws.Dir, "app");
                Directory.CreateDirectory(sApp);
                string sBin = Path.GetDirectoryName(typeof(FrmMain).Assembly.Location);
                foreach (string sFile in Directory.GetFiles(sBin))
                    File.Copy(sFile, Path.Combine(sApp, Path.GetFileName(sFile)));
                string sConfig = Path.Combine(sApp, "Pelvotra.Manager.exe.config");
                // The test's config is copied into the copy's folder and only these two entries
                // are changed, which works only if they appear with exactly these attribute texts.
                File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, sConfig, true);
                File.WriteAllText(sConfig, File.ReadAllText(sConfig)
                    .Replace("key=\"StatusLog\" value=\"" + TrmCConfig.GetValue("StatusLog") + "\"", "key=\"StatusLog\" value=\"missing/StatusLog.log\"")
                    .Replace("key=\"ErrorEvents\" value=\"" + TrmCConfig.GetValue("ErrorEvents") + "\"", "key=\"ErrorEvents\" value=\"ErrorEvents.log\""));

                // The copy runs under mono with the workspace as working folder, yet the report is
                // looked for in the copy's own folder.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(sApp, "Pelvotra.Manager.exe") + "\"");
                psi.UseShellExecute = false;
                psi.WorkingDirectory = ws.Dir;
                using (Process proc = Process.Start(psi))
                {
                    string sReport = Path.Combine(sApp, "ErrorEvents.log");
                    // Waits until the report exists and is not empty.
                    Assert.True(Ui.WaitFor(() => File.Exists(sReport) && new FileInfo(sReport).Length > 0, 60));
                    // A check that is never true just pauses for 2, so the report can finish being
                    // written.
                    Ui.WaitFor(() => false, 2);
                    // The report is read as UTF-16 text.
                    string sText = Encoding.Unicode.GetString(File.ReadAllBytes(sReport));
                    Assert.Contains("Message:     Could not find a part of the path", sText);
                    // The report must name the log handler where the exception was thrown.
                    Assert.Contains("q_rtbLogs_TextChanged", sText);

                    // OK on the message box ends the program.
                    Process xdotool = Process.Start(new ProcessStartInfo("xdotool", "key Return") { UseShellExecute = false });
                    xdotool.WaitForExit();
                    // The program must have ended within 30 seconds of the key press.
                    Assert.True(proc.WaitForExit(30000));
                }
            }
        }
    }
}
