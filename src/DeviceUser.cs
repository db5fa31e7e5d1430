using System;

namespace Pelvotra.Manager
{
    /// <summary>
    /// One user registered in a device: the phone number and its access level.
    /// </summary>
    public class DeviceUser
    {
        private string _number;
        private string _level;

        public DeviceUser(string number, string level)
        {
            _number = number;
            _level = level;
        }

        public string Number
        {
            get { return _number; }
        }

        public string Level
        {
            get { return _level; }
        }
    }
}
