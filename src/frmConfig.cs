using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using Pelvotra.Manager.Properties;

namespace Pelvotra.Manager
{
    /// <summary>
    /// This form downloads and saves custom locations from Pelvotra devices.
    /// </summary>
    public partial class frmConfig : Form
    {
        /// <summary>
        /// The form owns this object and disposes it in FormClosing.
        /// </summary>
        private DeviceConfiguration _configuration;

        /// <summary>
        /// Constructor for the configuration form.
        /// </summary>
        /// <param name="device">Pelvotra device for which we are getting custom locations from.</param>
        public frmConfig(TrmCDevice device)
        {
            // build form controls
            this.InitializeComponent();
            // initialize our device configuration
            this._configuration = new DeviceConfiguration(device);
            // fill in all the device details
            this.SetDeviceDetails(device);
        }

        /// <summary>
        /// Handles returning all the active locations from the Device Configuration.
        /// </summary>
        /// <param name="conf">Device Configuration object.</param>
        /// <returns>Dictionary of active locations.</returns>
        private Dictionary<Int32, Location> GetActiveLocations(DeviceConfiguration conf)
        {
            Dictionary<Int32, Location> activeLocations = new Dictionary<Int32, Location>();

            // An empty CustomLocations gives back an empty dictionary, and the count shown is 0.
            foreach (KeyValuePair<Int32, Location> location in conf.CustomLocations)
            {
                // if active location add to active
                if (location.Value.IsActive)
                {
                    // The keys come from another dictionary, so they are unique and Add cannot
                    // throw on a duplicate.
                    activeLocations.Add(location.Key, location.Value);
                }
            }

            return activeLocations;
        }

        /// <summary>
        /// Gets the device details and display in the form.
        /// </summary>
        /// <param name="device">User selected device to get the details</param>
        private void SetDeviceDetails(TrmCDevice device)
        {
            // Each label already holds its caption from the designer, so the value is appended
            // after it. Calling this a second time would repeat the values.
            this.lblIMEI.Text      += device.IMEI;
            this.lblName.Text      += device.Name;
            this.lblPort.Text      += device.PortName;
            this.lblFirmware.Text  += device.FirmwareVersion;
            this.lblLF.Text        += device.LanguageFileVersion;
            this.lblLD.Text        += device.LocationDirectoryFileVersion;
        }

        /// <summary>
        /// Fills in the custom locations grid.
        /// </summary>
        /// <param name="activeLocations">Dictionary of active locations.</param>
        private void FillCustomLocationsGrid(Dictionary<Int32, Location> activeLocations)
        {
            foreach (KeyValuePair<Int32, Location> location in activeLocations)
            {
                if (location.Value.IsActive)
                {
                    // The values go in the same order as the designer's columns: Name, Latitude,
                    // Longitude.
                    this.dgvCustomLocations.Rows.Add(
                        location.Value.Name,
                        location.Value.Latitude,
                        location.Value.Longitude
                    );
                }
            }
        }

        /// <summary>
        /// This form starts the background get custom location worker and binds controls to data objects.
        /// </summary>
        private void frmConfig_Load(Object sender, EventArgs e)
        {
            // start background worker
            this.bgwConfig.RunWorkerAsync();
            // bind the configuration name to data.
            this.txtConfigName.DataBindings.Add("Text", this._configuration, "Name");
            // give focus to configuration name
            this.txtConfigName.Focus();
        }

        /// <summary>
        /// When this form is closed stop the background worker.
        /// </summary>
        private void frmConfig_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // stop the background worker
            this.bgwConfig.CancelAsync();

            // dispose of device configuration
            this._configuration.Dispose();
            // dispose of save file dialog
            this.sfdConfig.Dispose();
            // dispose of background worker
            this.bgwConfig.Dispose();
            // dispose configuration name error provider
            this.errConfig.Dispose();
        }

        /// <summary>
        /// This Background Worker object will get custom locations in the device.
        /// </summary>
        private void bgwConfig_DoWork(Object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            // check if user cancels background worker before it can complete
            if (worker.CancellationPending)
            {
                // Setting e.Cancel makes e.Cancelled true in the completed handler. Cancellation
                // is looked at here, before the request is sent, and again while polling.
                e.Cancel = true;
                return;
            }

            // start getting custom locations
            this._configuration.GetCustomLocations();

            // loop until either we get custom locations
            // else we loop up to 100% of progress bar
            for (Int32 worker_count = 0; worker_count <= 100 && !this._configuration.HasCustomLocations; worker_count++)
            {
                // This polls up to 101 times (0 through 100) with a 100 ms sleep each time, so the
                // wait tops out at about 10 seconds. The loop stops early once HasCustomLocations
                // turns true, or when the form is closed.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                bgwConfig.ReportProgress(worker_count);
                Thread.Sleep(100);
            }

            // update to 100% progress bar
            bgwConfig.ReportProgress(100);

            // The result is the form's own _configuration object, not a copy, and the completed
            // handler reads it on the UI thread.
            e.Result = this._configuration;
        }

