/*
 * Carries upload progress details from the log uploader to its Uploading_File handlers; each file
 * being sent gets a new instance with SourceFileName set to a display label such as "Status Logs"
 * rather than a file path.
 */
namespace Pelvotra.Manager
{
    /// <summary>
     /// Purpose:					To hold custom args for tracking uploading of files
     /// </summary>

    public class TrmCUPloadFilesEventArgs
    {
        public TrmCUPloadFilesEventArgs() { }

        #region Class Members Declaration

        #region Class Private Members

        /// <summary>
        /// All three values start as empty strings, so a getter returns null only if a caller has
        /// assigned null.
        /// </summary>
        private string m_sSrcFileName = string.Empty;
        private string m_sDestFileName = string.Empty;
        private string m_sSite = string.Empty;

        #endregion

        #region Class Public Members

        public string SourceFileName
        {
            set { m_sSrcFileName = value; }
            get { return m_sSrcFileName; }
        }

        public string DestinationFileName
        {
            set { m_sDestFileName = value; }
            get { return m_sDestFileName; }
        }
        
        public string Site
        {
            set { m_sSite = value; }
            get { return m_sSite; }
        }

        #endregion

        #endregion
    }
}
