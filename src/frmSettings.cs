#region Using Directives

using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Diagnostics;
using System.Configuration;
using System.Collections.Generic;
using System.Management;

#endregion

namespace Pelvotra.Manager
{
    /// <summary>
    /// The form to configure user settings for Pelvotra Manager for Windows.
    /// </summary>
    public partial class FrmSettings : Form
    {
        /// <summary>
        /// Command to launch device manager.
        /// </summary>
        private const string c_sLaunchDeviceMgr   = "devmgmt.msc";
        /// <summary>
        /// Each description|pattern pair is one filter entry, and the first pair is selected when
        /// the dialog opens.
        /// </summary>
        private const string c_sFilterPelvotraKeys = "Pelvotra Key Files (*.keyx)|*.keyx|All files (*.*)|*.*";

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSettings"/> class.
        /// </summary>
        public FrmSettings()
        {
            //Initialize UI
            InitializeComponent();

            //Register event handlers
            Load                             += new EventHandler       (h_FrmSettings_Load);
            q_ckbAutoDetect.CheckedChanged   += new EventHandler       (h_ckbAutoDetect_CheckedChanged);
        }

        /// <summary>
        /// Handles the FrmSettings Load event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void h_FrmSettings_Load(object sender, EventArgs e)
        {
            q_tbDevicePwd.Text = GetDevicePassword();
            ListComPorts();
            // Setting Checked raises CheckedChanged only when the value changes. The port list
            // starts enabled, which already matches the unchecked state.
            if (IsAutoDetect())
            {
                q_ckbAutoDetect.Checked = true;
            }
            else
            {
                q_ckbAutoDetect.Checked = false;
            }
            // Boolean.Parse accepts only "True" or "False" in any case. Any other value, or null,
            // throws before the load-file and key-file boxes are filled.
            q_ckbUnicode.Checked    = Boolean.Parse(TrmCConfig.GetValue("UnicodeModeOn"));
            q_tbLoadFileLoc.Text    = TrmCConfig.GetValue(TrmSAppSettingsKeys.LoadFileLocation);
            q_tbKeyFile.Text        = TrmCConfig.GetValue("KeyFilePath");
        }

        /// <summary>
        /// Lists the com ports of the machine.
        /// </summary>
        private void ListComPorts()
        {
            string[] p_asMachinePorts = TrmCDeviceManager.GetMachinePorts();

            // read the config port string and remove blank spaces..
            string[] p_asConfigPorts = TrmCConfig.GetValue(TrmSAppSettingsKeys.ComPort).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            bool isAdded;
            // Only ports the machine reports are listed. A configured port that is absent here is
            // not shown, so saving drops it from ComPort.
            foreach(string sPort in p_asMachinePorts)
            {
                isAdded = false;
                foreach (string sConfigPort in p_asConfigPorts) 
                {
                    // The comparison ignores case, so "com3" matches "COM3". Spaces are not
                    // trimmed, though, so " COM3" from "COM1, COM3" does not match.
                    if (sConfigPort.ToUpper()== sPort.ToUpper())
			        {
                        //The machine port is one of the configured ports
				        q_cklbPorts.Items.Add(sPort, true);
				        isAdded = true;
                        // Stopping at the first match adds a port once, even if it appears twice
                        // in the configured list.
                        break;
			        }
                }

		        if (!isAdded)
		        {
			        //This port was not in the saved list of ports in the Config..
			        //so, we will list it uncheck, because user may not want to use that com port
			        q_cklbPorts.Items.Add(sPort, false);
		        }
            }  
        }

        /// <summary>
        /// Determines whether is auto detect port is on.
        /// </summary>
        private bool IsAutoDetect()
        {
            bool AutoDetect = true;
            // When the value is empty, auto-detect defaults to on.
            if (TrmCConfig.GetValue(TrmSAppSettingsKeys.AutoDetect) != String.Empty)
            {
                try
                {
                    AutoDetect = Boolean.Parse(ConfigurationManager.AppSettings[TrmSAppSettingsKeys.AutoDetect]);
                }
                catch (Exception e)
                {
                    // Any read or parse failure is rethrown with the original exception kept as
                    // the inner one.
                    throw new Exception("Unable to read values from AUTODETECT config.", e);
                }
            }

            return AutoDetect;
        }

        /// <summary>
        /// Gets the device password.
        /// </summary>
        private string GetDevicePassword()
        {
            // A null password is shown as an empty box.
            if(TrmCConfig.GetValue(TrmSAppSettingsKeys.DevicePassword) != null)
            {
                return TrmCConfig.GetValue(TrmSAppSettingsKeys.DevicePassword);
            }
            return string.Empty;
        }

        /// <summary>
        /// Handles the auto detect  check changed event of the q_ckbAutoDetect control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void h_ckbAutoDetect_CheckedChanged(object sender, EventArgs e)
        {
            // The manual port list can be edited only while auto-detect is off.
            q_cklbPorts.Enabled = ! q_ckbAutoDetect.Checked;
        }

        /// <summary>
        /// Handles the Click event of the q_btnLaunchDevMgr control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void h_btnLaunchDevMgr_Click(object sender, EventArgs e)
        {
            // The .msc file is opened through the shell with its associated console.
            Process.Start(c_sLaunchDeviceMgr);
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                TrmCConfig.Set(TrmSAppSettingsKeys.DevicePassword   , q_tbDevicePwd.Text);
                TrmCConfig.Set(TrmSAppSettingsKeys.AutoDetect       , q_ckbAutoDetect.Checked.ToString() );
                string ports = string.Empty;
                // Checked ports are saved even when auto-detect is on, because disabling the list
                // keeps their check state.
                foreach (string port in q_cklbPorts.CheckedItems)
                {
                    ports += port + ",";
                }
                // With COM1 and COM3 checked, "COM1,COM3," loses its trailing comma and becomes
                // "COM1,COM3". With none checked, ComPort is saved as an empty string.
                if(ports.Length > 0)
                {
                    ports = ports.Remove(ports.Length-1, 1);
                }

                TrmCConfig.Set(TrmSAppSettingsKeys.ComPort, ports);
                TrmCConfig.Set(TrmSAppSettingsKeys.LoadFileLocation, q_tbLoadFileLoc.Text);
                TrmCConfig.Set("KeyFilePath", q_tbKeyFile.Text);
                TrmCConfig.Set("UnicodeModeOn", q_ckbUnicode.Checked.ToString());
            }
            catch(Exception ex)
            {
                // Values set before the failing call are not undone here.
                throw new Exception("Unable to save selected settings to application settings file.", ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the q_btnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void h_btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();
            // This closes the modal dialog, and it is reached only when SaveSettings did not
            // throw.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handles the Click event of the q_btnLocation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void h_btnLocation_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog p_fbdLoadFilePath = new FolderBrowserDialog();
            if (p_fbdLoadFilePath.ShowDialog(this) == DialogResult.OK)
            {
                // Cancelling the dialog keeps the current text.
                q_tbLoadFileLoc.Text = p_fbdLoadFilePath.SelectedPath;
            }
        }

        /// <summary>
        /// Handles the Click event of the h_btnKeyFile control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void h_btnKeyFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog p_ofdKeyFile     = new OpenFileDialog();
            p_ofdKeyFile.Filter             = c_sFilterPelvotraKeys;
            p_ofdKeyFile.Title              = "Locate Pelvotra Key File";
            p_ofdKeyFile.Multiselect        = false;

            if (p_ofdKeyFile.ShowDialog(this) == DialogResult.OK)
            {
                q_tbKeyFile.Text = p_ofdKeyFile.FileName;
            }
        }
    }
}
