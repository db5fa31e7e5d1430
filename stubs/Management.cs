// Stand-in for System.Management (WMI), whose Mono build throws NotImplementedException.
// Compiled into the program where the OS is not Windows. The instances of WMI class X are the
// lines of the file X.txt in the working folder, each a tab-separated list of Name=Value
// properties, e.g. Win32_SerialPort.txt: "Name=Pelvotra T22 USB Modem (COM5)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string m_sClassName;

        /// <summary>
        /// Only the class after FROM is used; every property of each instance is returned.
        /// </summary>
        public ManagementObjectSearcher(string sQuery)
        {
            m_sClassName = Regex.Match(sQuery, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementClass(m_sClassName).GetInstances();
        }
    }

    public class ManagementClass
    {
        private readonly string m_sClassName;

        public ManagementClass(string sClassName)
        {
            m_sClassName = sClassName;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            string sPath = Path.Combine(Environment.CurrentDirectory, m_sClassName + ".txt");
            if (File.Exists(sPath))
            {
                foreach (string sLine in File.ReadAllLines(sPath))
                {
                    if (sLine.Trim().Length > 0)
                        instances.Add(new ManagementObject(sLine));
                }
            }
            return new ManagementObjectCollection(instances);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            m_instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return m_instances.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly PropertyDataCollection m_properties = new PropertyDataCollection();

        internal ManagementObject(string sLine)
        {
            foreach (string sPair in sLine.Split('\t'))
            {
                int nEquals = sPair.IndexOf('=');
                if (nEquals > 0)
                    m_properties.Add(sPair.Substring(0, nEquals).Trim(), sPair.Substring(nEquals + 1));
            }
        }

        public PropertyDataCollection Properties
        {
            get { return m_properties; }
        }

        /// <summary>
        /// Null for a property the instance does not have.
        /// </summary>
        public object GetPropertyValue(string sName)
        {
            return m_properties[sName].Value;
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> m_values = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string sName, string sValue)
        {
            m_values[sName] = new PropertyData(sValue);
        }

        public PropertyData this[string sName]
        {
            get
            {
                PropertyData pd;
                return m_values.TryGetValue(sName, out pd) ? pd : new PropertyData(null);
            }
        }
    }

    public class PropertyData
    {
        private readonly object m_oValue;

        internal PropertyData(object oValue)
        {
            m_oValue = oValue;
        }

        public object Value
        {
            get { return m_oValue; }
        }
    }
}
