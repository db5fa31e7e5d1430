/*
 * Reads and writes the appSettings "add" entries of the running application's configuration file.
 * The XML is loaded on the first lookup and cached in a static field that GetValue and Set share.
 */
using System;
using System.Xml;

namespace Pelvotra.Manager
{
    internal class TrmCConfig
    {
        private static XmlDocument xmldoc;

        private static XmlNode GetNode(string s)
        {
            if (xmldoc == null)
            {
                xmldoc = new XmlDocument();
                xmldoc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }

            // Linear scan, so with duplicate keys the first entry wins.
            foreach (XmlNode node in xmldoc.SelectNodes("/configuration/appSettings/add"))
                if (node.Attributes["key"].Value == s)
                    return node;

            return null;
        }

        public static void Set(string key, string value)
        {
            XmlNode node = GetNode(key);
            node.Attributes["value"].Value = value;
            xmldoc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
        }
        public static string GetValue(string key)
        {
            XmlNode node = GetNode(key);
            // A missing key gives an empty string rather than null.
            if (node != null)
                return node.Attributes["value"].Value;
            else
                return "";
        }

    }
}
