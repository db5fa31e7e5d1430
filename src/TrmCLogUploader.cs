using System;
using System.Reflection;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Management;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Purpose:						To upload log files to ftp
    /// </summary>

    public class TrmCLogUploader
    {
        public TrmCLogUploader() { }

        #region Class Members Declaration

        #region Class private members

        // EventError Log file
        private string m_sEventsUPloaded = string.Empty;

        // StatusLog Log file
        private string m_sStatusUploaded = string.Empty;
        private string m_sEventsErrorLogFileName = string.Empty;
        private string m_sStatusLogFileName = string.Empty;

        // the ftp site name
        private string m_sSite = string.Empty;

        // the ftp site password
        private string m_sPwd = string.Empty;

        // the ftp site username
        private string m_sUsername = string.Empty;
        // filename prefix for uploading
        private const string c_sFileStatusPrefix = "TM Status";
        private const string c_sFileEventPrefix = "TM EventError";

        #region Delegate definition

        private DUploadingFile m_evtUploadingFile;

        private DUploadingFile_Completed m_evtUploadingFile_Completed;

        private DUploadingFile_Error m_evtUploadingFile_Error;

        #endregion

        #endregion

        #region Class public members

        #region Events definition

        public event DUploadingFile Uploading_File
        {
            add { m_evtUploadingFile += value; }
            remove { m_evtUploadingFile -= value; }
        }

        public event DUploadingFile_Completed UploadingFile_Completed
        {
            add { m_evtUploadingFile_Completed += value; }
            remove { m_evtUploadingFile_Completed -= value; }
        }

        public event DUploadingFile_Error UploadingFile_Error
        {
            add { m_evtUploadingFile_Error += value; }
            remove { m_evtUploadingFile_Error -= value; }
        }

        #endregion

        public string EventsErrorLogPath
        {
            set { m_sEventsErrorLogFileName = value; }
            get { return m_sEventsErrorLogFileName; }
        }

        public string StatusLogFileName
        {
            set { m_sStatusLogFileName = value; }
            get { return m_sStatusLogFileName; }
        }

        public string FTPSiteToUpload
        {
            set { m_sSite = value; }
            get { return m_sSite; }
        }

        public string FTPPassword
        {
            set { m_sPwd = value; }
            get { return m_sPwd; }
        }

        public string FTPUserName
        {
            set { m_sUsername = value; }
            get { return m_sUsername; }
        }

        public string EventFileNameUploaded
        {
            get { return m_sEventsUPloaded; }
        }

        public string StatusLogUploaded
        {
            get { return m_sStatusUploaded; }
        }

        #endregion

        #region Method Definition

        /// <summary>
        /// Sends the event/error log first, then the status log, each as a separate STOR under the
        /// same generated name. Any exception, including one thrown by a listener, skips the rest
        /// and raises UploadingFile_Error with null args. So a failed first upload means the status
        /// log is never sent.
        /// </summary>
        public void UploadFiles()
        {
            try
            {
                // Prevent error in writing files
                Thread.Sleep(2000);

                // generate the filename for uploading
                string sFileNameFTP = FTPFileNameGenerate();

                // create new filename for uploading
                string sFileNameEventError = c_sFileEventPrefix + " " + sFileNameFTP + ".txt";
                string sFileNameStatus = c_sFileStatusPrefix + " " + sFileNameFTP + ".txt";

                // Create FTPWebRequest object 
                FtpWebRequest objFTPWebRequest = (FtpWebRequest)WebRequest.Create(m_sSite + "/" + sFileNameEventError);

                // set the timeout to 5 minutes
                objFTPWebRequest.Timeout = 300000;

                // set the method to STOR
                objFTPWebRequest.Method = "STOR";

                // set the user name and password for FTP
                objFTPWebRequest.Credentials = new NetworkCredential(m_sUsername, m_sPwd);

                // set options for ftp connection
                objFTPWebRequest.UsePassive = true;
                objFTPWebRequest.UseBinary = true;
                // With KeepAlive off, each request opens and closes its own control connection, so
                // the second upload does not depend on the first one's session.
                objFTPWebRequest.KeepAlive = false;

                // This is recorded before the transfer, so EventFileNameUploaded holds a name even
                // when the upload then fails.
                m_sEventsUPloaded = sFileNameEventError;

                // trigger callback that files are being uploaded
                if (m_evtUploadingFile != null)
                {
                    TrmCUPloadFilesEventArgs objTrmUploadFilesEventArgs = new TrmCUPloadFilesEventArgs();
                    objTrmUploadFilesEventArgs.SourceFileName = "Events and Errors Logs";

                    // Listeners run synchronously on this thread, before the request stream opens.
                    m_evtUploadingFile(this, objTrmUploadFilesEventArgs);
                }

                // initialize the stream, stream reader and binary writer
                Stream objStreamStorage = objFTPWebRequest.GetRequestStream();
                // The whole log is read into memory, so its size is bounded by available memory.
                StreamReader objStreamRead = new StreamReader(m_sEventsErrorLogFileName);
                string sContentToUpload = objStreamRead.ReadToEnd();
                objStreamRead.Close();

                ASCIIEncoding objAsciiEncoding = new ASCIIEncoding();
                // Content is re-encoded as ASCII, and any character outside that range becomes '?'
                // in the uploaded copy.
                byte[] bByteArrFileFTP = objAsciiEncoding.GetBytes(sContentToUpload);

                BinaryWriter objBinaryWriter = new BinaryWriter(objStreamStorage);
                objBinaryWriter.Write(bByteArrFileFTP, 0, bByteArrFileFTP.Length);

                objBinaryWriter.Flush();
                // Closing the writer closes the request stream as well, which is what completes
                // this STOR.
                objBinaryWriter.Close();

                // pause for 5 seconds
                Thread.Sleep(5000);

                // start upload of statusLog
                objFTPWebRequest = (FtpWebRequest)WebRequest.Create(m_sSite + "/" + sFileNameStatus);

                // set the method to STOR
                objFTPWebRequest.Method = "STOR";

                // set the user name and password for FTP
                objFTPWebRequest.Credentials = new NetworkCredential(m_sUsername, m_sPwd);

                // set options for ftp connection
                objFTPWebRequest.UsePassive = true;
                objFTPWebRequest.UseBinary = true;
                objFTPWebRequest.KeepAlive = false;

                // As with the first file, this is set before sending, so it does not confirm
                // success.
                m_sStatusUploaded = sFileNameStatus;

                // trigger callback that files are being uploaded

                if (m_evtUploadingFile != null)
                {
                    TrmCUPloadFilesEventArgs objTrmUploadFilesEventArgs = new TrmCUPloadFilesEventArgs();
                    objTrmUploadFilesEventArgs.SourceFileName = "Status Logs";

                    m_evtUploadingFile(this, objTrmUploadFilesEventArgs);
                }

                objStreamStorage = objFTPWebRequest.GetRequestStream();

                objStreamRead = new StreamReader(m_sStatusLogFileName);
                sContentToUpload = objStreamRead.ReadToEnd();
                objStreamRead.Close();

                objAsciiEncoding = new ASCIIEncoding();
                bByteArrFileFTP = objAsciiEncoding.GetBytes(sContentToUpload);

                objBinaryWriter = new BinaryWriter(objStreamStorage);

                objBinaryWriter.Write(bByteArrFileFTP, 0, bByteArrFileFTP.Length);

                objBinaryWriter.Flush();
                objBinaryWriter.Close();

                // UploadingFile_Completed is raised only after both files are written, and it
                // always passes null args.
                if (m_evtUploadingFile_Completed != null)
                    // trigger callback that files are uploaded
                    m_evtUploadingFile_Completed(this, null);
            }
            catch
            {
                if (m_evtUploadingFile_Error != null)
                    m_evtUploadingFile_Error(this, null);
            }
        }

        /// <summary>
        /// Builds "&lt;assembly version&gt; &lt;processor id&gt; &lt;timestamp&gt;", with the
        /// timestamp as 14 digits of year, month, day, hour, minute and second.
        /// </summary>
        private string FTPFileNameGenerate()
        {
            Assembly objAssembly = Assembly.GetExecutingAssembly();

            // get the executing assembly version
            string sExecutingVersion = objAssembly.GetName().Version.ToString();

            // Get CPU Id
            string sCPUId = GetCPUId();

            // generate the datetimestamp(year-month-day-hh-mm-sec)
            string sDateTimeStamp;
            // Local time is used, so the stamp follows the machine's clock and time zone.
            sDateTimeStamp = DateTime.Now.ToString("yyyyMMddHHmmss");

            // generate the filename for uploading
            string sFTPFileNameGenerate = sExecutingVersion + " " + sCPUId + " " + sDateTimeStamp;

            return sFTPFileNameGenerate;
        }

        /// <summary>
        /// Returns the ProcessorId of the first Win32_Processor instance, or an empty string if WMI
        /// returns none. A null ProcessorId throws here, which UploadFiles reports through its
        /// error event.
        /// </summary>
        private string GetCPUId()
        {
            string sCPUId = string.Empty;

            // Instantiate a management object 
            // with a full path to Win32 class 

            ManagementClass objManClass = new ManagementClass("Win32_Processor");

            // Instantiate a cpu collection object 
            ManagementObjectCollection objCPUCol = objManClass.GetInstances();

            foreach (ManagementObject moProcessor in objCPUCol)
            {
                // This check is always true on the first pass, so the loop only ever reads the
                // first processor.
                if (sCPUId == string.Empty)
                {
                    // Get processor Id 
                    sCPUId = moProcessor.Properties["ProcessorId"].Value.ToString();

                    // for computers with multiple procesors, 
                    // break this loop with the first one.  
                    break;
                }
            }

            return sCPUId;
        }

        #endregion

        #endregion
    }
}
