using System;

namespace Pelvotra.Manager
{
    /// <summary>
    /// One custom place stored in a device. Only active places are saved to a configuration file.
    /// </summary>
    public class Location
    {
        private string _name;
        private decimal _latitude;
        private decimal _longitude;
        private bool _isActive;

        public Location(string name, decimal latitude, decimal longitude, bool isActive)
        {
            _name = name;
            _latitude = latitude;
            _longitude = longitude;
            _isActive = isActive;
        }

        public string Name
        {
            get { return _name; }
        }

        public decimal Latitude
        {
            get { return _latitude; }
        }

        public decimal Longitude
        {
            get { return _longitude; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }
    }
}
