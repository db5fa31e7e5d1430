using System;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Builds the entries of the main window's log. Every entry is one time-stamped line that
    /// ends in a line break, so the log's last whole line is always the newest entry.
    /// </summary>
    public class TrmCEventsLogger
    {
        #region Constants
        private const string c_sTimeFormat = "yyyy/MM/dd hh:mm:ss tt";
        private const string c_sLineEnd = "\r\n";
        #endregion

        #region Methods

        public string FormatLog(string sMessage)
        {
            return DateTime.Now.ToString(c_sTimeFormat) + "  " + sMessage + c_sLineEnd;
        }

        /// <summary>
        /// An entry about one device, e.g. "... [356938035643809 - COM5]  Sent: $PFST,Version".
        /// </summary>
        public string FormatLog(string sIMEI, string sPortName, string sMessage)
        {
            return FormatLog("[" + sIMEI + " - " + sPortName + "]  " + sMessage);
        }

        public string FormatLogDataSent(string sCommand)
        {
            return "Sent: " + sCommand.Trim();
        }

        public string FormatLogDataResponse(string sResponse)
        {
            return "Received: " + sResponse.Trim();
        }

        public string FormatLogConfigurationLoading(string sCommand)
        {
            return "Loading Configuration: " + sCommand.Trim();
        }

        public string FormatLogConfigurationLoadResponse(string sResponse)
        {
            return "Configuration Response: " + sResponse.Trim();
        }

        #endregion
    }
}
