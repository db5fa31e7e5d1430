using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// The device jobs, from the main window, against T22 stand-ins on pseudo terminals.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// The tests read the device list through this table: one row per listed device, in the
        /// order the devices were found, with the IMEI in the TrmDC_DeviceIMEI column.
        /// </summary>
        private static DataTable Devices(FrmMain frm)
        {
            return Ui.Field<DataTable>(frm, "m_dtDeviceList");
        }

        [Fact]
        public void Start_RegistersThePCAsOwner_AndListsTheDevice()
        {
            using (Workspace ws = new Workspace())
            {
                // The device is plugged without Workspace.Owned, so the owner flag asserted below
                // is what the device holds after showing the window has run the device search.
                string sPort = ws.Plug();
                using (FrmMain frm = new FrmMain())
                {
                    // The assertions follow Show with no wait, so the search, the listing and the
                    // owner registration are expected to be done by the time Show returns.
                    frm.Show();
                    Assert.Contains("Pelvotra Port Found: " + sPort, Ui.Log(frm));
                    Assert.Contains("1 Pelvotra/s found...", Ui.Log(frm));
                    Assert.Equal(Workspace.Imei(sPort), Devices(frm).Rows[0]["TrmDC_DeviceIMEI"]);
                    Assert.Contains("\"owner\": true", ws.DeviceState(sPort));
                    frm.Close();
                }
            }
        }

        [Fact]
        public void Start_WithWrongDevicePassword_ListsTheDeviceAsUnknown()
        {
            using (Workspace ws = new Workspace())
            {
                string sPort = ws.Plug();
                string sPassword = TrmCConfig.GetValue("DevicePassword");
                TrmCConfig.Set("DevicePassword", "9999");
                try
                {
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        Assert.Contains("1 Pelvotra/s found...", Ui.Log(frm));
                        // A device that refuses the password is still counted and listed, but with
                        // Unknown in place of its IMEI, and it does not record the PC as owner.
                        Assert.Equal("Unknown", Devices(frm).Rows[0]["TrmDC_DeviceIMEI"]);
                        Assert.Contains("\"owner\": false", ws.DeviceState(sPort));
                        frm.Close();
                    }
                }
                finally
                {
                    TrmCConfig.Set("DevicePassword", sPassword);
                }
            }
        }

        [Fact]
        public void TwoDevices_RefreshListsTheLaterOne_ADeviceChangeCountsBoth_AConfigurationLoadsEachOnce()
        {
            using (Workspace ws = new Workspace())
            {
                ws.Plug(Workspace.Owned);
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    Assert.Equal(1, Devices(frm).Rows.Count);
                    // The second device is plugged after Show, so the table still holds one row
                    // until the refresh link is handled; it then holds two, with the later device
                    // in row 1.
                    string sSecond = ws.Plug(Workspace.Owned);
                    Ui.Call(frm, "h_lnkRefresh_LinkClicked", frm, null);
                    Assert.Equal(2, Devices(frm).Rows.Count);
                    Assert.Equal(Workspace.Imei(sSecond), Devices(frm).Rows[1]["TrmDC_DeviceIMEI"]);

                    // A device change with both devices still plugged in lists nothing anew.
                    int nSearches = Regex.Matches(Ui.Log(frm), "Searching Devices").Count;
                    // nSearches is counted just before this message, so equal counts before and
                    // after show that the message, sent while both devices are still plugged in,
                    // started no new search.
                    Ui.Call(frm, "WndProc", Message.Create(frm.Handle, 0x219, (IntPtr)0x0007, IntPtr.Zero));
                    Assert.Equal(nSearches, Regex.Matches(Ui.Log(frm), "Searching Devices").Count);

                    // A configuration file is loaded once into each listed device.
                    string sConfig = Path.Combine(ws.Dir, "home.cfg");
                    // The line has no $PFST prefix;
                    // LoadConfiguration_SendsEachCommand_PausesAndCompletes shows the program
                    // adding the prefix before the line is sent.
                    File.WriteAllLines(sConfig, new[] { "AddPlace,Home,52.520008,13.404954" });
                    Ui.Field<TextBox>(frm, "q_tbConfig").Text = sConfig;
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    // One completion line per listed device, so two devices give two.
                    Assert.Equal(2, Regex.Matches(Ui.Log(frm), "Configuration Load Completed").Count);
                    // Assert.Single requires Home to appear exactly once in the second device's
                    // state, so a place sent to that device twice fails here.
                    Assert.Single(Regex.Matches(ws.DeviceState(sSecond), "Home"));
                    frm.Close();
                }
            }
        }

        [Fact]
        public void SelectingAndHoveringARow_ShowTheDeviceDetails()
        {
            using (Workspace ws = new Workspace())
            {
                string sPort = ws.Plug(Workspace.Owned);
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    DataGridView dgv = Ui.Field<DataGridView>(frm, "q_dgvDeviceList");
                    // The selection is cleared first, so row 0 is the only selected row and the
                    // info panel has a single device to show.
                    dgv.ClearSelection();
                    dgv.Rows[0].Selected = true;
                    TrmUCDeviceInfoToolTip ucInfo = Ui.Field<TrmUCDeviceInfoToolTip>(frm, "q_trmUCDeviceInfo");
                    Assert.Equal(new[] { "T22", Workspace.Imei(sPort), "2.1.0", "1.0", "1.3", sPort },
                        new[] { ucInfo.DeviceName, ucInfo.IMEI, ucInfo.FirmwareVersion, ucInfo.LDVersion, ucInfo.LFVersion, ucInfo.ComPort });

                    // Entering cell (column 1, row 0) creates the hover popup and fills a separate
                    // ucDevInfo control for that row; leaving the cell must set m_popDeviceInfo
                    // back to null, not just hide it.
                    Ui.Call(frm, "h_dgvDeviceList_CellMouseEnter", dgv, new DataGridViewCellEventArgs(1, 0));
                    Assert.NotNull(Ui.Field<Popup>(frm, "m_popDeviceInfo"));
                    TrmUCDeviceInfoToolTip ucHover = Ui.Field<TrmUCDeviceInfoToolTip>(frm, "ucDevInfo");
                    Assert.Equal(Workspace.Imei(sPort), ucHover.IMEI);
                    Assert.Equal(sPort, ucHover.ComPort);
                    Ui.Call(frm, "h_dgvDeviceList_CellMouseLeave", dgv, new DataGridViewCellEventArgs(1, 0));
                    Assert.Null(Ui.Field<Popup>(frm, "m_popDeviceInfo"));
                    frm.Close();
                }
            }
        }

        [Fact]
        public void SendCommand_LogsEachCommandAndReply_AndStreamsDebugOutput()
        {
            using (Workspace ws = new Workspace())
            {
                ws.Plug(Workspace.Owned);
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    // send maps a command to a step that returns false while no FrmCommand is
                    // open, and otherwise types the command into q_tbCommand and clicks Send, so
                    // one lambda serves all three commands.
                    Func<string, Func<bool>> send = sCommand => () =>
                    {
                        FrmCommand frmCmd = Ui.Open<FrmCommand>();
                        if (frmCmd == null) return false;
                        Ui.Field<TextBox>(frmCmd, "q_tbCommand").Text = sCommand;
                        Ui.Call(frmCmd, "h_btnSend_Click", null, EventArgs.Empty);
                        return true;
                    };
                    // The steps alternate a send with a check of the main log for that command's
                    // reply, e.g. Info,11 answered by Received: Info 11, Batt:4100mV, and Debug,On
                    // followed by DEBUG: GPS fix 3D lines in the same log; the last step closes
                    // the command window.
                    Ui.Script(30,
                        send("Version"), () => Ui.Log(frm).Contains("Received: T22: Firmware: 2.1.0"),
                        send("Info,11"), () => Ui.Log(frm).Contains("Received: Info 11, Batt:4100mV"),
                        send("Debug,On"), () => Ui.Log(frm).Contains("DEBUG: GPS fix 3D"),
                        () => { Ui.Open<FrmCommand>().Close(); return true; });
                    Ui.Call(frm, "h_lnkSendCmd_LinkClicked", frm, null);
                    // The log shows the commands with $PFST, added before sending, although the
                    // steps typed only Version and Info,11.
                    Assert.Contains("Sent: $PFST,Version", Ui.Log(frm));
                    Assert.Contains("Sent: $PFST,Info,11", Ui.Log(frm));
                    Assert.Contains("DEBUG: GPS fix 3D", Ui.Log(frm));
                    frm.Close();
                }
            }
        }

        [Fact]
        public void LoadConfiguration_SendsEachCommand_PausesAndCompletes()
        {
            using (Workspace ws = new Workspace())
            {
                string sPort = ws.Plug(Workspace.Owned);
                string sConfig = Path.Combine(ws.Dir, "places.cfg");
                // The assertions below check three things: the unprefixed line is logged with
                // $PFST added, both places are answered as stored, and PAUSE 1 makes the load take
                // at least one second.
                File.WriteAllLines(sConfig, new[] { "// two places", "AddPlace,Home,52.520008,13.404954", "PAUSE 1", "$PFST,AddPlace,Office,48.137154,11.576124" });
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    Ui.Field<TextBox>(frm, "q_tbConfig").Text = sConfig;
                    // The start time is taken before the click, so the one-second check covers the
                    // PAUSE 1 line.
                    DateTime dtStart = DateTime.Now;
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => Ui.Log(frm).Contains("Configuration Load Completed."), 20));
                    Assert.True(DateTime.Now - dtStart >= TimeSpan.FromSeconds(1));
                    Assert.Contains("Loading Configuration: $PFST,AddPlace,Home,52.520008,13.404954", Ui.Log(frm));
                    Assert.Contains("Configuration Response: AddPlace: Home stored", Ui.Log(frm));
                    Assert.Contains("Configuration Response: AddPlace: Office stored", Ui.Log(frm));
                    Assert.Contains("\"Office\"", ws.DeviceState(sPort));

                    Ui.Field<TextBox>(frm, "q_tbConfig").Text = Path.Combine(ws.Dir, "missing.cfg");
                    string sMessage = null;
                    // These steps handle the missing file: they capture the message box text once
                    // a box is open, then close it; the text is compared after h_btnLoad_Click
                    // returns.
                    Ui.Script(10, () => (sMessage = Ui.MessageBoxText()) != null, () => { Ui.CloseMessageBox(); return true; });
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    Assert.Equal("Config file does not exists. Loading of configuration/s cannot continue.", sMessage);
                    frm.Close();
                }
            }
        }

        [Fact]
        public void LoadConfiguration_WithLowBattery_IsRefused()
        {
            using (Workspace ws = new Workspace())
            {
                string sPort = ws.Plug("{\"owner\": true, \"battery_mv\": 3400}");
                string sConfig = Path.Combine(ws.Dir, "places.cfg");
                File.WriteAllLines(sConfig, new[] { "AddPlace,Home,52.520008,13.404954" });
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    Ui.Field<TextBox>(frm, "q_tbConfig").Text = sConfig;
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    Ui.WaitFor(() => false, 2);
                    // A refused load leaves no completion line to wait for, so the test instead
                    // checks that the start line never appeared and that the device still has an
                    // empty places list.
                    Assert.DoesNotContain("Loading Configuration Started...", Ui.Log(frm));
                    Assert.Contains("\"places\": []", ws.DeviceState(sPort));
                    frm.Close();
                }

                // One manager checks each device's own battery.
                TrmCDeviceManager devMgr = new TrmCDeviceManager();
                Assert.True(devMgr.IsDeviceBatteryOkForLoading(new TrmCDevice(ws.Plug(Workspace.Owned))));
                Assert.False(devMgr.IsDeviceBatteryOkForLoading(new TrmCDevice(ws.Plug("{\"owner\": true, \"battery_mv\": 3400}"))));
            }
        }

        [Fact]
        public void LoadConfiguration_WithDU_WarnsThatTheOwnerMayBeDeleted_AndGoesOnWithoutAWarningListener()
        {
            using (Workspace ws = new Workspace())
            {
                ws.Plug(Workspace.Owned);
                string sConfig = Path.Combine(ws.Dir, "du.cfg");
                // DU,1 sits between two places, so the Office line shows whether loading goes on
                // after the DU command.
                File.WriteAllLines(sConfig, new[] { "AddPlace,Home,52.520008,13.404954", "DU,1", "AddPlace,Office,48.137154,11.576124" });
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    Ui.Field<TextBox>(frm, "q_tbConfig").Text = sConfig;
                    Ui.Call(frm, "h_btnLoad_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => Ui.Log(frm).Contains("Configuration Load Completed."), 20));
                    // The warning is written to the window's log, and the load still runs on to
                    // its completion line.
                    Assert.Contains("Command DU,1 executed. PC Owner might have been deleted.", Ui.Log(frm));
                    frm.Close();
                }

                // A device whose DEBUG output went to a log earlier, loaded by a caller that
                // listens for completion alone.
                string sPort = ws.Plug(Workspace.Owned);
                TrmCDevice dev = new TrmCDevice(sPort);
                RichTextBox rtbDebug = new RichTextBox();
                rtbDebug.CreateControl();
                dev.ControlToUpdateDataReceived = rtbDebug;
                dev.SendCommand("Debug,On");
                Assert.True(Ui.WaitFor(() => rtbDebug.Text.Contains("Batt"), 10));
                List<string> lsResponses = new List<string>();
                ConfigurationLoad_Response response = (sender, e) => lsResponses.Add(e.Response);
                bool bCompleted = false;
                dev.ConfigurationLoad_Completed += (sender, e) => bCompleted = true;
                dev.ConfigurationLoad_Response += response;
                dev.LoadConfiguration(new[] { "AddPlace,Home,52.520008,13.404954" });
                Assert.True(Ui.WaitFor(() => bCompleted, 10));
                // The first load has both a response and a completion listener; each response
                // keeps its line ending, as the expected AddPlace: Home stored\r\n shows.
                Assert.Contains("AddPlace: Home stored\r\n", lsResponses);

                // Only the completion listener stays for the second load, which runs the file with
                // DU,1, so that load has to reach completion with no response listener attached.
                dev.ConfigurationLoad_Response -= response;
                // This reset lets the wait below see the second load's completion rather than the
                // flag already set by the first load.
                bCompleted = false;
                dev.LoadConfiguration(File.ReadAllLines(sConfig));
                Assert.True(Ui.WaitFor(() => bCompleted, 20));
                // Office follows DU,1 in the file, so finding it in the device state shows the
                // load went past DU.
                Assert.Contains("\"Office\"", ws.DeviceState(sPort));
                dev.Dispose();
            }
        }

        [Fact]
        public void Settings_ShowsTheConfig_SavesTheChanges_AndRefreshesTheList()
        {
            using (Workspace ws = new Workspace())
            {
                string sPort = ws.Plug(Workspace.Owned);
                // COM5 is both an empty file and the configured ComPort, so the dialog is expected
                // to open with only COM5 checked; the steps then move the check to the plugged
                // port.
                File.WriteAllText(Path.Combine(ws.Dir, "COM5"), "");
                string sPassword = TrmCConfig.GetValue("DevicePassword");
                TrmCConfig.Set("ComPort", "COM5");
                try
                {
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        string sShownPassword = null;
                        bool bShownAutoDetect = false;
                        string sShownChecked = null;
                        // This step runs once FrmSettings is open: it records what the dialog
                        // shows, then sets password 4321, clears auto-detect, swaps the checked
                        // port and saves. It returns false while the dialog is not open yet.
                        Ui.Script(20, () =>
                        {
                            FrmSettings frmSettings = Ui.Open<FrmSettings>();
                            if (frmSettings == null) return false;
                            TextBox tbPassword = Ui.Field<TextBox>(frmSettings, "q_tbDevicePwd");
                            CheckBox ckbAutoDetect = Ui.Field<CheckBox>(frmSettings, "q_ckbAutoDetect");
                            CheckedListBox cklbPorts = Ui.Field<CheckedListBox>(frmSettings, "q_cklbPorts");
                            sShownPassword = tbPassword.Text;
                            bShownAutoDetect = ckbAutoDetect.Checked;
                            sShownChecked = string.Join(",", cklbPorts.CheckedItems.Cast<string>());
                            tbPassword.Text = "4321";
                            ckbAutoDetect.Checked = false;
                            cklbPorts.SetItemChecked(cklbPorts.Items.IndexOf("COM5"), false);
                            cklbPorts.SetItemChecked(cklbPorts.Items.IndexOf(sPort), true);
                            Ui.Call(frmSettings, "h_btnSave_Click", null, EventArgs.Empty);
                            return true;
                        });
                        Ui.Call(frm, "h_tspSettingsMenu_Click", null, EventArgs.Empty);
                        Assert.Equal(sPassword, sShownPassword);
                        Assert.True(bShownAutoDetect);
                        Assert.Equal("COM5", sShownChecked);
                        Assert.Equal("4321", TrmCConfig.GetValue("DevicePassword"));
                        Assert.Equal("False", TrmCConfig.GetValue("AutoDetect"));
                        Assert.Equal(sPort, TrmCConfig.GetValue("ComPort"));
                        string sLog = Ui.Log(frm);
                        // The log is cut at the first 1 Pelvotra/s found... line, so Searching
                        // Devices... must appear after the start-up search; that is, saving the
                        // settings started a new search.
                        Assert.Contains("Searching Devices...", sLog.Substring(sLog.IndexOf("1 Pelvotra/s found...")));
                        Assert.Equal(1, Devices(frm).Rows.Count);
                        frm.Close();
                    }
                }
                finally
                {
                    // Only the password is put back from a value read earlier; AutoDetect and
                    // ComPort are set to True and to an empty string.
                    TrmCConfig.Set("DevicePassword", sPassword);
                    TrmCConfig.Set("AutoDetect", "True");
                    TrmCConfig.Set("ComPort", "");
                }
            }
        }

        [Fact]
        public void SaveCustomLocations_ListsActivePlaces_SavesThem_AndRefusesAnEmptyName()
        {
            // A PC whose culture writes a decimal comma reads and saves the device's decimal points.
            CultureInfo ciOld = CultureInfo.CurrentCulture;
            // Setting DefaultThreadCurrentCulture also makes threads started later use de-DE, so
            // work done off the test thread parses and formats with the decimal comma too.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (Workspace ws = new Workspace())
                {
                    // There are two stored places, Home with fourth field 0050 and Old with 0000;
                    // the grid is expected to list one row and the file to hold Home alone.
                    ws.Plug("{\"owner\": true, \"places\": [[\"Home\", \"52.520008\", \"13.404954\", \"0050\"], [\"Old\", \"50.1\", \"8.6\", \"0000\"]]}");
                    string sFile = Path.Combine(ws.Dir, "Trip.CF");
                    using (FrmMain frm = new FrmMain())
                    {
                        frm.Show();
                        int nRows = -1;
                        bool bEmptyRefused = false;
                        string sMessage = null;
                        Ui.Script(30, () =>
                        {
                            frmConfig frmLocations = Ui.Open<frmConfig>();
                            // The step does nothing until the locations window shows the status
                            // Operation complete., so the grid is read only once that status is
                            // shown.
                            if (frmLocations == null || Ui.Field<ToolStripStatusLabel>(frmLocations, "tsslblConfig").Text != "Operation complete.")
                                return false;
                            nRows = Ui.Field<DataGridView>(frmLocations, "dgvCustomLocations").Rows.Count;
                            TextBox txtName = Ui.Field<TextBox>(frmLocations, "txtConfigName");
                            // An empty name must set Cancel in txtConfigName_Validating. The name
                            // is then set to Trip, and the step counts as done only if validation
                            // passes and btnSave_Click is clicked.
                            txtName.Text = "";
                            CancelEventArgs cea = new CancelEventArgs();
                            Ui.Call(frmLocations, "txtConfigName_Validating", txtName, cea);
                            bEmptyRefused = cea.Cancel;
                            // Mono's binding clears Cancel when it writes on validation, so the
                            // empty name is checked through the handler; "Trip" is written as Save
                            // would write it.
                            txtName.Text = "Trip";
                            return frmLocations.ValidateChildren() && Ui.Click(frmLocations, "btnSave_Click");
                        },
                            () => Ui.ChooseFile(sFile),
                            () => (sMessage = Ui.MessageBoxText()) != null,
                            () => { Ui.AnswerMessageBox(DialogResult.OK); return true; });
                        Ui.Call(frm, "saveDeviceConfigurationsToolStripMenuItem_Click", null, EventArgs.Empty);
                        Assert.Equal(1, nRows);
                        Assert.True(bEmptyRefused);
                        Assert.Equal("Configuration File Saved.", sMessage);
                        // The expected file has two // header lines, then one $PFST,AddPlace line
                        // per listed place with the decimal points kept, e.g. 52.520008, although
                        // the culture is de-DE.
                        Assert.Equal(new[] { "//T22 Custom Locations Configuration File", "//Configuration Name: Trip", "$PFST,AddPlace,Home,52.520008,13.404954" },
                            File.ReadAllLines(sFile));
                        frm.Close();
                    }
                }
            }
            finally
            {
                // Setting DefaultThreadCurrentCulture to null gives later threads the system
                // culture again; the test thread gets back the culture saved at the start.
                CultureInfo.DefaultThreadCurrentCulture = null;
                CultureInfo.CurrentCulture = ciOld;
            }
        }

        [Fact]
        public void SaveCustomLocations_ClosedWhileReading_StopsReading()
        {
            using (Workspace ws = new Workspace())
            {
                ws.Plug(Workspace.Owned);
                using (FrmMain frm = new FrmMain())
                {
                    frm.Show();
                    BackgroundWorker bgwReader = null;
                    Ui.Script(20, () =>
                    {
                        frmConfig frmLocations = Ui.Open<frmConfig>();
                        // The step waits for the status Getting Custom Locations, so the window is
                        // closed while the read is still under way.
                        if (frmLocations == null || Ui.Field<ToolStripStatusLabel>(frmLocations, "tsslblConfig").Text != "Getting Custom Locations")
                            return false;
                        // The worker is fetched before Close so that its IsBusy can still be
                        // checked after the window is gone; the final assertion needs it to stop
                        // after the close.
                        bgwReader = Ui.Field<BackgroundWorker>(frmLocations, "bgwConfig");
                        frmLocations.Close();
                        return true;
                    });
                    Ui.Call(frm, "saveDeviceConfigurationsToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.True(Ui.WaitFor(() => !bgwReader.IsBusy, 3));
                    frm.Close();
                }
            }
        }

        [Fact]
        public void DeviceConfiguration_ReadsUsersAndSettings()
        {
            using (Workspace ws = new Workspace())
            {
                string sPort = ws.Plug(Workspace.Owned);
                TrmCDevice dev = new TrmCDevice(sPort);
                // The test opens the port itself before handing the device to DeviceConfiguration.
                dev.SerialPort.Open();
                using (DeviceConfiguration conf = new DeviceConfiguration(dev))
                {
                    conf.GetUsers();
                    Assert.True(Ui.WaitFor(() => conf.Status == DeviceConfiguration.CommandStatus.Complete, 10));
                    Assert.True(conf.HasUsers);
                    Assert.Equal("+4917012345678", conf.DeviceUsers[1].Number);
                    Assert.Equal("1", conf.DeviceUsers[1].Level);

                    conf.GetSettings();
                    // Status already read Complete after GetUsers, so Complete alone could be met
                    // before the settings arrive; HasUserSettings ties the wait to this request.
                    Assert.True(Ui.WaitFor(() => conf.Status == DeviceConfiguration.CommandStatus.Complete && conf.HasUserSettings, 10));
                    Assert.Equal("On", conf.UserSettings["SleepMode"]);
                    Assert.Equal("60", conf.UserSettings["PeriodicTime"]);

                    // Asked again, the users come from the new reply alone.
                    conf.GetUsers();
                    Assert.True(Ui.WaitFor(() => conf.Status == DeviceConfiguration.CommandStatus.Complete, 10));
                    Assert.Equal(new[] { 1 }, conf.DeviceUsers.Keys.ToArray());
                }
                dev.Dispose();
            }
        }
    }
}
