namespace Pelvotra.Manager
{
    public partial class frmConfig
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblIMEI = new System.Windows.Forms.Label();
            this.grpDevice = new System.Windows.Forms.GroupBox();
            this.lblLD = new System.Windows.Forms.Label();
            this.lblFirmware = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblLF = new System.Windows.Forms.Label();
            this.grpLocations = new System.Windows.Forms.GroupBox();
            this.dgvCustomLocations = new System.Windows.Forms.DataGridView();
            this.btnCancel = new System.Windows.Forms.Button();
            this.bgwConfig = new System.ComponentModel.BackgroundWorker();
            this.sstripConfig = new System.Windows.Forms.StatusStrip();
            this.tsslblConfig = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbarConfig = new System.Windows.Forms.ToolStripProgressBar();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.sfdConfig = new System.Windows.Forms.SaveFileDialog();
            this.lblConfigName = new System.Windows.Forms.Label();
            this.txtConfigName = new System.Windows.Forms.TextBox();
            this.errConfig = new System.Windows.Forms.ErrorProvider(this.components);
            this.LocationName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Latitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Longitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grpDevice.SuspendLayout();
            this.grpLocations.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCustomLocations)).BeginInit();
            this.sstripConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errConfig)).BeginInit();
            this.SuspendLayout();
            // 
            // lblIMEI
            // 
            this.lblIMEI.AutoSize = true;
            this.lblIMEI.Location = new System.Drawing.Point(8, 16);
            this.lblIMEI.Name = "lblIMEI";
            this.lblIMEI.Size = new System.Drawing.Size(41, 13);
            this.lblIMEI.TabIndex = 0;
            this.lblIMEI.Text = "IMEI: ";
            // 
            // grpDevice
            // 
            this.grpDevice.Controls.Add(this.lblLD);
            this.grpDevice.Controls.Add(this.lblFirmware);
            this.grpDevice.Controls.Add(this.lblPort);
            this.grpDevice.Controls.Add(this.lblName);
            this.grpDevice.Controls.Add(this.lblLF);
            this.grpDevice.Controls.Add(this.lblIMEI);
            this.grpDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDevice.Location = new System.Drawing.Point(8, 8);
            this.grpDevice.Name = "grpDevice";
            this.grpDevice.Size = new System.Drawing.Size(618, 72);
            this.grpDevice.TabIndex = 0;
            this.grpDevice.TabStop = false;
            this.grpDevice.Text = "Device:";
            // 
            // lblLD
            // 
            this.lblLD.AutoSize = true;
            this.lblLD.Location = new System.Drawing.Point(280, 48);
            this.lblLD.Name = "lblLD";
            this.lblLD.Size = new System.Drawing.Size(143, 13);
            this.lblLD.TabIndex = 5;
            this.lblLD.Text = "Location Directory File: ";
            // 
            // lblFirmware
            // 
            this.lblFirmware.AutoSize = true;
            this.lblFirmware.Location = new System.Drawing.Point(280, 16);
            this.lblFirmware.Name = "lblFirmware";
            this.lblFirmware.Size = new System.Drawing.Size(111, 13);
            this.lblFirmware.TabIndex = 3;
            this.lblFirmware.Text = "Firmware Version: ";
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(8, 48);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(38, 13);
            this.lblPort.TabIndex = 2;
            this.lblPort.Text = "Port: ";
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(8, 32);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(47, 13);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "Name: ";
            // 
            // lblLF
            // 
            this.lblLF.AutoSize = true;
            this.lblLF.Location = new System.Drawing.Point(280, 32);
            this.lblLF.Name = "lblLF";
            this.lblLF.Size = new System.Drawing.Size(141, 13);
            this.lblLF.TabIndex = 4;
            this.lblLF.Text = "Language File Version: ";
            // 
            // grpLocations
            // 
            this.grpLocations.Controls.Add(this.dgvCustomLocations);
            this.grpLocations.Enabled = false;
            this.grpLocations.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpLocations.Location = new System.Drawing.Point(8, 88);
            this.grpLocations.Name = "grpLocations";
            this.grpLocations.Size = new System.Drawing.Size(618, 296);
            this.grpLocations.TabIndex = 1;
            this.grpLocations.TabStop = false;
            this.grpLocations.Text = "Total Custom Locations: ";
            // 
            // dgvCustomLocations
            // 
            this.dgvCustomLocations.AllowUserToAddRows = false;
            this.dgvCustomLocations.AllowUserToDeleteRows = false;
            this.dgvCustomLocations.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCustomLocations.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.LocationName,
            this.Latitude,
            this.Longitude});
            this.dgvCustomLocations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCustomLocations.Location = new System.Drawing.Point(3, 16);
            this.dgvCustomLocations.MultiSelect = false;
            this.dgvCustomLocations.Name = "dgvCustomLocations";
            this.dgvCustomLocations.ReadOnly = true;
            this.dgvCustomLocations.RowHeadersWidth = 24;
            this.dgvCustomLocations.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvCustomLocations.Size = new System.Drawing.Size(612, 277);
            this.dgvCustomLocations.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(461, 390);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 32);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // bgwConfig
            // 
            this.bgwConfig.WorkerReportsProgress = true;
            this.bgwConfig.WorkerSupportsCancellation = true;
            this.bgwConfig.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwConfig_DoWork);
            this.bgwConfig.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwConfig_RunWorkerCompleted);
            this.bgwConfig.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwConfig_ProgressChanged);
            // 
            // sstripConfig
            // 
            this.sstripConfig.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslblConfig,
            this.tspbarConfig});
            this.sstripConfig.Location = new System.Drawing.Point(0, 433);
            this.sstripConfig.Name = "sstripConfig";
            this.sstripConfig.Size = new System.Drawing.Size(634, 22);
            this.sstripConfig.TabIndex = 7;
            this.sstripConfig.Text = "statusStrip1";
            // 
            // tsslblConfig
            // 
            this.tsslblConfig.Name = "tsslblConfig";
            this.tsslblConfig.Size = new System.Drawing.Size(377, 17);
            this.tsslblConfig.Spring = true;
            this.tsslblConfig.Text = "Status";
            // 
            // tspbarConfig
            // 
            this.tspbarConfig.Name = "tspbarConfig";
            this.tspbarConfig.Size = new System.Drawing.Size(240, 16);
            // 
            // btnHelp
            // 
            this.btnHelp.CausesValidation = false;
            this.btnHelp.Location = new System.Drawing.Point(546, 390);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(80, 32);
            this.btnHelp.TabIndex = 6;
            this.btnHelp.Text = "&Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(376, 390);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(80, 32);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "&Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // sfdConfig
            // 
            this.sfdConfig.DefaultExt = "CF";
            // 
            // lblConfigName
            // 
            this.lblConfigName.AutoSize = true;
            this.lblConfigName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConfigName.Location = new System.Drawing.Point(8, 400);
            this.lblConfigName.Name = "lblConfigName";
            this.lblConfigName.Size = new System.Drawing.Size(122, 13);
            this.lblConfigName.TabIndex = 2;
            this.lblConfigName.Text = "Configuration Name:";
            // 
            // txtConfigName
            // 
            this.txtConfigName.Enabled = false;
            this.txtConfigName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtConfigName.Location = new System.Drawing.Point(136, 400);
            this.txtConfigName.Name = "txtConfigName";
            this.txtConfigName.Size = new System.Drawing.Size(216, 20);
            this.txtConfigName.TabIndex = 3;
            this.txtConfigName.Text = "My Custom Locations";
            this.txtConfigName.Validating += new System.ComponentModel.CancelEventHandler(this.txtConfigName_Validating);
            this.txtConfigName.Validated += new System.EventHandler(this.txtConfigName_Validated);
            // 
            // errConfig
            // 
            this.errConfig.ContainerControl = this;
            // 
            // LocationName
            // 
            this.LocationName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.LocationName.HeaderText = "Name";
            this.LocationName.MaxInputLength = 0;
            this.LocationName.Name = "LocationName";
            this.LocationName.ReadOnly = true;
            this.LocationName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Latitude
            // 
            this.Latitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Latitude.HeaderText = "Latitude";
            this.Latitude.MaxInputLength = 0;
            this.Latitude.Name = "Latitude";
            this.Latitude.ReadOnly = true;
            this.Latitude.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Longitude
            // 
            this.Longitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Longitude.HeaderText = "Longitude";
            this.Longitude.MaxInputLength = 0;
            this.Longitude.Name = "Longitude";
            this.Longitude.ReadOnly = true;
            this.Longitude.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // frmConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(634, 455);
            this.Controls.Add(this.txtConfigName);
            this.Controls.Add(this.lblConfigName);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.sstripConfig);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.grpLocations);
            this.Controls.Add(this.grpDevice);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfig";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save Custom Locations";
            this.Load += new System.EventHandler(this.frmConfig_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfig_FormClosing);
            this.grpDevice.ResumeLayout(false);
            this.grpDevice.PerformLayout();
            this.grpLocations.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCustomLocations)).EndInit();
            this.sstripConfig.ResumeLayout(false);
            this.sstripConfig.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errConfig)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblIMEI;
        private System.Windows.Forms.GroupBox grpDevice;
        private System.Windows.Forms.Label lblLF;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.Label lblFirmware;
        private System.Windows.Forms.Label lblLD;
        private System.Windows.Forms.GroupBox grpLocations;
        private System.Windows.Forms.DataGridView dgvCustomLocations;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.BackgroundWorker bgwConfig;
        private System.Windows.Forms.StatusStrip sstripConfig;
        private System.Windows.Forms.ToolStripStatusLabel tsslblConfig;
        private System.Windows.Forms.ToolStripProgressBar tspbarConfig;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.SaveFileDialog sfdConfig;
        private System.Windows.Forms.Label lblConfigName;
        private System.Windows.Forms.TextBox txtConfigName;
        private System.Windows.Forms.ErrorProvider errConfig;
        private System.Windows.Forms.DataGridViewTextBoxColumn LocationName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Latitude;
        private System.Windows.Forms.DataGridViewTextBoxColumn Longitude;
    }
}
