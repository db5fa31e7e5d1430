using System;
using System.Text;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Net;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Configuration;
using Microsoft.Win32;

using Pelvotra.Manager;
using Pelvotra.KeyManager;

using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using HttpUtility = System.Web.HttpUtility;


namespace Pelvotra.Manager
{
    public class TrmCheckFirmwareUpdate : System.Windows.Forms.Form
    {
        private TrmCDevice m_trmDevice;
        private string m_sResponse;
        private DSetPnlVisibility SetControlPanelVisibility;
        private DSetCtrlText SetControlTextDelegate;
        private DsetProgress SetProgress;
        private DSetRTF SetRichTextBox;
        private DShowMessageBoxError ShowMsgError;
        private string m_sDownloadedFile;
        private WebClient wbc;
        private bool m_bIsLoadAfterDownload;
        private Thread m_thrdCheckServer;
        private string sDownloadedKey = string.Empty;
        private string sDownloadedBinFile = string.Empty;
        private string m_sLastXmlError = string.Empty;

        private IContainer components = null;
        private Panel q_pnlChecking;
        private ProgressBar q_prbProgress;
        private Label q_lblCheckForUpdate;
        private Panel q_pnlCheckResult;
        private Button q_btnDownload;
        private Button q_btnCancelClose;
        private Panel q_pnlDownloadStatus;
        private Label q_lblDownloading;
        private ProgressBar q_prgDownload;
        private Button q_btnDownloadCancel;
        private HtmlRichTextBox q_rtbDetails;

        private delegate void DSetCtrlText(Control ctrl, string sText);
        private delegate void DSetPnlVisibility(Control ctrl, bool isVisible);
        private delegate void DSetRTF(HtmlRichTextBox rtb, string rtf);
        private delegate void DShowMessageBoxError(string sMessage, string sCaption);
        private delegate void DsetProgress(ProgressBar prb, int nValue);

        public string DownloadedKeyFile
        {
            get { return sDownloadedKey; }
        }

        public string DownloadedBinFile
        {
            get { return sDownloadedBinFile; }
        }

        public bool IsLoadFile
        {
            get { return m_bIsLoadAfterDownload; }
        }

        public TrmCDevice Device
        {
            get { return m_trmDevice; }
            set { m_trmDevice = value; }
        }

        public TrmCheckFirmwareUpdate()
        {
            InitializeComponent();
    
            this.Load += new EventHandler(h_TrmCheckFirmwareUpdate_Load);
            this.FormClosed += new FormClosedEventHandler(hTrmCheckFirmwareUpdate_FormClosed);
            this.FormClosing += new FormClosingEventHandler(hTrmCheckFirmwareUpdate_FormClosing);

            SetControlPanelVisibility = new DSetPnlVisibility(SetPanelVisibility);
            SetControlTextDelegate = new DSetCtrlText(SetControlText);
            SetProgress = new DsetProgress(SetProgressBarValue);
            SetRichTextBox = new DSetRTF(SetRichTextBoxRTF);
            ShowMsgError = new DShowMessageBoxError(ShowMessageBoxError);
        }

