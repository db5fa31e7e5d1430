/*
 * Tests firmware loading from the main window and the hardware boot-load window, the device's own
 * flashtool runs and the device update check, all in a temporary Workspace with no readable
 * licence key. Each test writes files into the workspace folder, drives forms through the Ui
 * helpers by field and handler name, and asserts on log text, message box text or the flashtool
 * process arguments. SetUpdateServers points the four update entries of the config at local
 * addresses and clears the cached configuration so the program's next read sees them. Tests that
 * change the servers put them back with RestoreUpdateServers in a finally block.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Net;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// Firmware load, hardware boot load and the device update check. No licence key is made:
    /// loads from the windows end at the key check, and the flashtool runs are started behind it.
    /// </summary>
    public class FirmwareTests
    {
        /// <summary>
        /// Points the device-update servers of the config at the given addresses.
        /// </summary>
        private static void SetUpdateServers(string sServer, string sServer2)
        {
            TrmCConfig.Set("FirmwareUpdateServer", sServer + "/firmware/check");
            TrmCConfig.Set("FirmwareUpdateServer2", sServer2 + "/firmware2/check");
            TrmCConfig.Set("FirmwareDownloadServer", sServer + "/firmware/download");
            TrmCConfig.Set("FirmwareDownloadServer2", sServer2 + "/firmware2/download");
            // The program reads these through ConfigurationManager, which keeps the file it loaded
            // first (Mono's RefreshSection reloads nothing): drop Mono's cached copy.
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // When nothing has been loaded yet, configSystem is null and there is no cached copy
            // to drop.
            if (configSystem != null)
                foreach (FieldInfo fi in configSystem.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    if (fi.FieldType == typeof(Configuration)) fi.SetValue(configSystem, null);
        }

        /// <summary>
        /// Puts all four entries back on the local base at port 8731; it is called from finally
        /// blocks so a failing test leaves no changed servers behind.
        /// </summary>
        private static void RestoreUpdateServers()
        {
            SetUpdateServers("http://127.0.0.1:8731", "http://127.0.0.1:8731");
        }

        /// <summary>
        /// The main window must log the missing-key error first, then the corrupted-key error once
        /// a key file exists, and must not reach the firmware load in either case.
        /// </summary>
        [Fact]
        public void LoadFirmware_FromMainWindow_IsRefusedWithoutKey_AndWithUnreadableKey()
        {
            using (Workspace ws = new Workspace())
            {
                ws.Plug(Workspace.Owned);
                string sFirmware = Path.Combine(ws.Dir, "T22_2.2.0.bin");
                // 1024 zero bytes are enough, because the load is expected to stop at the key
                // check before the file's contents matter.
                File.WriteAllBytes(sFirmware, new byte[1024]);
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    Ui.Field<TextBox>(frm, "q_tbFirmWare").Text = sFirmware;
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    Assert.Contains("Error: Loading failed. Key does not exists.", Ui.Log(frm));

                    // The key file now exists, so the second click gets past the existence check,
                    // and the test expects it to fail when the file is read.
                    File.WriteAllBytes(Path.Combine(ws.Dir, "Key.keyx"), new byte[] { 0x13, 0x57, 0x9B, 0xDF, 0x02, 0x46 });
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    Assert.Contains("Error: Loading failed due to corrupted key file.", Ui.Log(frm));
                    // Neither click may get as far as logging the start of a load.
                    Assert.DoesNotContain("Loading firmware", Ui.Log(frm));
                    frm.Close();
                }
            }
        }

        /// <summary>
        /// The boot-load window has no log box, so the missing-key error is expected in a message
        /// box, and no flashtool process may be created.
        /// </summary>
        [Fact]
        public void HardwareBootLoad_IsRefusedWithoutKey()
        {
            using (Workspace ws = new Workspace())
            using (FrmHardwareBootLoad frm = new FrmHardwareBootLoad())
            {
                frm.Show();
                // The firmware file is never written: the key check comes before any use of it.
                Ui.Field<TextBox>(frm, "q_tbFirmWare").Text = Path.Combine(ws.Dir, "T22_2.2.0.bin");
                string sMessage = null;
                // The step is set up before the click because the click shows the message box; the
                // step keeps polling until a box appears, then records its text and closes it.
                Ui.Script(10, () => (sMessage = Ui.MessageBoxText()) != null, () => { Ui.CloseMessageBox(); return true; });
                Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                Assert.Equal("Error: Loading failed. Key does not exists.", sMessage);
                // A null flashtool field shows that no flashtool run was started.
                Assert.Null(Ui.Field<Process>(frm, "flashtool"));
                frm.Close();
            }
        }

        [Fact]
        public void LoadFirmware_RunsTheFlashtool_SoftForFls_HwNoWaitForBin()
        {
            using (Workspace ws = new Workspace())
            {
                string sFls = Path.Combine(ws.Dir, "T22_2.2.0.fls");
                string sBin = Path.Combine(ws.Dir, "T22_2.2.0.bin");
                File.WriteAllBytes(sFls, new byte[2048]);
                File.WriteAllBytes(sBin, new byte[2048]);
                // The device is built directly on COM5, so the flashtool is expected to get port
                // 5.
                TrmCDevice dev = new TrmCDevice("COM5");
                TrmEAFlashLoadCompleteEventArgs result = null;
                string sArguments = null;
                // Both completion events store the arguments and the result, and the sender is
                // expected to be the flashtool Process itself.
                dev.FlashFileLoadCompleted += (sender, e) => { sArguments = ((Process)sender).StartInfo.Arguments; result = e; };
                dev.FlashFileHWLoadCompleted += (sender, e) => { sArguments = ((Process)sender).StartInfo.Arguments; result = e; };

                // An .fls file loaded through LoadFirmware is expected to run in SOFT mode with
                // flash erase.
                dev.LoadFirmware(dev.PortNumber, sFls, TrmEFirmwareType.fls);
                Assert.True(Ui.WaitFor(() => result != null, 30));
                Assert.Equal(0, result.ExitCode);
                Assert.Contains("-port=5 -mode=SOFT -ffserase -reset", sArguments);

                // Cleared so the next wait ends only on the hardware load's own completion, not on
                // the first run's result.
                result = null;
                // A .bin file through LoadHWFirmware is expected in HWNOWAIT mode with a start
                // address and no erase.
                dev.LoadHWFirmware(dev.PortNumber, sBin, TrmEFirmwareType.bin);
                Assert.True(Ui.WaitFor(() => result != null, 30));
                Assert.Equal(0, result.ExitCode);
                Assert.Contains("-port=5 -mode=HWNOWAIT -addr=0xf00000 -reset", sArguments);
            }
        }

        [Fact]
        public void HardwareBootLoad_RunsTheFlashtoolInHwBoot_AndShowsAFailingExitCode()
        {
            using (Workspace ws = new Workspace())
            using (FrmHardwareBootLoad frm = new FrmHardwareBootLoad())
            {
                frm.Show();
                // Selects the fifth entry of the port list before loading.
                Ui.Field<ComboBox>(frm, "q_cboPorts").SelectedIndex = 4;
                string sMessage = null;
                // The step is set up first because the failure message appears while the flashtool
                // is running, after TryLoad returns.
                Ui.Script(30, () => (sMessage = Ui.MessageBoxText()) != null, () => { Ui.CloseMessageBox(); return true; });
                // TryLoad gets a file that does not exist; the flashtool is still started in
                // HWBOOT mode, and exit code 2 from that run is expected in the message.
                Ui.Call(frm, "TryLoad", Path.Combine(ws.Dir, "missing.fls"));
                Assert.Contains("-mode=HWBOOT -ffserase -reset", Ui.Field<Process>(frm, "flashtool").StartInfo.Arguments);
                Assert.True(Ui.WaitFor(() => sMessage != null, 30));
                Assert.Equal("Error while running flashtool. Exit code: 2", sMessage);
                // After the error the form is expected to hide or close itself.
                Assert.True(Ui.WaitFor(() => !frm.Visible, 30));
            }
        }

        [Fact]
        public void MissingFlashtool_IsReportedByHardwareBootLoad_AndEndsTheFirmwareLoadThreadQuietly()
        {
            // The flashtool is looked for in a Flashtool folder next to the program's assembly.
            string sFlashtool = Path.Combine(Path.GetDirectoryName(typeof(FrmMain).Assembly.Location), "Flashtool", "flashtool.exe");
            // Renaming it makes the start fail; the finally block moves it back even when an
            // assert fails, so later tests still find it.
            File.Move(sFlashtool, sFlashtool + ".away");
            try
            {
                using (Workspace ws = new Workspace())
                {
                    string sBin = Path.Combine(ws.Dir, "T22_2.2.0.bin");
                    File.WriteAllBytes(sBin, new byte[2048]);
                    using (FrmHardwareBootLoad frm = new FrmHardwareBootLoad())
                    {
                        frm.Show();
                        // Only the start of the message is checked, since the rest is the start
                        // failure's own text.
                        Assert.StartsWith("Error while running flashtool. ", Ui.MessageOf(() => Ui.Call(frm, "TryLoad", sBin), DialogResult.OK, 10));
                        // Activating the form after the failed run must not throw.
                        Ui.Call(frm, "h_FrmHardwareBootLoad_Activated", frm, EventArgs.Empty);
                        frm.Close();
                    }
                    using (FrmMain frm = new FrmMain())
                    {
                        // No device is found, so one is set by reflection; with it, both load
                        // methods of the main window reach the flashtool start and must return
                        // without throwing.
                        typeof(FrmMain).GetField("m_devCurrentDevLoad", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(frm, new TrmCDevice("COM5"));
                        Ui.Call(frm, "LoadFirmware", sBin);
                        Ui.Call(frm, "LoadHWFirmware", sBin);
                    }
                }
            }
            finally
            {
                File.Move(sFlashtool + ".away", sFlashtool);
            }
        }

        /// <summary>
        /// Opens the device update check from the main window and returns the result text.
        /// </summary>
        private static string CheckForUpdate(FrmMain frm, params Func<bool>[] afterResult)
        {
            // The first step waits until the check window exists, its details box has text and the
            // checking panel is hidden; returning false keeps it waiting, returning true stores
            // the text and moves on to the caller's steps.
            string sDetails = null;
            Func<bool>[] steps = new Func<bool>[afterResult.Length + 1];
            steps[0] = () =>
            {
                TrmCheckFirmwareUpdate frmCheck = Ui.Open<TrmCheckFirmwareUpdate>();
                if (frmCheck == null) return false;
                string sText = Ui.Field<HtmlRichTextBox>(frmCheck, "q_rtbDetails").Text;
                if (sText.Length == 0 || Ui.Field<Panel>(frmCheck, "q_pnlChecking").Visible) return false;
                sDetails = sText;
                return true;
            };
            // The caller's steps follow the first one in the order given.
            Array.Copy(afterResult, 0, steps, 1, afterResult.Length);
            Ui.Script(40, steps);
            // The click comes after Ui.Script because the check window it opens is handled only by
            // the steps set up before.
            Ui.Call(frm, "h_lnkCheckForUpdates_Click", null, null);
            return sDetails;
        }

        /// <summary>
        /// Closing the check window lets the next CheckForUpdate open a fresh one.
        /// </summary>
        private static bool CloseCheck()
        {
            Ui.Open<TrmCheckFirmwareUpdate>().Close();
            return true;
        }

        [Fact]
        public void CheckForUpdate_ShowsTheNewerFirmware_DownloadUnpacksItAndStopsAtTheKeyCheck()
        {
            using (Workspace ws = new Workspace())
            {
                int nPort = Workspace.FreePort();
                ws.Plug(Workspace.Owned);
                // The served updates folder holds the offered firmware file and its countries list
                // under firmware.
                ws.ServeUpdates(nPort);
                // 4096 bytes, so the size of the file unpacked from the download can be checked
                // below.
                File.WriteAllBytes(Path.Combine(ws.Dir, "updates", "firmware", "T22_2.2.0.bin"), new byte[4096]);
                File.WriteAllLines(Path.Combine(ws.Dir, "updates", "firmware", "countries.txt"), new[] { "Germany" });
                // The download is saved as a zip in the download folder and is expected to be
                // unpacked next to it as T22_2.2.0.bin.
                string sZip = Path.Combine(ws.Dir, "download", "t22.zip");
                Directory.CreateDirectory(Path.GetDirectoryName(sZip));
                // Both servers point at the same local server, so the first answers and no
                // fallback is used.
                SetUpdateServers("http://127.0.0.1:" + nPort, "http://127.0.0.1:" + nPort);
                try
                {
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        // After the result is read, the steps press Download, choose the zip path
                        // in the file dialog, wait for the completion question and answer Yes.
                        string sDetails = CheckForUpdate(frm,
                            () => Ui.Click(Ui.Open<TrmCheckFirmwareUpdate>(), "h_btnDownload_Click"),
                            () => Ui.ChooseFile(sZip),
                            () => Ui.MessageBoxText() == "Download Complete. Do you want to load it to your device?",
                            () => { Ui.AnswerMessageBox(DialogResult.Yes); return true; });
                        Assert.Contains("T22 Device is NOT UP TO DATE", sDetails);
                        Assert.Contains("Name: T22_2.2.0.bin", sDetails);
                        Assert.Contains("Old Version: 2.1.0", sDetails);
                        Assert.Contains("New Version: 2.2.0", sDetails);
                        Assert.Contains(">Germany", sDetails);

                        string sBin = Path.Combine(ws.Dir, "download", "T22_2.2.0.bin");
                        Assert.Equal(4096, new FileInfo(sBin).Length);
                        // Answering Yes puts the unpacked file in the firmware box and starts a
                        // load, which stops at the key check.
                        Assert.Equal(sBin, Ui.Field<TextBox>(frm, "q_tbFirmWare").Text);
                        Assert.Contains("Error: Loading failed. Key does not exists.", Ui.Log(frm));
                        frm.Close();
                    }

                    // A download that fails tells so.
                    using (TrmCheckFirmwareUpdate frmCheck = new TrmCheckFirmwareUpdate())
                    {
                        // The completion handler is called directly with a WebException, so no
                        // server is needed to see the failure message.
                        frmCheck.Device = new TrmCDevice("COM5");
                        Assert.Equal("Connection was lost.", Ui.MessageOf(() => Ui.Call(frmCheck, "h_wbc_DownloadFileCompleted", null,
                            new AsyncCompletedEventArgs(new WebException("The connection was closed."), false, null)), DialogResult.OK, 10));
                    }
                }
                finally
                {
                    RestoreUpdateServers();
                    TrmCConfig.Set("KeyFilePath", "");
                }
            }
        }

        [Fact]
        public void CheckForUpdate_UpToDate_FromTheFallbackServer_ErrorAnswerNoXmlAndNoServer()
        {
            using (Workspace ws = new Workspace())
            {
                int nPort = Workspace.FreePort();
                // A free port with no listener stands for a dead server.
                string sDead = "http://127.0.0.1:" + Workspace.FreePort();
                ws.Plug(Workspace.Owned);
                ws.ServeUpdates(nPort);
                try
                {
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        // With the first server dead the answer comes from the second; the served
                        // firmware folder has no file yet, so none is available.
                        SetUpdateServers(sDead, "http://127.0.0.1:" + nPort);
                        string sDetails = CheckForUpdate(frm, CloseCheck);
                        Assert.Contains("Unable to Check For an Update", sDetails);
                        Assert.Contains("No firmware is available.", sDetails);

                        // A served file at version 2.1.0 is expected to count as up to date for
                        // the device.
                        File.WriteAllBytes(Path.Combine(ws.Dir, "updates", "firmware", "T22_2.1.0.bin"), new byte[64]);
                        sDetails = CheckForUpdate(frm, CloseCheck);
                        Assert.Contains("T22 Device is UP TO DATE", sDetails);

                        // A server whose answer is not the <responce> XML.
                        string sNoXml = "http://127.0.0.1:" + Workspace.FreePort();
                        HttpListener listener = new HttpListener();
                        listener.Prefixes.Add(sNoXml + "/");
                        listener.Start();
                        // BeginGetContext is called once, so the listener answers a single request
                        // with a plain body.
                        listener.BeginGetContext(ar =>
                        {
                            HttpListenerResponse resp = listener.EndGetContext(ar).Response;
                            resp.OutputStream.Write(Encoding.ASCII.GetBytes("no xml"), 0, 6);
                            resp.Close();
                        }, null);
                        // The non-XML server answers first, so the protocol error is expected
                        // rather than the connection failure.
                        SetUpdateServers(sNoXml, sDead);
                        Action check = () => Ui.Call(frm, "h_lnkCheckForUpdates_Click", null, null);
                        Assert.Equal(Properties.Resources.UpdateProtocolError, Ui.MessageOf(check, DialogResult.OK, 30));
                        listener.Close();

                        // With both servers dead the connection failure message is expected.
                        SetUpdateServers(sDead, sDead);
                        Assert.Equal("Cannot connect to Pelvotra update server. Please check your internet connection.", Ui.MessageOf(check, DialogResult.OK, 30));
                        frm.Close();
                    }
                }
                finally
                {
                    RestoreUpdateServers();
                }
            }
        }
    }
}
