namespace Pelvotra.Manager
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip q_mnuMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem q_tspExitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutPelvotraManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem q_tspSettingsMenu;
        private System.Windows.Forms.PictureBox q_pbTopHeader;
        private System.Windows.Forms.Panel q_pnlInputBody;
        private System.Windows.Forms.TabControl q_tbctrlMain;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox q_gbConfigFile;
        private System.Windows.Forms.TabPage q_tbpgInfo;
        private System.Windows.Forms.GroupBox q_gbFirmwareFile;
        private System.Windows.Forms.Button q_btnBrowseFirmware;
        private System.Windows.Forms.TextBox q_tbFirmWare;
        private System.Windows.Forms.Button q_btnBrowseConfig;
        private System.Windows.Forms.TextBox q_tbConfig;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RichTextBox q_rtbLogs;
        private System.Windows.Forms.GroupBox q_gbLogs;
        private System.Windows.Forms.ImageList q_imglistIcons;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView q_dgvDeviceList;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button q_btnLoad;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox q_pbWarning;
        private System.Windows.Forms.PictureBox pbLoading;
        private System.Windows.Forms.Timer q_tmProgress;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel q_lnkSendCmd;
        private System.Windows.Forms.LinkLabel lnkRefresh;
        private System.Windows.Forms.ContextMenuStrip q_cmnuRightClickList;
        private System.Windows.Forms.ToolStripMenuItem q_mnuItemSendCommand;
        private System.Windows.Forms.ToolStripMenuItem q_mnuItemRefreshList;
        private System.Windows.Forms.ToolStripMenuItem q_mnuSendDebugLog;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem helpToToolStripMenuItem;
        private TrmUCDeviceInfoToolTip q_trmUCDeviceInfo;
        private System.Windows.Forms.Button q_btnSendCommand;
        private System.Windows.Forms.TextBox q_tbSendCommand;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolStripMenuItem q_mnuSendStatEvents;
        private System.Windows.Forms.ToolStripMenuItem q_tspLoadHWBoot;
        private System.Windows.Forms.ToolStripMenuItem q_mnuCheckFirmUpdate;
        private System.Windows.Forms.LinkLabel q_lnkCheckForUpdates;
        private System.Windows.Forms.ToolStripMenuItem saveDeviceConfigurationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Collections.Generic.Dictionary<string, TrmCDevice> _devs;
        private DFlashFileLoadedComplete FlashFileHWLoadCompleted;
        private TrmUCStatusEventsProgress trmUcSendStatEvents;
        private TrmUCDeviceInfoToolTip ucDevInfo;
        private TrmUCProgress ucProgress;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.q_mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.q_tspExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.q_tspSettingsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.q_tspLoadHWBoot = new System.Windows.Forms.ToolStripMenuItem();
            this.saveDeviceConfigurationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.q_mnuSendDebugLog = new System.Windows.Forms.ToolStripMenuItem();
            this.q_mnuSendStatEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutPelvotraManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.q_pbTopHeader = new System.Windows.Forms.PictureBox();
            this.q_pnlInputBody = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pbLoading = new System.Windows.Forms.PictureBox();
            this.q_dgvDeviceList = new System.Windows.Forms.DataGridView();
            this.q_cmnuRightClickList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.q_mnuItemSendCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.q_mnuCheckFirmUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.q_mnuItemRefreshList = new System.Windows.Forms.ToolStripMenuItem();
            this.q_tbctrlMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.q_gbFirmwareFile = new System.Windows.Forms.GroupBox();
            this.q_btnBrowseFirmware = new System.Windows.Forms.Button();
            this.q_tbFirmWare = new System.Windows.Forms.TextBox();
            this.q_gbConfigFile = new System.Windows.Forms.GroupBox();
            this.q_btnBrowseConfig = new System.Windows.Forms.Button();
            this.q_tbConfig = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.q_btnLoad = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.q_pbWarning = new System.Windows.Forms.PictureBox();
            this.q_tbpgInfo = new System.Windows.Forms.TabPage();
            this.q_trmUCDeviceInfo = new TrmUCDeviceInfoToolTip();
            this.panel1 = new System.Windows.Forms.Panel();
            this.q_lnkCheckForUpdates = new System.Windows.Forms.LinkLabel();
            this.q_lnkSendCmd = new System.Windows.Forms.LinkLabel();
            this.lnkRefresh = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.q_rtbLogs = new System.Windows.Forms.RichTextBox();
            this.q_gbLogs = new System.Windows.Forms.GroupBox();
            this.q_imglistIcons = new System.Windows.Forms.ImageList(this.components);
            this.q_tmProgress = new System.Windows.Forms.Timer(this.components);
            this.q_btnSendCommand = new System.Windows.Forms.Button();
            this.q_tbSendCommand = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.q_mnuMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbTopHeader)).BeginInit();
            this.q_pnlInputBody.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.q_dgvDeviceList)).BeginInit();
            this.q_cmnuRightClickList.SuspendLayout();
            this.q_tbctrlMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.q_gbFirmwareFile.SuspendLayout();
            this.q_gbConfigFile.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbWarning)).BeginInit();
            this.q_tbpgInfo.SuspendLayout();
            this.panel1.SuspendLayout();
            this.q_gbLogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // q_mnuMain
            // 
            this.q_mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.q_mnuMain.Location = new System.Drawing.Point(0, 0);
            this.q_mnuMain.Name = "q_mnuMain";
            this.q_mnuMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.q_mnuMain.Size = new System.Drawing.Size(956, 24);
            this.q_mnuMain.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.q_tspExitMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // q_tspExitMenuItem
            // 
            this.q_tspExitMenuItem.Name = "q_tspExitMenuItem";
            this.q_tspExitMenuItem.Size = new System.Drawing.Size(92, 22);
            this.q_tspExitMenuItem.Text = "E&xit";
            this.q_tspExitMenuItem.Click += new System.EventHandler(this.h_tspExitMenutItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.q_tspSettingsMenu,
            this.q_tspLoadHWBoot,
            this.saveDeviceConfigurationsToolStripMenuItem,
            this.checkForUpdatesToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.settingsToolStripMenuItem.Text = "&Tools";
            // 
            // q_tspSettingsMenu
            // 
            this.q_tspSettingsMenu.Name = "q_tspSettingsMenu";
            this.q_tspSettingsMenu.Size = new System.Drawing.Size(197, 22);
            this.q_tspSettingsMenu.Text = "&Settings...";
            this.q_tspSettingsMenu.Click += new System.EventHandler(this.h_tspSettingsMenu_Click);
            // 
            // q_tspLoadHWBoot
            // 
            this.q_tspLoadHWBoot.Name = "q_tspLoadHWBoot";
            this.q_tspLoadHWBoot.Size = new System.Drawing.Size(197, 22);
            this.q_tspLoadHWBoot.Text = "Load in Hardware Boot...";
            this.q_tspLoadHWBoot.Click += new System.EventHandler(this.h_tspLoadHWBoot_Click);
            // 
            // saveDeviceConfigurationsToolStripMenuItem
            // 
            this.saveDeviceConfigurationsToolStripMenuItem.Name = "saveDeviceConfigurationsToolStripMenuItem";
            this.saveDeviceConfigurationsToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.saveDeviceConfigurationsToolStripMenuItem.Text = "Save &Custom Locations...";
            this.saveDeviceConfigurationsToolStripMenuItem.Click += new System.EventHandler(this.saveDeviceConfigurationsToolStripMenuItem_Click);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for &Updates...";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.q_mnuSendDebugLog,
            this.q_mnuSendStatEvents,
            this.helpToToolStripMenuItem,
            this.toolStripMenuItem2,
            this.aboutPelvotraManagerToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // q_mnuSendDebugLog
            // 
            this.q_mnuSendDebugLog.Name = "q_mnuSendDebugLog";
            this.q_mnuSendDebugLog.Size = new System.Drawing.Size(386, 22);
            this.q_mnuSendDebugLog.Text = "Send T22 Debug Log To Pelvotra Support";
            this.q_mnuSendDebugLog.Click += new System.EventHandler(this.h_mnuSendDebugLog_Click);
            // 
            // q_mnuSendStatEvents
            // 
            this.q_mnuSendStatEvents.Name = "q_mnuSendStatEvents";
            this.q_mnuSendStatEvents.Size = new System.Drawing.Size(386, 22);
            this.q_mnuSendStatEvents.Text = "Send Pelvotra Manager Status and Error Logs to Pelvotra Support";
            this.q_mnuSendStatEvents.Click += new System.EventHandler(this.q_mnuSendStatEvents_Click);
            // 
            // helpToToolStripMenuItem
            // 
            this.helpToToolStripMenuItem.Name = "helpToToolStripMenuItem";
            this.helpToToolStripMenuItem.Size = new System.Drawing.Size(386, 22);
            this.helpToToolStripMenuItem.Text = "Help Topic";
            this.helpToToolStripMenuItem.Click += new System.EventHandler(this.helpToToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(383, 6);
            // 
            // aboutPelvotraManagerToolStripMenuItem
            // 
            this.aboutPelvotraManagerToolStripMenuItem.Name = "aboutPelvotraManagerToolStripMenuItem";
            this.aboutPelvotraManagerToolStripMenuItem.Size = new System.Drawing.Size(386, 22);
            this.aboutPelvotraManagerToolStripMenuItem.Text = "&About Pelvotra Manager";
            this.aboutPelvotraManagerToolStripMenuItem.Click += new System.EventHandler(this.aboutPelvotraManagerToolStripMenuItem_Click);
            // 
            // q_pbTopHeader
            // 
            this.q_pbTopHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.q_pbTopHeader.Location = new System.Drawing.Point(0, 24);
            this.q_pbTopHeader.Name = "q_pbTopHeader";
            this.q_pbTopHeader.Size = new System.Drawing.Size(956, 10);
            this.q_pbTopHeader.TabIndex = 1;
            this.q_pbTopHeader.TabStop = false;
            // 
            // q_pnlInputBody
            // 
            this.q_pnlInputBody.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_pnlInputBody.Controls.Add(this.label3);
            this.q_pnlInputBody.Controls.Add(this.groupBox1);
            this.q_pnlInputBody.Controls.Add(this.q_tbctrlMain);
            this.q_pnlInputBody.Controls.Add(this.panel1);
            this.q_pnlInputBody.Location = new System.Drawing.Point(-1, 40);
            this.q_pnlInputBody.Name = "q_pnlInputBody";
            this.q_pnlInputBody.Size = new System.Drawing.Size(956, 213);
            this.q_pnlInputBody.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(5, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "My Pelvotras";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.pbLoading);
            this.groupBox1.Controls.Add(this.q_dgvDeviceList);
            this.groupBox1.Location = new System.Drawing.Point(8, 22);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(344, 184);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            // 
            // pbLoading
            // 
            this.pbLoading.BackColor = System.Drawing.Color.Transparent;
            this.pbLoading.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pbLoading.Image = ((System.Drawing.Image)(resources.GetObject("pbLoading.Image")));
            this.pbLoading.Location = new System.Drawing.Point(118, 50);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new System.Drawing.Size(119, 100);
            this.pbLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbLoading.TabIndex = 24;
            this.pbLoading.TabStop = false;
            this.pbLoading.UseWaitCursor = true;
            // 
            // q_dgvDeviceList
            // 
            this.q_dgvDeviceList.AllowUserToAddRows = false;
            this.q_dgvDeviceList.AllowUserToDeleteRows = false;
            this.q_dgvDeviceList.AllowUserToOrderColumns = true;
            this.q_dgvDeviceList.AllowUserToResizeColumns = false;
            this.q_dgvDeviceList.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(1);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.DodgerBlue;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            this.q_dgvDeviceList.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.q_dgvDeviceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_dgvDeviceList.BackgroundColor = System.Drawing.Color.White;
            this.q_dgvDeviceList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.q_dgvDeviceList.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(1);
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.q_dgvDeviceList.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.q_dgvDeviceList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.q_dgvDeviceList.ColumnHeadersVisible = false;
            this.q_dgvDeviceList.ContextMenuStrip = this.q_cmnuRightClickList;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(1);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.DodgerBlue;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.q_dgvDeviceList.DefaultCellStyle = dataGridViewCellStyle3;
            this.q_dgvDeviceList.Location = new System.Drawing.Point(4, 10);
            this.q_dgvDeviceList.MultiSelect = false;
            this.q_dgvDeviceList.Name = "q_dgvDeviceList";
            this.q_dgvDeviceList.ReadOnly = true;
            this.q_dgvDeviceList.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.Padding = new System.Windows.Forms.Padding(1);
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.DodgerBlue;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Black;
            this.q_dgvDeviceList.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.q_dgvDeviceList.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
            this.q_dgvDeviceList.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.q_dgvDeviceList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.q_dgvDeviceList.ShowCellToolTips = false;
            this.q_dgvDeviceList.Size = new System.Drawing.Size(337, 172);
            this.q_dgvDeviceList.TabIndex = 0;
            this.q_dgvDeviceList.SelectionChanged += new System.EventHandler(this.h_dgvDeviceList_SelectionChanged);
            // 
            // q_cmnuRightClickList
            // 
            this.q_cmnuRightClickList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.q_mnuItemSendCommand,
            this.q_mnuCheckFirmUpdate,
            this.q_mnuItemRefreshList});
            this.q_cmnuRightClickList.Name = "q_cmnuRightClickList";
            this.q_cmnuRightClickList.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.q_cmnuRightClickList.Size = new System.Drawing.Size(232, 70);
            // 
            // q_mnuItemSendCommand
            // 
            this.q_mnuItemSendCommand.Name = "q_mnuItemSendCommand";
            this.q_mnuItemSendCommand.Size = new System.Drawing.Size(231, 22);
            this.q_mnuItemSendCommand.Text = "Send Command...";
            this.q_mnuItemSendCommand.EnabledChanged += new System.EventHandler(this.h_mnuItemSendCommand_EnabledChanged);
            this.q_mnuItemSendCommand.Click += new System.EventHandler(this.h_mnuItemSendCommand_Click);
            // 
            // q_mnuCheckFirmUpdate
            // 
            this.q_mnuCheckFirmUpdate.Name = "q_mnuCheckFirmUpdate";
            this.q_mnuCheckFirmUpdate.Size = new System.Drawing.Size(231, 22);
            this.q_mnuCheckFirmUpdate.Text = "Check for T22 Device Updates...";
            this.q_mnuCheckFirmUpdate.Click += new System.EventHandler(this.h_mnuCheckFirmUpdate_Click);
            // 
            // q_mnuItemRefreshList
            // 
            this.q_mnuItemRefreshList.Name = "q_mnuItemRefreshList";
            this.q_mnuItemRefreshList.Size = new System.Drawing.Size(231, 22);
            this.q_mnuItemRefreshList.Text = "Refresh List";
            this.q_mnuItemRefreshList.Click += new System.EventHandler(this.h_mnuItemRefreshList_Click);
            // 
            // q_tbctrlMain
            // 
            this.q_tbctrlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_tbctrlMain.Controls.Add(this.tabPage1);
            this.q_tbctrlMain.Controls.Add(this.q_tbpgInfo);
            this.q_tbctrlMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.q_tbctrlMain.Location = new System.Drawing.Point(358, 1);
            this.q_tbctrlMain.Name = "q_tbctrlMain";
            this.q_tbctrlMain.SelectedIndex = 0;
            this.q_tbctrlMain.Size = new System.Drawing.Size(596, 208);
            this.q_tbctrlMain.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.q_gbFirmwareFile);
            this.tabPage1.Controls.Add(this.q_gbConfigFile);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(588, 182);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Files";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // q_gbFirmwareFile
            // 
            this.q_gbFirmwareFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_gbFirmwareFile.Controls.Add(this.q_btnBrowseFirmware);
            this.q_gbFirmwareFile.Controls.Add(this.q_tbFirmWare);
            this.q_gbFirmwareFile.Location = new System.Drawing.Point(6, 53);
            this.q_gbFirmwareFile.Name = "q_gbFirmwareFile";
            this.q_gbFirmwareFile.Size = new System.Drawing.Size(576, 45);
            this.q_gbFirmwareFile.TabIndex = 1;
            this.q_gbFirmwareFile.TabStop = false;
            this.q_gbFirmwareFile.Text = "Firmware";
            // 
            // q_btnBrowseFirmware
            // 
            this.q_btnBrowseFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnBrowseFirmware.Location = new System.Drawing.Point(543, 19);
            this.q_btnBrowseFirmware.Name = "q_btnBrowseFirmware";
            this.q_btnBrowseFirmware.Size = new System.Drawing.Size(29, 20);
            this.q_btnBrowseFirmware.TabIndex = 3;
            this.q_btnBrowseFirmware.Text = "...";
            this.q_btnBrowseFirmware.UseVisualStyleBackColor = true;
            this.q_btnBrowseFirmware.Click += new System.EventHandler(this.h_BrowseFiles_Click);
            // 
            // q_tbFirmWare
            // 
            this.q_tbFirmWare.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_tbFirmWare.Location = new System.Drawing.Point(12, 19);
            this.q_tbFirmWare.Name = "q_tbFirmWare";
            this.q_tbFirmWare.Size = new System.Drawing.Size(529, 20);
            this.q_tbFirmWare.TabIndex = 2;
            this.q_tbFirmWare.TextChanged += new System.EventHandler(this.h_tbFiles_TextChanged);
            // 
            // q_gbConfigFile
            // 
            this.q_gbConfigFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_gbConfigFile.Controls.Add(this.q_btnBrowseConfig);
            this.q_gbConfigFile.Controls.Add(this.q_tbConfig);
            this.q_gbConfigFile.Location = new System.Drawing.Point(6, 5);
            this.q_gbConfigFile.Name = "q_gbConfigFile";
            this.q_gbConfigFile.Size = new System.Drawing.Size(576, 45);
            this.q_gbConfigFile.TabIndex = 0;
            this.q_gbConfigFile.TabStop = false;
            this.q_gbConfigFile.Text = "Configuration File";
            // 
            // q_btnBrowseConfig
            // 
            this.q_btnBrowseConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnBrowseConfig.Location = new System.Drawing.Point(543, 18);
            this.q_btnBrowseConfig.Name = "q_btnBrowseConfig";
            this.q_btnBrowseConfig.Size = new System.Drawing.Size(29, 20);
            this.q_btnBrowseConfig.TabIndex = 1;
            this.q_btnBrowseConfig.Text = "...";
            this.q_btnBrowseConfig.UseVisualStyleBackColor = true;
            this.q_btnBrowseConfig.Click += new System.EventHandler(this.h_BrowseFiles_Click);
            // 
            // q_tbConfig
            // 
            this.q_tbConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_tbConfig.Location = new System.Drawing.Point(12, 19);
            this.q_tbConfig.Name = "q_tbConfig";
            this.q_tbConfig.Size = new System.Drawing.Size(529, 20);
            this.q_tbConfig.TabIndex = 0;
            this.q_tbConfig.TextChanged += new System.EventHandler(this.h_tbFiles_TextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.q_btnLoad);
            this.groupBox2.Location = new System.Drawing.Point(449, 94);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(135, 46);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            // 
            // q_btnLoad
            // 
            this.q_btnLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnLoad.BackColor = System.Drawing.Color.Green;
            this.q_btnLoad.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.q_btnLoad.Location = new System.Drawing.Point(5, 10);
            this.q_btnLoad.Name = "q_btnLoad";
            this.q_btnLoad.Size = new System.Drawing.Size(126, 33);
            this.q_btnLoad.TabIndex = 0;
            this.q_btnLoad.Text = "Load";
            this.q_btnLoad.UseVisualStyleBackColor = false;
            this.q_btnLoad.Click += new System.EventHandler(this.h_btnLoad_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.q_pbWarning);
            this.groupBox3.Location = new System.Drawing.Point(6, 94);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(440, 46);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(55, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(344, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Warning: Do not power off or unplug device during loading.";
            // 
            // q_pbWarning
            // 
            this.q_pbWarning.Location = new System.Drawing.Point(13, 10);
            this.q_pbWarning.Name = "q_pbWarning";
            this.q_pbWarning.Size = new System.Drawing.Size(42, 31);
            this.q_pbWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.q_pbWarning.TabIndex = 0;
            this.q_pbWarning.TabStop = false;
            // 
            // q_tbpgInfo
            // 
            this.q_tbpgInfo.Controls.Add(this.q_trmUCDeviceInfo);
            this.q_tbpgInfo.Location = new System.Drawing.Point(4, 22);
            this.q_tbpgInfo.Name = "q_tbpgInfo";
            this.q_tbpgInfo.Padding = new System.Windows.Forms.Padding(3);
            this.q_tbpgInfo.Size = new System.Drawing.Size(588, 182);
            this.q_tbpgInfo.TabIndex = 1;
            this.q_tbpgInfo.Text = "Pelvotra Information";
            this.q_tbpgInfo.UseVisualStyleBackColor = true;
            // 
            // q_trmUCDeviceInfo
            // 
            this.q_trmUCDeviceInfo.AutoScroll = true;
            this.q_trmUCDeviceInfo.BackColor = System.Drawing.SystemColors.Info;
            this.q_trmUCDeviceInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.q_trmUCDeviceInfo.ComPort = "Pelvotra";
            this.q_trmUCDeviceInfo.DeviceName = "Pelvotra";
            this.q_trmUCDeviceInfo.FirmwareVersion = "Pelvotra";
            this.q_trmUCDeviceInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.q_trmUCDeviceInfo.IMEI = "";
            this.q_trmUCDeviceInfo.LDVersion = "Pelvotra";
            this.q_trmUCDeviceInfo.LFVersion = "Pelvotra";
            this.q_trmUCDeviceInfo.Location = new System.Drawing.Point(21, 10);
            this.q_trmUCDeviceInfo.Name = "q_trmUCDeviceInfo";
            this.q_trmUCDeviceInfo.Size = new System.Drawing.Size(548, 163);
            this.q_trmUCDeviceInfo.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.q_lnkCheckForUpdates);
            this.panel1.Controls.Add(this.q_lnkSendCmd);
            this.panel1.Controls.Add(this.lnkRefresh);
            this.panel1.Location = new System.Drawing.Point(8, 9);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(344, 21);
            this.panel1.TabIndex = 8;
            // 
            // q_lnkCheckForUpdates
            // 
            this.q_lnkCheckForUpdates.AutoSize = true;
            this.q_lnkCheckForUpdates.Dock = System.Windows.Forms.DockStyle.Right;
            this.q_lnkCheckForUpdates.Location = new System.Drawing.Point(76, 0);
            this.q_lnkCheckForUpdates.Name = "q_lnkCheckForUpdates";
            this.q_lnkCheckForUpdates.Size = new System.Drawing.Size(133, 13);
            this.q_lnkCheckForUpdates.TabIndex = 11;
            this.q_lnkCheckForUpdates.TabStop = true;
            this.q_lnkCheckForUpdates.Text = "Firmware Update Check....";
            this.q_lnkCheckForUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.h_lnkCheckForUpdates_Click);
            // 
            // q_lnkSendCmd
            // 
            this.q_lnkSendCmd.AutoSize = true;
            this.q_lnkSendCmd.Dock = System.Windows.Forms.DockStyle.Right;
            this.q_lnkSendCmd.Location = new System.Drawing.Point(209, 0);
            this.q_lnkSendCmd.Name = "q_lnkSendCmd";
            this.q_lnkSendCmd.Size = new System.Drawing.Size(91, 13);
            this.q_lnkSendCmd.TabIndex = 10;
            this.q_lnkSendCmd.TabStop = true;
            this.q_lnkSendCmd.Text = "Send Command...";
            this.q_lnkSendCmd.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.h_lnkSendCmd_LinkClicked);
            this.q_lnkSendCmd.EnabledChanged += new System.EventHandler(this.h_lnkSendCmd_EnabledChanged);
            // 
            // lnkRefresh
            // 
            this.lnkRefresh.AutoSize = true;
            this.lnkRefresh.Dock = System.Windows.Forms.DockStyle.Right;
            this.lnkRefresh.Location = new System.Drawing.Point(300, 0);
            this.lnkRefresh.Name = "lnkRefresh";
            this.lnkRefresh.Size = new System.Drawing.Size(44, 13);
            this.lnkRefresh.TabIndex = 9;
            this.lnkRefresh.TabStop = true;
            this.lnkRefresh.Text = "Refresh";
            this.lnkRefresh.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.h_lnkRefresh_LinkClicked);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(8, 247);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Logs";
            // 
            // q_rtbLogs
            // 
            this.q_rtbLogs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_rtbLogs.BackColor = System.Drawing.Color.White;
            this.q_rtbLogs.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.q_rtbLogs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.q_rtbLogs.Location = new System.Drawing.Point(3, 9);
            this.q_rtbLogs.Name = "q_rtbLogs";
            this.q_rtbLogs.ReadOnly = true;
            this.q_rtbLogs.Size = new System.Drawing.Size(935, 220);
            this.q_rtbLogs.TabIndex = 5;
            this.q_rtbLogs.Text = "";
            this.q_rtbLogs.WordWrap = false;
            this.q_rtbLogs.TextChanged += new System.EventHandler(this.q_rtbLogs_TextChanged);
            // 
            // q_gbLogs
            // 
            this.q_gbLogs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_gbLogs.Controls.Add(this.q_rtbLogs);
            this.q_gbLogs.Location = new System.Drawing.Point(7, 256);
            this.q_gbLogs.Name = "q_gbLogs";
            this.q_gbLogs.Size = new System.Drawing.Size(941, 231);
            this.q_gbLogs.TabIndex = 6;
            this.q_gbLogs.TabStop = false;
            // 
            // q_imglistIcons
            // 
            this.q_imglistIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("q_imglistIcons.ImageStream")));
            this.q_imglistIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.q_imglistIcons.Images.SetKeyName(0, "t22icon.jpg");
            // 
            // q_tmProgress
            // 
            this.q_tmProgress.Tick += new System.EventHandler(this.h_tmProgress_Tick);
            // 
            // q_btnSendCommand
            // 
            this.q_btnSendCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.q_btnSendCommand.Location = new System.Drawing.Point(893, 255);
            this.q_btnSendCommand.Name = "q_btnSendCommand";
            this.q_btnSendCommand.Size = new System.Drawing.Size(55, 22);
            this.q_btnSendCommand.TabIndex = 3;
            this.q_btnSendCommand.Text = "Send";
            this.q_btnSendCommand.UseVisualStyleBackColor = true;
            this.q_btnSendCommand.Visible = false;
            this.q_btnSendCommand.Click += new System.EventHandler(this.h_btnSend_Click);
            // 
            // q_tbSendCommand
            // 
            this.q_tbSendCommand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.q_tbSendCommand.Location = new System.Drawing.Point(419, 256);
            this.q_tbSendCommand.Name = "q_tbSendCommand";
            this.q_tbSendCommand.Size = new System.Drawing.Size(474, 20);
            this.q_tbSendCommand.TabIndex = 2;
            this.q_tbSendCommand.Visible = false;
            this.q_tbSendCommand.TextChanged += new System.EventHandler(this.h_tbSendCommand_TextChanged);
            this.q_tbSendCommand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.h_tbSendCommand_KeyDown);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(359, 259);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Command";
            this.label4.Visible = false;
            // 
            // FrmMain
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(956, 491);
            this.Controls.Add(this.q_pbTopHeader);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.q_mnuMain);
            this.Controls.Add(this.q_pnlInputBody);
            this.Controls.Add(this.q_gbLogs);
            this.Controls.Add(this.q_btnSendCommand);
            this.Controls.Add(this.q_tbSendCommand);
            this.Controls.Add(this.label4);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.q_mnuMain;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Pelvotra Manager";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.h_Form_Closed);
            this.q_mnuMain.ResumeLayout(false);
            this.q_mnuMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbTopHeader)).EndInit();
            this.q_pnlInputBody.ResumeLayout(false);
            this.q_pnlInputBody.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.q_dgvDeviceList)).EndInit();
            this.q_cmnuRightClickList.ResumeLayout(false);
            this.q_tbctrlMain.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.q_gbFirmwareFile.ResumeLayout(false);
            this.q_gbFirmwareFile.PerformLayout();
            this.q_gbConfigFile.ResumeLayout(false);
            this.q_gbConfigFile.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbWarning)).EndInit();
            this.q_tbpgInfo.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.q_gbLogs.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