        private void hTrmCheckFirmwareUpdate_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_thrdCheckServer != null)
            {
                m_thrdCheckServer.Abort();
            }
        }

        private void hTrmCheckFirmwareUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_trmDevice.SerialPort.Close();
            m_trmDevice.SendCommand_DataReceived -= new SerialDataReceivedEventHandler(h_trmDevice_SendCommand_DataReceived);
        }

        private void h_TrmCheckFirmwareUpdate_Load(object sender, EventArgs e)
        {
            this.Text += m_trmDevice.IMEI;
            this.FormClosing += new FormClosingEventHandler(h_TrmCheckFirmwareUpdate_FormClosing);

            //wait for incoming serial messages from the device
            m_trmDevice.SendCommand_DataReceived += new SerialDataReceivedEventHandler(h_trmDevice_SendCommand_DataReceived);
            CheckForUpdate();
        }

        private void h_TrmCheckFirmwareUpdate_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void CheckForUpdate()
        {
            try
            {
                try
                {
                    if (!m_trmDevice.SerialPort.IsOpen)
                        m_trmDevice.SerialPort.Open();
                }
                catch { }
                if (q_lblCheckForUpdate.InvokeRequired)
                {
                    q_lblCheckForUpdate.Invoke(SetControlTextDelegate, new object[] { q_lblCheckForUpdate, "Checking your device firmware version..." });
                }
                else
                {
                    q_lblCheckForUpdate.Text = "Checking your device version...";
                }

                m_trmDevice.SendCommand(TrmCCommanFormatter.Format("version"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ".PC Owner might have been deleted. Please refresh list and then try again.", "Command",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void h_trmDevice_SendCommand_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            if (m_trmDevice.ResponseFromCommand.Length > 0)
            {
                m_sResponse = m_trmDevice.ResponseFromCommand;
                m_thrdCheckServer = new Thread(new ThreadStart(CheckServerUpdate));
                m_thrdCheckServer.Start();
            }
        }

        private void CheckServerUpdate()
        {
            string responceString = m_sResponse;

            if ((ConfigurationManager.AppSettings["FirmwareUpdateServer"] != null && ConfigurationManager.AppSettings["FirmwareUpdateServer"].Length > 0)
                                || (ConfigurationManager.AppSettings["FirmwareUpdateServer2"] != null && ConfigurationManager.AppSettings["FirmwareUpdateServer2"].Length > 0))
            {
                RC4Engine rc4Engine = new RC4Engine();
                rc4Engine.ByteInput = Encoding.ASCII.GetBytes(m_sResponse);

                rc4Engine.EncryptionKey = "YOUR_RC4_ENCRYPTION_KEY";

                StringBuilder hexEncodedString = new StringBuilder();

                if (rc4Engine.Encrypt())
                {
                    foreach (byte encryptedByte in rc4Engine.ByteOutput)
                    {
                        hexEncodedString.Append(encryptedByte.ToString("X2"));
                    }
                }

                string serverUrl = Convert.ToString(ConfigurationManager.AppSettings["FirmwareUpdateServer"]);
                string requestUrl = Path.Combine(serverUrl, hexEncodedString.ToString());
                string responseXml = string.Empty;

                try
                {
                    if (q_lblCheckForUpdate.InvokeRequired)
                    {
                        q_lblCheckForUpdate.Invoke(SetControlTextDelegate, new object[] { q_lblCheckForUpdate, "Checking server..." });
                    }
                    else
                    {
                        q_lblCheckForUpdate.Text = "Checking server...";
                    }
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                    request.Timeout = 5000;
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    responseXml = reader.ReadToEnd();
                    reader.Close();
                }
                catch (Exception)
                {
                    serverUrl = Convert.ToString(ConfigurationManager.AppSettings["FirmwareUpdateServer2"]);
                    requestUrl = Path.Combine(serverUrl, hexEncodedString.ToString());
                    try
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                        request.Timeout = 5000;
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        StreamReader reader = new StreamReader(response.GetResponseStream());
                        responseXml = reader.ReadToEnd();
                        reader.Close();
                    }
                    catch (Exception)
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(ShowMsgError, new object[] { "Cannot connect to Pelvotra update server. Please check your internet connection.", "Update." });
                        }
                        return;
                    }
                }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                XmlNode responceNode;
                string responceType;
                try
                {
                    xmlDocument.LoadXml(responseXml);
                    responceNode = xmlDocument.SelectSingleNode("responce");
                    responceType = responceNode.Attributes["type"].Value;
                }
                catch (Exception)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(ShowMsgError, new object[] { Pelvotra.Manager.Properties.Resources.UpdateProtocolError, "Update." });
                    }
                    return;
                }
                string otherDetails = string.Empty;
                ArrayList updatedComponents = new ArrayList();
                ArrayList usedInCountries = new ArrayList();
                XmlNode countriesNode = responceNode.SelectSingleNode("used_in_countries");
                XmlNode componentsNode = responceNode.SelectSingleNode("updated_components");

                if (countriesNode != null)
                {
                    otherDetails = countriesNode.Attributes["ui_text"].Value;
                    foreach (XmlNode countryNode in countriesNode.ChildNodes)
                    {
                        usedInCountries.Add(countryNode.Attributes["name"].Value);
                    }
                }
                if (componentsNode != null && componentsNode.ChildNodes.Count > 0)
                {
                    foreach (XmlNode componentNode in componentsNode.ChildNodes)
                    {
                        TrmSUpdatedComponent component = new TrmSUpdatedComponent();
                        if (componentNode.Attributes["type"] != null)
                        {
                            component.Type = componentNode.Attributes["type"].Value;
                        }
                        if (componentNode.Attributes["name"] != null)
                        {
                            component.Name = componentNode.Attributes["name"].Value;
                        }
                        if (componentNode.Attributes["old_version"] != null)
                        {
                            component.OldVersion = componentNode.Attributes["old_version"].Value;
                        }
                        if (componentNode.Attributes["version"] != null)
                        {
                            component.NewVersion = componentNode.Attributes["version"].Value;
                        }
                        updatedComponents.Add(component);
                    }
                }

                if (responceType.ToUpper().Contains("IS_UP_TO_DATE"))
                {
                    if (q_pnlDownloadStatus.InvokeRequired)
                        q_pnlDownloadStatus.Invoke(SetControlPanelVisibility, new object[] { q_pnlDownloadStatus, false });
                    else
                        q_pnlDownloadStatus.Visible = false;
                    if (q_pnlChecking.InvokeRequired)
                        q_pnlChecking.Invoke(SetControlPanelVisibility, new object[] { q_pnlChecking, false });
                    else
                        q_pnlChecking.Visible = false;
                    if (q_btnDownload.InvokeRequired)
                        q_btnDownload.Invoke(SetControlTextDelegate, new object[] { q_btnDownload, "Download" });
                    else
                        q_btnDownload.Visible = false;

                    string renderedString = "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><p align=\"left\"><b>Update Check Result:</font>" +
                        "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"1\"></b><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">" +
                        "\r\nT22 Device is UP TO DATE<p align=\"left\"></font><p align=\"left\"></font><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><b>" +
                        "\r\n\r\nOther Details:</b><p align=\"left\"><b></font><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"></b>\r\n" + otherDetails;

                    if (otherDetails.Length > 0 && usedInCountries.Count > 0)
                    {
                        foreach (string country in usedInCountries)
                        {
                            renderedString = renderedString + "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">\r\n\r\n&gt;" + country + "</font>";
                        }
                    }

                    if (q_rtbDetails.InvokeRequired)
                        q_rtbDetails.Invoke(SetRichTextBox, new object[] { q_rtbDetails, renderedString });
                    else
                        q_rtbDetails.AddHTML(renderedString);
                }

                if (responceType.ToUpper().Contains("NOT_UP_TO_DATE"))
                {
                    if (q_pnlDownloadStatus.InvokeRequired)
                        q_pnlDownloadStatus.Invoke(SetControlPanelVisibility, new object[] { q_pnlDownloadStatus, false });
                    else
                        q_pnlDownloadStatus.Visible = false;
                    if (q_pnlChecking.InvokeRequired)
                        q_pnlChecking.Invoke(SetControlPanelVisibility, new object[] { q_pnlChecking, false });
                    else
                        q_pnlChecking.Visible = false;
                    if (q_btnDownload.InvokeRequired)
                        q_btnDownload.Invoke(SetControlTextDelegate, new object[] { q_btnDownload, "Download" });
                    else
                        q_btnDownload.Visible = false;

                    string renderedString = "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><p align=\"left\"><b>Update Check Result:</font>" +
                        "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"1\"></b><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">" +
                        "\r\nT22 Device is NOT UP TO DATE<p align=\"left\"></font><p align=\"left\"></font><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><b>" +
                        "\r\n\r\nDetails:</b><p align=\"left\"><b></font>";

                    if (updatedComponents.Count > 0)
                    {
                        renderedString += "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"></b>\r\nUpdate Components";
                        foreach (TrmSUpdatedComponent component in updatedComponents)
                        {
                            renderedString += "\r\n------------------------------------------\r\n";
                            renderedString += "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">Type: " + component.Type + "</font>   ";
                            renderedString += "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">Name: " + component.Name + "</font>   ";
                            renderedString += "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">Old Version: " + component.OldVersion + "</font>   ";
                            renderedString += "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">New Version: " + component.NewVersion + "</font>   ";
                            renderedString += "\r\n------------------------------------------\r\n";
                        }
                    }

                    renderedString += "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"></b>\r\n" + otherDetails;

                    if (otherDetails.Length > 0 && usedInCountries.Count > 0)
                    {
                        foreach (string country in usedInCountries)
                        {
                            renderedString = renderedString + "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">\r\n\r\n&gt;" + country + "</font>";
                        }
                    }

                    if (q_rtbDetails.InvokeRequired)
                        q_rtbDetails.Invoke(SetRichTextBox, new object[] { q_rtbDetails, renderedString });
                    else
                        q_rtbDetails.AddHTML(renderedString);
                }

                if (responceType.ToUpper() == "ERROR")
                {
                    if (q_pnlDownloadStatus.InvokeRequired)
                        q_pnlDownloadStatus.Invoke(SetControlPanelVisibility, new object[] { q_pnlDownloadStatus, false });
                    else
                        q_pnlDownloadStatus.Visible = false;
                    if (q_pnlChecking.InvokeRequired)
                        q_pnlChecking.Invoke(SetControlPanelVisibility, new object[] { q_pnlChecking, false });
                    else
                        q_pnlChecking.Visible = false;
                    if (q_btnDownload.InvokeRequired)
                        q_btnDownload.Invoke(SetControlTextDelegate, new object[] { q_btnDownload, "Download" });
                    else
                        q_btnDownload.Visible = false;

                    if (responceNode.ChildNodes.Count > 0)
                    {
                        string renderedString = "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><p align=\"left\"><b>Unable to Check For an Update</font>" +
                            "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"1\"></b><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">" +
                            "\r\n<p align=\"left\"></font><p align=\"left\"></font><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><b>" +
                            "\r\n\r\nDetails:</b><p align=\"left\"><b></font>";

                        foreach (XmlNode errorNode in responceNode.ChildNodes)
                        {
                            renderedString = renderedString + "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">\"\r\n" + errorNode.Attributes["ui_text"].Value + "</font>";
                        }

                        if (q_rtbDetails.InvokeRequired)
                            q_rtbDetails.Invoke(SetRichTextBox, new object[] { q_rtbDetails, renderedString });
                        else
                            q_rtbDetails.AddHTML(renderedString);

                        m_sLastXmlError = responseXml;

                        if (q_btnDownload.InvokeRequired)
                            q_btnDownload.Invoke(SetControlTextDelegate, new object[] { q_btnDownload, "Contact Support" });
                        else
                            q_btnDownload.Text = "Contact Support";

                        if (q_rtbDetails.InvokeRequired)
                        {
                            q_rtbDetails.Invoke(SetRichTextBox, new object[] { q_rtbDetails, renderedString });
                            return;
                        }
                        q_rtbDetails.AddHTML(renderedString);
                    }
                }
            }
        }

        private void SetPanelVisibility(Control ctr, bool isVisible)
        {
            ctr.Visible = isVisible;
        }

        private void SetControlText(Control ctr, string sText)
        {
            ctr.Text = sText;
        }

        private void h_btnDownload_Click(object sender, EventArgs e)
        {
            if (q_btnDownload.Text == "Contact Support")
            {
                Process procMail = new System.Diagnostics.Process();
                ProcessStartInfo psiMail = new ProcessStartInfo("rundll32.exe");
                psiMail.UseShellExecute = false;
                psiMail.Arguments = "url.dll ,FileProtocolHandler mailto:support@device-vendor.example?subject=" + HttpUtility.UrlEncode("BIN Update Download Problem").Replace("+", "%20") +
                        "&body=" + HttpUtility.UrlEncode("Indicate your problem here:\r\n\r\n\r\nPlease do not edit below this line (for Pelvotra Support use).\r\nXml Error Details:\r\n" + m_sLastXmlError).Replace("+", "%20");
                procMail.StartInfo = psiMail;
                procMail.Start();
                return;
            }
            SaveFileDialog q_dlgSaveFileDldBIN = new SaveFileDialog();
            q_dlgSaveFileDldBIN.Filter = "Zip file (*.zip)|*.zip";
            if (q_dlgSaveFileDldBIN.ShowDialog() == DialogResult.OK)
            {
                q_pnlChecking.Visible = false;
                q_pnlCheckResult.Visible = false;
                q_pnlDownloadStatus.Visible = true;
                // Encrypt string (hex)
                RC4Engine rc4Engine = new RC4Engine();
                rc4Engine.ByteInput = Encoding.ASCII.GetBytes(m_sResponse);
                rc4Engine.EncryptionKey = "YOUR_RC4_ENCRYPTION_KEY";
                StringBuilder hexEncodedString = new StringBuilder();
                if (rc4Engine.Encrypt())
                {
                    foreach (byte encryptedByte in rc4Engine.ByteOutput)
                    {
                        hexEncodedString.Append(encryptedByte.ToString("X2"));
                    }
                }

                string serverUrl = ConfigurationManager.AppSettings["FirmwareDownloadServer"].ToString();
                string strBinUrl = Path.Combine(serverUrl, hexEncodedString.ToString());
                try
                {
                    HttpWebRequest request;
                    HttpWebResponse response;
                    try
                    {
                        request = (HttpWebRequest)WebRequest.Create(strBinUrl);
                        request.Timeout = 5000;
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch
                    {
                        serverUrl = ConfigurationManager.AppSettings["FirmwareDownloadServer2"].ToString();
                        strBinUrl = Path.Combine(serverUrl, hexEncodedString.ToString());
                        request = (HttpWebRequest)WebRequest.Create(strBinUrl);
                        request.Timeout = 5000;
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    string responseText = reader.ReadToEnd();
                    reader.Close();
                    if (responseText.StartsWith("<?xml"))
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.XmlResolver = null;
                        xmlDocument.LoadXml(responseText);
                        XmlNode responceNode = xmlDocument.SelectSingleNode("responce");
                        string responceType = responceNode.Attributes["type"].Value;
                        if (responceType.ToUpper() == "ERROR")
                        {
                            if (responceNode.ChildNodes.Count > 0)
                            {
                                string renderedString = "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><p align=\"left\"><b>Unable to Download File</font>" +
                                    "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"1\"></b><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">" +
                                    "\r\n<p align=\"left\"></font><p align=\"left\"></font><font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"3\"><b>" +
                                    "\r\n\r\nDetails:</b><p align=\"left\"><b></font>";
                                foreach (XmlNode errorNode in responceNode.ChildNodes)
                                {
                                    renderedString = renderedString + "<font face=\"Microsoft Sans Serif\" color=\"#000000\" size=\"2\"><p align=\"left\">\r\n" + errorNode.Attributes["ui_text"].Value + "</font>";
                                }
                                if (q_rtbDetails.InvokeRequired)
                                {
                                    q_rtbDetails.Invoke(SetRichTextBox, new object[] { q_rtbDetails, renderedString });
                                }
                                else
                                {
                                    q_rtbDetails.Clear();
                                    q_rtbDetails.AddHTML(renderedString);
                                }
                                m_sLastXmlError = responseText;
                                q_btnDownload.Text = "Contact Support";
                            }
                        }
                        q_pnlChecking.Visible = false;
                        q_pnlCheckResult.Visible = true;
                        q_pnlDownloadStatus.Visible = false;
                        return;
                    }
                }
                catch (Exception)
                {
                    if (this.InvokeRequired)
                    {
                        this.Invoke(ShowMsgError, new object[] { "Cannot connect to Pelvotra update server. Please check your internet connection", "Update." });
                    }
                    else
                    {
                        ShowMsgError("Cannot connect to Pelvotra update server. Please check your internet connection.", "Update.");
                    }
                    return;
                }

                q_pnlChecking.Visible = false;
                q_pnlCheckResult.Visible = false;
                q_pnlDownloadStatus.Visible = true;

                m_sDownloadedFile = q_dlgSaveFileDldBIN.FileName;
                try
                {
                    wbc = new WebClient();
                    wbc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(h_wbc_DownloadProgressChanged);
                    wbc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(h_wbc_DownloadFileCompleted);
                    wbc.DownloadFileAsync(new System.Uri(strBinUrl), m_sDownloadedFile);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void h_wbc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Displays the transfer progress.
            long nTotalBytes = e.TotalBytesToReceive;
            long nReceivedBytes = e.BytesReceived;
            if (nTotalBytes <= 0)
            {
                return;
            }
            double percentage = ((double)nReceivedBytes / nTotalBytes) * 100.0;
            if (q_prgDownload.InvokeRequired)
            {
                q_prgDownload.Invoke(SetProgress, new object[] { q_prgDownload, (int)percentage });
                return;
            }
            q_prgDownload.Value = (int)percentage;
        }

        private void h_wbc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {

            if (e.Error != null)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(ShowMsgError, new object[] { "Connection was lost.", "Update." });
                }
                else
                {
                    ShowMsgError("Connection was lost.", "Update.");
                }
                return;
            }

            if (!e.Cancelled)
            {
                Thread.Sleep(500);
                if (MessageBox.Show("Download Complete. Do you want to load it to your device?", "Download Complete",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ZipInputStream s = new ZipInputStream(File.OpenRead(m_sDownloadedFile));
                    ZipEntry theEntry = s.GetNextEntry();
                    string tmpDir = System.IO.Path.GetDirectoryName(m_sDownloadedFile);
                    while (theEntry != null)
                    {
                        string entryPath = System.IO.Path.Combine(tmpDir, theEntry.Name);
                        if (!IsPathInsideFolder(tmpDir, entryPath))
                        {
                            theEntry = s.GetNextEntry();
                            continue;
                        }
                        FileStream streamWriter = File.Create(entryPath);
                        if (theEntry.Name.ToUpper().EndsWith(".BIN"))
                        {
                            sDownloadedBinFile = entryPath;
                        }
                        else if (theEntry.Name.ToUpper().EndsWith(".KEYX"))
                        {
                            sDownloadedKey = entryPath;
                        }

                        int size = int.Parse(theEntry.Size.ToString());
                        byte[] data = new byte[size > 0 ? size : 2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        theEntry = s.GetNextEntry();
                        streamWriter.Close();
                    }
                    s.Close();
                    m_bIsLoadAfterDownload = true;

                    Thread.Sleep(500);
                    Close();

                }
                else
                {
                    Close();
                }
            }

        }

        private static bool IsPathInsideFolder(string baseDir, string path)
        {
            string fullBase = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!fullBase.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                fullBase += System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private void SetProgressBarValue(ProgressBar prb, int nValue)
        {
            prb.Value = nValue;
        }

        private void h_btnDownloadCancel_Click(object sender, EventArgs e)
        {
            if (wbc != null)
            {
                if (MessageBox.Show("Are you sure you want to cancel the download?", "Download", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    wbc.CancelAsync();
                    this.Close();
                }
            }
        }

        private void SetRichTextBoxRTF(HtmlRichTextBox rtb, string sRtf)
        {
            rtb.Clear();
            rtb.AddHTML(sRtf);
        }

        private void h_btnCancelClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ShowMessageBoxError(string sErrorMessage, string sCaption)
        {
            MessageBox.Show(this, sErrorMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.q_pnlChecking = new System.Windows.Forms.Panel();
            this.q_lblCheckForUpdate = new System.Windows.Forms.Label();
            this.q_prbProgress = new System.Windows.Forms.ProgressBar();
            this.q_pnlCheckResult = new System.Windows.Forms.Panel();
            this.q_rtbDetails = new HtmlRichTextBox();
            this.q_btnCancelClose = new System.Windows.Forms.Button();
            this.q_btnDownload = new System.Windows.Forms.Button();
            this.q_pnlDownloadStatus = new System.Windows.Forms.Panel();
            this.q_btnDownloadCancel = new System.Windows.Forms.Button();
            this.q_lblDownloading = new System.Windows.Forms.Label();
            this.q_prgDownload = new System.Windows.Forms.ProgressBar();
            this.q_pnlChecking.SuspendLayout();
            this.q_pnlCheckResult.SuspendLayout();
            this.q_pnlDownloadStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // q_pnlChecking
            // 
            this.q_pnlChecking.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_pnlChecking.Controls.Add(this.q_lblCheckForUpdate);
            this.q_pnlChecking.Controls.Add(this.q_prbProgress);
            this.q_pnlChecking.Location = new System.Drawing.Point(-1, 1);
            this.q_pnlChecking.Name = "q_pnlChecking";
            this.q_pnlChecking.Size = new System.Drawing.Size(425, 325);
            this.q_pnlChecking.TabIndex = 0;
            // 
            // q_lblCheckForUpdate
            // 
            this.q_lblCheckForUpdate.AutoSize = true;
            this.q_lblCheckForUpdate.Location = new System.Drawing.Point(13, 89);
            this.q_lblCheckForUpdate.Name = "q_lblCheckForUpdate";
            this.q_lblCheckForUpdate.Size = new System.Drawing.Size(117, 13);
            this.q_lblCheckForUpdate.TabIndex = 10;
            this.q_lblCheckForUpdate.Text = "Checking For Update...";
            // 
            // q_prbProgress
            // 
            this.q_prbProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_prbProgress.BackColor = System.Drawing.Color.White;
            this.q_prbProgress.Location = new System.Drawing.Point(13, 105);
            this.q_prbProgress.MarqueeAnimationSpeed = 25;
            this.q_prbProgress.Name = "q_prbProgress";
            this.q_prbProgress.Size = new System.Drawing.Size(402, 25);
            this.q_prbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.q_prbProgress.TabIndex = 9;
            // 
            // q_pnlCheckResult
            // 
            this.q_pnlCheckResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_pnlCheckResult.Controls.Add(this.q_rtbDetails);
            this.q_pnlCheckResult.Controls.Add(this.q_btnCancelClose);
            this.q_pnlCheckResult.Controls.Add(this.q_btnDownload);
            this.q_pnlCheckResult.Location = new System.Drawing.Point(0, 2);
            this.q_pnlCheckResult.Name = "q_pnlCheckResult";
            this.q_pnlCheckResult.Size = new System.Drawing.Size(424, 324);
            this.q_pnlCheckResult.TabIndex = 1;
            // 
            // q_rtbDetails
            // 
            this.q_rtbDetails.Location = new System.Drawing.Point(4, 3);
            this.q_rtbDetails.Name = "q_rtbDetails";
            this.q_rtbDetails.Size = new System.Drawing.Size(416, 289);
            this.q_rtbDetails.TabIndex = 13;
            this.q_rtbDetails.Text = "";
            // 
            // q_btnCancelClose
            // 
            this.q_btnCancelClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnCancelClose.AutoSize = true;
            this.q_btnCancelClose.Location = new System.Drawing.Point(345, 298);
            this.q_btnCancelClose.Name = "q_btnCancelClose";
            this.q_btnCancelClose.Size = new System.Drawing.Size(75, 23);
            this.q_btnCancelClose.TabIndex = 12;
            this.q_btnCancelClose.Text = "Cancel";
            this.q_btnCancelClose.UseVisualStyleBackColor = true;
            this.q_btnCancelClose.Click += new System.EventHandler(this.h_btnCancelClose_Click);
            // 
            // q_btnDownload
            // 
            this.q_btnDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnDownload.AutoSize = true;
            this.q_btnDownload.Location = new System.Drawing.Point(268, 298);
            this.q_btnDownload.Name = "q_btnDownload";
            this.q_btnDownload.Size = new System.Drawing.Size(75, 23);
            this.q_btnDownload.TabIndex = 11;
            this.q_btnDownload.Text = "Download";
            this.q_btnDownload.UseVisualStyleBackColor = true;
            this.q_btnDownload.Click += new System.EventHandler(this.h_btnDownload_Click);
            // 
            // q_pnlDownloadStatus
            // 
            this.q_pnlDownloadStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_pnlDownloadStatus.Controls.Add(this.q_btnDownloadCancel);
            this.q_pnlDownloadStatus.Controls.Add(this.q_lblDownloading);
            this.q_pnlDownloadStatus.Controls.Add(this.q_prgDownload);
            this.q_pnlDownloadStatus.Location = new System.Drawing.Point(1, 1);
            this.q_pnlDownloadStatus.Name = "q_pnlDownloadStatus";
            this.q_pnlDownloadStatus.Size = new System.Drawing.Size(425, 325);
            this.q_pnlDownloadStatus.TabIndex = 2;
            // 
            // q_btnDownloadCancel
            // 
            this.q_btnDownloadCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnDownloadCancel.AutoSize = true;
            this.q_btnDownloadCancel.Location = new System.Drawing.Point(345, 299);
            this.q_btnDownloadCancel.Name = "q_btnDownloadCancel";
            this.q_btnDownloadCancel.Size = new System.Drawing.Size(75, 23);
            this.q_btnDownloadCancel.TabIndex = 12;
            this.q_btnDownloadCancel.Text = "Cancel";
            this.q_btnDownloadCancel.UseVisualStyleBackColor = true;
            this.q_btnDownloadCancel.Click += new System.EventHandler(this.h_btnDownloadCancel_Click);
            // 
            // q_lblDownloading
            // 
            this.q_lblDownloading.AutoSize = true;
            this.q_lblDownloading.Location = new System.Drawing.Point(11, 107);
            this.q_lblDownloading.Name = "q_lblDownloading";
            this.q_lblDownloading.Size = new System.Drawing.Size(69, 13);
            this.q_lblDownloading.TabIndex = 10;
            this.q_lblDownloading.Text = "Downloading";
            // 
            // q_prgDownload
            // 
            this.q_prgDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_prgDownload.BackColor = System.Drawing.Color.White;
            this.q_prgDownload.Location = new System.Drawing.Point(11, 123);
            this.q_prgDownload.MarqueeAnimationSpeed = 25;
            this.q_prgDownload.Name = "q_prgDownload";
            this.q_prgDownload.Size = new System.Drawing.Size(402, 25);
            this.q_prgDownload.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.q_prgDownload.TabIndex = 9;
            // 
            // TrmCheckFirmwareUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 327);
            this.Controls.Add(this.q_pnlChecking);
            this.Controls.Add(this.q_pnlCheckResult);
            this.Controls.Add(this.q_pnlDownloadStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrmCheckFirmwareUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "T22 Device Update:";
            this.q_pnlChecking.ResumeLayout(false);
            this.q_pnlChecking.PerformLayout();
            this.q_pnlCheckResult.ResumeLayout(false);
            this.q_pnlCheckResult.PerformLayout();
            this.q_pnlDownloadStatus.ResumeLayout(false);
            this.q_pnlDownloadStatus.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
