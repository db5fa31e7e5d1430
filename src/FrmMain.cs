/*
 * Lists the devices found on serial ports, lets the user pick a firmware file and a configuration
 * file, and loads them onto every listed device in turn. Everything that happens is written to a
 * log box, and each new log line is also appended to a status log file. ListDevices fills _devs
 * and a DataTable bound to the grid. Picking a grid row sets m_devCurrentSelected, which the
 * command, debug-log, update and location dialogs use. For each device, a worker thread runs the
 * flash and raises completion events that set m_b flags. The form's timer polls those flags to
 * drive the progress dialog and then the configuration phase. WndProc re-lists devices when the
 * count of matching hardware entries changes.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Pelvotra.KeyManager;
using Pelvotra.Manager.Properties;
using Timer = System.Windows.Forms.Timer;

namespace Pelvotra.Manager
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Used with Invoke to run CloseProgress on the progress dialog's thread when a flash
        /// completion handler fires on another thread.
        /// </summary>
        private delegate void DCloseForm();

        private delegate void DInvokeMessage(string sMessage);

        /// <summary>
        /// Matches SetLogHandler, so SetLog can Invoke it with the entry and its colour when it is
        /// called off the UI thread.
        /// </summary>
        private delegate void DRichTextBoxInvokeHandler(string Entry, Color fontColor);

        /// <summary>
        /// Column names of m_dtDeviceList. The grid generates its columns from the table, so
        /// ShowOnGrid, the cell lookups and the DataTable.Select filters all find columns by these
        /// exact strings.
        /// </summary>
        private const string c_sColDevCom = "TrmDC_Com";
        private const string c_sColDevFWVersion = "TrmDC_DeviceFWVersion";
        private const string c_sColDevID = "TrmDC_ID";
        private const string c_sColDevIMEI = "TrmDC_DeviceIMEI";
        private const string c_sColDevLDVersion = "TrmDC_LDVersion";
        private const string c_sColDevLFVersion = "TrmDC_LFVersion";
        private const string c_sColDevName = "TrmDC_DeviceName";
        private const string c_sColImage = "TrmDC_DeviceIcon";
        /// <summary>
        /// Key given to RC4Engine in ReadAndDecryptKeyFile for every key file that CheckKey reads.
        /// </summary>
        internal const string c_sDefaultEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// File looked for in the firmware file's folder when the KeyFilePath setting is empty.
        /// </summary>
        internal const string c_sDefaultKeyFileName = "Key.keyx";
        /// <summary>
        /// Points at CloseProgress. The flash completion handlers pass it to ucProgress.Invoke.
        /// </summary>
        private readonly DCloseForm dCloseFormProg;
        private readonly DInvokeMessage dSetErrorMessageBox;
        private readonly DInvokeMessage dSetOkayMessageBox;
        private readonly Assembly assemCurrentAssembly;
        /// <summary>
        /// Reset to false before each configuration load.
        /// </summary>
        private bool m_bCompletedConfiguration;
        /// <summary>
        /// Set by h_dev_FlashFileHWLoadCompleted when the retry flash fails. The tick handler then
        /// marks the load finished and stops the timer.
        /// </summary>
        private bool m_bFlashHWNoWaitFirmwareLoadFailed;
        /// <summary>
        /// Set by h_dev_FlashFileLoadCompleted when the first flash fails. The tick handler reacts
        /// by starting the LoadHWFirmware retry thread and clearing the flag, so the retry starts
        /// only once per failure.
        /// </summary>
        private bool m_bFlashSoftFirmwareLoadFailed;
        /// <summary>
        /// True while ListDevices runs, so a device-change message that arrives meanwhile does not
        /// start a second listing.
        /// </summary>
        private bool m_bListDevicesCalled;
        /// <summary>
        /// After the progress dialog closes, h_btnLoad_Click pumps messages until this becomes
        /// true. The tick handler and the unplug branches set it.
        /// </summary>
        private bool m_bLoadFirmwareFinished;
        /// <summary>
        /// Set only when a flash reports exit code 0. Until then, the tick handler keeps advancing
        /// by one percent per tick and never enters its finishing branch.
        /// </summary>
        private bool m_bLoadFirmwareSoftwareFinished;

        /// <summary>
        /// Makes sure Application.Restart is requested at most once, even if several unplug paths
        /// fire.
        /// </summary>
        private bool m_bRestart;

        private bool m_bStartedLoadingConfiguration;
        /// <summary>
        /// Together with m_bWillLoadFirmware, this picks the branch of h_tmProgress_Tick. The
        /// configuration branch runs only when this is true and the firmware flag is false.
        /// </summary>
        private bool m_bWillLoadConfig;
        private bool m_bWillLoadFirmware;
        /// <summary>
        /// The device being loaded now. h_btnLoad_Click sets it on each loop pass, and the worker
        /// threads, flash handlers, configuration handlers and the tick all read it.
        /// </summary>
        private TrmCDevice m_devCurrentDevLoad;

        /// <summary>
        /// The device behind the selected grid row, found by matching the ID column in
        /// h_dgvDeviceList_SelectionChanged. If no device matches, it keeps its previous value.
        /// </summary>
        private TrmCDevice m_devCurrentSelected;
        private readonly DRichTextBoxInvokeHandler m_dInvokeSetLog;
        /// <summary>
        /// Rebuilt on every ListDevices call. When it has no rows, the Load button stays disabled.
        /// </summary>
        private DataTable m_dtDeviceList;
        private readonly Image m_imgT22;
        private readonly Image m_imgWarning;
        /// <summary>
        /// Row count of the last listing. WndProc compares it with the number of hardware entries
        /// to decide whether to list again.
        /// </summary>
        private int m_nDeviceCount;

        /// <summary>
        /// Index reported by the latest configuration response. Divided by m_nTotalConfiguration in
        /// the tick handler to give the percentage.
        /// </summary>
        private int m_nLoadedConfiguration;
        /// <summary>
        /// Progress value pushed to ucProgress on each tick. It is reset to 0 before each phase.
        /// </summary>
        private int m_nPercent;
        /// <summary>
        /// Number of commands read from the configuration file. Zero keeps the shown percentage at
        /// 0.
        /// </summary>
        private int m_nTotalConfiguration;

        /// <summary>
        /// Non-null while a hover popup is open. h_dgvDeviceList_CellMouseEnter opens no second
        /// popup until CellMouseLeave closes this one and clears the field.
        /// </summary>
        private Popup m_popDeviceInfo;
        private readonly string m_sDriverName;
        private string m_sProgressStatus;
        private readonly TrmCEventsLogger m_trmEventsLogger;
        private readonly TrmCHardwareHelper m_trmHardwareHelper;
        /// <summary>
        /// Worker that runs LoadFirmware or LoadHWFirmware. The worker suspends itself through this
        /// field, and the flash handlers and h_btnLoad_Click resume or abort it through the same
        /// field.
        /// </summary>
        private Thread m_thrdFirmwareLoad;
        /// <summary>
        /// Kept after a non-OK close so WndProc can tell, through IsHandleCreated, whether a
        /// command dialog is still alive when a device disappears.
        /// </summary>
        private FrmCommand frmSndCmd;
        /// <summary>
        /// Set only while the update-check dialog is in use, for the same unplug check in WndProc.
        /// </summary>
        private TrmCheckFirmwareUpdate frmCheckFirmware;

        /// <summary>
        /// Fields get their defaults before InitializeComponent creates the controls. The Load
        /// handler, the log delegate and the resource images are set up after it, so nothing
        /// touches a control before it exists.
        /// </summary>
        public FrmMain()
        {
            assemCurrentAssembly = null;
            m_imgWarning = null;
            m_imgT22 = null;
            m_bCompletedConfiguration = false;
            m_trmEventsLogger = new TrmCEventsLogger();
            m_nDeviceCount = 0;
            m_sDriverName = string.Empty;
            m_nPercent = 0;
            m_sProgressStatus = "";
            m_bLoadFirmwareFinished = false;
            m_bLoadFirmwareSoftwareFinished = false;
            m_bWillLoadFirmware = false;
            m_bWillLoadConfig = false;
            m_devCurrentDevLoad = null;
            m_devCurrentSelected = null;
            m_nLoadedConfiguration = 0;
            m_nTotalConfiguration = 0;
            m_bStartedLoadingConfiguration = false;
            m_bListDevicesCalled = false;
            m_bRestart = false;
            m_bFlashSoftFirmwareLoadFailed = false;
            m_bFlashHWNoWaitFirmwareLoadFailed = false;
            // InitializeComponent creates the container right below, so this null is overwritten
            // at once.
            components = null;
            m_trmHardwareHelper = new TrmCHardwareHelper();
            InitializeComponent();
            // Attached here, so the first device listing runs when the form loads rather than
            // during construction.
            Load += h_FrmMain_Load;
            m_dInvokeSetLog = SetLogHandler;
            dCloseFormProg = CloseProgress;
            assemCurrentAssembly = Assembly.GetExecutingAssembly();
            // The embedded resource names must match the project's resource names exactly,
            // including the default namespace prefix.
            m_imgWarning =
                Image.FromStream(
                    assemCurrentAssembly.GetManifestResourceStream("Pelvotra.Manager.Resources.warning.ico"));
            m_imgT22 =
                Image.FromStream(
                    assemCurrentAssembly.GetManifestResourceStream("Pelvotra.Manager.Resources.t22icon.jpg"));
            m_sDriverName = TrmCConfig.GetValue(TrmSAppSettingsKeys.DriverName);
        }

        private void aboutPelvotraManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmAboutBox().ShowDialog();
        }

        /// <summary>
        /// Returns true only when the key file exists, decrypts to text that starts with one of the
        /// expected prefixes, and the validator returns a result of 0 for this device's IMEI. Every
        /// failure writes one red log line for the device and returns false, and h_btnLoad_Click
        /// then stops the whole load.
        /// </summary>
        private bool CheckKey(string sKeyPath, TrmCDevice dev)
        {
            if (File.Exists(sKeyPath))
            {
                string sKeyObj = ReadAndDecryptKeyFile(sKeyPath);
                if (sKeyPath.Length <= 0)
                {
                    SetLog(
                        m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName,
                            "Error: Loading failed due to corrupted key file."),
                        Color.Red);
                    return false;
                }
                // ReadAndDecryptKeyFile returns an empty string on any failure, and an empty
                // string fails all three StartsWith tests. So a file that cannot be decrypted is
                // reported as corrupted here.
                if (!sKeyObj.StartsWith("IMEI=") && !sKeyObj.StartsWith("Date=") && !sKeyObj.StartsWith("\r\n"))
                {
                    SetLog(
                        m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName,
                            "Error: Loading failed due to corrupted key file."),
                        Color.Red);
                    return false;
                }
                TrmEValidationKeyMethod enumValMethod = TrmCKeyValidator.GetValidationMethod(sKeyObj);
                // "0" marks that no date is supplied and becomes an empty string below. A date in
                // yyyyMMdd form, eight digits, is used only for the DateOnly and Both methods, and
                // only when TrmCUtility.GetTime returns a value later than DateTime.MinValue.
                string sInputCurrentDate = "0";
                switch (enumValMethod)
                {
                    case TrmEValidationKeyMethod.DateOnly:
                    case TrmEValidationKeyMethod.Both:
                        if (TrmCUtility.GetTime() > DateTime.MinValue)
                        {
                            sInputCurrentDate = string.Format("{0:yyyyMMdd}", DateTime.Now);
                        }
                        break;
                }
                if (sInputCurrentDate == "0")
                {
                    sInputCurrentDate = string.Empty;
                }
                TrmEValidationKeyResult enumKeyResult = TrmCKeyValidator.ValidateKey(sKeyObj, dev.IMEI,
                    sInputCurrentDate,
                    enumValMethod);

                string sResult = "";
                // The result is tested as bit flags. If both Expired and InvalidIMEI are set, the
                // two messages are joined into one log line.
                if ((enumKeyResult & TrmEValidationKeyResult.Expired) == TrmEValidationKeyResult.Expired)
                {
                    sResult += "Error: Loading failed due to your key is expired.";
                }
                if ((enumKeyResult & TrmEValidationKeyResult.InvalidIMEI) == TrmEValidationKeyResult.InvalidIMEI)
                {
                    sResult += "Error: Loading failed due to your key is not valid for this Pelvotra/s.";
                }
                // Any nonzero result fails, including bits not tested above. In that case sResult
                // can be empty and the red log line carries no message text.
                if ((int) enumKeyResult != 0)
                {
                    SetLog(m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName, sResult), Color.Red);
                    return false;
                }
                return true;
            }
            SetLog(
                m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName, "Error: Loading failed. Key does not exists."),
                Color.Red);
            return false;
        }

        /// <summary>
        /// Runs through dCloseFormProg on the progress dialog's own thread.
        /// </summary>
        private void CloseProgress()
        {
            if (ucProgress != null)
            {
                ucProgress.Close();
            }
        }

        private void DoFinishLoading()
        {
            if (ucProgress != null)
            {
                ucProgress.Close();
            }
        }

        /// <summary>
        /// Switches the controls that need a selected device. The update-check link follows the
        /// send-command link both here and through h_lnkSendCmd_EnabledChanged.
        /// </summary>
        private void EnableDisableAll(bool bEnable)
        {
            q_lnkSendCmd.Enabled = bEnable;
            q_lnkCheckForUpdates.Enabled = q_lnkSendCmd.Enabled;
            q_mnuSendDebugLog.Enabled = bEnable;
            q_tbSendCommand.Enabled = bEnable;
            q_btnSendCommand.Enabled = bEnable;
            saveDeviceConfigurationsToolStripMenuItem.Enabled = bEnable;
        }

        /// <summary>
        /// Load is enabled only when the device table is not empty and at least one of the two file
        /// paths is filled in. Before the first listing the table is null and the first test is
        /// skipped. Example: two devices listed and only a configuration path entered gives an
        /// enabled button.
        /// </summary>
        private void EnableDisableLoadBtn()
        {
            if (m_dtDeviceList != null && m_dtDeviceList.Rows.Count <= 0)
            {
                q_btnLoad.Enabled = false;
                return;
            }
            if (q_tbConfig.Text.Length <= 0 && q_tbFirmWare.Text.Length <= 0)
            {
                q_btnLoad.Enabled = false;
                return;
            }
            q_btnLoad.Enabled = true;
        }

        /// <summary>
        /// Both browse buttons share this handler, and the sender picks the filter and the text box
        /// that receives the path. With a configured extension of cfg, the first filter entry
        /// becomes "*.cfg".
        /// </summary>
        private void h_BrowseFiles_Click(object sender, EventArgs e)
        {
            if (sender == q_btnBrowseConfig)
            {
                ShowFileDialog(string.Format("Pelvotra Configuration Files (*.{0})|*.{0}|All files (*.*)|*.*",
                    TrmCConfig.GetValue(TrmSAppSettingsKeys.ConfigFileExtension)), q_tbConfig);
                return;
            }
            if (sender == q_btnBrowseFirmware)
            {
                ShowFileDialog("Pelvotra Firmware Files (*.bin)|*.bin|All files (*.*)|*.*", q_tbFirmWare);
            }
        }

        /// <summary>
        /// Checks the paths that were filled in, then handles each discovered device in turn on the
        /// UI thread. For each one it checks the battery, flashes firmware on a worker thread
        /// behind a modal progress dialog, then loads the configuration. A failed key or battery
        /// check returns at once, so the remaining devices are not processed.
        /// </summary>
        private void h_btnLoad_Click(object sender, EventArgs e)
        {
            try
            {
                q_btnLoad.Enabled = false;
                // Removes the configuration handlers from the previous device, so its late events
                // do not write to the log or move the progress counters.
                if (m_devCurrentDevLoad != null)
                {
                    m_devCurrentDevLoad.ConfigurationLoad_Completed -= h_devCurrentDevLoad_ConfigurationLoad_Completed;
                    m_devCurrentDevLoad.ConfigurationLoad_SendingCommand -=
                        h_devCurrentDevLoad_ConfigurationLoad_SendingCommand;
                    m_devCurrentDevLoad.ConfigurationLoad_Response -= h_devCurrentDevLoad_ConfigurationLoad_Response;
                }
                // Only a filled-in path is checked for existence. An empty path means that part of
                // the load is skipped.
                if (q_tbFirmWare.Text.Length > 0 && !File.Exists(q_tbFirmWare.Text))
                {
                    MessageBox.Show("Firmware file does not exists. Loading of firmware cannot continue.", "Firmware Load",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if (q_tbConfig.Text.Length > 0 && !File.Exists(q_tbConfig.Text))
                {
                    MessageBox.Show("Config file does not exists. Loading of configuration/s cannot continue.", "Configuration/s Load",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            } catch {
                MessageBox.Show("Invalid firmware and/or configuration file path. Please check your input and try again.", "Error Loading", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return; 
            }

                foreach (TrmCDevice value in _devs.Values)
                {
                    // LoadFirmware and LoadHWFirmware suspend themselves after starting a flash,
                    // so a worker from the previous device or click may still be suspended. If
                    // Abort throws on a suspended thread, the thread is resumed and then aborted.
                    if (m_thrdFirmwareLoad != null && m_thrdFirmwareLoad.ThreadState == System.Threading.ThreadState.Suspended)
                    {
                        try
                        {
                            m_thrdFirmwareLoad.Abort();
                        } catch (Exception) {
                            m_thrdFirmwareLoad.Resume();
                            m_thrdFirmwareLoad.Abort();
                        }
                    }
                    // Marked as background, so a worker that stays suspended does not keep the
                    // process alive on exit.
                    m_thrdFirmwareLoad = new Thread(LoadFirmware) {IsBackground = true};
                    m_devCurrentDevLoad = value;
                    // Removing the handler before adding it keeps the timer's handler attached
                    // exactly once, even though this runs on every loop pass.
                    q_tmProgress.Tick -= h_tmProgress_Tick;
                    m_bLoadFirmwareFinished = false;
                    m_nPercent = 0;
                    // At 800 ms per tick and one percent per tick, the firmware bar takes about 72
                    // seconds to reach 90 percent (90 × 0.8 s) if the flash has not finished
                    // first.
                    q_tmProgress.Interval = 800;
                    q_tmProgress.Tick += h_tmProgress_Tick;
                    q_tmProgress.Start();
                    ucProgress = new TrmUCProgress {IsMarquee = false};
                    m_sProgressStatus = "Checking Battery...";
                    m_bWillLoadConfig = q_tbConfig.Text.Length > 0;
                    if (q_tbFirmWare.Text.Length > 0)
                    {
                        SetLog(
                            m_trmEventsLogger.FormatLog(value.IMEI, value.PortName,
                                string.Format("Started loading firmware {1} to {0}", value.IMEI, q_tbFirmWare.Text)));
                    }
                    // A device without an IMEI goes ahead even when the battery check fails.
                    // IsBatteryOkForLoad logs the failure only for devices that have an IMEI.
                    bool isBatteryOk = IsBatteryOkForLoad(value.ID);
                    if (isBatteryOk || (!isBatteryOk && value.IMEI.Length <= 0))
                    {
                        if (q_tbFirmWare.Text.Length > 0)
                        {
                            m_bWillLoadFirmware = true;
                            // The KeyFilePath setting is written by the update-check dialog. When
                            // it is empty, the key must sit next to the firmware. Example:
                            // C:\fw\a.bin gives C:\fw\Key.keyx.
                            string sFileKey = TrmCConfig.GetValue("KeyFilePath");
                            if (sFileKey.Length <= 0)
                            {
                                var trmFileInfo = new FileInfo(q_tbFirmWare.Text);
                                sFileKey = Path.Combine(trmFileInfo.Directory.FullName, c_sDefaultKeyFileName);
                            }
                            if (CheckKey(sFileKey, value))
                            {
                                // ShowDialog blocks here until the tick handler or a failure
                                // handler closes the dialog, while the worker flashes in the
                                // background.
                                m_thrdFirmwareLoad.Start(q_tbFirmWare.Text);
                                ucProgress.ShowDialog(this);

                                // The dialog can close before the finished flag is set, so
                                // messages keep being pumped and the timer keeps ticking until it
                                // is.
                                while (!m_bLoadFirmwareFinished)
                                {
                                    Application.DoEvents();
                                }
                            } else {
                                // A failed key check stops the timer and ends the whole loop, so
                                // later devices are not loaded.
                                m_nPercent = 0;
                                q_tmProgress.Stop();
                                return;
                            }
                        }
                        if (q_tbConfig.Text.Length > 0)
                        {
                            // Switches the flags so the tick handler runs its configuration
                            // branch. The 10 ms interval lets the percentage follow each command
                            // response closely.
                            m_bCompletedConfiguration = false;
                            m_bWillLoadConfig = true;
                            m_bWillLoadFirmware = false;
                            q_tmProgress.Interval = 10;
                            q_tmProgress.Start();
                            m_nPercent = 0;
                            // Only starts the send. Progress then arrives through the
                            // ConfigurationLoad events, which update m_nLoadedConfiguration.
                            LoadConfiguration(q_tbConfig.Text);
                            // The firmware flag was cleared just above, so this branch runs every
                            // time. A fresh progress dialog is shown modally until the tick
                            // handler closes it at 100 percent.
                            if (!m_bWillLoadFirmware)
                            {
                                if (ucProgress == null)
                                {
                                    ucProgress.ShowDialog(this);
                                } else {
                                    ucProgress = new TrmUCProgress();
                                    ucProgress.IsMarquee = false;
                                    ucProgress.ShowDialog(this);
                                }
                            }
                        }
                    } else { 
                        // The battery is too low, or could not be read, for a device that has an
                        // IMEI. The timer is stopped and no further devices are loaded.
                        m_nPercent = 0;
                        q_tmProgress.Stop();
                        return;
                    }
                }
        }

        private void h_btnSend_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Completion of the retry flash started by LoadHWFirmware. It is raised by the device and
        /// may arrive off the UI thread, which is why the dialog is closed through Invoke. On exit
        /// code 0 it sets the success flag and resumes the suspended worker.
        /// </summary>
        private void h_dev_FlashFileHWLoadCompleted(object sender, TrmEAFlashLoadCompleteEventArgs trmfwea)
        {
            Thread.Sleep(2000);
            if (trmfwea.ExitCode != 0)
            {
                // Exit code 61453 is treated as an unplugged device. The handler logs the failure,
                // closes the dialog, releases the wait loop in h_btnLoad_Click, waits 3 seconds
                // and restarts the application once.
                if (trmfwea.ExitCode == 61453)
                {
                    SetLog(
                        m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                            "Error: Firmware Loading failed. Device was unplugged. Error code: " +
                            trmfwea.ExitCode + "."),
                        Color.Red);
                    SetLog(
                        m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                            "A device has been unplugged while it is still in use, this might cause a problem. Pelvotra Manager needs to restart."),
                        Color.Red);
                    m_bFlashSoftFirmwareLoadFailed = true;
                    q_tmProgress.Stop();
                    if (ucProgress != null)
                    {
                        ucProgress.Invoke(dCloseFormProg);
                    }
                    m_bLoadFirmwareFinished = true;
                    m_bFlashHWNoWaitFirmwareLoadFailed = true;
                    Thread.Sleep(3000);
                    if (!m_bRestart)
                    {
                        Application.Restart();
                        m_bRestart = true;
                    }
                    return;
                }
                else
                {
                    // Any other nonzero code stops the timer, closes the progress dialog on the
                    // dialog's thread, and sets the retry-failure flag.
                    SetLog(
                        m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                            "Error: Loading failed using retry (HWNOWAIT) method. Flashtool return code is " + trmfwea.ExitCode +
                            "."),
                        Color.Red);
                    q_tmProgress.Stop();
                    if (ucProgress.InvokeRequired)
                    {
                        ucProgress.Invoke(dCloseFormProg);
                    }
                    else
                    {
                        ucProgress.Close();
                    }
                    m_bFlashHWNoWaitFirmwareLoadFailed = true;
                    return;
                }
            }
            m_bLoadFirmwareSoftwareFinished = true;
            // Wakes the worker that suspended itself in LoadHWFirmware after it started the flash.
            m_thrdFirmwareLoad.Resume();
        }

        /// <summary>
        /// Completion of the first flash started by LoadFirmware. A generic failure only sets
        /// m_bFlashSoftFirmwareLoadFailed and leaves the dialog and timer running, so the next tick
        /// starts the LoadHWFirmware retry. On success this handler does not resume the suspended
        /// worker. The next Load click finds that worker suspended and aborts it.
        /// </summary>
        private void h_dev_FlashFileLoadCompleted(object sender, TrmEAFlashLoadCompleteEventArgs trmfwea)
        {
            Thread.Sleep(2000);
            if (trmfwea.ExitCode != 0)
            {
                if (trmfwea.ExitCode == 61453)
                {
                    SetLog(
                        m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                            "Error: Firmware Loading failed. Device was unplugged. Error code: " +
                            trmfwea.ExitCode + "."),
                        Color.Red);
                    SetLog(
                        m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                            "A device has been unplugged while it is still in use, this might cause a problem. Pelvotra Manager needs to restart."),
                        Color.Red);
                    m_bFlashSoftFirmwareLoadFailed = true;
                    q_tmProgress.Stop();
                    if (ucProgress != null)
                    {
                        ucProgress.Invoke(dCloseFormProg);
                    }
                    m_bLoadFirmwareFinished = true;
                    m_bFlashSoftFirmwareLoadFailed = true;
                    Thread.Sleep(3000);
                    if (!m_bRestart)
                    {
                        Application.Restart();
                        m_bRestart = true;
                    }
                    return;
                }
                else
                {
                    SetLog(
                        m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                            "Error: Loading failed using regular (SOFT) method. Flashtool return code is " + trmfwea.ExitCode +
                            "."),
                        Color.Red);
                    m_bFlashSoftFirmwareLoadFailed = true;
                    return;
                }
            }
            m_bLoadFirmwareSoftwareFinished = true;
        }

        /// <summary>
        /// Setting the percentage to 100 makes the next tick close the progress dialog and stop the
        /// timer. The counters are reset and the port is closed so the device is released.
        /// </summary>
        private void h_devCurrentDevLoad_ConfigurationLoad_Completed(object sender, EventArgs e)
        {
            SetLog(
                m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                    "Configuration Load Completed."));
            m_nPercent = 100;
            if (m_devCurrentDevLoad != null)
            {
                m_nLoadedConfiguration = 0;
                m_nTotalConfiguration = 0;
                m_devCurrentDevLoad.SerialPort.Close();
            }
        }

        private void h_devCurrentDevLoad_ConfigurationLoad_Response(object sender, ConfigLoadSendCommandEventArgs cfgea)
        {
            // The reported index is the count of commands done so far, and the tick handler turns
            // it into the percentage.
            m_nLoadedConfiguration = cfgea.Index;
            SetLog(m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                m_trmEventsLogger.FormatLogConfigurationLoadResponse(cfgea.Response)));
        }

        private void h_devCurrentDevLoad_ConfigurationLoad_SendingCommand(object sender, ConfigLoadSendCommandEventArgs cfgea)
        {
            SetLog(m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                m_trmEventsLogger.FormatLogConfigurationLoading(cfgea.Command)));
        }

        private void h_devMgr_DeviceDetecting(object sender, string sPort)
        {
            // Raised for each port during ListDevices. The port name is upper-cased for the log.
            SetLog(m_trmEventsLogger.FormatLog("Pelvotra Port Found: " + sPort.ToUpper()));
        }

        /// <summary>
        /// Opens a hover popup with the row's details only when none is open, the info tab, which
        /// shows the same data, is not selected, and the pointer is on the first two columns (icon
        /// and IMEI). The row is found by its IMEI. Two rows that both read "Unknown" give two
        /// matches, so no popup appears for them.
        /// </summary>
        private void h_dgvDeviceList_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (m_popDeviceInfo == null)
            {
                if (q_tbctrlMain.SelectedTab != q_tbpgInfo)
                {
                    if (e.ColumnIndex == 0 || e.ColumnIndex == 1)
                    {
                        DataRow[] rows =
                            m_dtDeviceList.Select(c_sColDevIMEI + "='" +
                                                  q_dgvDeviceList.Rows[e.RowIndex].Cells[c_sColDevIMEI].Value + "'");
                        if (rows.Length == 1)
                        {
                            ucDevInfo = new TrmUCDeviceInfoToolTip();
                            ucDevInfo.DeviceName = rows[0][c_sColDevName].ToString();
                            ucDevInfo.IMEI = rows[0][c_sColDevIMEI].ToString();
                            ucDevInfo.FirmwareVersion = rows[0][c_sColDevFWVersion].ToString();
                            ucDevInfo.LDVersion = rows[0][c_sColDevLDVersion].ToString();
                            ucDevInfo.LFVersion = rows[0][c_sColDevLFVersion].ToString();
                            ucDevInfo.ComPort = rows[0][c_sColDevCom].ToString();
                            m_popDeviceInfo = new Popup(ucDevInfo);
                            var rect = q_dgvDeviceList.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                            // Shifts the popup 24 px right and 8 px down from the cell's top-left
                            // corner.
                            rect.X += 24;
                            rect.Y += 8;
                            m_popDeviceInfo.Show(q_dgvDeviceList, rect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the field lets the next CellMouseEnter open a new popup.
        /// </summary>
        private void h_dgvDeviceList_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (m_popDeviceInfo != null)
            {
                m_popDeviceInfo.Close();
                m_popDeviceInfo = null;
            }
        }

        private void h_dgvDeviceList_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        /// <summary>
        /// Fills the info panel from the selected row and picks the matching TrmCDevice by
        /// comparing the ID column with device IDs, ignoring case. With no selection it clears the
        /// panel and disables the device controls.
        /// </summary>
        private void h_dgvDeviceList_SelectionChanged(object sender, EventArgs e)
        {
            // Setting DataSource to null in ListDevices empties the grid, so this branch runs
            // during every re-listing.
            if (q_dgvDeviceList.SelectedRows.Count <= 0)
            {
                q_trmUCDeviceInfo.DeviceName = string.Empty;
                q_trmUCDeviceInfo.IMEI = string.Empty;
                q_trmUCDeviceInfo.FirmwareVersion = string.Empty;
                q_trmUCDeviceInfo.LDVersion = string.Empty;
                q_trmUCDeviceInfo.LFVersion = string.Empty;
                q_trmUCDeviceInfo.ComPort = string.Empty;
                EnableDisableAll(false);
                q_mnuItemSendCommand.Enabled = false;
                return;
            }
            q_lnkSendCmd.Enabled = true;
            q_mnuSendDebugLog.Enabled = true;
            q_mnuItemSendCommand.Enabled = true;
            saveDeviceConfigurationsToolStripMenuItem.Enabled = true;
            // The row is found by IMEI. If duplicate "Unknown" IMEIs match more than one row, the
            // info panel is left as it was, while the device itself is still matched by ID below.
            DataRow[] rows =
                m_dtDeviceList.Select(c_sColDevIMEI + "='" +
                                      q_dgvDeviceList.Rows[q_dgvDeviceList.SelectedRows[0].Index].Cells[c_sColDevIMEI]
                                          .Value + "'");
            if (rows.Length == 1)
            {
                q_trmUCDeviceInfo.DeviceName = rows[0][c_sColDevName].ToString();
                q_trmUCDeviceInfo.IMEI = rows[0][c_sColDevIMEI].ToString();
                q_trmUCDeviceInfo.FirmwareVersion = rows[0][c_sColDevFWVersion].ToString();
                q_trmUCDeviceInfo.LDVersion = rows[0][c_sColDevLDVersion].ToString();
                q_trmUCDeviceInfo.LFVersion = rows[0][c_sColDevLFVersion].ToString();
                q_trmUCDeviceInfo.ComPort = rows[0][c_sColDevCom].ToString();
            }

            foreach (TrmCDevice objTrmCDevice in _devs.Values)
            {
                if (objTrmCDevice.ID.ToString().ToUpper() == q_dgvDeviceList.SelectedRows[0].Cells[c_sColDevID].Value.ToString().ToUpper())
                {
                    m_devCurrentSelected = objTrmCDevice;
                    break;
                }
            }
        }

        private void h_Form_Closed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// The warning image goes in first, because the command dialog later copies it from
        /// q_pbWarning. The button state is set before the first device listing.
        /// </summary>
        private void h_FrmMain_Load(object sender, EventArgs e)
        {
            q_pbWarning.Image = m_imgWarning;
            EnableDisableLoadBtn();
            SetLog(m_trmEventsLogger.FormatLog("Application Started..."));
            ListDevices();
        }

        /// <summary>
        /// Echoes dialog traffic into the main log under the selected device's IMEI and port.
        /// </summary>
        private void h_frmSndCmd_SendCommand_DataReceived(object sender, string DataReceived)
        {
            string sLog = m_trmEventsLogger.FormatLogDataResponse(DataReceived);
            SetLog(m_trmEventsLogger.FormatLog(m_devCurrentSelected.IMEI, m_devCurrentSelected.PortName, sLog));
        }

        private void h_frmSndCmd_SendCommand_DataSent(object sender, string sCommand)
        {
            string sLog = m_trmEventsLogger.FormatLogDataSent(sCommand);
            SetLog(m_trmEventsLogger.FormatLog(m_devCurrentSelected.IMEI, m_devCurrentSelected.PortName, sLog));
        }

        private void h_lnkRefresh_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // ListDevices runs synchronously, so the link stays disabled for the whole scan and a
            // second click cannot start another.
            lnkRefresh.Enabled = false;
            ListDevices();
            lnkRefresh.Enabled = true;
        }

        /// <summary>
        /// Removes the old dialog's handlers before a new dialog is created, so entries are not
        /// logged twice. While the dialog is open, the device writes received data into the log
        /// box. Only an OK result removes the dialog's handlers from the device, disposes the
        /// dialog and closes the port. Any other result leaves frmSndCmd set, which WndProc checks.
        /// </summary>
        private void h_lnkSendCmd_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (frmSndCmd != null)
            {
                frmSndCmd.SendCommand_SendingCommand -= h_frmSndCmd_SendCommand_DataSent;
                frmSndCmd.SendCommand_DataReceived -= h_frmSndCmd_SendCommand_DataReceived;
            }
            frmSndCmd = new FrmCommand();
            frmSndCmd.Text = "Send Command to " + m_devCurrentSelected.Name + "(" + m_devCurrentSelected.IMEI + ")";
            frmSndCmd.Device = m_devCurrentSelected;
            frmSndCmd.WarningMessage = q_pbWarning.Image;
            frmSndCmd.SendCommand_SendingCommand += h_frmSndCmd_SendCommand_DataSent;
            frmSndCmd.SendCommand_DataReceived += h_frmSndCmd_SendCommand_DataReceived;
            m_devCurrentSelected.ControlToUpdateDataReceived = q_rtbLogs;
            if (frmSndCmd.ShowDialog(this) == DialogResult.OK)
            {
                m_devCurrentSelected.SendCommand_DataReceived -= frmSndCmd.h_trmDev_SendCommand_DataReceived;
                m_devCurrentSelected.SendCommand_SendingCommand -= frmSndCmd.h_trmDev_SendCommand_DataSent;
                frmSndCmd.Dispose();
                frmSndCmd = null;
                m_devCurrentSelected.SerialPort.Close();
                GC.Collect();
            }
        }

        private void h_mnuItemRefreshList_Click(object sender, EventArgs e)
        {
            // Delegates to the link handler. The null event args are never read there.
            h_lnkRefresh_LinkClicked(this, null);
        }

        private void h_mnuItemSendCommand_Click(object sender, EventArgs e)
        {
            h_lnkSendCmd_LinkClicked(this, null);
        }

        private void h_mnuSendDebugLog_Click(object sender, EventArgs e)
        {
            // Stops the device writing received data into the log box. The debug dialog's text
            // still reaches the log through h_trmUcSendDebugLog_DebugLogTextChanged.
            if (m_devCurrentSelected != null)
            {
                m_devCurrentSelected.ControlToUpdateDataReceived = null;
            }
            var ucSendDebugProg = new TrmUCDebugLogProgress();
            ucSendDebugProg.Device = m_devCurrentSelected;
            ucSendDebugProg.DebugLogTextChanged += h_trmUcSendDebugLog_DebugLogTextChanged;
            ucSendDebugProg.ShowDialog();
        }

        private void h_tbFiles_TextChanged(object sender, EventArgs e)
        {
            EnableDisableLoadBtn();
        }

        private void h_tbSendCommand_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void h_tbSendCommand_TextChanged(object sender, EventArgs e)
        {
            if (q_tbSendCommand.Text.Length <= 0)
            {
                q_btnSendCommand.Enabled = false;
                return;
            }
            q_btnSendCommand.Enabled = true;
        }

        /// <summary>
        /// Polled by q_tmProgress on the UI thread. In the firmware branch, the bar climbs one
        /// percent per tick until the flash succeeds and the bar is past 90. It then steps up to
        /// 100, refreshes the device's versions, updates its row and closes the dialog. Example:
        /// success reported at 40 percent means ticks continue to 91, then 92 through 99, then the
        /// finishing step at 100. In the configuration branch, the bar follows the loaded and total
        /// command counts.
        /// </summary>
        private void h_tmProgress_Tick(object sender, EventArgs e)
        {
            if (ucProgress != null)
            {
                if (m_bWillLoadFirmware)
                {
                    m_sProgressStatus = "Loading firmware to " + m_devCurrentDevLoad.IMEI + "...";
                    // A failed first flash starts the retry on a new thread and clears the failure
                    // flag, so the next tick does not start it again.
                    if (m_bFlashSoftFirmwareLoadFailed && m_bFlashSoftFirmwareLoadFailed)
                    {
                        SetLog(
                            m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.Name, m_devCurrentDevLoad.PortName,
                                string.Format("Started retry loading firmware {1} to {0}", m_devCurrentDevLoad.Name,
                                    q_tbFirmWare.Text)));
                        m_bLoadFirmwareFinished = false;
                        m_bFlashSoftFirmwareLoadFailed = false;
                        m_thrdFirmwareLoad = new Thread(LoadHWFirmware);
                        m_thrdFirmwareLoad.Start(q_tbFirmWare.Text);
                    }
                    // Lets the wait loop in h_btnLoad_Click exit after the retry has failed.
                    if (m_bFlashHWNoWaitFirmwareLoadFailed)
                    {
                        m_bLoadFirmwareFinished = true;
                        q_tmProgress.Stop();
                    }
                    if (m_bLoadFirmwareSoftwareFinished == false || ucProgress.ProgressValue <= 90)
                    {
                        m_nPercent++;
                        ucProgress.ProgressValue = m_nPercent;
                        ucProgress.ProgressStatus = m_sProgressStatus;
                    }
                    else
                    {
                        if (m_bLoadFirmwareSoftwareFinished)
                        {
                            if (m_nPercent < 100)
                            {
                                ucProgress.ProgressStatus = m_sProgressStatus;
                                ucProgress.ProgressValue = m_nPercent;
                                m_nPercent++;
                                // Keeps the wait loop in h_btnLoad_Click running while the last
                                // percentages are shown.
                                m_bLoadFirmwareFinished = false;
                            }
                            else
                            {
                                m_sProgressStatus = string.Format("Done loading firmware {0} to " + m_devCurrentDevLoad.IMEI + "...",
                                    q_tbFirmWare.Text);
                                SetLog(
                                    m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName,
                                        m_sProgressStatus));
                                ucProgress.ProgressValue = 100;
                                // This 5-second pause, and the 1-second pause below, run on the UI
                                // thread, so the window is unresponsive meanwhile.
                                Thread.Sleep(5000);
                                var trmMgr = new TrmCDeviceManager();
                                q_tmProgress.Stop();
                                // The row is looked up by COM port rather than IMEI, because a
                                // device without an IMEI is listed as "Unknown" before the flash.
                                if (trmMgr.SetPCOwner(m_devCurrentDevLoad.PortName))
                                {
                                    Thread.Sleep(1000);
                                    string sVerInfo = trmMgr.GetDeviceVersion(m_devCurrentDevLoad.PortName);
                                    m_devCurrentDevLoad.RefreshFromVersionResponse(sVerInfo,
                                        m_devCurrentDevLoad.PortName);
                                    LogDevFirmware(m_devCurrentDevLoad);
                                    DataRow[] rows =
                                        m_dtDeviceList.Select(c_sColDevCom + "='" + m_devCurrentDevLoad.PortName + "'");
                                    if (rows.Length == 1)
                                    {
                                        rows[0][c_sColDevName] = m_devCurrentDevLoad.Name;
                                        rows[0][c_sColDevIMEI] = m_devCurrentDevLoad.IMEI;
                                        rows[0][c_sColDevFWVersion] = m_devCurrentDevLoad.FirmwareVersion;
                                        rows[0][c_sColDevLDVersion] = m_devCurrentDevLoad.LocationDirectoryFileVersion;
                                        rows[0][c_sColDevLFVersion] = m_devCurrentDevLoad.LanguageFileVersion;
                                        rows[0].AcceptChanges();
                                        m_dtDeviceList.AcceptChanges();

                                        q_trmUCDeviceInfo.DeviceName = rows[0][c_sColDevName].ToString();
                                        q_trmUCDeviceInfo.IMEI = rows[0][c_sColDevIMEI].ToString();
                                        q_trmUCDeviceInfo.FirmwareVersion = rows[0][c_sColDevFWVersion].ToString();
                                        q_trmUCDeviceInfo.LDVersion = rows[0][c_sColDevLDVersion].ToString();
                                        q_trmUCDeviceInfo.LFVersion = rows[0][c_sColDevLFVersion].ToString();
                                        q_trmUCDeviceInfo.ComPort = rows[0][c_sColDevCom].ToString();
                                    }
                                }
                                ucProgress.Close();
                                m_bLoadFirmwareFinished = true;
                                m_nPercent = 0;
                                ucProgress.ProgressValue = 0;
                            }
                        }
                    }
                }
                // With no configuration pending, Load is enabled again on every tick.
                if (!m_bWillLoadConfig)
                {
                    q_btnLoad.Enabled = true;
                }
                if (m_bWillLoadConfig && !m_bWillLoadFirmware)
                {
                    if (m_nPercent < 100)
                    {
                        if (m_nTotalConfiguration <= 0)
                        {
                            m_nPercent = 0;
                        } else {
                        // Example: 3 of 12 commands loaded gives 3 / 12 × 100 = 25 percent. The
                        // zero-total case above avoids dividing by zero.
                        m_nPercent = Convert.ToInt32((float) m_nLoadedConfiguration/m_nTotalConfiguration*100);
                        }
                        m_sProgressStatus =
                            string.Format("Loading Configuration {0} of {1} ({2}%)...",
                                m_nLoadedConfiguration,
                                m_nTotalConfiguration, m_nPercent);
                        ucProgress.ProgressValue = m_nPercent;
                        ucProgress.ProgressStatus = m_sProgressStatus;
                    }
                    else
                    {
                        // Reached when the completion handler sets 100, or when all commands have
                        // reported. The dialog closes, which lets ShowDialog in h_btnLoad_Click
                        // return.
                        q_btnLoad.Enabled = true;
                        ucProgress.Close();
                        q_tmProgress.Stop();
                    }
                }
            }
        }

        private void h_trmUcSendDebugLog_DebugLogTextChanged(string Text)
        {
            SetLog(Text);
        }

        private void h_tspExitMenutItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void h_tspLoadHWBoot_Click(object sender, EventArgs e)
        {
            // Releases the ports held by the loading and selected devices before the hardware boot
            // dialog opens.
            if (m_devCurrentDevLoad != null && m_devCurrentDevLoad.SerialPort.IsOpen)
            {
                m_devCurrentDevLoad.SerialPort.Close();
            }
            if (m_devCurrentSelected != null && m_devCurrentSelected.SerialPort.IsOpen)
            {
                m_devCurrentSelected.SerialPort.Close();
            }
            var frmDFU = new FrmHardwareBootLoad();
            frmDFU.ShowDialog(this);
        }

        private void h_tspSettingsMenu_Click(object sender, EventArgs e)
        {
            var frmSettings = new FrmSettings();
            frmSettings.ShowDialog(this);
            if (frmSettings.DialogResult == DialogResult.OK)
            {
                // Re-lists on OK, because ListDevices reads the AutoDetect and ComPort settings.
                h_lnkRefresh_LinkClicked(this, null);
            }
        }

        private void helpToToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the help file from the program folder with the shell's default handler.
                // Any failure, including a missing file, shows the message.
                Process.Start(Application.StartupPath + "\\Pelvotra Manager.mht");
            } catch
            {
                MessageBox.Show("Help file is not available. Please contact Pelvotra Support through our hotlines.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            
        }

        /// <summary>
        /// Looks up the device by its ID as a string key in _devs and asks the device manager about
        /// its battery. Any exception, such as a missing key or a failed query, returns false. The
        /// failure is logged only for devices that have an IMEI, and h_btnLoad_Click lets IMEI-less
        /// devices continue anyway.
        /// </summary>
        private bool IsBatteryOkForLoad(int nID)
        {
            string sPort = string.Empty;
            TrmCDevice t22 = null;
            try
            {
                t22 = _devs[nID.ToString()];
                var trmMgr = new TrmCDeviceManager();
                sPort = t22.PortName;
                return trmMgr.IsDeviceBatteryOkForLoading(t22);
            }
            catch 
            {
                if (t22 != null && t22.IMEI.Length > 0)
                {
                    SetLog(
                        m_trmEventsLogger.FormatLog(string.Empty, sPort,
                            "Error: Loading failed due to unable to detect battery level."), Color.Red);
                }
                return false;
            }
        }

        /// <summary>
        /// Closes the ports of the loading and selected devices, discovers devices, rebuilds the
        /// table and rebinds the grid, all synchronously on the UI thread. Discovery uses
        /// auto-detection or the configured list of ports.
        /// </summary>
        private void ListDevices()
        {
            if (m_devCurrentDevLoad != null)
            {
                m_devCurrentDevLoad.SerialPort.Close();
            }

            if (m_devCurrentSelected != null)
            {
                m_devCurrentSelected.SerialPort.Close();
            }

            EnableDisableAll(false);
            m_bListDevicesCalled = true;
            pbLoading.Visible = true;
            pbLoading.BringToFront();
            q_dgvDeviceList.DataSource = null;
            SetLog(m_trmEventsLogger.FormatLog("Searching Devices..."));

            var trmMgr = new TrmCDeviceManager();
            trmMgr.DeviceDetecting += h_devMgr_DeviceDetecting;

            m_dtDeviceList = new DataTable();
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColImage, typeof (Image)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevIMEI, typeof (string)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevFWVersion, typeof (string)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevLDVersion, typeof (string)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevLFVersion, typeof (string)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevName, typeof (string)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevCom, typeof (string)));
            // Holds the IMEI, or a running number for a device without one.
            m_dtDeviceList.Columns.Add(new DataColumn("TrmDC_DeviceIMEIR", typeof (string)));
            m_dtDeviceList.Columns.Add(new DataColumn(c_sColDevID, typeof(string)));
            string[] sports;
            if (TrmCConfig.GetValue(TrmSAppSettingsKeys.AutoDetect).ToUpper() == "TRUE")
            {
                _devs = trmMgr.GetConnectedDevices();
            }
            else
            {
                // Empty entries are dropped. Example: "COM3,,COM5" gives COM3 and COM5.
                sports = TrmCConfig.GetValue(TrmSAppSettingsKeys.ComPort).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                _devs = trmMgr.GetConnectedDevices(sports);
            }
            // One-based counter. Example: a third device with no IMEI gets 3 in the
            // TrmDC_DeviceIMEIR column.
            int nGudId = 0;
            foreach (TrmCDevice item in _devs.Values)
            {
                nGudId++;
                DataRow drNew = m_dtDeviceList.NewRow();
                drNew[c_sColImage] = m_imgT22;
                string sFld = "TrmDC_DeviceIMEIR";
                if (item.IMEI.Length > 0)
                {
                    drNew[c_sColDevIMEI] = item.IMEI;
                    drNew[sFld] = item.IMEI;
                }
                else
                {
                    drNew[c_sColDevIMEI] = "Unknown";
                    drNew[sFld] = nGudId;
                }
                drNew[c_sColDevFWVersion] = item.FirmwareVersion;
                drNew[c_sColDevLFVersion] = item.LanguageFileVersion;
                drNew[c_sColDevLDVersion] = item.LocationDirectoryFileVersion;
                drNew[c_sColDevName] = item.Name;
                drNew[c_sColDevCom] = item.PortName;
                drNew[c_sColDevID] = item.ID.ToString();
                m_dtDeviceList.Rows.Add(drNew);
            }
            m_nDeviceCount = m_dtDeviceList.Rows.Count;
            m_dtDeviceList.AcceptChanges();
            ShowOnGrid(m_dtDeviceList);
            SetLog(m_trmEventsLogger.FormatLog(string.Format("{0} Pelvotra/s found...", m_dtDeviceList.Rows.Count)));
            pbLoading.Visible = false;
            // Cleared only after the grid is rebound and m_nDeviceCount is updated, so WndProc
            // compares against the new count.
            m_bListDevicesCalled = false;
            EnableDisableLoadBtn();
        }

        /// <summary>
        /// Claims the device with SetPCOwner and reads the commands from the file, whose length
        /// becomes the progress total. It attaches the progress handlers once, removing them first,
        /// then opens the port after a 200 ms pause. An exception from Open, such as for a port
        /// that is already open, is swallowed and the load goes ahead.
        /// </summary>
        private void LoadConfiguration(string sFilePath)
        {
            TrmCDeviceManager devMgr = new TrmCDeviceManager();
            devMgr.SetPCOwner(m_devCurrentDevLoad.PortName);
            m_devCurrentDevLoad.ConfigurationLoad_Completed -= h_devCurrentDevLoad_ConfigurationLoad_Completed;
            m_devCurrentDevLoad.ConfigurationLoad_SendingCommand -= h_devCurrentDevLoad_ConfigurationLoad_SendingCommand;
            m_devCurrentDevLoad.ConfigurationLoad_Response -= h_devCurrentDevLoad_ConfigurationLoad_Response;

            string[] sCmds = TrmCCommanFormatter.GetConfigCommands(sFilePath);
            m_nTotalConfiguration = sCmds.Length;

            m_bStartedLoadingConfiguration = true;
            m_devCurrentDevLoad.ConfigurationLoad_Completed += h_devCurrentDevLoad_ConfigurationLoad_Completed;
            m_devCurrentDevLoad.ConfigurationLoad_SendingCommand += h_devCurrentDevLoad_ConfigurationLoad_SendingCommand;
            m_devCurrentDevLoad.ConfigurationLoad_Response += h_devCurrentDevLoad_ConfigurationLoad_Response;

            SetLog(m_trmEventsLogger.FormatLog(m_devCurrentDevLoad.IMEI, m_devCurrentDevLoad.PortName, "Loading Configuration Started..."));
            try
            {
                Thread.Sleep(200);
                m_devCurrentDevLoad.SerialPort.Open();
            } catch
            {

            }
            m_devCurrentDevLoad.LoadConfiguration(sCmds);

        }

        /// <summary>
        /// Worker thread body for the first flash attempt. A path ending in ".fls" selects the fls
        /// type and anything else selects bin. The check is case-sensitive, so "A.FLS" is flashed
        /// as bin. After starting the flash, the thread suspends itself until it is resumed or
        /// aborted. ResetAbort cancels the rethrow of an abort, and any other exception is
        /// swallowed.
        /// </summary>
        private void LoadFirmware(object sPath)
        {
            try
            {
                TrmCDevice trmDev = m_devCurrentDevLoad;
                if (trmDev != null)
                {
                    trmDev.FlashFileLoadCompleted -= h_dev_FlashFileLoadCompleted;
                    trmDev.FlashFileLoadCompleted += h_dev_FlashFileLoadCompleted;
                    if (sPath.ToString().EndsWith(".fls"))
                    {
                        trmDev.LoadFirmware(trmDev.PortNumber, sPath.ToString(), TrmEFirmwareType.fls);
                    } else {
                        trmDev.LoadFirmware(trmDev.PortNumber, sPath.ToString(), TrmEFirmwareType.bin);
                    }
                    // Suspends whichever thread the field holds at this moment, which is this
                    // thread unless a new worker has been assigned in the meantime.
                    m_thrdFirmwareLoad.Suspend();
                    Thread.Sleep(5000);
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same flow as LoadFirmware, using the hardware-retry flash and its completion event.
        /// h_dev_FlashFileHWLoadCompleted resumes the thread on success.
        /// </summary>
        private void LoadHWFirmware(object sPath)
        {
            try
            {
                TrmCDevice trmDev = m_devCurrentDevLoad;
                if (trmDev != null)
                {
                    trmDev.FlashFileHWLoadCompleted -= h_dev_FlashFileHWLoadCompleted;
                    trmDev.FlashFileHWLoadCompleted += h_dev_FlashFileHWLoadCompleted;
                    if (sPath.ToString().EndsWith(".fls"))
                    {
                        trmDev.LoadHWFirmware(trmDev.PortNumber, sPath.ToString(), TrmEFirmwareType.fls);
                    }
                    else
                    {
                        trmDev.LoadHWFirmware(trmDev.PortNumber, sPath.ToString(), TrmEFirmwareType.bin);
                    }
                    m_thrdFirmwareLoad.Suspend();
                    Thread.Sleep(5000);
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the separator and version lines into one string, so the whole block is appended
        /// in a single call.
        /// </summary>
        private void LogDevFirmware(TrmCDevice dev)
        {
            var sb = new StringBuilder();
            sb.Append(
                m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName, "------------------------------------------------------------------------------------------------------------------------------------------"));
            sb.Append(
                m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName, "Firmware Version: " + dev.FirmwareVersion));
            sb.Append(
                m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName,
                    "Location Directory File Version: " + dev.LocationDirectoryFileVersion));
            sb.Append(
                m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName, "Language File Version: " + dev.LanguageFileVersion));
            sb.Append(m_trmEventsLogger.FormatLog(dev.IMEI, dev.PortName, "------------------------------------------------------------------------------------------------------------------------------------------"
                ));
            if (q_rtbLogs.InvokeRequired)
            {
                q_rtbLogs.Invoke(m_dInvokeSetLog, new object[] {sb.ToString()});
            }
            else
            {
                q_rtbLogs.AppendText(sb.ToString());
            }
        }

        private void q_mnuSendStatEvents_Click(object sender, EventArgs e)
        {
            SendEventsStatusLog();
        }

        /// <summary>
        /// Runs on every change to the log box. It appends the second-to-last element of Lines to
        /// the status log file in the program folder, which is the last full line when the text
        /// ends with a line break. FileMode.Append creates the file if it is missing. GetBytes
        /// writes no byte-order mark.
        /// </summary>
        private void q_rtbLogs_TextChanged(object sender, EventArgs e)
        {
            string sPath = Application.StartupPath + @"\" + TrmCConfig.GetValue(TrmSAppSettingsKeys.StatusLog);
            var fs = new FileStream(sPath, FileMode.Append);
            string sResult = q_rtbLogs.Lines[q_rtbLogs.Lines.Length - 2];

            var encoding = new UTF8Encoding(true);
            byte[] bytOutput = encoding.GetBytes(sResult + Environment.NewLine);
            fs.Write(bytOutput, 0, bytOutput.Length);

            fs.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Reads the whole file and decrypts it with the built-in key. Returns an empty string when
        /// decryption reports failure or anything throws, and CheckKey treats that as a corrupted
        /// file.
        /// </summary>
        private string ReadAndDecryptKeyFile(string sPath)
        {
            try
            {
                var trmRC4 = new RC4Engine();
                trmRC4.EncryptionKey = c_sDefaultEncryptionKey;
                byte[] byteKeyObj = File.ReadAllBytes(sPath);
                trmRC4.ByteInput = byteKeyObj;
                if (trmRC4.Decrypt())
                {
                    return trmRC4.InClearText;
                }
                return string.Empty;
            } catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Public, so other code can open the status and error log dialog without going through the
        /// menu.
        /// </summary>
        public void SendEventsStatusLog()
        {
            trmUcSendStatEvents = new TrmUCStatusEventsProgress();
            trmUcSendStatEvents.ShowDialog();
        }

        /// <summary>
        /// Off the UI thread, the entry is marshalled with the default text colour. On the UI
        /// thread, it is appended directly and scrolled into view.
        /// </summary>
        private void SetLog(string sEntry)
        {
            if (q_rtbLogs.InvokeRequired)
            {
                Color fontColor = SystemColors.ControlText;
                object[] objs = {sEntry, fontColor};
                q_rtbLogs.Invoke(m_dInvokeSetLog, objs);
            }
            else
            {
                q_rtbLogs.AppendText(sEntry);
                q_rtbLogs.ScrollToCaret();
            }
        }

        /// <summary>
        /// Sets the selection colour just before appending, so the colour applies to this entry.
        /// </summary>
        private void SetLog(string sEntry, Color fontColor)
        {
            object[] objs = {sEntry, fontColor};
            if (q_rtbLogs.InvokeRequired)
            {
                q_rtbLogs.Invoke(m_dInvokeSetLog, objs);
            }
            else
            {
                q_rtbLogs.SelectionColor = fontColor;
                q_rtbLogs.AppendText(sEntry);
                q_rtbLogs.ScrollToCaret();
            }
        }

        /// <summary>
        /// Target of m_dInvokeSetLog. It runs on the log box's thread, where the direct calls are
        /// allowed.
        /// </summary>
        private void SetLogHandler(string Entry, Color fontColor)
        {
            q_rtbLogs.SelectionColor = fontColor;
            q_rtbLogs.AppendText(Entry);
            q_rtbLogs.ScrollToCaret();
        }

        /// <summary>
        /// Starts in the LoadFileLocation folder, or the program folder when that setting is empty.
        /// Only an OK result writes the path, and the text box's TextChanged then updates the Load
        /// button.
        /// </summary>
        private void ShowFileDialog(string sFilter, TextBox txtPathGetter)
        {
            var ofdFile = new OpenFileDialog();
            string sLocalPath = TrmCConfig.GetValue(TrmSAppSettingsKeys.LoadFileLocation);
            if (sLocalPath.Length == 0)
            {
                sLocalPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            ofdFile.InitialDirectory = sLocalPath;
            ofdFile.Filter = sFilter;
            ofdFile.Multiselect = false;
            ofdFile.FilterIndex = 0;
            if (ofdFile.ShowDialog() == DialogResult.OK)
            {
                txtPathGetter.Text = ofdFile.FileName;
            }
        }

        /// <summary>
        /// Binds the table and shows only the icon and IMEI columns, frozen. The other columns stay
        /// in the grid, hidden, so code can still read cells such as the ID column. The hover
        /// handlers are attached here, after the columns exist.
        /// </summary>
        private void ShowOnGrid(DataTable dtSource)
        {
            q_dgvDeviceList.DataSource = dtSource;
            foreach (DataGridViewColumn dgvc in q_dgvDeviceList.Columns)
            {
                if (dgvc.Name.ToUpper() == c_sColImage.ToUpper())
                {
                    dgvc.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    dgvc.Frozen = true;
                    dgvc.Visible = true;
                }
                else
                {
                    if (dgvc.Name.ToUpper() == c_sColDevIMEI.ToUpper())
                    {
                        // The IMEI column is as wide as the grid, and with only vertical scrolling
                        // it fills the row.
                        dgvc.Width = q_dgvDeviceList.Width;
                        dgvc.Frozen = true;
                        dgvc.Visible = true;
                    }
                    else
                    {
                        dgvc.Width = dgvc.MinimumWidth;
                        dgvc.Visible = false;
                    }
                }
            }
            q_dgvDeviceList.CellMouseEnter += h_dgvDeviceList_CellMouseEnter;
            q_dgvDeviceList.CellMouseMove += h_dgvDeviceList_CellMouseMove;
            q_dgvDeviceList.CellMouseLeave += h_dgvDeviceList_CellMouseLeave;
        }

        /// <summary>
        /// Reacts only to device-change messages with wParam 7. It counts the hardware entries that
        /// match Resources.Regex_DeviceName and re-lists when that count differs from the last
        /// listing and no listing is already running.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_DEVICECHANGE = 0x219;
            if (m.Msg == WM_DEVICECHANGE)
            {
                //check the value of the message parameter
                if (m.WParam.ToInt32() == 0x0007)
                {
                    
                    string[] sDeviceNames = m_trmHardwareHelper.GetAll();
                    int nConnectedDevice = 0;
                    Thread.Sleep(100);

                    foreach (string line in sDeviceNames)
                    {
                        if (Regex.IsMatch(line, Resources.Regex_DeviceName))
                        {
                            nConnectedDevice++;
                        }
                    }
                    if (nConnectedDevice != m_nDeviceCount && !m_bListDevicesCalled)
                    {
                        pbLoading.Visible = true;
                        pbLoading.BringToFront();
                        // When fewer devices match than were listed while the command or update
                        // dialog is open, the user is warned and the application restarts once.
                        // Example: two listed, one matching now, command dialog open.
                        if (frmSndCmd != null && frmSndCmd.IsHandleCreated && nConnectedDevice < m_nDeviceCount)
                        {
                            pbLoading.Visible = false;
                            MessageBox.Show(
                                "A device has been unplugged while it is still in use, this might cause a problem. Pelvotra Manager needs to restart.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            if (!m_bRestart)
                            {
                                Application.Restart();
                                m_bRestart = true;
                            }
                        }
                        else
                        {
                            if (frmCheckFirmware != null && frmCheckFirmware.IsHandleCreated &&
                                nConnectedDevice < m_nDeviceCount)
                            {
                                pbLoading.Visible = false;
                                MessageBox.Show(
                                    "A device has been unplugged while it is still in use, this might cause a problem. Pelvotra Manager needs to restart.",
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                if (!m_bRestart)
                                {
                                    Application.Restart();
                                    m_bRestart = true;
                                }
                            }
                        }
                        // Runs in every case, including after a restart request, so the grid
                        // always reflects the new count.
                        q_dgvDeviceList.DataSource = null;
                        ListDevices();
                    }
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Opens the update check for the selected device. If the user chose to load, it fills the
        /// firmware path, stores the downloaded key path in KeyFilePath and runs the normal Load
        /// flow directly. Later loads read the same setting. The port is closed once the dialog is
        /// done.
        /// </summary>
        private void h_mnuCheckFirmUpdate_Click(object sender, EventArgs e)
        {
            frmCheckFirmware = new TrmCheckFirmwareUpdate();
            frmCheckFirmware.Device = m_devCurrentSelected;
            frmCheckFirmware.ShowDialog();
            if (frmCheckFirmware.IsLoadFile)
            {
                q_tbFirmWare.Text = frmCheckFirmware.DownloadedBinFile;
                TrmCConfig.Set("KeyFilePath", frmCheckFirmware.DownloadedKeyFile);
                h_btnLoad_Click(null, null);
            }
            frmCheckFirmware.Dispose();
            frmCheckFirmware = null;
            m_devCurrentSelected.SerialPort.Close();
            GC.Collect();
        }

        private void h_lnkCheckForUpdates_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            h_mnuCheckFirmUpdate_Click(null, e);
        }

        private void h_lnkSendCmd_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the update-check link enabled exactly when the send-command link is.
            q_lnkCheckForUpdates.Enabled = q_lnkSendCmd.Enabled;
        }

        private void h_mnuItemSendCommand_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the context menu's update item enabled exactly when its send-command item is.
            q_mnuCheckFirmUpdate.Enabled = q_mnuItemSendCommand.Enabled;
        }

        private void saveDeviceConfigurationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the location dialog only when the grid has rows. The using block disposes the
            // dialog after it closes.
            if (q_dgvDeviceList.RowCount > 0)
            {
                using (var locationConfig = new frmConfig(m_devCurrentSelected))
                {
                    locationConfig.ShowDialog(this);
                }
            }
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var updater = new frmUpdate())
            {
                updater.ShowDialog(this);
            }
        }
    }
}
