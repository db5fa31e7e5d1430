/*
 * Finds attached devices on serial ports and talks to them with short text commands. Candidate
 * ports come from a WMI query filtered by a resource regex. GetConnectedDevices calls GetDevice
 * for each matching port. GetDevice tries an ownership probe, falls back to registering the PC as
 * owner with the configured password, and then reads a version string that builds a TrmCDevice.
 * Each exchange writes one command, then polls a flag set by a DataReceived handler, sleeping and
 * pumping UI messages until an iteration limit runs out. Every exchange reuses the single m_spPort
 * field and its own flags, so calls on one instance must run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;
using System.Windows.Forms;
using System.Management;
using System.Text.RegularExpressions;
using System.Configuration;
using System.IO.Ports;
using System.Timers;
using Pelvotra.Manager.Properties;

namespace Pelvotra.Manager
{
    public class TrmCDeviceManager : IDisposable
    {
        /// <summary>
        /// Iteration limit for the polling loops, not seconds: with 1000 ms sleeps it gives about
        /// 10 s, with 500 ms sleeps about 5 s.
        /// </summary>
        private const int c_nWaitVersionTimeout = 10;
        private const int c_nWaitBatteryTimeout = 10;
        private const string c_sOwnerYesCmd = "$PFST,Owner,YES\r\n";
        private const string c_sOwnerPCRegistered = "PC";
        /// <summary>
        /// Battery reading in millivolts that a parsed value must exceed, so exactly 3500 is not
        /// enough.
        /// </summary>
        private const int c_nBatteryValueOkForLoad = 3500;
        /// <summary>
        /// These response fields are written by DataReceived handlers and read by the polling
        /// methods once the matching flag has turned true.
        /// </summary>
        private string m_sOwnerRegisterResponse = string.Empty;
        private string m_sVersionResponse = string.Empty;
        private string m_sBatteryDataResponse = string.Empty;

        /// <summary>
        /// Raised with the port name just before each matching port is probed, so listeners can
        /// show progress during the slow detection.
        /// </summary>
        public event TrmCDetectingDeviceOnPort DeviceDetecting;
        /// <summary>
        /// Asks WMI for the Name of every Win32_SerialPort, keeps names matching the resource regex
        /// and reduces each to its port name; any failure, including a bad name, surfaces as one
        /// wrapped exception.
        /// </summary>
        internal static string[] GetPelvotraPortNames()
        {
            try
            {
                ArrayList alPorts = new ArrayList();
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("Select Name from Win32_SerialPort");
                ManagementObjectCollection queryProperty = moSearcher.Get();
                foreach (ManagementObject mo in queryProperty)
                {
                    string sPort = mo.GetPropertyValue("Name").ToString();
                    if (Regex.IsMatch(sPort, Pelvotra.Manager.Properties.Resources.Regex_DeviceName))
                        alPorts.Add(GetPortName(sPort));
                }
                return (string[])alPorts.ToArray(typeof(string));
            }
            catch (Exception e) { throw new Exception("Unable to get pelvotra ports.", e); }
        }
        /// <summary>
        /// Returns the text between the last "(" and the last ")", so "USB Serial Port (COM5)"
        /// gives "COM5"; without parentheses the Substring arguments go out of range and the
        /// wrapped exception is thrown.
        /// </summary>
        internal static string GetPortName(string property)
        {
            string sPortName = string.Empty;
            try
            {
                sPortName = property.Substring(
                        property.LastIndexOf("(") + 1,
                        property.LastIndexOf(")") - property.LastIndexOf("(") - 1
                    );
            }
            catch (Exception e) { throw new Exception("Unable to extact port name.", e); }
            return sPortName;
        }
        internal static string[] GetMachinePorts()
        {
            // Array.Sort uses the default culture-aware string comparer, so "COM10" sorts before
            // "COM2".
            string[] ports = SerialPort.GetPortNames();
            Array.Sort<string>(ports);

            return ports;
        }
        /// <summary>
        /// Probes every name in sPortNames that also appears in the WMI-filtered list, compared
        /// case-insensitively, and returns the devices keyed by their ID as a string.
        /// </summary>
        internal Dictionary<string, TrmCDevice> GetConnectedDevices(string[] sPortNames)
        {
            Dictionary<string, TrmCDevice> di = new Dictionary<string, TrmCDevice>();
            string[] sPelvotraPorts = GetPelvotraPortNames();
            int nCounter = 0;
            foreach (string spn in sPortNames)
            {
                foreach (string spn1 in sPelvotraPorts)
                {
                    if (spn.ToUpper() == spn1.ToUpper())
                    {
                        if (DeviceDetecting != null) DeviceDetecting(this, spn);
                        TrmCDevice d = GetDevice(spn);
                        // The counter rises before the null check and both branches insert, so IDs
                        // run 1, 2, 3 in match order. A port that does not answer still gets an
                        // entry, built from the port name alone.
                        nCounter++;
                        if (d!=null)
                        {
                            d.ID = nCounter;
                            di[d.ID.ToString()] = d;
                        }
                        else
                        {
                            d = new TrmCDevice(spn);
                            d.ID = nCounter;
                            di.Add(d.ID.ToString(), d);
                        }
                    }
                }
            }
            return di;
        }
        internal Dictionary<string, TrmCDevice> GetConnectedDevices()
        {
            return GetConnectedDevices(GetPelvotraPortNames());
        }
        
        /// <summary>
        /// Each exchange clears its flag before writing, the handler on the port's event thread
        /// sets it, and the polling loop reads it.
        /// </summary>
        bool m_bTryOwnerDataReceived = false;
        System.IO.Ports.SerialPort m_spPort;
        bool m_bOwnerDataReceived = false;
        bool m_bLastOwnerDataWritten = false;
        bool m_bVersionDataReceived = false;
        bool m_bBatteryDataReceived = false;
        bool m_bOwnerYesNeed = false;
        TrmCDevice m_devCurrentDevice;
        /// <summary>
        /// Compares case-insensitively against the DriverName app setting; if that setting is
        /// missing, the call to ToUpper on null throws.
        /// </summary>
        private bool IsValidPelvotraPort(string sPortName)
        {
            if (sPortName.ToUpper() == ConfigurationManager.AppSettings[TrmSAppSettingsKeys.DriverName].ToUpper())
                return true;
            return false;
        }
        /// <summary>
        /// Runs the probe first. If any reply arrives, the version is read directly; otherwise the
        /// PC is registered as owner before the version is read. An empty version reply returns
        /// null, and a failed registration also leaves the result null.
        /// </summary>
        public TrmCDevice GetDevice(string sPort)
        {
            TrmCDevice tcd = null;
            bool bResult = CheckPCOwnerTrial(sPort);
            
            if (bResult)
            {
                string sDevResponse = GetDeviceVersion(sPort);
                if (sDevResponse.Length == 0) return null; // cannot detect
                if (sDevResponse != string.Empty)
                {
                    tcd = TrmCDevice.CreateInstance(sDevResponse, sPort);
                }
                else
                {
                    throw new Exception("No version response from Pelvotra Device.");
                }
            }
            if (!bResult)
            {
                if (SetPCOwner(sPort))
                {
                    string sDevResponse = GetDeviceVersion(sPort);
                    if (sDevResponse.Length == 0) return null; // cannot detect
                    if (sDevResponse != string.Empty)
                    {
                        tcd = TrmCDevice.CreateInstance(sDevResponse, sPort);
                    }
                    else
                    {
                        throw new Exception("No version response from Pelvotra Device.");
                    }
                }
            }
            return tcd;
        }
        /// <summary>
        /// Sends the trial command and waits up to 10 one-second polls for any reply. It returns
        /// true on a reply and false on timeout or any exception, closing the port in each case.
        /// </summary>
        public bool CheckPCOwnerTrial(string sPortName)
        {
            m_bTryOwnerDataReceived = false;
            int nWaitVersionCounterTTL = 0;
            string sOwnerTrialCmd = "$PFST,lu\r\n";
            m_spPort = CreatePortInstance(sPortName);
            if (m_spPort == null) return false;

            try
            {
                m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_TryOwner_DataReceived);
                // bool.Parse accepts only "true" or "false" in any case; other values throw, which
                // lands in the catch below and yields false.
                if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
                {
                    m_spPort.Encoding = Encoding.Unicode;
                }
                else
                    m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");

                m_spPort.Open();
                m_spPort.Write(sOwnerTrialCmd);
                while (!m_bTryOwnerDataReceived)
                {
                    System.Windows.Forms.Application.DoEvents();
                    nWaitVersionCounterTTL++;
                    System.Threading.Thread.Sleep(1000);
                    
                    if (nWaitVersionCounterTTL >= c_nWaitVersionTimeout)
                    {
                        if(m_spPort.IsOpen)
                            m_spPort.Close();
                        return false;
                    }
                }
                m_spPort.Close();
                return true;
            }
            catch (Exception)
            {
                if (m_spPort.IsOpen)
                    m_spPort.Close();
                return false;
            }
        }
        /// <summary>
        /// Only records that something arrived; the bytes are left unread, so any reply at all
        /// counts as success.
        /// </summary>
        void h_TryOwner_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
           
            m_bTryOwnerDataReceived = true;
        }
        /// <summary>
        /// Sends the Owner command with the configured password. A reply containing "PC" means the
        /// PC is already registered and the handler closes the port. Any other reply sets
        /// m_bOwnerYesNeed, which triggers the YES confirmation through SetPCOwnerYes. With no
        /// reply, it gives up after 10 half-second polls.
        /// </summary>
        public bool SetPCOwner(string sPortName)
        {
            m_bOwnerDataReceived = false;
            m_bOwnerYesNeed = false;
            int nWaitVersionCounterTTL = 0;
            string sPassword = TrmCConfig.GetValue(TrmSAppSettingsKeys.DevicePassword);
            string sOwnerData = "$PFST,Owner," + sPassword + "\r\n";
            m_spPort = CreatePortInstance(sPortName);
            if (m_spPort == null) return false;

            try
            {
                m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_OwnerData_Received);
                if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
                {
                    m_spPort.Encoding = Encoding.Unicode;
                }
                else
                    m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
                m_spPort.Open();
                m_spPort.Write(sOwnerData);
                 
                // Either flag ends the wait: m_bOwnerDataReceived for a registered reply,
                // m_bOwnerYesNeed for any other reply.
                while (!m_bOwnerDataReceived && !m_bOwnerYesNeed)
                {                   
                    System.Windows.Forms.Application.DoEvents();
                    nWaitVersionCounterTTL++;

                    System.Threading.Thread.Sleep(500);
                    if (nWaitVersionCounterTTL >= c_nWaitVersionTimeout)
                    {
                        if (m_spPort.IsOpen)
                            m_spPort.Close();
                        return false;
                    }
                }
                if (m_bOwnerYesNeed)
                {
                    bool bResult = SetPCOwnerYes(sPortName);
                    if (!bResult)
                    {
                        if (m_spPort.IsOpen)
                            m_spPort.Close();
                        return false;
                    }
                 }
                return true;
            }
            catch (Exception)
            {
                if (m_spPort.IsOpen)
                    m_spPort.Close();
                return false;
            }
        }
        /// <summary>
        /// Closes the port left by SetPCOwner and opens a fresh instance to send the YES command.
        /// It reuses h_OwnerData_Received, so only a reply containing "PC" ends the loop; any other
        /// reply keeps it waiting until the limit. Exceptions here are rethrown wrapped rather than
        /// turned into false.
        /// </summary>
        public bool SetPCOwnerYes(string sPortName)
        {
            m_spPort.Close();
            m_bOwnerDataReceived = false;
            int nWaitVersionCounterTTL = 0;
            m_spPort = CreatePortInstance(sPortName);
            if (m_spPort == null) return false;

            try
            {
                m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_OwnerData_Received);
                System.Threading.Thread.Sleep(100);
                if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
                {
                    m_spPort.Encoding = Encoding.Unicode;
                }
                else
                    m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
                m_spPort.Open();
                m_spPort.Write(c_sOwnerYesCmd);

                while (!m_bOwnerDataReceived)
                {
                    System.Windows.Forms.Application.DoEvents();
                    nWaitVersionCounterTTL++;

                    System.Threading.Thread.Sleep(500);
                    if (nWaitVersionCounterTTL >= c_nWaitVersionTimeout)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e) { throw new Exception("Unable to register PC as owner.", e); }
        }
        /// <summary>
        /// Sends the Version command and waits up to 10 one-second polls. It returns the text
        /// decoded by h_VersionData_DataReceived, or an empty string on timeout. The finally block
        /// closes the port on every path.
        /// </summary>
        public string GetDeviceVersion(string sPort)
        {
            string sVersion = "$PFST,Version\r\n";
            int nWaitVersionCounterTTL = 0;
            m_bVersionDataReceived = false;
            m_spPort = CreatePortInstance(sPort);
            if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
            { m_spPort.Encoding = Encoding.Unicode; }
            else
                m_spPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
            if (m_spPort == null) return string.Empty;

            try
            {
                try
                {
                    m_spPort.DataReceived += new SerialDataReceivedEventHandler(h_VersionData_DataReceived);
                    System.Threading.Thread.Sleep(100);
                    try
                    {
                        // An open failure is ignored here; if the port really is not open, the
                        // Write below throws and is wrapped as a version error.
                        m_spPort.Open();
                    }
                    catch { }//already oprn
                    m_spPort.Write(sVersion);
                    while (!m_bVersionDataReceived)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        nWaitVersionCounterTTL++;
                        System.Threading.Thread.Sleep(1000);
                        if (nWaitVersionCounterTTL >= c_nWaitVersionTimeout)
                        {
                            return string.Empty;
                        }
                    }
                }
                catch (Exception e) { throw new Exception("Unable to get version of device.", e); }
            }
            finally
            {
                 m_spPort.Close();
            }
            m_spPort.Close();
            return m_sVersionResponse;
        }
        /// <summary>
        /// Reads everything buffered so far. A case-insensitive "PC" in the reply marks the PC as
        /// registered and closes the port; anything else asks for the YES confirmation.
        /// </summary>
        void h_OwnerData_Received(object sender, SerialDataReceivedEventArgs e)
        {
                m_sOwnerRegisterResponse = m_spPort.ReadExisting();
                if ( m_sOwnerRegisterResponse.ToUpper().Contains(c_sOwnerPCRegistered.ToUpper()))
                {
                    m_bOwnerDataReceived = true;
                    m_spPort.Close();
                }
                else
                    m_bOwnerYesNeed = true;
        }
        /// <summary>
        /// Takes whatever bytes are buffered when the event fires, so the version text is only the
        /// first chunk received. It decodes them with the same encoding choice the ports use.
        /// </summary>
        void h_VersionData_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
                byte[] bBuffer = new byte[m_spPort.BytesToRead];
                m_spPort.Read(bBuffer, 0, bBuffer.Length);
                if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
                {
                    m_sVersionResponse = Encoding.Unicode.GetString(bBuffer);
                }
                else
                    m_sVersionResponse = Encoding.GetEncoding("ISO-8859-1").GetString(bBuffer);

                m_bVersionDataReceived = true;
        }
        /// <summary>
        /// Returns an unopened port with 8 data bits, no parity and one stop bit; callers set
        /// Encoding, attach their handler and open it.
        /// </summary>
        public static SerialPort CreatePortInstance(string sPortName)
        {

            SerialPort spPort = new SerialPort(sPortName);
            spPort.BaudRate = 115000;
            spPort.DataBits = 8;
            spPort.Parity = Parity.None;
            spPort.StopBits = StopBits.One;
            return spPort;
        }
        /// <summary>
        /// Uses the device's own port and its SendCommand plumbing instead of a fresh port. It
        /// sends the Info,11 command, waits up to 10 half-second polls for the device's reply
        /// event, then parses the "Batt:" field. The handler is detached in finally on every path.
        /// </summary>
        public bool IsDeviceBatteryOkForLoading(TrmCDevice dev)
        {
            m_devCurrentDevice = dev;
            m_spPort = m_devCurrentDevice.SerialPort;
            int nWaitVersionCounterTTL = 0;
            m_bBatteryDataReceived = false;
            string sBatteryInfoCmd = "$PFST,Info,11\r\n";
            if (m_spPort == null) return false;

            try
            {
                m_devCurrentDevice.SendCommand_DataReceived += new SerialDataReceivedEventHandler(h_BatteryData_DataReceived);
              
                try
                 {
                       if (bool.Parse(TrmCConfig.GetValue("UnicodeModeOn")))
                     {
                          m_devCurrentDevice.SerialPort.Encoding = Encoding.Unicode;
                     }
                        else
                        m_devCurrentDevice.SerialPort.Encoding = Encoding.GetEncoding("ISO-8859-1");
                        if(!m_devCurrentDevice.SerialPort.IsOpen)
                            m_devCurrentDevice.SerialPort.Open();
                 }
                 catch { } //already Open
              
                // The reply arrives through the device's SendCommand_DataReceived event, whose
                // handler copies ResponseFromCommand into m_sBatteryDataResponse.
                m_devCurrentDevice.SendCommand(sBatteryInfoCmd);
                while (!m_bBatteryDataReceived)
                {
                    nWaitVersionCounterTTL++;
                    System.Threading.Thread.Sleep(500);
                    System.Windows.Forms.Application.DoEvents();
                    if (nWaitVersionCounterTTL >= c_nWaitBatteryTimeout)
                    {
                        if (m_spPort.IsOpen)
                            m_spPort.Close();
                        return false;
                    }
                }
                if (m_sBatteryDataResponse.Length > 0)
                {
                    m_spPort.Close();
                    int nBatteryLevel = 0;
                    string[] sData = m_sBatteryDataResponse.Split(',');
                    foreach (string s in sData)
                    {
                        // The field must have "Batt:" at index 1, with one leading character. For
                        // " Batt:3700mV" the digits start at 6 and "mV" is at 10, so Substring(6,
                        // 4) gives 3700.
                        if (s.IndexOf("Batt:") == 1)
                        {
                            nBatteryLevel = int.Parse(s.Substring(6, s.IndexOf("mV") - 6));
                            break;
                        }
                    }
                    // A level of 0, which also results when no Batt field is found, counts as OK
                    // along with any reading above 3500.
                    if (nBatteryLevel > c_nBatteryValueOkForLoad || nBatteryLevel == 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            finally
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method, so the handler attached above is detached.
                m_devCurrentDevice.SendCommand_DataReceived -= new SerialDataReceivedEventHandler(h_BatteryData_DataReceived);
            }
        }
        void h_BatteryData_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            m_sBatteryDataResponse = m_devCurrentDevice.ResponseFromCommand;
            m_bBatteryDataReceived = true;
        }
        #region IDisposable Members

        /// <summary>
        /// Closes only the port last stored in m_spPort, which is whichever exchange ran most
        /// recently, and drops the reference.
        /// </summary>
        public void Dispose()
        {
            if (m_spPort != null)
                m_spPort.Close();
            m_spPort = null;
            
        }

        #endregion
    }
}
