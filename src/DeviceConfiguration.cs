/*
 * Fetches a device's user list, settings or custom locations over a serial link and keeps the
 * parsed results. Each Get method sends its command and records in _status which reply is
 * expected. DataReceived appends every received chunk to a shared buffer and restarts a one-second
 * timer. When a second passes with no new data, the timer callback parses the whole buffer with
 * the regex for that status and sets Status to Complete. Callers should issue one request at a
 * time and wait for Status to leave the pending value before reading the dictionaries or calling
 * SaveToFile.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;

using Pelvotra.Manager.Properties;

namespace Pelvotra.Manager
{
   public class DeviceConfiguration : IDisposable
   {
      private const string PFST = "$PFST,";
      private bool _disposed;
      /// <summary>
      /// Each flag stays false until a reply of its kind yields at least one regex match, and goes
      /// back to false when a later reply of that kind yields none.
      /// </summary>
      private bool _hasUsers, _hasUserSettings, _hasCustomLocations;
      private string _name;
      private Dictionary<string, string> _userSettings;
      private Dictionary<int, DeviceUser> _deviceUsers;
      private Dictionary<int, Location> _customLocations;
      private Regex _rgxDeviceUsers, _rgxUserSettings, _rgxCustomLocations;
      private StringBuilder _strResponse;
      private TrmCDevice _device;
      private Timer _tmrResponseComplete;
      /// <summary>
      /// Starts as Users, so if the timer fires before any Get call, the buffer is parsed as a user
      /// list.
      /// </summary>
      private CommandStatus _status = CommandStatus.Users;

      /// <summary>
      /// Users, Settings and Locations mark the reply being awaited; only the timer callback sets
      /// Complete and NoResponseReceived.
      /// </summary>
      public enum CommandStatus
      {
         Users = 0,
         Settings = 1,
         Locations = 2,
         Complete = 3,
         NoResponseReceived = 4
      };
      
      public DeviceConfiguration(TrmCDevice device)
      {
         _device = device;
         _device.SendCommand_DataReceived += new SerialDataReceivedEventHandler(this.DataReceived);

         // The patterns come from resources; the extractors read these named groups from the
         // matches: Slot, Number, Level, Setting, Value, Name, Latitude, Longitude and Status.
         _rgxDeviceUsers = new Regex(Resources.Regex_DeviceUsers, RegexOptions.Compiled);
         _rgxUserSettings = new Regex(Resources.Regex_UserSettings, RegexOptions.Compiled);
         _rgxCustomLocations = new Regex(Resources.Regex_UserLocations, RegexOptions.Compiled);
         // The timer is created stopped and only DataReceived starts it, so if no data ever
         // arrives, Status keeps its pending value.
         _tmrResponseComplete = new Timer(GetConfiguration, null, Timeout.Infinite, Timeout.Infinite);
         _deviceUsers = new Dictionary<int, DeviceUser>();
         _userSettings = new Dictionary<string, string>();
         _customLocations = new Dictionary<int, Location>();
         _strResponse = new StringBuilder();
         _name = "My Custom Locations";
         _hasCustomLocations = false;
         _hasUsers = false;
         _hasUserSettings = false;
         _disposed = false;
      }

      public string Name
      {
         get { return _name; }
         set { _name = value; }
      }

      public bool HasUsers
      {
         get { return _hasUsers; }
      }

      public bool HasUserSettings
      {
         get { return _hasUserSettings; }
      }

      public bool HasCustomLocations
      {
         get { return _hasCustomLocations; }
      }

      /// <summary>
      /// Returns the live dictionary, which the timer thread clears and refills each time a reply
      /// is parsed.
      /// </summary>
      public Dictionary<string,string> UserSettings
      {
         get { return _userSettings; }
      }

      public Dictionary<int, DeviceUser> DeviceUsers
      {
         get { return _deviceUsers; }
      }

      public Dictionary<int, Location> CustomLocations
      {
         get { return _customLocations; }
      }
      
      public CommandStatus Status
      {
         get { return _status; }
      }

      public void GetUsers()
      {
         _device.SendCommand("ListUser,All");
         _status = CommandStatus.Users;
      }

      public void GetCustomLocations()
      {
         // The replies to both commands land in the same buffer and are parsed together once the
         // device falls silent.
         _device.SendCommand("Debug,On");

         //Info mode 5 displays custom locations.
         _device.SendCommand("Info,5");

         _status = CommandStatus.Locations;
      }

      public void GetSettings()
      {
         _device.SendCommand("Settings");
         _status = CommandStatus.Settings;
      }

      public bool SaveToFile(string filename)
      {
         // The file is opened outside the try block, so a failure to open it propagates instead of
         // returning false.
         using (StreamWriter outFile = new StreamWriter(filename))
         {
            try
            {
               string row;
               outFile.WriteLine("//T22 Custom Locations Configuration File");
               outFile.WriteLine("//Configuration Name: " + _name);
               
               // Only active locations are written, in dictionary order, one AddPlace line each;
               // each name is written exactly as parsed.
               foreach (KeyValuePair<int, Location> pair in _customLocations)
               {
                  if (pair.Value.IsActive)
                  {
                     //$PFST,AddPlace,<name>,<latitude>,<longitude>
                     row = "$PFST,AddPlace," + pair.Value.Name + "," + pair.Value.Latitude.ToString(CultureInfo.InvariantCulture) + "," + pair.Value.Longitude.ToString(CultureInfo.InvariantCulture);
                     outFile.WriteLine(row);
                  }
               }
               return true;
            }
            catch (Exception)
            {
               return false;
            }
         }
      }

      #region IDisposable Members

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      private void Dispose(bool disposing)
      {
         if (!_disposed)
         {
            if (disposing)
            {
               // Removing a freshly built delegate works because delegates with the same target
               // and method compare equal.
               _device.SendCommand_DataReceived -= new SerialDataReceivedEventHandler(this.DataReceived);
               _tmrResponseComplete.Dispose();
            }
         }
         // Set on every call, so a repeat call to Dispose does nothing.
         _disposed = true;
      }

      #endregion

      /// <summary>
      /// Timer callback. It parses the buffered reply with the extractor chosen by _status and
      /// empties the buffer, so the next request parses only its own reply. Status becomes Complete
      /// even when nothing matched, in which case the matching Has flag is false. An empty buffer
      /// gives NoResponseReceived instead.
      /// </summary>
      private void GetConfiguration(Object state)
      {
         string strResp = _strResponse.ToString();
         if (strResp != string.Empty)
         {
            switch(_status)
            {
               case CommandStatus.Locations:
                  _hasCustomLocations = ExtractCustomLocations(strResp);
                  break;
               case CommandStatus.Users:
                  _hasUsers = ExtractDeviceUsers(strResp);
                  break;
               case CommandStatus.Settings:
                  _hasUserSettings = ExtractUserSettings(strResp);
                  break;
            }
            _status = CommandStatus.Complete;
            _strResponse.Length = 0;
         }
         else
         {
            _status = CommandStatus.NoResponseReceived;
         }
      }

      private bool ExtractDeviceUsers(string response)
      {
         MatchCollection mc = _rgxDeviceUsers.Matches(response);
         // Earlier results are dropped before parsing, so a reply with no matches leaves the
         // dictionary empty.
         _deviceUsers.Clear();
         if (mc.Count > 0)
         {
            foreach (Match m in mc)
            {
               DeviceUser du = new DeviceUser(m.Groups["Number"].Value, m.Groups["Level"].Value);
               // Users are keyed by the slot the device reports. A slot that this reply repeats
               // makes Add throw.
               _deviceUsers.Add(Int32.Parse(m.Groups["Slot"].Value), du);
            }
            return true;
         }
         return false;
      }

      private bool ExtractUserSettings(string response)
      {
         MatchCollection mc = _rgxUserSettings.Matches(response);
         _userSettings.Clear();
         if (mc.Count > 0)
         {
            foreach (Match m in mc)
            {
               // A setting name that this reply repeats makes Add throw.
               _userSettings.Add(m.Groups["Setting"].Value, m.Groups["Value"].Value);
            }
            return true;
         }
         return false;
      }

      //Extract the locations from the response and add them to the 
      //class collection.
      private bool ExtractCustomLocations(string response)
      {
         MatchCollection mc = _rgxCustomLocations.Matches(response);
         _customLocations.Clear();
         if (mc.Count > 0)
         {
            int count = 0;
            foreach (Match m in mc)
            {
               // Only that exact status text counts as active; any other value makes the location
               // inactive, and SaveToFile then skips it.
               bool active = (m.Groups["Status"].Value == "0050");
               // The device writes coordinates with a decimal point, whatever the PC's culture.
               Location loc = new Location(m.Groups["Name"].Value, Decimal.Parse(m.Groups["Latitude"].Value, CultureInfo.InvariantCulture), Decimal.Parse(m.Groups["Longitude"].Value, CultureInfo.InvariantCulture), active);
               // Keys run 0, 1, 2 in match order, so unlike in the other extractors, a repeated
               // name or repeated coordinates cannot make Add throw.
               _customLocations.Add(count, loc);
               count++;
            }
            return true;
         }
         return false;
      }

      private void DataReceived(object sender, SerialDataReceivedEventArgs e)
      {
         // Only character events are buffered; other serial event types are ignored.
         if (e.EventType == SerialData.Chars)
         {
            Console.Write(_device.ResponseFromCommand);
            
            //Build up the string response.
            _strResponse.Append(_device.ResponseFromCommand);

            //Set the real response timer.
            _tmrResponseComplete.Change(1000, Timeout.Infinite);
         }
      }
   }
}
