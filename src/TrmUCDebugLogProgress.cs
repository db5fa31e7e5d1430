/*
 * Collects a device's debug output, saves it to a file beside the program and uploads it over FTP.
 * Device must be set before the form loads. On load, the form binds the device's received data to
 * its RichTextBox and starts a worker thread. The worker opens the port, sends the debug commands
 * and polls the collected text until it stops growing. It then detaches the box, closes the port,
 * writes the text to the file, uploads the file, shows the outcome and closes the form. The
 * UI-thread TextChanged handler copies each new piece of text into a StringBuilder that it shares
 * with the worker under a lock.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Collects the selected T22's debug output, shows it, saves it to the T22DebugFile beside the
    /// program and uploads that file to Pelvotra Support's FTP site.
    /// </summary>
    public class TrmUCDebugLogProgress : Form
    {
        /// <summary>
        /// Passed with the configured FTP password to SymmCrypto.Decrypting.
        /// </summary>
        private static string key = "<DES_KEY_PLACEHOLDER>";
        /// <summary>
        /// Every command holds DEBUG, so the device's replies stream into the bound RichTextBox.
        /// </summary>
        private static readonly string[] c_asDebugCommands = { "Debug,On", "Debug,Off" };
        /// <summary>
        /// Polls run every 500 ms. Collection stops after 4 polls in a row with no new text (about
        /// 2 s of quiet), or after 30 polls (about 15 s) at most.
        /// </summary>
        private const int c_nQuietPolls = 4;
        private const int c_nMaxPolls = 30;

        /// <summary>
        /// Raised with only the text just added, never the whole log.
        /// </summary>
        public event DebugLogHandler DebugLogTextChanged;

        /// <summary>
        /// Created in Load and run through Invoke, so the worker's status, message box and close
        /// calls run on the UI thread.
        /// </summary>
        private delegate void DInvokeMessage(string sMessage);
        private delegate void DInvokeClosed();
        private DInvokeMessage dSetOkayMessageBox;
        private DInvokeMessage dSetErrorMessageBox;
        private DInvokeMessage dSetStatus;
        private DInvokeClosed dSetClose;

        private TrmCDevice m_trmDev;
        /// <summary>
        /// Appended to by the UI thread and read by the worker, so every access takes a lock on it.
        /// </summary>
        private StringBuilder m_sbDebugLog = new StringBuilder();
        /// <summary>
        /// Length of the box text already copied, so the handler takes only the part appended after
        /// it.
        /// </summary>
        private int m_nShownLength = 0;

        private System.ComponentModel.IContainer components = null;
        private Label q_lblStatus;
        private ProgressBar q_prbProgress;
        private RichTextBox q_rtbDebugLog;

        public TrmUCDebugLogProgress()
        {
            InitializeComponent();
        }

        public TrmCDevice Device
        {
            get { return m_trmDev; }
            set { m_trmDev = value; }
        }

        private void TrmUCDebugLogProgress_Load(object sender, EventArgs e)
        {
            dSetOkayMessageBox = new DInvokeMessage(MessageBoxShowOkay);
            dSetErrorMessageBox = new DInvokeMessage(MessageBoxShowError);
            dSetStatus = new DInvokeMessage(SetStatus);
            dSetClose = new DInvokeClosed(Close);

            // Bound before the worker sends any command, so the first replies already reach the
            // box.
            m_trmDev.ControlToUpdateDataReceived = q_rtbDebugLog;
            Thread debugThread = new Thread(new ThreadStart(CollectAndUpload));
            // As a background thread it does not keep the process alive if the program exits
            // during collection.
            debugThread.IsBackground = true;
            debugThread.Start();
        }

        /// <summary>
        /// Passes on each piece of device output as it is appended to the box.
        /// </summary>
        private void h_rtbDebugLog_TextChanged(object sender, EventArgs e)
        {
            // The Min covers a box that has become shorter than the recorded length; the new text
            // is then empty and the count is reset to the current length.
            string sNewText = q_rtbDebugLog.Text.Substring(Math.Min(m_nShownLength, q_rtbDebugLog.TextLength));
            m_nShownLength = q_rtbDebugLog.TextLength;
            lock (m_sbDebugLog)
            {
                m_sbDebugLog.Append(sNewText);
            }
            if (DebugLogTextChanged != null && sNewText.Length > 0)
            {
                DebugLogTextChanged(sNewText);
            }
        }

        /// <summary>
        /// Runs off the UI thread: the device's output reaches the box through Invoke.
        /// </summary>
        private void CollectAndUpload()
        {
            try
            {
                this.Invoke(dSetStatus, new object[] { "Collecting T22 debug log..." });
                try
                {
                    if (!m_trmDev.SerialPort.IsOpen)
                        m_trmDev.SerialPort.Open();
                }
                catch { }
                // Runs the two commands; their replies arrive through the bound box while the loop
                // below waits.
                m_trmDev.GenerateDebugLog(c_asDebugCommands);

                // Output is complete once nothing new has arrived for a few polls.
                int nLastLength = -1, nQuiet = 0;
                for (int i = 0; i < c_nMaxPolls && nQuiet < c_nQuietPolls; i++)
                {
                    Thread.Sleep(500);
                    int nLength;
                    lock (m_sbDebugLog) { nLength = m_sbDebugLog.Length; }
                    // The count resets while the text grows or is still empty. Example: lengths 0,
                    // 0, 120, 300, 300, 300, 300, 300 reach 4 quiet polls on the 8th poll, about 4
                    // s in.
                    nQuiet = (nLength > 0 && nLength == nLastLength) ? nQuiet + 1 : 0;
                    nLastLength = nLength;
                }
                // Detached before the port closes, so late output no longer reaches the box or the
                // builder.
                m_trmDev.ControlToUpdateDataReceived = null;
                m_trmDev.SerialPort.Close();

                TrmCUPloadFilesEventArgs trmcea = new TrmCUPloadFilesEventArgs();
                trmcea.Site = TrmCConfig.GetValue(TrmSAppSettingsKeys.FTPSite);
                // The local file name is fixed and each run overwrites it. The upload name adds
                // the IMEI and a timestamp down to the second, so uploads do not share a name.
                trmcea.SourceFileName = Application.StartupPath + @"\" + TrmCConfig.GetValue(TrmSAppSettingsKeys.T22DebugFile);
                trmcea.DestinationFileName = "T22 Debug " + m_trmDev.IMEI + " " + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
                lock (m_sbDebugLog)
                {
                    // Written under the lock, so the builder cannot change while it is being
                    // turned into text.
                    File.WriteAllText(trmcea.SourceFileName, m_sbDebugLog.ToString());
                }

                this.Invoke(dSetStatus, new object[] { "Sending T22 debug log..." });
                UploadFile(trmcea);
                this.Invoke(dSetOkayMessageBox, new object[] { "T22 debug log successfully sent to Pelvotra Support." });
            }
            catch (Exception)
            {
                // Any failure in collecting, writing or uploading ends here with one message, and
                // the form still closes below.
                this.Invoke(dSetErrorMessageBox, new object[] { "A problem occured while sending the T22 debug log. Please contact Pelvotra Support through our support hotlines." });
            }
            this.Invoke(dSetClose);
        }

        /// <summary>
        /// Stores the source file on the FTP site under the destination name.
        /// </summary>
        private void UploadFile(TrmCUPloadFilesEventArgs trmcea)
        {
            SymmCrypto crypto = new SymmCrypto(SymmCrypto.SymmProvEnum.DES);
            // The target URL is the configured site, a slash and the destination name.
            FtpWebRequest objFTPWebRequest = (FtpWebRequest)WebRequest.Create(trmcea.Site + "/" + trmcea.DestinationFileName);
            objFTPWebRequest.Method = WebRequestMethods.Ftp.UploadFile;
            objFTPWebRequest.Credentials = new NetworkCredential(TrmCConfig.GetValue(TrmSAppSettingsKeys.FTPUser),
                crypto.Decrypting(TrmCConfig.GetValue(TrmSAppSettingsKeys.FTPPassword), key));
            objFTPWebRequest.UsePassive = true;
            objFTPWebRequest.UseBinary = true;
            objFTPWebRequest.KeepAlive = false;

            byte[] bContent = File.ReadAllBytes(trmcea.SourceFileName);
            using (Stream objStreamStorage = objFTPWebRequest.GetRequestStream())
            {
                objStreamStorage.Write(bContent, 0, bContent.Length);
            }
            // GetResponse completes the transfer, and a server error is thrown here into the catch
            // of CollectAndUpload.
            objFTPWebRequest.GetResponse().Close();
        }

        private void SetStatus(string s)
        {
            q_lblStatus.Text = s;
        }

        private void MessageBoxShowError(string str)
        {
            MessageBox.Show(this, str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private void MessageBoxShowOkay(string str)
        {
            MessageBox.Show(this, str, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.q_lblStatus = new System.Windows.Forms.Label();
            this.q_prbProgress = new System.Windows.Forms.ProgressBar();
            this.q_rtbDebugLog = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // q_lblStatus
            // 
            this.q_lblStatus.Location = new System.Drawing.Point(12, 12);
            this.q_lblStatus.Name = "q_lblStatus";
            this.q_lblStatus.Size = new System.Drawing.Size(455, 14);
            this.q_lblStatus.TabIndex = 0;
            this.q_lblStatus.Text = "Please wait...";
            // 
            // q_prbProgress
            // 
            this.q_prbProgress.Location = new System.Drawing.Point(12, 32);
            this.q_prbProgress.Name = "q_prbProgress";
            this.q_prbProgress.Size = new System.Drawing.Size(455, 20);
            this.q_prbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.q_prbProgress.TabIndex = 1;
            // 
            // q_rtbDebugLog
            // 
            this.q_rtbDebugLog.Location = new System.Drawing.Point(12, 60);
            this.q_rtbDebugLog.Name = "q_rtbDebugLog";
            this.q_rtbDebugLog.ReadOnly = true;
            this.q_rtbDebugLog.Size = new System.Drawing.Size(455, 150);
            this.q_rtbDebugLog.TabIndex = 2;
            this.q_rtbDebugLog.Text = "";
            this.q_rtbDebugLog.TextChanged += new System.EventHandler(this.h_rtbDebugLog_TextChanged);
            // 
            // TrmUCDebugLogProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(479, 222);
            this.ControlBox = false;
            this.Controls.Add(this.q_rtbDebugLog);
            this.Controls.Add(this.q_prbProgress);
            this.Controls.Add(this.q_lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TrmUCDebugLogProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send T22 Debug Log";
            this.Load += new System.EventHandler(this.TrmUCDebugLogProgress_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
