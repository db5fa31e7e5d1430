/*
 * Declares names shared across the manager: string constants for settings keys, enums for
 * validation-key checks and firmware type, delegate signatures for detection, command,
 * configuration-load, flash-load and upload events, and a component version record.
 */
using System;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Each value is spelled exactly like its constant's name, so editing a value changes the key
    /// string used everywhere while the identifier stays the same.
    /// </summary>
    internal struct TrmSAppSettingsKeys
    {
        internal const string Win32SerialPort = "Win32_SerialPort";
        internal const string DriverName = "DriverName";
        internal const string ComPort = "ComPort";
        internal const string AutoDetect = "AutoDetect";
        internal const string DevicePassword = "DevicePassword";
        internal const string ConfigFileExtension = "ConfigFileExtension";
        internal const string LoadFileLocation = "LoadFileLocation";
        internal const string PelvotraWeb = "PelvotraWeb";
        internal const string KeyFilePath = "KeyFilePath";
        internal const string FTPSiteEventsStatusLog = "FTPSiteEventsStatusLog";
        internal const string FTPSite = "FTPSite";
        internal const string FTPUser = "FTPUser";
        internal const string FTPPassword = "FTPPassword";
        internal const string T22DebugFile = "T22DebugFile";
        internal const string ErrorEvents = "ErrorEvents";
        internal const string StatusLog = "StatusLog";
    }

    /// <summary>
    /// These modes are plain values, not flags (IMEIOnly 0, DateOnly 1, Both 2), so Both is its own
    /// case rather than a combination.
    /// </summary>
    public enum TrmEValidationKeyMethod
    {
        IMEIOnly,
        DateOnly,
        Both,
    }

    /// <summary>
    /// Valid is zero, the absence of every fault bit, so faults combine by OR (Corrupted | Expired
    /// = 3), and HasFlag(Valid) is true for every result.
    /// </summary>
    [Flags]
    public enum TrmEValidationKeyResult
    {
        Valid = 0,
        Corrupted = 0x0000001,
        Expired = 0x0000002,
        InvalidIMEI = 0x0000004
    }

    public enum TrmEFirmwareType { fls, bin }

    //Delegates
    public delegate void TrmCDetectingDeviceOnPort(object sender, string sPort);
    public delegate void SendCommand_SendingCommand(object sender, string sCommand);
    public delegate void OnSendCommandDataReceived(object sender, string DataReceived);
    public delegate void DebugLogHandler(string Text);

    public delegate void ConfigurationLoad_Response(object sender, ConfigLoadSendCommandEventArgs cfgea);
    public delegate void ConfigurationLoad_SendingCommand(object sender, ConfigLoadSendCommandEventArgs cfgea);

    public delegate void DFlashFileLoadedComplete(object sender, TrmEAFlashLoadCompleteEventArgs trmfwea);

    public delegate void DSetRichTextBox(string s);

    public delegate void DUploadingFile(object sender, TrmCUPloadFilesEventArgs trmcea);
    public delegate void DUploadingFile_Completed(object sender, TrmCUPloadFilesEventArgs trmcea);
    public delegate void DUploadingFile_Error(object sender, TrmCUPloadFilesEventArgs trmcea);

    /// <summary>
    /// Assigning or passing this struct copies all four fields; an unset field is null.
    /// </summary>
    public struct TrmSUpdatedComponent
    {
        public string Name;
        public string Type;
        public string NewVersion;
        public string OldVersion;
    }
}
