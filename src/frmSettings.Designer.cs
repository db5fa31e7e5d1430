namespace Pelvotra.Manager
{
    partial class FrmSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSettings));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblDevice = new System.Windows.Forms.Label();
            this.q_lblDevicePwd = new System.Windows.Forms.Label();
            this.q_tbDevicePwd = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.q_ckbAutoDetect = new System.Windows.Forms.CheckBox();
            this.q_cklbPorts = new System.Windows.Forms.CheckedListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.q_lblLoadFileLocation = new System.Windows.Forms.Label();
            this.q_tbLoadFileLoc = new System.Windows.Forms.TextBox();
            this.q_btnLocation = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.q_pbDevManager = new System.Windows.Forms.PictureBox();
            this.q_lblViewOthers = new System.Windows.Forms.Label();
            this.q_btnLaunchDevMgr = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.q_btnSave = new System.Windows.Forms.Button();
            this.q_btnCancel = new System.Windows.Forms.Button();
            this.q_pbSettings = new System.Windows.Forms.PictureBox();
            this.q_lblSettingsTitle = new System.Windows.Forms.Label();
            this.q_btnKeyFileLoc = new System.Windows.Forms.Button();
            this.q_lblKeyFile = new System.Windows.Forms.Label();
            this.q_tbKeyFile = new System.Windows.Forms.TextBox();
            this.q_ckbUnicode = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbDevManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(8, 47);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(377, 3);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // lblDevice
            // 
            this.lblDevice.AutoSize = true;
            this.lblDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevice.Location = new System.Drawing.Point(12, 41);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(52, 13);
            this.lblDevice.TabIndex = 1;
            this.lblDevice.Text = "Pelvotra";
            this.lblDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // q_lblDevicePwd
            // 
            this.q_lblDevicePwd.AutoSize = true;
            this.q_lblDevicePwd.Location = new System.Drawing.Point(20, 56);
            this.q_lblDevicePwd.Name = "q_lblDevicePwd";
            this.q_lblDevicePwd.Size = new System.Drawing.Size(90, 13);
            this.q_lblDevicePwd.TabIndex = 3;
            this.q_lblDevicePwd.Text = "Device Password";
            // 
            // q_tbDevicePwd
            // 
            this.q_tbDevicePwd.Location = new System.Drawing.Point(23, 72);
            this.q_tbDevicePwd.Name = "q_tbDevicePwd";
            this.q_tbDevicePwd.Size = new System.Drawing.Size(231, 20);
            this.q_tbDevicePwd.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(11, 94);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Configure Ports";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point(7, 101);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(377, 3);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            // 
            // q_ckbAutoDetect
            // 
            this.q_ckbAutoDetect.AutoSize = true;
            this.q_ckbAutoDetect.Location = new System.Drawing.Point(23, 113);
            this.q_ckbAutoDetect.Name = "q_ckbAutoDetect";
            this.q_ckbAutoDetect.Size = new System.Drawing.Size(105, 17);
            this.q_ckbAutoDetect.TabIndex = 6;
            this.q_ckbAutoDetect.Text = "Autodetect Ports";
            this.q_ckbAutoDetect.UseVisualStyleBackColor = true;
            // 
            // q_cklbPorts
            // 
            this.q_cklbPorts.FormattingEnabled = true;
            this.q_cklbPorts.Location = new System.Drawing.Point(136, 113);
            this.q_cklbPorts.Name = "q_cklbPorts";
            this.q_cklbPorts.Size = new System.Drawing.Size(208, 109);
            this.q_cklbPorts.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(12, 246);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Directory";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Location = new System.Drawing.Point(8, 252);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(377, 3);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            // 
            // q_lblLoadFileLocation
            // 
            this.q_lblLoadFileLocation.AutoSize = true;
            this.q_lblLoadFileLocation.Location = new System.Drawing.Point(20, 261);
            this.q_lblLoadFileLocation.Name = "q_lblLoadFileLocation";
            this.q_lblLoadFileLocation.Size = new System.Drawing.Size(105, 13);
            this.q_lblLoadFileLocation.TabIndex = 11;
            this.q_lblLoadFileLocation.Text = "Load File(s) Location";
            // 
            // q_tbLoadFileLoc
            // 
            this.q_tbLoadFileLoc.Location = new System.Drawing.Point(23, 277);
            this.q_tbLoadFileLoc.Name = "q_tbLoadFileLoc";
            this.q_tbLoadFileLoc.Size = new System.Drawing.Size(321, 20);
            this.q_tbLoadFileLoc.TabIndex = 10;
            // 
            // q_btnLocation
            // 
            this.q_btnLocation.Location = new System.Drawing.Point(345, 276);
            this.q_btnLocation.Name = "q_btnLocation";
            this.q_btnLocation.Size = new System.Drawing.Size(26, 22);
            this.q_btnLocation.TabIndex = 12;
            this.q_btnLocation.Text = "...";
            this.q_btnLocation.UseVisualStyleBackColor = true;
            this.q_btnLocation.Click += new System.EventHandler(this.h_btnLocation_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(11, 340);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(44, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Others";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Location = new System.Drawing.Point(7, 346);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(377, 3);
            this.groupBox4.TabIndex = 13;
            this.groupBox4.TabStop = false;
            // 
            // q_pbDevManager
            // 
            this.q_pbDevManager.Image = ((System.Drawing.Image)(resources.GetObject("q_pbDevManager.Image")));
            this.q_pbDevManager.Location = new System.Drawing.Point(23, 362);
            this.q_pbDevManager.Name = "q_pbDevManager";
            this.q_pbDevManager.Size = new System.Drawing.Size(33, 33);
            this.q_pbDevManager.TabIndex = 20;
            this.q_pbDevManager.TabStop = false;
            // 
            // q_lblViewOthers
            // 
            this.q_lblViewOthers.Location = new System.Drawing.Point(62, 362);
            this.q_lblViewOthers.Name = "q_lblViewOthers";
            this.q_lblViewOthers.Size = new System.Drawing.Size(322, 33);
            this.q_lblViewOthers.TabIndex = 19;
            this.q_lblViewOthers.Text = "To view the list of COM ports available in your computer, click Launch Device Manager.";
            // 
            // q_btnLaunchDevMgr
            // 
            this.q_btnLaunchDevMgr.Location = new System.Drawing.Point(233, 397);
            this.q_btnLaunchDevMgr.Name = "q_btnLaunchDevMgr";
            this.q_btnLaunchDevMgr.Size = new System.Drawing.Size(152, 20);
            this.q_btnLaunchDevMgr.TabIndex = 18;
            this.q_btnLaunchDevMgr.Text = "Launch Device Manager...";
            this.q_btnLaunchDevMgr.UseVisualStyleBackColor = true;
            this.q_btnLaunchDevMgr.Click += new System.EventHandler(this.h_btnLaunchDevMgr_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Location = new System.Drawing.Point(7, 429);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(377, 3);
            this.groupBox5.TabIndex = 21;
            this.groupBox5.TabStop = false;
            // 
            // q_btnSave
            // 
            this.q_btnSave.Location = new System.Drawing.Point(235, 442);
            this.q_btnSave.Name = "q_btnSave";
            this.q_btnSave.Size = new System.Drawing.Size(75, 20);
            this.q_btnSave.TabIndex = 23;
            this.q_btnSave.Text = "Apply";
            this.q_btnSave.UseVisualStyleBackColor = true;
            this.q_btnSave.Click += new System.EventHandler(this.h_btnSave_Click);
            // 
            // q_btnCancel
            // 
            this.q_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.q_btnCancel.Location = new System.Drawing.Point(310, 442);
            this.q_btnCancel.Name = "q_btnCancel";
            this.q_btnCancel.Size = new System.Drawing.Size(75, 20);
            this.q_btnCancel.TabIndex = 22;
            this.q_btnCancel.Text = "Cancel";
            this.q_btnCancel.UseVisualStyleBackColor = true;
            // 
            // q_pbSettings
            // 
            this.q_pbSettings.Image = ((System.Drawing.Image)(resources.GetObject("q_pbSettings.Image")));
            this.q_pbSettings.Location = new System.Drawing.Point(12, 5);
            this.q_pbSettings.Name = "q_pbSettings";
            this.q_pbSettings.Size = new System.Drawing.Size(33, 33);
            this.q_pbSettings.TabIndex = 24;
            this.q_pbSettings.TabStop = false;
            // 
            // q_lblSettingsTitle
            // 
            this.q_lblSettingsTitle.AutoSize = true;
            this.q_lblSettingsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.q_lblSettingsTitle.Location = new System.Drawing.Point(51, 8);
            this.q_lblSettingsTitle.Name = "q_lblSettingsTitle";
            this.q_lblSettingsTitle.Size = new System.Drawing.Size(84, 24);
            this.q_lblSettingsTitle.TabIndex = 25;
            this.q_lblSettingsTitle.Text = "Settings";
            this.q_lblSettingsTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // q_btnKeyFileLoc
            // 
            this.q_btnKeyFileLoc.Location = new System.Drawing.Point(345, 315);
            this.q_btnKeyFileLoc.Name = "q_btnKeyFileLoc";
            this.q_btnKeyFileLoc.Size = new System.Drawing.Size(26, 22);
            this.q_btnKeyFileLoc.TabIndex = 28;
            this.q_btnKeyFileLoc.Text = "...";
            this.q_btnKeyFileLoc.UseVisualStyleBackColor = true;
            this.q_btnKeyFileLoc.Click += new System.EventHandler(this.h_btnKeyFile_Click);
            // 
            // q_lblKeyFile
            // 
            this.q_lblKeyFile.AutoSize = true;
            this.q_lblKeyFile.Location = new System.Drawing.Point(20, 301);
            this.q_lblKeyFile.Name = "q_lblKeyFile";
            this.q_lblKeyFile.Size = new System.Drawing.Size(44, 13);
            this.q_lblKeyFile.TabIndex = 27;
            this.q_lblKeyFile.Text = "Key File";
            // 
            // q_tbKeyFile
            // 
            this.q_tbKeyFile.Location = new System.Drawing.Point(23, 317);
            this.q_tbKeyFile.Name = "q_tbKeyFile";
            this.q_tbKeyFile.Size = new System.Drawing.Size(321, 20);
            this.q_tbKeyFile.TabIndex = 26;
            // 
            // q_ckbUnicode
            // 
            this.q_ckbUnicode.AutoSize = true;
            this.q_ckbUnicode.Location = new System.Drawing.Point(23, 226);
            this.q_ckbUnicode.Name = "q_ckbUnicode";
            this.q_ckbUnicode.Size = new System.Drawing.Size(66, 17);
            this.q_ckbUnicode.TabIndex = 29;
            this.q_ckbUnicode.Text = "Unicode";
            this.q_ckbUnicode.UseVisualStyleBackColor = true;
            // 
            // FrmSettings
            // 
            this.AcceptButton = this.q_btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.q_btnCancel;
            this.ClientSize = new System.Drawing.Size(391, 474);
            this.Controls.Add(this.q_ckbUnicode);
            this.Controls.Add(this.q_btnKeyFileLoc);
            this.Controls.Add(this.q_lblKeyFile);
            this.Controls.Add(this.q_tbKeyFile);
            this.Controls.Add(this.q_lblSettingsTitle);
            this.Controls.Add(this.q_pbSettings);
            this.Controls.Add(this.q_btnSave);
            this.Controls.Add(this.q_btnCancel);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.q_pbDevManager);
            this.Controls.Add(this.q_lblViewOthers);
            this.Controls.Add(this.q_btnLaunchDevMgr);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.q_btnLocation);
            this.Controls.Add(this.q_lblLoadFileLocation);
            this.Controls.Add(this.q_tbLoadFileLoc);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.q_cklbPorts);
            this.Controls.Add(this.q_ckbAutoDetect);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.q_lblDevicePwd);
            this.Controls.Add(this.q_tbDevicePwd);
            this.Controls.Add(this.lblDevice);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this.q_pbDevManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblDevice;
        private System.Windows.Forms.Label q_lblDevicePwd;
        private System.Windows.Forms.TextBox q_tbDevicePwd;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox q_ckbAutoDetect;
        private System.Windows.Forms.CheckedListBox q_cklbPorts;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label q_lblLoadFileLocation;
        private System.Windows.Forms.TextBox q_tbLoadFileLoc;
        private System.Windows.Forms.Button q_btnLocation;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.PictureBox q_pbDevManager;
        private System.Windows.Forms.Label q_lblViewOthers;
        private System.Windows.Forms.Button q_btnLaunchDevMgr;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button q_btnSave;
        private System.Windows.Forms.Button q_btnCancel;
        private System.Windows.Forms.PictureBox q_pbSettings;
        private System.Windows.Forms.Label q_lblSettingsTitle;
        private System.Windows.Forms.Button q_btnKeyFileLoc;
        private System.Windows.Forms.Label q_lblKeyFile;
        private System.Windows.Forms.TextBox q_tbKeyFile;
        private System.Windows.Forms.CheckBox q_ckbUnicode;
    }
}
