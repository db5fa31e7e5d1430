using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Update information form. 
    /// This is responsible for checking version number from the web server and user notification.
    /// </summary>
    public class frmUpdate : Form
    {
        /// <summary>
        /// Result of version checking
        /// </summary>
        private enum VersionResult
        {
            /// <summary>
            /// Carried from DoWork to RunWorkerCompleted in e.Result and cast back there, so every
            /// value needs a case in that switch.
            /// </summary>
            Latest = 0,
            MustUpdate = 1,
            ParsingFailure = 2
        }
        
        /// <summary>
        /// Software version of the running assembly
        /// </summary>
        private Version _assemblyVersion;

        /// <summary>
        /// RegExp format string to get version information from received string
        /// </summary>
        private Regex _version;

        /// <summary>
        /// Object used for handling receive content from web server for checking updates
        /// </summary>
        private HttpWebRequest _request;

        private System.ComponentModel.IContainer components;
        private System.ComponentModel.BackgroundWorker bgwUpdateCheck;
        private System.Windows.Forms.ProgressBar pbrUpdate;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblStatus;

        /// <summary>
        /// Update information form constructor
        /// </summary>
        public frmUpdate()
        {
            // Initialize components
            InitializeComponent();

            // Get Current Version of the Software
            _assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // Create Regexp string used for extraction of the version information from the web server
            _version = new Regex(Properties.Resources.Regex_Version, RegexOptions.Compiled);
        }

        /// <summary>
        /// Event handler for form load
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void frmUpdate_Load(object sender, EventArgs e)
        {
            // Run background thread to check for updates
            bgwUpdateCheck.RunWorkerAsync();
        }

        /// <summary>
        /// Event handler for bgwUpdateCheck's DoWork event handler responsible for receiving data from the 
        /// web server.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwUpdateCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            // Report Progress 0 - 25%
            bgwUpdateCheck.ReportProgress(25);

            // Initialize HttpWebRequest
            _request = (HttpWebRequest)HttpWebRequest.Create(Properties.Resources.UpdateFileURL);

            // We will use GET method on the webserver
            _request.Method = "GET";

            // Report Progress 25 - 50%
            bgwUpdateCheck.ReportProgress(50);

            // We will catch the data from web server to response.
            using (WebResponse response = _request.GetResponse())
            {
                // Retrieve the stream data from web server.
                using (StreamReader stream = new StreamReader(response.GetResponseStream(), true))
                {
                    // The whole response is read before matching, so the version can appear
                    // anywhere in the body.
                    string responseFromServer = stream.ReadToEnd();

                    // The body is already read at this point; the using blocks dispose the
                    // response again on exit.
                    response.Close();

                    // Report Progress, 50 - 75%
                    bgwUpdateCheck.ReportProgress(75);

                    // Parse content to get version result
                    Match ms = _version.Match(responseFromServer);

                    // The regex must define the named groups Major, Minor, Build and Revision.
                    // int.Parse throws on a non-numeric group, and that exception reaches
                    // RunWorkerCompleted as e.Error.
                    if (ms.Success)
                    {
                        int major, minor, build, revision;
                        // We will parse the content
                        major = int.Parse(ms.Groups["Major"].Value);
                        minor = int.Parse(ms.Groups["Minor"].Value);
                        build = int.Parse(ms.Groups["Build"].Value);
                        revision = int.Parse(ms.Groups["Revision"].Value);
                        // There is no case for 100 in ProgressChanged, so the label keeps
                        // "Connection successful...".
                        bgwUpdateCheck.ReportProgress(100);

                        // We will set the result as whether we have up to date version or not.
                        e.Result = (_assemblyVersion >= new Version(major, minor, build, revision))
                                    ? VersionResult.Latest : VersionResult.MustUpdate;
                    }
                    else
                    {
                        e.Result = VersionResult.ParsingFailure;
                    }
                    // Done. close the response and HttpWebRequest
                }
            }
        }

        /// <summary>
        /// Event handler for Progress change event bind to bgwUpdateCheck's DoWork routine
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event Data</param>
        private void bgwUpdateCheck_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // We will provide interactivite progress information.
            switch (e.ProgressPercentage)
            {
                // Only 25, 50 and 75 change the label text.
                case 25:
                    lblStatus.Text = "Initializing...";
                    break;
                case 50:
                    lblStatus.Text = "Connecting to Pelvotra server...";
                    break;
                case 75:
                    lblStatus.Text = "Connection successful...";
                    break;
            }
        }

        /// <summary>
        /// Event handler for completion of bgwUpdateCheck event routine, which will update user depending
        /// on the result of DoWork() function called in bgwUpdateCheck object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwUpdateCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
          // Errors are shown only when the user has not cancelled. A request aborted by Cancel
          // ends as a WebException with RequestCanceled, which is also ignored.
          if (e.Error != null && !bgwUpdateCheck.CancellationPending)
          {
            // This is an exact type comparison, so subclasses of WebException fall through to the
            // generic message.
            if (e.Error.GetType() == typeof(WebException))
            {
              WebException err = (WebException)e.Error;
              switch (err.Status)
              {
                  case WebExceptionStatus.RequestCanceled:
                      break;
                  case WebExceptionStatus.ConnectFailure:
                      MessageBox.Show(Pelvotra.Manager.Properties.Resources.UpdateConnectFailure, Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                      break;
                  case WebExceptionStatus.ProtocolError:
                      MessageBox.Show(Pelvotra.Manager.Properties.Resources.UpdateProtocolError, Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                      break;
                  default:
                      MessageBox.Show(Pelvotra.Manager.Properties.Resources.UpdateConnectFailure, Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                      break;
              }
            }
            else
            {
              MessageBox.Show(e.Error.Message, Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
          else if (e.Cancelled == false && e.Error == null && !bgwUpdateCheck.CancellationPending)
          {
            // Type cast.
            VersionResult result = (VersionResult)e.Result;
            // e.Result is read only when there is no error and no cancellation, because reading it
            // after an exception would throw.
            switch (result)
            {
                case VersionResult.Latest:
                    MessageBox.Show(Pelvotra.Manager.Properties.Resources.UpdateLatest, Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case VersionResult.MustUpdate:
                    DialogResult dr = MessageBox.Show(Pelvotra.Manager.Properties.Resources.UpdateMustUpdate, Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    // Check for user wish to open webpage.
                    if(dr == DialogResult.Yes)
                        Process.Start(Pelvotra.Manager.Properties.Resources.UpdateDownloadURL);
                    break;
                case VersionResult.ParsingFailure:
                    MessageBox.Show("Unable to extract version details from Pelvotra server.", Pelvotra.Manager.Properties.Resources.UpdateCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
          }
         // The form closes in every outcome, including errors and cancellation.
         Close();
        }

        /// <summary>
        /// Event handler for Cancel button click
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending and DoWork never checks it, so Abort is
            // what interrupts a blocking GetResponse or read.
            bgwUpdateCheck.CancelAsync();
            if (_request != null)
                _request.Abort();
            Close();
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize all controls/components
        /// </summary>
        private void InitializeComponent()
        {
            this.bgwUpdateCheck = new System.ComponentModel.BackgroundWorker();
            this.pbrUpdate = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // bgwUpdateCheck
            // 
            this.bgwUpdateCheck.WorkerReportsProgress = true;
            this.bgwUpdateCheck.WorkerSupportsCancellation = true;
            this.bgwUpdateCheck.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwUpdateCheck_DoWork);
            this.bgwUpdateCheck.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwUpdateCheck_RunWorkerCompleted);
            this.bgwUpdateCheck.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwUpdateCheck_ProgressChanged);
            // 
            // pbrUpdate
            // 
            this.pbrUpdate.Location = new System.Drawing.Point(8, 32);
            this.pbrUpdate.Name = "pbrUpdate";
            this.pbrUpdate.Size = new System.Drawing.Size(300, 24);
            this.pbrUpdate.Step = 1;
            this.pbrUpdate.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbrUpdate.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(224, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(8, 8);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(61, 13);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "Initializing...";
            // 
            // frmUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 103);
            this.ControlBox = false;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pbrUpdate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdate";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update";
            this.Load += new System.EventHandler(this.frmUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
