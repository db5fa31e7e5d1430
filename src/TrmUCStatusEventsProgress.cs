/*
 * A window with no control box that uploads the status log and the events log by FTP on a
 * background thread and shows progress. Load reads the FTP site, user and encrypted password from
 * TrmCConfig and decrypts the password with DES. It then configures a TrmCLogUploader, subscribes
 * to its events and starts the thread. Because the uploader's handlers may run off the UI thread,
 * they call message boxes and Close through Invoke with delegates stored in fields. StatusMessage
 * marshals its label update the same way. A completed upload shows a success box and opens a mail
 * draft, while an error shows an error box. Either outcome then closes the window.
 */
using System;
using System.Windows.Forms;


namespace Pelvotra.Manager
{
    public partial class TrmUCStatusEventsProgress : Form
    {        
        /// <summary>
        /// The key passed to SymmCrypto when decrypting the configured FTP password in Load.
        /// </summary>
        private static string key = "<DES_KEY_PLACEHOLDER>";
        private delegate void DInvokeMessage(string sMessage);
        private delegate void DInvokeClosed();
        /// <summary>
        /// These delegates are created in Load before the upload thread starts, so they already
        /// exist when any uploader handler calls Invoke with them.
        /// </summary>
        private DInvokeMessage dSetOkayMessageBox;
        private DInvokeMessage dSetErrorMessageBox;
        private DSetText dSetText;
        private DInvokeClosed dSetClose;

        private string m_sMessage = string.Empty;
        private TrmCLogUploader trmcLogUploader;

        public TrmUCStatusEventsProgress()
        {
            // Created before InitializeComponent so StatusMessage can marshal through it as soon
            // as the label exists.
            dSetText = new DSetText(SetText);
            InitializeComponent();
        }

        private delegate void DSetText(string s);

        public string StatusMessage
        {
            get { return m_sMessage; }
            set
            {
                m_sMessage = value;

                // This is true when the setter is called from the upload thread, for example from
                // h_trmcLogUploader_Uploading_File. Invoke then blocks that thread until the UI
                // thread has set the label.
                if (q_lblStatus.InvokeRequired)
                {
                    q_lblStatus.Invoke(dSetText, new object[] { m_sMessage });
                }
                else
                {
                    q_lblStatus.Text = value;
                }
            }
        }

        private void SetText(string s)
        {
            q_lblStatus.Text = s;
        }

        private void TrmUCStatusEventsProgress_Load(object sender, EventArgs e)
        {
            dSetOkayMessageBox = new DInvokeMessage(MessageBoxShowOkay);
            dSetErrorMessageBox = new DInvokeMessage(MessageBoxShowError);
            dSetClose = new DInvokeClosed(Close);

            trmcLogUploader = new TrmCLogUploader();
            string ftpSite = TrmCConfig.GetValue(TrmSAppSettingsKeys.FTPSiteEventsStatusLog);
            string ftpUser = TrmCConfig.GetValue(TrmSAppSettingsKeys.FTPUser);
            string encryptedPassword = TrmCConfig.GetValue(TrmSAppSettingsKeys.FTPPassword);
            SymmCrypto crypto = new SymmCrypto(SymmCrypto.SymmProvEnum.DES);
            string ftpPassword = crypto.Decrypting(encryptedPassword, key);

            StatusMessage = "Please wait...";

            trmcLogUploader.FTPSiteToUpload = ftpSite;
            trmcLogUploader.FTPUserName = ftpUser;
            trmcLogUploader.FTPPassword = ftpPassword;
            // Each path joins Application.StartupPath, a backslash and the file name from
            // configuration.
            trmcLogUploader.EventsErrorLogPath = Application.StartupPath + @"\" + TrmCConfig.GetValue(TrmSAppSettingsKeys.ErrorEvents);
            trmcLogUploader.StatusLogFileName = Application.StartupPath + @"\" + TrmCConfig.GetValue(TrmSAppSettingsKeys.StatusLog);

            // The handlers are attached before the thread starts, so no uploader event can be
            // raised with nobody listening.
            trmcLogUploader.Uploading_File += new DUploadingFile(h_trmcLogUploader_Uploading_File);
            trmcLogUploader.UploadingFile_Completed += new DUploadingFile_Completed(h_trmcLogUploader_UploadingFile_Completed);
            trmcLogUploader.UploadingFile_Error += new DUploadingFile_Error(h_trmcLogUploader_UploadingFile_Error);

            // The window has no control box, so it is closed through dSetClose by the completion
            // or error handler.
            System.Threading.Thread uploadThread = new System.Threading.Thread(new System.Threading.ThreadStart(StartUpload));
            uploadThread.Start();
        }

        private void h_trmcLogUploader_UploadingFile_Error(object sender, TrmCUPloadFilesEventArgs trmcea)
        {
            // Invoke waits until the user dismisses the error box, and only then is Close
            // marshalled.
            this.Invoke(dSetErrorMessageBox, new object[] { "A problem occured while sending logs. Please contact Pelvotra Support through our support hotlines." });
            this.Invoke(dSetClose);
        }

        private void StartUpload()
        {
            trmcLogUploader.UploadFiles();
        }

        private void h_trmcLogUploader_UploadingFile_Completed(object sender, TrmCUPloadFilesEventArgs trmcea)
        {
            this.Invoke(dSetOkayMessageBox, new object[] { "Logs successfully sent to Pelvotra Support." });
            try
            {
                // Builds a mailto URI whose body lists the uploaded status and event file names
                // and the local send time, formatted as yyyy/MM/dd HH:mm:ss. Each %0D%0A is an
                // escaped CRLF line break.
                System.Diagnostics.ProcessStartInfo trmcsi = new System.Diagnostics.ProcessStartInfo("mailto:support@tracker-vendor.example?subject=T22 Debug Log Uploaded&body=Problem Description:%0D%0A%0D%0AFileName: " + trmcLogUploader.StatusLogUploaded + " and " + trmcLogUploader.EventFileNameUploaded + "%0D%0A%0D%0ADate/Time Sent: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                System.Diagnostics.Process trmcProcess = new System.Diagnostics.Process();
                trmcProcess.StartInfo = trmcsi;
                trmcProcess.Start();
            }
            catch { }

            this.Invoke(dSetClose);
        }

        private void h_trmcLogUploader_Uploading_File(object sender, TrmCUPloadFilesEventArgs trmcea)
        {
            // May run on the upload thread, so the update goes through StatusMessage, which
            // marshals it to the UI thread.
            StatusMessage = "Sending " + trmcea.SourceFileName;
        }

        private void MessageBoxShowError(string str)
        {
            // Runs on the UI thread through dSetErrorMessageBox and uses the Hand icon.
            MessageBox.Show(str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private void MessageBoxShowOkay(string str)
        {
            MessageBox.Show(str, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
