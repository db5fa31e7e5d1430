using System;
using System.Collections;
using System.Management;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Reads the devices that Windows knows of, so the main window can tell when a T22 was
    /// plugged in or out.
    /// </summary>
    public class TrmCHardwareHelper
    {
        /// <summary>
        /// The names of all Plug and Play devices of the machine (WMI Win32_PnPEntity).
        /// </summary>
        public string[] GetAll()
        {
            ArrayList alNames = new ArrayList();
            ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("Select Name from Win32_PnPEntity");
            foreach (ManagementObject mo in moSearcher.Get())
            {
                object oName = mo.GetPropertyValue("Name");
                if (oName != null)
                    alNames.Add(oName.ToString());
            }
            return (string[])alNames.ToArray(typeof(string));
        }
    }
}