        /// <summary>
        /// This is a post event handler method for the Background Worker object.
        /// One the event returns the result is passed into the Device Configuration
        /// data object.
        /// </summary>
        private void bgwConfig_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading e.Result when Error is set or Cancelled is true throws, so both checks must
            // come before the cast below.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }
            else if (e.Cancelled)
            {
                // On cancel, the bar is reset and the status set here, then the handler returns
                // before the switch.
                this.tspbarConfig.Value = 0;
                this.tsslblConfig.Text = "Canceled";
                return;
            }

            // This is reached only after a run that had no error and was not cancelled.
            DeviceConfiguration conf = (DeviceConfiguration)e.Result;

            // check the status of effort to get configuration
            switch (conf.Status)
            {
                case DeviceConfiguration.CommandStatus.Complete:
                    // success if we have custom locations
                    if (conf.HasCustomLocations)
                    {
                        // gather all the active locations
                        Dictionary<Int32, Location> activeLocations = this.GetActiveLocations(conf);
                        // update status
                        this.tsslblConfig.Text = "Operation complete.";
                        // enable controls
                        this.grpLocations.Enabled = true;
                        // The name box and Save stay disabled from the designer unless the status
                        // is Complete and locations exist.
                        this.txtConfigName.Enabled = true;
                        this.btnSave.Enabled = true;
                        // fill in the grid
                        this.FillCustomLocationsGrid(activeLocations);
                        // fill in the total custom locations in the grid box title.
                        this.grpLocations.Text += activeLocations.Count;
                        // give focus to configuration name
                        this.txtConfigName.Focus();
                    }
                    else
                    {
                        // The status is Complete but no locations came back, so the controls stay
                        // disabled.
                        this.tsslblConfig.Text = "No Custom Locations in device.";
                    }
                    break;

                case DeviceConfiguration.CommandStatus.NoResponseReceived:
                    this.tsslblConfig.Text = "No response from device.";
                    break;

                // Any status other than Complete or NoResponseReceived ends up here.
                default:
                    this.tsslblConfig.Text = "Unknown Error.";
                    break;
            }

            // reset the progress bar
            this.tspbarConfig.Value = 0;
        }

        /// <summary>
        /// This event handler method takes chang in progress bar and updates status text.
        /// </summary>
        private void bgwConfig_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            // update the progress bar
            tspbarConfig.Value = e.ProgressPercentage;
            // update status
            this.tsslblConfig.Text = "Getting Custom Locations";
        }

        /// <summary>
        /// This event handler method will call the save configuration file data object method.
        /// </summary>
        private void btnSave_Click(Object sender, EventArgs e)
        {
            this.sfdConfig.Filter = "Configuration File (.CF)|*.CF";
            // Name is bound to txtConfigName, and the binding writes on validation. Clicking Save
            // validates the box first, so the name typed last is the one used here.
            this.sfdConfig.FileName = this._configuration.Name;

            // user selected OK in file dialog
            if (this.sfdConfig.ShowDialog(this) == DialogResult.OK)
            {
                // save our configuration to file
                if (this._configuration.SaveToFile(this.sfdConfig.FileName))
                {
                    // Setting DialogResult closes the modal dialog after this message.
                    MessageBox.Show(this, "Configuration File Saved.", "Save Configuration", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // close this form
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    // A failed save keeps the dialog open so the user can pick another file.
                    MessageBox.Show(this, "Could Not Save File: " + this.sfdConfig.FileName, "Save Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// This event handler method will show the help associated with the save custom locations form.
        /// </summary>
        private void btnHelp_Click(Object sender, EventArgs e)
        {
            MessageBox.Show(this, Resources.ConfigHelpText, "Save Custom Locations Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.txtConfigName.Focus();
        }

        /// <summary>
        /// This event handler method is used to validate the configuration name
        /// textbox that will not allow that OK until it is filled.
        /// </summary>
        private void txtConfigName_Validating(Object sender, CancelEventArgs e)
        {
            // make them fill in configuration name
            if (this.txtConfigName.Text == null ||
                this.txtConfigName.Text == String.Empty)
            {
                // Cancelling keeps focus in the box until a name is entered. Cancel and Help have
                // CausesValidation off, so they still work while the box is empty.
                e.Cancel = true;
                errConfig.SetError(this.txtConfigName, "Please enter a name for this configuration.");
            }
        }

        /// <summary>
        /// If the configuration name validates reset the error provider.
        /// </summary>
        private void txtConfigName_Validated(Object sender, EventArgs e)
        {
            // An empty string removes the error icon.
            errConfig.SetError(this.txtConfigName, String.Empty);
        }
    }
}
