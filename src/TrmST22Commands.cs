/*
 * String constants for a text command format: a "$PFST" prefix, comma-separated fields, a ">"
 * separator and a CRLF terminator.
 */
using System;

namespace Pelvotra.Manager
{
    class TrmST22Commands
    {
        #region Constants
        internal const string Prefix = "$PFST";
        internal const string Comma = ",";
        internal const string Version = "Version";
        internal const string Owner = "Owner";
        internal const string Suffix = "\r\n";
        internal const string Info = "Info";
        internal const string BattParamNumber = "11";
        internal const string CmdSeparator = ">";
        #endregion
    }
}
