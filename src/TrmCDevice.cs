/*
 * Wraps one serial-connected device: it parses a version reply into device properties, sends
 * single or '>'-joined commands, runs a configuration list one entry per reply, and starts an
 * external flash tool to write firmware. Sending and configuration share one SerialPort and its
 * DataReceived event, so SendCommand and LoadConfiguration each detach the other's handlers and
 * attach their own, and the last caller decides how incoming data is handled. Replies arrive on
 * the port's event thread, where handlers read the buffer, update shared counters and fields, and
 * raise this class's events. Firmware loading closes the port and reports through the flash
 * process's exit.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using System.Collections;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Carries one step of a configuration run to subscribers: the command text, the device's reply
    /// text, a 1-based position and the total number of list entries, pause entries included.
    /// Command and Response default to empty strings, so the three-argument constructor leaves
    /// Response empty.
    /// </summary>
    public class ConfigLoadSendCommandEventArgs : EventArgs
    {
        private int nIndex;
        private int nCount;
        private string sCommand = string.Empty;
        private string sResponse = string.Empty;

        public ConfigLoadSendCommandEventArgs(string Command, int Index, int Count)
        {
            sCommand = Command;
            nIndex = Index;
            nCount = Count;
        }

        public ConfigLoadSendCommandEventArgs(string Command, string Response, int Index, int Count)
        {
            sCommand = Command;
            sResponse = Response;
            nIndex = Index;
            nCount = Count;
        }

        public ConfigLoadSendCommandEventArgs()
        {
        }

        public string Response
        {
            get { return sResponse; }
            set { sResponse = value; }
        }

        public string Command
        {
            get { return sCommand; }
            set { sCommand = value; }
        }

        public int Index
        {
            get { return nIndex; }
            set { nIndex = value; }
        }

        /// <summary>
        /// Holds the full length of the command list, not a count of only the sendable entries.
        /// </summary>
        public int TotalToExecute
        {
            get { return nCount; }
            set { nCount = value; }
        }
    }

    /// <summary>
    /// Represents a single device on one COM port. Each constructor creates the port instance,
    /// SendCommand opens it lazily, and the firmware loaders and Dispose close it.
    /// </summary>
    public class TrmCDevice:IDisposable
    {
        #region events

        /// <summary>
        /// Raised from the flash process's Exited handler, with the process as sender and its exit
        /// code. Process raises Exited on a thread-pool thread when no synchronizing object is set,
        /// so UI subscribers must marshal.
        /// </summary>
        public event DFlashFileLoadedComplete FlashFileLoadCompleted;
        /// <summary>
        /// Counterpart raised when a HWNOWAIT-mode flash run exits.
        /// </summary>
        public event DFlashFileLoadedComplete FlashFileHWLoadCompleted;

        /// <summary>
        /// Event triggered when command reponse is received
        /// </summary>
        public event SerialDataReceivedEventHandler SendCommand_DataReceived;
        /// <summary>
        /// Event triggered when command is going to be sent
        /// </summary>
        public event SendCommand_SendingCommand SendCommand_SendingCommand;
        /// <summary>
        /// Event triggered when a configuration command response is received
        /// </summary>
        public event ConfigurationLoad_Response ConfigurationLoad_Response;
        /// <summary>
        /// Event triggered when a Configuration Comman has to be executed
        /// </summary>
        public event ConfigurationLoad_SendingCommand ConfigurationLoad_SendingCommand;
        /// <summary>
        /// Event triggered when loading configuring to device is completed
        /// </summary>
        public event EventHandler ConfigurationLoad_Completed;

        #endregion 

        #region Fields

        /// <summary>
        /// Delegate the debug receive handler uses to append text on the UI thread. SendCommand
        /// creates it whenever a DEBUG command is sent, before any reply can reach the handler.
        /// </summary>
        public DSetRichTextBox DSetRichTextBoxText;
        private TrmCEventsLogger trmCEvents = new TrmCEventsLogger();

        //Pelvotra Device
        private int m_nID;
        private int m_nNumber;
        private string m_sName = string.Empty;

        private string m_sPinCode = string.Empty;
        private string m_sIMEI = string.Empty;
        private bool m_bSleepMode;

        private string m_sPortName = string.Empty;
        /// <summary>
        /// Digits after the 'M' of the port name, passed on to the flash tool; see the PortName
        /// setter.
        /// </summary>
        private string m_sPortNumber = string.Empty;

        private string m_sFirmWareVersion = string.Empty;
        private string m_sLdVersion = string.Empty;
        private string m_sLfVersion = string.Empty;


        private bool m_bTrip;
        private bool m_bTripStart;
        private int m_nPeriodicDistance;
        private int m_nPeriodicTime;
        private bool m_bPowerReporting;
        private bool m_bSpeedReporting;
        private bool m_bSetAlarmOn;
        private int m_nMaxSpeed;

        //Serial Communication Fields
        private SerialPort m_spPort = null;
     

        /// <summary>
        /// Latest decoded reply. Each receive event overwrites it rather than appending, so when a
        /// reply spans several events only the last chunk remains.
        /// </summary>
        private string m_sCmdResponse=string.Empty;
        /// <summary>
        /// Set false before each send and true once the expected number of receive events has
        /// arrived.
        /// </summary>
        private bool m_bSendCommandDataReceived = false;


        /// <summary>
        /// Command list of the current configuration run, indexed by m_nCounterConfigExecute in the
        /// configuration receive handler.
        /// </summary>
        private string[] sConfigCommands;

        //Counter to send command in ArrayCommands
        private int m_nCounterConfigExecute = 0;
        private int m_nTotalConfig = 0;
        //Counter to check response in Send Command Method 
        private int m_nCounterSendCommands = 0;

        /// <summary>
        /// Number of receive events that count as a complete answer to a '&gt;'-joined command.
        /// </summary>
        private int m_nMultipleSendCommandsCount = 0;
        private bool m_bIsMultipleSendCommands = false;


        private bool m_bDebugLog = false;
        /// <summary>
        /// Target for DEBUG replies; only a RichTextBox is ever written to.
        /// </summary>
        private Control m_ctrlToUpdateDataReceived;
    
        #endregion 

        #region Properties

        public int ID
        {
            get { return m_nID; }
            set { m_nID = value; }
        }

        public SerialPort SerialPort
        {
            get { return m_spPort; }
        }

        public string PortName
        {
            get { return m_sPortName; }
            set
            {
                m_sPortName = value;
                // Takes everything after the first 'M'. For "COM12", IndexOf gives 2, so the start
                // is 3 and the substring of length 2 is "12". Without an 'M', IndexOf returns -1,
                // the start becomes 0 and the whole name is kept.
                int nStartPosition = m_sPortName.IndexOf("M") + 1;
                m_sPortNumber = m_sPortName.Substring(nStartPosition, m_sPortName.Length - nStartPosition);
            }
        }

        public string PortNumber
        {
            get { return m_sPortNumber; }
        }

        [CategoryAttribute("Device"), Description("Device Name")]
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }
        
        [CategoryAttribute("Device"), Description("Installed Firmware Version")]
        public string FirmwareVersion
        {
            get { return m_sFirmWareVersion; }
            set { m_sFirmWareVersion = value; }
        }        
        
        [CategoryAttribute("Device"), Description("Installed Language File Version")]
        public string LanguageFileVersion
        {
            get { return m_sLfVersion; }
            set { m_sLfVersion = value; }
        }        
        
        [CategoryAttribute("Device"), Description("Installed Location Directory File Version")]
        public string LocationDirectoryFileVersion
        {
            get { return m_sLdVersion; }
            set { m_sLdVersion = value; }
        }

        [CategoryAttribute("Device"), Description("Device Identification Number")]
        public int DeviceNumber
        {
            get { return m_nNumber; }
            set { m_nNumber = value; }
        }

        [CategoryAttribute("Device"), Description("PIN code defined for the device")]
        public string PINCode
        {
            get { return m_sPinCode; }
            set { m_sPinCode = value; }
        }

        [CategoryAttribute("Device"), Description("Device IMEI")]
        public string IMEI
        {
            get { return m_sIMEI; }
            set { m_sIMEI = value; }
        }

        [CategoryAttribute("Device"), Description("Device sleep mode allows the device to go into power saving mode when not in use"),
        ]
        public bool SleepMode
        {
            get { return m_bSleepMode; }
            set { m_bSleepMode = value; }
        }

        #region Safety and Tracking Properties

        [CategoryAttribute("Tracking"), Description("Enables vehicle tracking.")]
        public bool Trip
        {
            get { return m_bTrip; }
            set { m_bTrip = value; }
        }
        [CategoryAttribute("Tracking"), Description("Enables trip start tracking.")]
        public bool TripStart
        {
            get { return m_bTripStart; }
            set { m_bTripStart = value; }
        }
        [CategoryAttribute("Tracking"), Description("Vehicle tracking distance interval.")]
        public int PeriodicDistance
        {
            get { return m_nPeriodicDistance; }
            set { m_nPeriodicDistance = value; }
        }
        [CategoryAttribute("Tracking"), Description("Vehicle tracking time interval.")]
        public int PeriodicTime
        {
            get { return m_nPeriodicTime; }
            set { m_nPeriodicTime = value; }
        }
        [CategoryAttribute("Safety"), Description("Vehicle power usage.")]
        public bool PowerReporting
        {
            get { return m_bPowerReporting; }
            set { m_bPowerReporting = value; }
        }
        [CategoryAttribute("Safety"), Description("Report on vehicle speed at given reporting intervals.")]
        public bool SpeedReporting
        {
            get { return m_bSpeedReporting; }
            set { m_bSpeedReporting = value; }
        }
        [CategoryAttribute("Safety"), Description("Activate alarms based on configured safety and tracking parameters.")]
        public bool SetAlarmOn
        {
            get { return m_bSetAlarmOn; }
            set { m_bSetAlarmOn = value; }
        }
        [CategoryAttribute("Safety"), Description("Maximum speed allowed. Going beyond the maximum speed will trigger an alarm.")]
        public int MaxSpeed
        {
            get { return m_nMaxSpeed; }
            set { m_nMaxSpeed = value; }
        }



        #endregion 

        /// <summary>
        /// Last reply stored by the SendCommand receive handler. It is filled asynchronously on the
        /// port's event thread, so it is current once SendCommand_DataReceived fires.
        /// </summary>
        public string ResponseFromCommand
        {
            get { return m_sCmdResponse; }
        }

        public Control ControlToUpdateDataReceived
        {
            get { return m_ctrlToUpdateDataReceived; }
            set { m_ctrlToUpdateDataReceived = value; }
        }

        #endregion 

        #region Constructors

        public TrmCDevice(string sComPort)
        {
            m_sPortName = sComPort;
            // Same port-number derivation as the PortName setter, applied to the field directly.
            int nStartPosition = m_sPortName.IndexOf("M") + 1;
            m_sPortNumber = m_sPortName.Substring(nStartPosition, m_sPortName.Length - nStartPosition);
            // The port object is only created here, not opened.
            m_spPort = TrmCDeviceManager.CreatePortInstance(m_sPortName);
        }

        /// <summary>
        /// Assigns m_sPortName directly instead of through PortName, so PortNumber stays empty
        /// until the property is set.
        /// </summary>
        public TrmCDevice(
            string sName,
            int nNumber,
            string sPinCode,
            string sIMEI,
            bool bSleepMode,
            string sPortName,
            string sFirmwareVersion,
            string sLdVersion,
            string sLFVersion,
            bool bTrip,
            bool bTripStart,
            int nPeriodicDistance,
            int nPeriodicTime,
            bool bPowerReport,
            bool bSpeedReport,
            bool bAlarmOn,
            int nMaxSpeed)
        {
            m_sName = sName;
            m_nNumber = nNumber;
            m_sPinCode = sPinCode;
            m_sIMEI = sIMEI;
            m_bSleepMode = bSleepMode;
            m_sPortName = sPortName;
            m_sFirmWareVersion = sFirmwareVersion;
            m_sLdVersion = sLdVersion;
            m_sLfVersion = sLFVersion;
            m_bTrip = bTrip;
            m_bTripStart = bTripStart;
            m_nPeriodicDistance = nPeriodicDistance;
            m_nPeriodicTime = nPeriodicTime;
            m_bPowerReporting = bPowerReport;
            m_bSpeedReporting = bSpeedReport;
            m_bSetAlarmOn = bAlarmOn;
            m_nMaxSpeed = nMaxSpeed;

            m_spPort = TrmCDeviceManager.CreatePortInstance(m_sPortName);
        }



        #endregion 

        #region Static Methods

        /// <summary>
        /// Builds a device from a version reply. The reply is split on ", " into parts, and each
        /// part is split on ": ". Tracing "N: a: F, b: L, c: G, d, e: I" gives Name "N",
        /// FirmwareVersion "F", LocationDirectoryFileVersion "L", LanguageFileVersion "G" and IMEI
        /// "I"; the fourth part is skipped.
        /// </summary>
        public static TrmCDevice CreateInstance(string sPelvotraResponse, string sPortName)
        {
            // Only an empty reply is rejected here; a null reply fails on Length with
            // NullReferenceException.
            if (sPelvotraResponse.Length <= 0)
            {
                throw new Exception("Unexpected Pelvotra Firmware Respose. Version Command Response is Empty.");
            }

            TrmCDevice PelvotraDevice = new TrmCDevice(sPortName);

            try
            {
                string[] sResponse = sPelvotraResponse.Split(new string[] { ", " }, StringSplitOptions.None);
                string[] sDeviceInfo = sResponse[0].Split(new string[] { ": " }, StringSplitOptions.None);

                PelvotraDevice.Name = sDeviceInfo[0];                
                PelvotraDevice.FirmwareVersion = sDeviceInfo[2];

                string[] sLdFileVersion = sResponse[1].Split(new string[] { ": " }, StringSplitOptions.None);
                PelvotraDevice.LocationDirectoryFileVersion = sLdFileVersion[1];

                string[] sLfFileVersion = sResponse[2].Split(new string[] { ": " }, StringSplitOptions.None);
                PelvotraDevice.LanguageFileVersion = sLfFileVersion[1];

                string[] sDeviceImei = sResponse[4].Split(new string[] { ": " }, StringSplitOptions.None);
                PelvotraDevice.IMEI = sDeviceImei[1];
                PelvotraDevice.PortName = sPortName;
                return PelvotraDevice;
            }
            catch (Exception)
            {
                PelvotraDevice.IMEI = "Unknown";
                PelvotraDevice.FirmwareVersion = "Unknown";
                PelvotraDevice.LocationDirectoryFileVersion = "Unknown";
                PelvotraDevice.LanguageFileVersion = "Unknown";
                return PelvotraDevice;
            }

        }

        #endregion 

        #region Main Methods

        /// <summary>
        /// Closes the port so the external tool can use the COM port, then starts the tool hidden
        /// with the image path and port number. The method returns right after Start, and
        /// completion is reported only through FlashFileLoadCompleted.
        /// </summary>
        public void LoadFirmware(string sPortNumber, string flashFilePath, TrmEFirmwareType Type)
        {
            if (m_spPort.IsOpen)
            {
                m_spPort.Close();
            }

            string sFlashTool = @"\Flashtool\flashtool.exe";
            Process proc = new Process();
            // Exited fires only because EnableRaisingEvents is set true before Start below.
            proc.Exited += new EventHandler(h_flashtool_Exited);
            string sFileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Cuts the assembly path at its last separator to get its directory, then appends the
            // relative tool path.
            sFileLocation = sFileLocation.Substring(0, sFileLocation.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) + sFlashTool;

            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.StartInfo.FileName = sFileLocation;

            // Firmware images (.fls) erase the file system before writing. Other images (.bin) are
            // written at a fixed address instead.
            if (Type == TrmEFirmwareType.fls)
            {
                proc.StartInfo.Arguments =
                    "\"" + flashFilePath + "\"" +
                    " -speed=921600" +
                    " -port=" + sPortNumber +
                    " -mode=SOFT" +
                    " -ffserase" +
                    " -reset";
            }
            else
            {
                proc.StartInfo.Arguments =
                    "\"" + flashFilePath + "\"" +
                    " -speed=921600" +
                    " -port=" + sPortNumber +
                    " -mode=SOFT" +
                    " -addr=0xf00000" +
                    " -reset";
            }
          
            proc.EnableRaisingEvents = true;
            proc.Start();
        }

        /// <summary>
        /// Starts a configuration run: it picks the encoding, swaps in the configuration receive
        /// handler, resets the counters, and sends only the first sendable entry. Every later entry
        /// is sent from h_ConfigLoad_DataReceived when a reply arrives. This method never opens the
        /// port, and Write on a closed SerialPort throws.
        /// </summary>
        public void LoadConfiguration(string[] sArrayCommands)
        {
            // bool.Parse accepts only "True" or "False" in any letter case. Any other value throws
            // here, outside the try.
            if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
            {
                m_spPort.Encoding = Encoding.Unicode;
            }
            else
            {
                m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
            }


            // SendCommand's handlers, the DEBUG one too, are detached so that replies during a
            // configuration run only advance the configuration sequence.
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_SendCommand_DataReceived);
            // Removing a handler that is not attached does nothing, so this remove-then-add leaves
            // exactly one configuration handler attached even after repeated runs.
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_ConfigLoad_DataReceived);
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_SendCommandDebug_DataReceived);

            m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_ConfigLoad_DataReceived);

            sConfigCommands = sArrayCommands;
            // The counter is the index of the entry whose reply is awaited, and the handler
            // increments it on every receive event.
            m_nCounterConfigExecute = 0;
            m_nTotalConfig = sConfigCommands.Length;
            int nTriesBeforeExit = 0;

            if (sConfigCommands != null && sConfigCommands.Length > 0)
            {
                try
                {
                    string sStringToSend = string.Empty;
                    // An entry counts as a pause if "PAUSE" appears anywhere in it, ignoring case.
                    // The text after those five letters is the delay in seconds: "Pause 3" gives "
                    // 3", trimmed to 3. "PAUSE" alone, or a non-number, falls back to 1 second.
                    int nPauseCommand = sConfigCommands[0].ToUpper().IndexOf("PAUSE", 0);

                    if (nPauseCommand > -1)
                    {
                        int nSeconds = 0;
                        try
                        {
                            nSeconds = int.Parse(sConfigCommands[0].Substring(nPauseCommand + 5, sConfigCommands[0].Length - (nPauseCommand + 5)).Trim());
                        }
                        catch (System.Exception)
                        {
                            nSeconds = 1;
                        }
                        if (ConfigurationLoad_SendingCommand != null)
                        {
                            ConfigurationLoad_SendingCommand(this, new ConfigLoadSendCommandEventArgs(sConfigCommands[0], m_nCounterConfigExecute+1, m_nTotalConfig));
                        }
                        // Blocks the calling thread for the whole pause.
                        System.Threading.Thread.Sleep(nSeconds * 1000);
                        // The pause uses up entry 0, so entry 1 is sent in its place, and the
                        // counter moves to 1 so the next reply is matched to entry 1.
                        if (sConfigCommands.Length > 1)
                        {
                            sStringToSend = TrmCCommanFormatter.Format(sConfigCommands[1]);
                        }
                        else
                        {
                            if (ConfigurationLoad_Completed != null)
                            {
                                ConfigurationLoad_Completed(this, null);
                            }

                        }
                        m_nCounterConfigExecute++;
                    }
                    else
                    {
                        sStringToSend = TrmCCommanFormatter.Format(sConfigCommands[0]);
                    }


                    // A fixed 500 ms gap precedes every configuration write, here and in the
                    // handler.
                    System.Threading.Thread.Sleep(500);
                    m_spPort.Write(sStringToSend);
                    if (ConfigurationLoad_SendingCommand != null)
                    {
                        ConfigurationLoad_SendingCommand(this, new ConfigLoadSendCommandEventArgs(sStringToSend, m_nCounterConfigExecute + 1, m_nTotalConfig));
                    }


                    // A DU entry, with or without the $PFST prefix, is followed by ten 250 ms
                    // sleeps (2.5 s) and then a warning through ConfigurationLoad_Response. The
                    // loop ends once its counter passes 10. Unlike the handler's version, this
                    // path raises no completion.
                    if ( (sStringToSend.ToUpper().StartsWith("$PFST,DU,")) || (sStringToSend.ToUpper().StartsWith("DU,"))   )
                    {
                        while (nTriesBeforeExit <= 10)
                        {
                            if (nTriesBeforeExit != 10)
                            {
                                System.Threading.Thread.Sleep(250);
                                ++nTriesBeforeExit;
                            }
                            else if (nTriesBeforeExit == 10)
                            {
                                if (ConfigurationLoad_Response != null)
                                {
                                    ConfigurationLoad_Response(this, new ConfigLoadSendCommandEventArgs(
                                        sStringToSend,
                                        "Command DU,1 Executed as first command of config. PC Owner might have been deleted. Other commands cannot be executed.\r\n",
                                        m_nCounterConfigExecute + 1,
                                        m_nTotalConfig)
                                        );
                                }
                                nTriesBeforeExit++;
                            }
                        }
                    }


                }
                catch (Exception ex)
                {
                    // Any failure, including a write to a closed port, surfaces wrapped with the
                    // original as InnerException.
                    throw new Exception("Unable to load configuration file.", ex);
                }
            }
        }

        /// <summary>
        /// Sends each entry through SendCommand back to back without waiting for replies in
        /// between. With DEBUG entries, the replies of several commands can reach the RichTextBox
        /// together.
        /// </summary>
        public void GenerateDebugLog(string[] sArrayCommands)
        {
            m_bDebugLog = true;
            foreach (string sCommand in sArrayCommands)
            {
                SendCommand(sCommand);

            }

        }

        /// <summary>
        /// Reports the exit code of the SOFT-mode flash run. The message text is always empty.
        /// </summary>
        void h_flashtool_Exited(object sender, EventArgs e)
        {
            Process procSender = (Process)sender;
            TrmEAFlashLoadCompleteEventArgs FlashLoadCompleteEventArgs = new TrmEAFlashLoadCompleteEventArgs(procSender.ExitCode, string.Empty);

            if (FlashFileLoadCompleted != null)
            {
                FlashFileLoadCompleted(procSender, FlashLoadCompleteEventArgs);
            }
        }

        /// <summary>
        /// Re-parses a version reply into this instance with the same split rules as
        /// CreateInstance. It rejects replies lacking " Firmware" and throws instead of falling
        /// back to "Unknown". Fields are assigned in order, so a reply that fails part-way leaves
        /// the earlier fields updated.
        /// </summary>
        public void RefreshFromVersionResponse(string sPelvotraResponse, string sPortName)
        {
            if ((sPelvotraResponse.Length <= 0) || !sPelvotraResponse.Contains(" Firmware"))
            {
                throw new Exception("Unexpected Pelvotra Firmware Respose.");
            }
            try
            {
                string[] sResponse = sPelvotraResponse.Split(new string[] { ", " }, StringSplitOptions.None);
                string[] sDeviceInfo = sResponse[0].Split(new string[] { ": " }, StringSplitOptions.None);

                this.Name = sDeviceInfo[0];
                this.FirmwareVersion = sDeviceInfo[2];
                string[] sLdFileVersion = sResponse[1].Split(new string[] { ": " }, StringSplitOptions.None);
                this.LocationDirectoryFileVersion = sLdFileVersion[1];
                string[] sLfFileVersion = sResponse[2].Split(new string[] { ": " }, StringSplitOptions.None);
                this.LanguageFileVersion = sLfFileVersion[1];
                string[] sDeviceImei = sResponse[4].Split(new string[] { ": " }, StringSplitOptions.None);
                this.IMEI = sDeviceImei[1];
                this.PortName = sPortName;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to parse t22 firmware response string.", ex);
            }

        }

        /// <summary>
        /// Sends one command and returns the reply field as it stands right after Write. Replies
        /// are handled later on the port's event thread, so the returned string can be empty. Text
        /// containing "DEBUG" routes replies to the RichTextBox instead of m_sCmdResponse.
        /// </summary>
        public string SendCommand(string Command)
        {
            // Cleared first so a previous command's reply is not returned.
            m_sCmdResponse = string.Empty;

            // All four removes run before a single add, so only one send handler stays attached
            // and the configuration chain no longer reacts to incoming data.
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_SendCommand_DataReceived);
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_ConfigLoad_DataReceived);
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_SendCommand_DataReceived);
            m_spPort.DataReceived -= new SerialDataReceivedEventHandler(h_SendCommandDebug_DataReceived);

            if (Command.ToUpper().Contains("DEBUG"))
            {
                m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_SendCommandDebug_DataReceived);
                DSetRichTextBoxText = new DSetRichTextBox(SetRichTextBox);
            }
            else
            {
                m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_SendCommand_DataReceived);
            }

            string[] sMultipleCommands;
            if (Command.Contains(">"))
            {
                // A '>'-joined command expects one receive event per piece: "A>B>C" gives 3, and
                // "A>>B" gives 2 because empty entries are dropped. The whole string is still
                // formatted and written once.
                sMultipleCommands = Command.Split(">".ToCharArray(0, 1), StringSplitOptions.RemoveEmptyEntries);
                m_nMultipleSendCommandsCount = sMultipleCommands.Length;
                m_bIsMultipleSendCommands = true;
            }

            

            m_bSendCommandDataReceived = false;
            string sStringToSend = TrmCCommanFormatter.Format(Command);

            if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
            {
                m_spPort.Encoding = Encoding.Unicode;
            }
            else
            {
                m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
            }

            try
            {
                if (SendCommand_SendingCommand != null)
                {
                    // Subscribers see the unformatted command text, and the event is raised before
                    // the port is opened.
                    SendCommand_SendingCommand(this, Command);
                }

                // The port is opened on the first send and stays open afterwards.
                if (!m_spPort.IsOpen)
                {
                    m_spPort.Open();
                }

                m_spPort.Write(sStringToSend);

                return m_sCmdResponse;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to send command",ex);
            }
        }

        /// <summary>
        /// Runs on the SerialPort's event thread. It reads every byte currently buffered, decodes
        /// it into m_sCmdResponse, counts the event toward a multi-command answer and forwards the
        /// original event.
        /// </summary>
        void h_SendCommand_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            

            // Only Chars events read data; an Eof event still counts toward completion below.
            if (e.EventType == SerialData.Chars)
            {
                Byte[] dataByteArray = new Byte[m_spPort.BytesToRead];
                m_spPort.Read(dataByteArray, 0, dataByteArray.Length);
                

                m_sCmdResponse = Encoding.GetEncoding("ISO-8859-1").GetString(dataByteArray);
                // In Unicode mode the bytes are decoded as UTF-16, re-encoded and scanned from the
                // end for the last zero byte. Bytes after it are treated as an ASCII tail and
                // appended on a line of its own. Example: 41 00 42 00 4F 4B gives index 3, Unicode
                // part "AB" and tail "OK", so the reply is "AB\r\nOK\n".
                if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
                {
                    m_sCmdResponse = Encoding.Unicode.GetString(dataByteArray);
                    Byte[] byteReply = Encoding.Unicode.GetBytes(m_sCmdResponse);


                    ArrayList alAsciiTail = new ArrayList();


                    int index = -1;

                    for (int i = byteReply.Length - 1; i >= 0; i--)
                    {
                        if (byteReply[i] == 0)
                        {
                            index = i;
                            break;
                        }
                        alAsciiTail.Add(byteReply[i]);
                    }
                    // Bytes 0..index hold the UTF-16 part. If no zero byte is found, index stays -1
                    // and the whole reply is taken as the ASCII tail.
                    Byte[] byteUnicodePart = new Byte[index + 1];
                    Byte[] byteAsciiTail = new byte[alAsciiTail.Count];

                    for (int i = 0; i <= index; i++)
                    {
                        byteUnicodePart[i] = byteReply[i];

                    }

                    // Bytes were collected last-first, so the list is reversed to restore reading
                    // order.
                    alAsciiTail.Reverse();
                    for (int i = 0; i < alAsciiTail.Count; i++)
                    {
                        byteAsciiTail[i] = (byte)alAsciiTail[i];
                    }



                    string fromUnicode = Encoding.Unicode.GetString(byteUnicodePart);


                    string sAsciiTail = Encoding.ASCII.GetString(byteAsciiTail);
                    if (sAsciiTail.Length > 0)
                    {
                        // The round trip through Unicode leaves the tail text unchanged. An empty
                        // tail keeps the plain UTF-16 decoding from above.
                        m_sCmdResponse = fromUnicode + Encoding.Unicode.GetString(Encoding.Unicode.GetBytes("\r\n"+sAsciiTail+"\n"));
                    }                                       
                }
            }

            // Every event counts, so a reply split over several DataReceived events can end a
            // multi-command wait early.
            m_nCounterSendCommands++;

            // One event is enough for a single command. For "A>B" the count is 2: the first event
            // leaves the flag false, and the second sets it and resets both counters. With the
            // count back at 0, any later command completes on its first event.
            if (!m_bIsMultipleSendCommands || m_nCounterSendCommands >= m_nMultipleSendCommandsCount)
            {
                m_nCounterSendCommands = 0;
                m_nMultipleSendCommandsCount = 0;
                m_bSendCommandDataReceived = true;
            }

            if (SendCommand_DataReceived != null)
            {
                this.SendCommand_DataReceived(sender, e);
            }
        }

        /// <summary>
        /// Waits 500 ms so more debug output has arrived, reads everything buffered as text in the
        /// port's encoding, and appends it through Invoke because the control may only be touched
        /// on its UI thread. Invoke blocks this event thread until the append is done. If the
        /// target is not a RichTextBox, the data stays in the buffer.
        /// </summary>
        void h_SendCommandDebug_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            System.Threading.Thread.Sleep(500);
            if (this.m_ctrlToUpdateDataReceived is RichTextBox)
            {
                RichTextBox rText = (RichTextBox)m_ctrlToUpdateDataReceived;

                rText.Invoke(DSetRichTextBoxText, m_spPort.ReadExisting());
            }
        }

        /// <summary>
        /// Moves the configuration chain on by one entry per receive event. Example with [A, PAUSE
        /// 2, B]: LoadConfiguration sends A. A's reply makes the counter 1, entry 1 is a pause, so
        /// it waits 2 s, sends B and sets the counter to 2. B's reply makes it 3, equal to the
        /// total, so completion is raised.
        /// </summary>
        void h_ConfigLoad_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Set on every reply from the same setting LoadConfiguration read, since SendCommand
            // also assigns the port encoding.
            if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
            {
                m_spPort.Encoding = Encoding.Unicode;
            }
            else
            {
                m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
            }
            int nTriesBeforeExit = 0;
            // Incremented before reporting, so the Response event carries the 1-based position of
            // the entry just answered and an empty Command.
            m_nCounterConfigExecute++;            
            string sReponse=m_spPort.ReadExisting() ;

            if (ConfigurationLoad_Response != null)
            {
                ConfigurationLoad_Response(this, new ConfigLoadSendCommandEventArgs(string.Empty,sReponse, m_nCounterConfigExecute,m_nTotalConfig));
            }

            if (m_nCounterConfigExecute < m_nTotalConfig)
            {
                string sStringToSend = string.Empty;
                int nPauseCommand = sConfigCommands[m_nCounterConfigExecute].ToUpper().IndexOf("PAUSE", 0);

                if (nPauseCommand > -1)
                {
                    int nSeconds = 0;
                    try
                    {
                        nSeconds = int.Parse(sConfigCommands[m_nCounterConfigExecute].Substring(nPauseCommand + 5, sConfigCommands[m_nCounterConfigExecute].Length - (nPauseCommand + 5)).Trim());
                    }
                    catch (System.Exception)
                    {
                        nSeconds = 1;
                    }                    

                    if (ConfigurationLoad_SendingCommand != null)
                    {
                        ConfigurationLoad_SendingCommand(this, new ConfigLoadSendCommandEventArgs(sConfigCommands[m_nCounterConfigExecute], m_nCounterConfigExecute + 1, m_nTotalConfig));
                    }           
                 
                    System.Threading.Thread.Sleep(nSeconds * 1000);

                    // A pause as the last entry has nothing after it, so completion is raised
                    // there instead of picking a next entry.
                    if (m_nCounterConfigExecute != m_nTotalConfig - 1)
                    {
                        sStringToSend = sConfigCommands[m_nCounterConfigExecute + 1];
                    }
                    else
                    {
                        if (ConfigurationLoad_Completed != null)
                        {
                            ConfigurationLoad_Completed(this, null);
                        }

                    }
                    // Steps past the pause entry so the next reply is matched to the entry just
                    // sent.
                    m_nCounterConfigExecute++;
                }
                else
                {
                    sStringToSend = TrmCCommanFormatter.Format(sConfigCommands[m_nCounterConfigExecute]);
                    
                }
                
                System.Threading.Thread.Sleep(500);
                m_spPort.Write(TrmCCommanFormatter.Format(sStringToSend));              
                

                   if (ConfigurationLoad_SendingCommand != null)
                    {
                        ConfigurationLoad_SendingCommand(this, new ConfigLoadSendCommandEventArgs(sStringToSend, m_nCounterConfigExecute+1, m_nTotalConfig));
                    }


                   // A DU command mid-sequence waits about 2.5 s, reports a warning, raises
                   // completion and returns early. Without a response subscriber the wait ends
                   // and the sequence goes on.
                   if ((sStringToSend.ToUpper().StartsWith("$PFST,DU,")) || (sStringToSend.ToUpper().StartsWith("DU,")) )
                   {
                       while (nTriesBeforeExit <= 10)
                       {
                           if (nTriesBeforeExit != 10)
                           {
                               System.Threading.Thread.Sleep(250);
                               ++nTriesBeforeExit;
                           }
                           else if (nTriesBeforeExit == 10)
                           {
                               if (ConfigurationLoad_Response != null)
                               {
                                   ConfigurationLoad_Response(this, new ConfigLoadSendCommandEventArgs(
                                       sStringToSend,
                                       "Command DU,1 executed. PC Owner might have been deleted. Other configuration might not continue. \r\n",
                                       m_nCounterConfigExecute + 1,
                                       m_nTotalConfig));

                                   if (ConfigurationLoad_Completed != null)
                                   {
                                       ConfigurationLoad_Completed(this, null);                                       
                                   }
                                   return;
                               }
                               nTriesBeforeExit++;
                           }
                       }
                   }                
                
            }
            else
            {

                // Uses equality, so receive events beyond the last reply push the counter past the
                // total and raise nothing more.
                if (m_nCounterConfigExecute == m_nTotalConfig)
                {
                    if (ConfigurationLoad_Completed != null)
                    {
                        ConfigurationLoad_Completed(this, null);
                    }
                }
            }
        }

        #endregion 

        #region IDisposable Members

        /// <summary>
        /// Dispose this instance of the TrmCDevice class
        /// </summary>
        public void Dispose()
        {
            // Errors from closing are swallowed, so Dispose never throws.
            try
            {
                if (m_spPort != null)
                {
                    m_spPort.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion


        /// <summary>
        /// Same as LoadFirmware, except the tool runs in HWNOWAIT mode and completion goes to
        /// FlashFileHWLoadCompleted through its own Exited handler.
        /// </summary>
        public void LoadHWFirmware(string sPortNumber, string flashFilePath, TrmEFirmwareType Type)
        {
            if (m_spPort.IsOpen)
            {
                m_spPort.Close();
            }

            string sFlashTool = @"\Flashtool\flashtool.exe";
            Process proc = new Process();
            proc.Exited += new EventHandler(h_flashtoolHW_Exited);
            string sFileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            sFileLocation = sFileLocation.Substring(0, sFileLocation.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) + sFlashTool;

            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.StartInfo.FileName = sFileLocation;

            if (Type == TrmEFirmwareType.fls)
            {
                proc.StartInfo.Arguments =
                    "\"" + flashFilePath + "\"" +
                    " -speed=921600" +
                    " -port=" + sPortNumber +
                    " -mode=HWNOWAIT" +
                    " -ffserase" +
                    " -reset";
            }
            else
            {
                proc.StartInfo.Arguments =
                    "\"" + flashFilePath + "\"" +
                    " -speed=921600" +
                    " -port=" + sPortNumber +
                    " -mode=HWNOWAIT" +
                    " -addr=0xf00000" +
                    " -reset";
            }

            proc.EnableRaisingEvents = true;
            proc.Start();
        }

        void h_flashtoolHW_Exited(object sender, EventArgs e)
        {
            // The sender is the flash Process, whose exit code is passed on with an empty message.
            Process procSender = (Process)sender;
            TrmEAFlashLoadCompleteEventArgs FlashLoadCompleteEventArgs = new TrmEAFlashLoadCompleteEventArgs(procSender.ExitCode, string.Empty);

            if (FlashFileHWLoadCompleted != null)
            {
                FlashFileHWLoadCompleted(procSender, FlashLoadCompleteEventArgs);
            }
        }

        /// <summary>
        /// Appends the text and scrolls to the caret so the newest output stays visible. It casts
        /// without checking, relying on the debug handler's type check, and must run on the
        /// control's thread, which Invoke provides.
        /// </summary>
        private void SetRichTextBox(string s)
        {
            ((RichTextBox)m_ctrlToUpdateDataReceived).AppendText(s);
            ((RichTextBox)m_ctrlToUpdateDataReceived).ScrollToCaret();
        }
    }
}
