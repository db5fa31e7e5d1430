using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Data;
using Pelvotra.KeyManager;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Form responsible for Hardware Bootload process.
    /// </summary>
    public class FrmHardwareBootLoad : Form
    {
        /// <summary>
        /// These are the constants the form uses to decrypt the key file and to name the combo
        /// columns.
        /// </summary>
        private const int _XPOS = 50;
        private const int _XSIZE = 800;
        private const int _YPOS = 500;
        private const int _YSIZE = 800;
        
        /// <summary>
        /// Key used by ReadAndDecryptKeyFile to decrypt the key file.
        /// </summary>
        internal const string c_sDefaultEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// File name looked for in the firmware file's folder when configuration gives no
        /// KeyFilePath.
        /// </summary>
        internal const string c_sDefaultKeyFileName   = "Key.keyx";
        
        /// <summary>
        /// Column names of m_dtPorts; FillComboPort binds DisplayMember and ValueMember to them, so
        /// both places must use the same names.
        /// </summary>
        private const string c_sTrmComPortName        = "PortName";
        private const string c_sTrmComPortValue       = "PortValue";
        
        /// <summary>
        /// Lets h_flashtool_Exited marshal Close onto the UI thread with Invoke.
        /// </summary>
        private delegate void SetClose();
        
        private const int WS_SHOWNORMAL = 1;
        
        private System.ComponentModel.IContainer components;
        
        // position the window to the top
        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly uint SWP_SHOWWINDOW;
        
        // Process used for flashtool
        private Process flashtool;

        // If flashtool closed itself flashtool.Exited won't be triggered
        private bool m_bExited = false;

        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;

        private DataTable m_dtPorts = null;
        /// <summary>
        /// Port number passed to flashtool as -port. It starts at "1", which matches the first row,
        /// COM1, and is replaced whenever the combo selection changes.
        /// </summary>
        private string m_sPortNumberValue = "1";
        private Button q_btnBrowseFirmware;
        private Button q_btnClose;
        private Button q_btnLoad;
        private ComboBox q_cboPorts;
        private GroupBox q_gbFirmwareFile;
        private TextBox q_tbFirmWare;

        /// <summary>
        /// Created in the Load handler, so it is null until the form has loaded.
        /// </summary>
        private SetClose SetThisClose = null;

        private StreamWriter sw;
        
        /// <summary>
        /// Mirrors the Win32 FLASHWINFO structure, so field order and UInt32 widths must stay as
        /// declared.
        /// </summary>
        public struct FLASHWINFO
        {
            public UInt32 cbSize;
            public IntPtr hwnd;
            public UInt32 dwFlags;
            public UInt32 uCount;
            public UInt32 dwTimeout;
        }
        
        /// <summary>
        /// Set the specified window's show state.
        /// </summary>
        /// <param name="hWnd">[in] Handle to the window.</param>
        /// <param name="showCmd">[in] Specifies how the window is to be shown. This parameter is ignored the first time an application calls 
        /// ShowWindowAsync, if the program that launched the application provides a STARTUPINFO structure. Otherwise, the first time ShowWindowAsync 
        /// is called, the value should be the value obtained by the WinMain function in its nCmdShow parameter.</param>
        /// <returns>If the window was previously visible, the return value is true.
        /// If the window was previously hidden, the return value is false.</returns>
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        
        /// <summary>
        /// Brings the thread that created the specified window into the foreground and activates the window. 
        /// Keyboard input is directed to the window, and various visual cues are changed for the user. 
        /// The system assigns a slightly higher priority to the thread that created the foreground window than it does to other threads. 
        /// </summary>
        /// <param name="hWnd">Handle to the window that should be activated and brought to the foreground.</param>
        /// <returns>If the window was brought to the foreground, the return value is true. 
        /// If the window was not brought to the foreground, the return value is false. </returns>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        
        /// <summary>
        /// Changes the size, position, and Z order of a child, pop-up, or top-level window. These windows are ordered according to their appearance on the screen. The topmost window receives the highest rank and is the first window in the Z order. 
        /// </summary>
        /// <param name="hWnd"> Handle to the window. </param>
        /// <param name="hWndInsertAfter"> Handle to the window to precede the positioned window in the Z order. </param>
        /// <param name="X"> Specifies the new position of the left side of the window, in client coordinates. </param>
        /// <param name="Y"> Specifies the new position of the top of the window, in client coordinates. </param>
        /// <param name="cx">Specifies the new width of the window, in pixels. </param>
        /// <param name="cy"> Specifies the new height of the window, in pixels. </param>
        /// <param name="uFlags"> Specifies the sizing and positioning of the window. </param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended information, call GetLastError. </returns>
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(
            IntPtr hWnd,           // window handle
            IntPtr hWndInsertAfter,       // placement-order handle
            int X,          // horizontal position
            int Y,          // vertical position
            int cx,         // width
            int cy,         // height
            uint uFlags     // window positioning flags
             );

        /// <summary>
        /// Sets the value of one of the system-wide parameters.
        /// </summary>
        /// <param name="uiAction">The system-wide parameter to be set</param>
        /// <param name="uiParam">An unsigned integer parameter whose usage and format depends on the system-wide parameter being set. For more information, see uiAction.</param>
        /// <param name="pvParam">An unsigned integer or pointer parameter whose usage and format depends on the system-wide parameter being set</param>
        /// <param name="fWinIni">If a system parameter is being set, specifies whether the user profile is to be updated, and if so, whether the WM_SETTINGCHANGE message is to be broadcast to all top-level windows to notify them of the change.</param>
        /// <returns> If the function succeeds, the return value is true. </returns>
        [DllImport("user32.dll")]
        public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, uint pvParam, uint fWinIni);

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
        /// Constructor
        /// </summary>
        public FrmHardwareBootLoad()
        {
            components = null;
            
            // Initialize form components, etc
            InitializeComponent();
            
            // Load fills the port list and creates SetThisClose. Activated hands the foreground to
            // a running flashtool.
            this.Load += new EventHandler(h_FrmHardwareBootLoad_Load);
            Activated += new EventHandler(h_FrmHardwareBootLoad_Activated);
        }

        /// <summary>
        /// Enable or disable Load button whether there is a text in firmware textbox or not.
        /// </summary>
        private void EnableDisableLoad()
        {
            // Load stays disabled while the path is empty. Nothing else is checked about the path
            // before the Load click.
            if(q_tbFirmWare.Text.Length > 0)
                q_btnLoad.Enabled = true;
            else
                q_btnLoad.Enabled = false;
        }
        
        /// <summary>
        /// Populate the datasource of the combobox
        /// </summary>
        private void FillComboPort()
        {
            // DisplayMember and ValueMember must name the columns created in InitializePortList,
            // so the combo shows "COM5" and yields "5".
            q_cboPorts.DataSource = m_dtPorts;
            q_cboPorts.DisplayMember = c_sTrmComPortName;
            q_cboPorts.ValueMember = c_sTrmComPortValue;
        }
        
        /// <summary>
        /// Browse button click handler
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event data</param>
        private void h_btnBrowseFirmware_Click(object sender, EventArgs e)
        {
            // Acts only when the browse button itself raised the click.
            if(sender == q_btnBrowseFirmware)
                ShowFileDialog("Pelvotra Firmware Files (*.bin)|*.bin|All files (*.*)|*.*", q_tbFirmWare);
        }

        /// <summary>
        /// Close button click handler
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event Data</param>
        private void h_btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Load button click handler
        /// </summary>
        /// <param name="sender">Source of event</param>
        /// <param name="e">Event data</param>
        private void h_btnLoad_Click(object sender, EventArgs e)
        {
            // A configured key path takes priority. An empty value falls back to Key.keyx beside
            // the firmware file.
            string sKeyPath=TrmCConfig.GetValue("KeyFilePath");
            if (sKeyPath.Length <= 0)
            {
              // Directory is the folder part of the typed path, so "C:\fw\a.bin" gives
              // "C:\fw\Key.keyx".
              FileInfo fiFileAndPath = new FileInfo(q_tbFirmWare.Text);
              sKeyPath = Path.Combine(fiFileAndPath.Directory.FullName, c_sDefaultKeyFileName);
            }

            // Flashing starts only when CheckKey passes. A failing check has already shown its own
            // message.
            if (CheckKey(sKeyPath))
            {
                TryLoad(q_tbFirmWare.Text);
            }           
        }

        /// <summary>
        /// Event handler for port number change
        /// </summary>
        /// <param name="sender">Eventy source</param>
        /// <param name="e">Event data</param>
        private void h_cboPorts_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedValue is the PortValue string, for example "3" for COM3.
            m_sPortNumberValue = q_cboPorts.SelectedValue.ToString();
        }

        /// <summary>
        /// Event handler for flashtool exitting
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void h_flashtool_Exited(object sender, EventArgs e)
        {
            m_bExited = true;
            
            // A nonzero exit code is shown to the user, but the form closes either way.
            if(flashtool.ExitCode != 0)
            {
                MessageBox.Show("Error while running flashtool. Exit code: " + flashtool.ExitCode.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);  
            }
            // Process raises Exited on a thread-pool thread when no SynchronizingObject is set, so
            // Close has to run through Invoke on the UI thread.
            if(InvokeRequired)
            {
                this.Invoke(SetThisClose);
                return;
            }
            this.Close();
        }
        
        /// <summary>
        /// Event handler for form activation
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void h_FrmHardwareBootLoad_Activated(object sender, EventArgs e)
        {
            // While flashtool is still running, activating this form passes the foreground to
            // flashtool's main window instead.
            if(flashtool != null && flashtool.HasExited == false)
            {
                // The two SystemParametersInfo calls bracket the window switch: the first passes 0
                // and the second passes 200000 once the switch is done.
                SystemParametersInfo(0x2001, 0, 0, 0x0003);
                ShowWindowAsync(flashtool.MainWindowHandle, WS_SHOWNORMAL);
                SetForegroundWindow(flashtool.MainWindowHandle);
                SystemParametersInfo(0x2001, 200000, 200000, 0x0003);
            }
        }

        /// <summary>
        /// Event handler for form load
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void h_FrmHardwareBootLoad_Load(object sender, EventArgs e)
        {
          // The table must exist before FillComboPort binds it, and SetThisClose must exist before
          // any flashtool can exit.
          InitializePortList();
          FillComboPort();
          EnableDisableLoad();
          SetThisClose = new SetClose(Close);
        }
        
        /// <summary>
        /// Firmware textbox's TextChanged handler
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event data</param>
        private void h_tbFirmware_TextChanged(object sender, EventArgs e)
        {
            EnableDisableLoad();
        }

        /// <summary>
        /// Initialize all controls/components
        /// </summary>
        private void InitializeComponent()
        {
          q_gbFirmwareFile = new System.Windows.Forms.GroupBox();
          q_btnBrowseFirmware = new System.Windows.Forms.Button();
          q_tbFirmWare = new System.Windows.Forms.TextBox();
          groupBox1 = new System.Windows.Forms.GroupBox();
          q_cboPorts = new System.Windows.Forms.ComboBox();
          groupBox2 = new System.Windows.Forms.GroupBox();
          q_btnLoad = new System.Windows.Forms.Button();
          groupBox3 = new System.Windows.Forms.GroupBox();
          q_btnClose = new System.Windows.Forms.Button();
          q_gbFirmwareFile.SuspendLayout();
          groupBox1.SuspendLayout();
          groupBox2.SuspendLayout();
          this.SuspendLayout();
          // 
          // q_gbFirmwareFile
          // 
          q_gbFirmwareFile.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
          q_gbFirmwareFile.Controls.Add(this.q_btnBrowseFirmware);
          q_gbFirmwareFile.Controls.Add(this.q_tbFirmWare);
          q_gbFirmwareFile.Location = new System.Drawing.Point(3, 2);
          q_gbFirmwareFile.Name = "q_gbFirmwareFile";
          q_gbFirmwareFile.Size = new System.Drawing.Size(501, 45);
          q_gbFirmwareFile.TabIndex = 2;
          q_gbFirmwareFile.TabStop = false;
          q_gbFirmwareFile.Text = "Firmware";
          // 
          // q_btnBrowseFirmware
          // 
          q_btnBrowseFirmware.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
          q_btnBrowseFirmware.Location = new System.Drawing.Point(468, 19);
          q_btnBrowseFirmware.Name = "q_btnBrowseFirmware";
          q_btnBrowseFirmware.Size = new System.Drawing.Size(29, 20);
          q_btnBrowseFirmware.TabIndex = 3;
          q_btnBrowseFirmware.Text = "...";
          q_btnBrowseFirmware.UseVisualStyleBackColor = true;
          q_btnBrowseFirmware.Click += new System.EventHandler(this.h_btnBrowseFirmware_Click);
          // 
          // q_tbFirmWare
          // 
          q_tbFirmWare.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
          q_tbFirmWare.Location = new System.Drawing.Point(12, 19);
          q_tbFirmWare.Name = "q_tbFirmWare";
          q_tbFirmWare.Size = new System.Drawing.Size(454, 20);
          q_tbFirmWare.TabIndex = 2;
          q_tbFirmWare.TextChanged += new System.EventHandler(this.h_tbFirmware_TextChanged);
          // 
          // groupBox1
          // 
          groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
          groupBox1.Controls.Add(this.q_cboPorts);
          groupBox1.Location = new System.Drawing.Point(3, 48);
          groupBox1.Name = "groupBox1";
          groupBox1.Size = new System.Drawing.Size(357, 45);
          groupBox1.TabIndex = 3;
          groupBox1.TabStop = false;
          groupBox1.Text = "COM Port";
          // 
          // q_cboPorts
          // 
          q_cboPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          q_cboPorts.FormattingEnabled = true;
          q_cboPorts.Location = new System.Drawing.Point(12, 17);
          q_cboPorts.Name = "q_cboPorts";
          q_cboPorts.Size = new System.Drawing.Size(118, 21);
          q_cboPorts.TabIndex = 0;
          q_cboPorts.SelectedValueChanged += new System.EventHandler(this.h_cboPorts_SelectedValueChanged);
          // 
          // groupBox2
          // 
          groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
          groupBox2.Controls.Add(this.q_btnLoad);
          groupBox2.Location = new System.Drawing.Point(366, 47);
          groupBox2.Name = "groupBox2";
          groupBox2.Size = new System.Drawing.Size(138, 45);
          groupBox2.TabIndex = 4;
          groupBox2.TabStop = false;
          // 
          // q_btnLoad
          // 
          q_btnLoad.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
          q_btnLoad.BackColor = System.Drawing.Color.Green;
          q_btnLoad.ForeColor = System.Drawing.Color.WhiteSmoke;
          q_btnLoad.Location = new System.Drawing.Point(6, 9);
          q_btnLoad.Name = "q_btnLoad";
          q_btnLoad.Size = new System.Drawing.Size(126, 33);
          q_btnLoad.TabIndex = 0;
          q_btnLoad.Text = "Load";
          q_btnLoad.UseVisualStyleBackColor = false;
          q_btnLoad.Click += new System.EventHandler(this.h_btnLoad_Click);
          // 
          // groupBox3
          // 
          groupBox3.Location = new System.Drawing.Point(3, 97);
          groupBox3.Name = "groupBox3";
          groupBox3.Size = new System.Drawing.Size(503, 2);
          groupBox3.TabIndex = 5;
          groupBox3.TabStop = false;
          // 
          // q_btnClose
          // 
          q_btnClose.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
          q_btnClose.Location = new System.Drawing.Point(426, 102);
          q_btnClose.Name = "q_btnClose";
          q_btnClose.Size = new System.Drawing.Size(80, 31);
          q_btnClose.TabIndex = 4;
          q_btnClose.Text = "Close";
          q_btnClose.UseVisualStyleBackColor = true;
          q_btnClose.Click += new System.EventHandler(this.h_btnClose_Click);
          // 
          // FrmHardwareBootLoad
          // 
          this.ClientSize = new System.Drawing.Size(511, 139);
          this.Controls.Add(q_btnClose);
          this.Controls.Add(groupBox3);
          this.Controls.Add(groupBox2);
          this.Controls.Add(groupBox1);
          this.Controls.Add(q_gbFirmwareFile);
          MaximizeBox = false;
          MinimizeBox = false;
          this.Name = "FrmHardwareBootLoad";
          ShowIcon = false;
          ShowInTaskbar = false;
          StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          this.Text = "Hardware Boot Load";
          q_gbFirmwareFile.ResumeLayout(false);
          q_gbFirmwareFile.PerformLayout();
          groupBox1.ResumeLayout(false);
          groupBox2.ResumeLayout(false);
          this.ResumeLayout(false);
        }

        /// <summary>
        /// Initializes list of port numbers. This values are populated with original values as string. 
        /// </summary>
        private void InitializePortList()
        {
            // Builds twenty rows, COM1 to COM20, with string columns. The value column holds only
            // the number, for example "COM7" and "7".
            m_dtPorts = new DataTable();
            m_dtPorts.Columns.Add(c_sTrmComPortName, typeof(string));
            m_dtPorts.Columns.Add(c_sTrmComPortValue, typeof(string));
            for (int i = 1; i <= 20; i++)
            {
                DataRow drCOM = m_dtPorts.NewRow();
                drCOM[c_sTrmComPortName] = "COM" + i.ToString();
                drCOM[c_sTrmComPortValue] = i.ToString();
                m_dtPorts.Rows.Add(drCOM);
            }
            // Marks all rows as unchanged. The table is only bound for display.
            m_dtPorts.AcceptChanges();
        }

        /// <summary>
        /// Reads key file from the file system, and attempts to decrypt it
        /// </summary>
        /// <param name="sPath">Key file location</param>
        /// <returns>Decryption result</returns>
        private string ReadAndDecryptKeyFile(string sPath)
        {
            // Any exception, such as an unreadable file, returns an empty string. CheckKey then
            // reports a corrupted key, because an empty string matches none of the expected
            // prefixes.
            try
            {
              RC4Engine rc4 = new RC4Engine();
              rc4.EncryptionKey = c_sDefaultEncryptionKey;
              byte[] data = File.ReadAllBytes(sPath);
              rc4.ByteInput = data;
              // A Decrypt that returns false also yields an empty string.
              if (rc4.Decrypt())
              {
                  return rc4.InClearText;
              }
              return string.Empty;
            }
            catch
            {
              return string.Empty;
            }
        }

        /// <summary>
        /// Show file dialog
        /// </summary>
        /// <param name="sFilter">Filter describing allowed file types.</param>
        /// <param name="txtPathGetter">TextBox to get the path string from</param>
        private void ShowFileDialog(string sFilter, TextBox txtPathGetter)
        {
          OpenFileDialog ofd = new OpenFileDialog();
          // Get the initial directory from configuration file if it exists.
          string sLoadFileLocation = TrmCConfig.GetValue(TrmSAppSettingsKeys.LoadFileLocation);
          // The initial folder comes from LoadFileLocation in configuration.
          ofd.InitialDirectory = sLoadFileLocation;
          ofd.Filter = sFilter;
          ofd.Multiselect = false;
          ofd.FilterIndex = 0;
          if (ofd.ShowDialog() == DialogResult.OK)
          {
            txtPathGetter.Text = ofd.FileName;
          }
        }

        /// <summary>
        /// Attempts to load the given file path
        /// </summary>
        /// <param name="flashFilePath">File path of firmware file</param>
        private void TryLoad(object flashFilePath)
        {
          // The leading separator lets this be appended directly to the assembly folder, giving
          // "<dir>\Flashtool\flashtool.exe".
          string sFlashToolPath = @"\Flashtool\flashtool.exe";

          flashtool = new Process();
          // The handler is attached before Start, but Exited is raised only once
          // EnableRaisingEvents is set at the end.
          flashtool.Exited += new EventHandler(h_flashtool_Exited);

          // Get Flashtool executable path
          string sFilePath = Assembly.GetExecutingAssembly().Location;
          
          // Strip the file name from path
          sFilePath = sFilePath.Substring(0, sFilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar)) + sFlashToolPath;


          // Opens the flashtool window maximized.
          flashtool.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;

          flashtool.StartInfo.FileName = sFilePath;
          flashtool.StartInfo.UseShellExecute = false;
          flashtool.StartInfo.ErrorDialog = true;
          flashtool.StartInfo.ErrorDialogParentHandle = this.Handle;
          
          TrmEFirmwareType eFirmwareFileType = TrmEFirmwareType.bin;
          // The test ignores case and looks only at the trailing "fls", so "a.FLS" selects fls.
          // Every other path, including .bin, is treated as bin.
          if (flashFilePath.ToString().ToLower().EndsWith("fls"))
            eFirmwareFileType = TrmEFirmwareType.fls;
          else
            eFirmwareFileType = TrmEFirmwareType.bin;
          
          // NOTE: Arguments remarks from the flashtool- tool help
          // Flashing Arguments:
          // -ffserase
          // With this switch
          // the flash file system is erased before the flashing.
          //
          // -reset
          // With this switch
          // the phone will be reset after flashing.
          if (eFirmwareFileType == TrmEFirmwareType.fls)  
          {
            // For fls files the path is quoted to survive spaces and the flash file system is
            // erased first, for example "\"C:\fw\a.fls\" -speed=921600 -port=3 -mode=HWBOOT
            // -ffserase -reset".
            flashtool.StartInfo.Arguments = "\"" + flashFilePath.ToString() + "\"" + " -speed=921600 -port=" + m_sPortNumberValue + " -mode=HWBOOT -ffserase -reset";
          }
          else
          {
            // Bin images are written at the fixed address 0xf00000 with no erase switch.
            flashtool.StartInfo.Arguments = "\"" + flashFilePath.ToString() + "\"" + " -speed=921600 -port=" + m_sPortNumberValue + " -mode=HWBOOT -addr=0xf00000 -reset";
          }
          try
          {
            flashtool.Start();
          }
          catch (Exception ex)
          {
            // Reset to null so the Activated handler does not query a process that never started.
            flashtool = null;
            MessageBox.Show("Error while running flashtool. " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }
          // Set only after a successful Start; the Exited handler runs only once this is set.
          flashtool.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Checks validity of key file existing on provided path whether it is valid and not expired.
        /// </summary>
        /// <param name="sKeyPath">Key file path</param>
        /// <returns>Whether key is valid or not</returns>
        private bool CheckKey(string sKeyPath)
        {            
            // Check if Key file exists
            if (File.Exists(sKeyPath))
            {
                // Extract Key to memory.
                string TRM_MANAGER_MEMORY_KEY = ReadAndDecryptKeyFile(sKeyPath);

                // Check for 'real keyness' of the content
                if (sKeyPath.Length > 0)
                {
                    // Decrypted content must start with one of these three prefixes. Anything
                    // else, including the empty string from a failed read, is reported as
                    // corrupted.
                    if (TRM_MANAGER_MEMORY_KEY.StartsWith("IMEI=") ||
                        TRM_MANAGER_MEMORY_KEY.StartsWith("Date=") ||
                        TRM_MANAGER_MEMORY_KEY.StartsWith("\r\n"))
                    {
                        // Check the key's validity
                        TrmEValidationKeyMethod TRM_MANAGER_VALIDATION_KEY_METHOD = TrmCKeyValidator.GetValidationMethod(TRM_MANAGER_MEMORY_KEY);
                        // "0" marks "no date" and is turned into an empty string below. Only the
                        // DateOnly and Both methods get today's date, as eight digits in
                        // year-month-day order.
                        string fileDateStr = "0";
                        switch (TRM_MANAGER_VALIDATION_KEY_METHOD)
                        {
                            case TrmEValidationKeyMethod.DateOnly:
                            case TrmEValidationKeyMethod.Both:
                                // Today's date is used only when TrmCUtility.GetTime returns
                                // something later than DateTime.MinValue.
                                if (TrmCUtility.GetTime() > DateTime.MinValue)
                                    fileDateStr = string.Format("{0:yyyyMMdd}", DateTime.Now);
                                break;                            
                        }
                        // Any other method, or no usable time, passes an empty date to
                        // ValidateKey.
                        if (fileDateStr == "0")
                            fileDateStr = string.Empty;
                        TrmEValidationKeyResult TRM_MANAGER_VALIDATION_KEY_RESULT = TrmCKeyValidator.ValidateKey(TRM_MANAGER_MEMORY_KEY,
                            string.Empty,
                            fileDateStr,
                            TRM_MANAGER_VALIDATION_KEY_METHOD);
                        string sCheckResult = "";
                        // The Expired flag is tested bitwise, so it is found even when combined
                        // with other flags.
                        if ((TRM_MANAGER_VALIDATION_KEY_RESULT & TrmEValidationKeyResult.Expired) == TrmEValidationKeyResult.Expired)
                        {
                            sCheckResult += "Error: Loading failed due to your key is expired.";
                        }
                        // The check returns false only when the result is not Valid and lacks the
                        // InvalidIMEI flag; any result carrying InvalidIMEI returns true. The
                        // message text is non-empty only if Expired was set.
                        if (((TRM_MANAGER_VALIDATION_KEY_RESULT & TrmEValidationKeyResult.InvalidIMEI)
                                != TrmEValidationKeyResult.InvalidIMEI)
                            && (TRM_MANAGER_VALIDATION_KEY_RESULT != TrmEValidationKeyResult.Valid))
                        {                            
                            MessageBox.Show(sCheckResult, "Load", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        return true; // OK
                    }
                    else
                    {
                        MessageBox.Show("Error: Loading failed due to corrupted key file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show("Error: Loading failed due to corrupted key file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                // No file exists at the resolved key path.
                MessageBox.Show("Error: Loading failed. Key does not exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
