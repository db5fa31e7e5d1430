using System;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Small helpers shared by the forms.
    /// </summary>
    internal static class TrmCUtility
    {
        /// <summary>
        /// The machine's current time, against which a licence key's expiry date is checked.
        /// </summary>
        internal static DateTime GetTime()
        {
            return DateTime.Now;
        }
    }
}
