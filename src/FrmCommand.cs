/*
 * A dialog for typing a command, formatting it and sending it to the TrmCDevice set through
 * Device, while passing the device's sent and received events on to this form's own subscribers.
 * Device must be assigned before the form is shown, because Load hooks the device events and
 * ExecuteCommand and FormClosed use the device. Pressing Enter or Send runs ExecuteCommand, which
 * opens the port if needed and sends the text. It then closes the dialog or clears the box for the
 * next command. On close the port is closed and the handlers removed, unless the close-dialog box
 * was checked.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;

namespace Pelvotra.Manager
{
    public class FrmCommand : Form
    {
        /// <summary>
        /// Raised with this form as sender and the device's ResponseFromCommand as data, not the
        /// serial event arguments.
        /// </summary>
        public event OnSendCommandDataReceived SendCommand_DataReceived;
        public event SendCommand_SendingCommand SendCommand_SendingCommand;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set only in h_Form_Closed when the close-dialog box was checked, and read through
        /// CheckedCloseDialog.
        /// </summary>
        private bool m_bCloseChecked;
        private TrmCDevice m_trmDev;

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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.q_tbCommand = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.q_btnSend = new System.Windows.Forms.Button();
            this.q_ckbCloseDialog = new System.Windows.Forms.CheckBox();
            this.q_btnCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.q_pbWarning = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.q_pbWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // q_tbCommand
            // 
            this.q_tbCommand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_tbCommand.Location = new System.Drawing.Point(12, 23);
            this.q_tbCommand.Name = "q_tbCommand";
            this.q_tbCommand.Size = new System.Drawing.Size(425, 20);
            this.q_tbCommand.TabIndex = 0;
            this.q_tbCommand.TextChanged += new System.EventHandler(this.h_tbCommand_TextChanged);
            this.q_tbCommand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.h_tbCommand_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Command";
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(3, 53);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(441, 2);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // q_btnSend
            // 
            this.q_btnSend.Location = new System.Drawing.Point(288, 61);
            this.q_btnSend.Name = "q_btnSend";
            this.q_btnSend.Size = new System.Drawing.Size(75, 23);
            this.q_btnSend.TabIndex = 3;
            this.q_btnSend.Text = "Send";
            this.q_btnSend.UseVisualStyleBackColor = true;
            this.q_btnSend.Click += new System.EventHandler(this.h_btnSend_Click);
            // 
            // q_ckbCloseDialog
            // 
            this.q_ckbCloseDialog.AutoSize = true;
            this.q_ckbCloseDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.q_ckbCloseDialog.Location = new System.Drawing.Point(-147, 89);
            this.q_ckbCloseDialog.Name = "q_ckbCloseDialog";
            this.q_ckbCloseDialog.Size = new System.Drawing.Size(198, 17);
            this.q_ckbCloseDialog.TabIndex = 4;
            this.q_ckbCloseDialog.Text = "Close Dialog after sending command";
            this.q_ckbCloseDialog.UseVisualStyleBackColor = true;
            this.q_ckbCloseDialog.Visible = false;
            // 
            // q_btnCancel
            // 
            this.q_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.q_btnCancel.Location = new System.Drawing.Point(363, 61);
            this.q_btnCancel.Name = "q_btnCancel";
            this.q_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.q_btnCancel.TabIndex = 5;
            this.q_btnCancel.Text = "Cancel";
            this.q_btnCancel.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(30, 66);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(248, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Please close this window before unplugging device";
            // 
            // q_pbWarning
            // 
            this.q_pbWarning.Location = new System.Drawing.Point(5, 62);
            this.q_pbWarning.Name = "q_pbWarning";
            this.q_pbWarning.Size = new System.Drawing.Size(23, 22);
            this.q_pbWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.q_pbWarning.TabIndex = 6;
            this.q_pbWarning.TabStop = false;
            // 
            // FrmCommand
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CancelButton = this.q_btnCancel;
            this.ClientSize = new System.Drawing.Size(449, 91);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.q_pbWarning);
            this.Controls.Add(this.q_btnCancel);
            this.Controls.Add(this.q_ckbCloseDialog);
            this.Controls.Add(this.q_btnSend);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.q_tbCommand);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FrmCommand";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send Command";
            this.Load += new System.EventHandler(this.h_Form_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.h_Form_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.q_pbWarning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public FrmCommand()
        {
            InitializeComponent();
        }

        private void h_tbCommand_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter calls ExecuteCommand directly, so it does not depend on whether the Send
            // button is enabled.
            if (e.KeyCode == Keys.Enter)
            {
                ExecuteCommand();
            }
        }

        private void ExecuteCommand()
        {
            try
            {
                // Any error while opening the port is ignored here. SendCommand still runs, and a
                // failure there reaches the outer catch, which shows the message box.
                try
                {
                    if (!m_trmDev.SerialPort.IsOpen)
                        m_trmDev.SerialPort.Open();
                }
                catch { }

                // The raw text goes through TrmCCommanFormatter.Format before it reaches the
                // device.
                m_trmDev.SendCommand(TrmCCommanFormatter.Format(q_tbCommand.Text));
                if (q_ckbCloseDialog.Checked)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // Clearing the text raises TextChanged, which disables Send again.
                    q_tbCommand.Text = string.Empty;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message + ".PC Owner might have been deleted. Please refresh list and then try again.", "Command", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        private void h_Form_Load(object sender, EventArgs e)
        {
            // The handlers are removed before they are added, so loading the form again with the
            // same device attaches each handler once. Removing a handler that is not attached does
            // nothing.
            m_trmDev.SendCommand_DataReceived -= new SerialDataReceivedEventHandler(h_trmDev_SendCommand_DataReceived);
            m_trmDev.SendCommand_SendingCommand -= new SendCommand_SendingCommand(h_trmDev_SendCommand_DataSent);
            q_tbCommand.Text = string.Empty;
            // Starts disabled. h_tbCommand_TextChanged enables it once the text is non-empty.
            q_btnSend.Enabled = false;
            m_trmDev.SendCommand_DataReceived += new SerialDataReceivedEventHandler(h_trmDev_SendCommand_DataReceived);
            m_trmDev.SendCommand_SendingCommand += new SendCommand_SendingCommand(h_trmDev_SendCommand_DataSent);
        }

        public void h_trmDev_SendCommand_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (this.SendCommand_DataReceived != null)
                this.SendCommand_DataReceived(this, this.m_trmDev.ResponseFromCommand);
        }

        /// <summary>
        /// Unlike the data-received relay, this passes the device's original sender through
        /// unchanged.
        /// </summary>
        public void h_trmDev_SendCommand_DataSent(object sender, string sCommand)
        {
            if (this.SendCommand_SendingCommand != null)
                this.SendCommand_SendingCommand(sender, sCommand);
        }

        private void h_tbCommand_TextChanged(object sender, EventArgs e)
        {
            if (q_tbCommand.Text.Length > 0)
                q_btnSend.Enabled = true;
            else
                q_btnSend.Enabled = false;
        }

        private void h_btnSend_Click(object sender, EventArgs e)
        {
            ExecuteCommand();
        }

        private void h_Form_Closed(object sender, FormClosedEventArgs e)
        {
            // When the box is checked, the port stays open and both handlers stay attached. The
            // caller can see this through CheckedCloseDialog.
            if (!q_ckbCloseDialog.Checked)
            {
                m_trmDev.SerialPort.Close();
                m_trmDev.SendCommand_DataReceived -= new SerialDataReceivedEventHandler(h_trmDev_SendCommand_DataReceived);
                m_trmDev.SendCommand_SendingCommand -= new SendCommand_SendingCommand(h_trmDev_SendCommand_DataSent);
            }
            else
            {
                m_bCloseChecked = true;
            }
        }

        private System.Windows.Forms.TextBox q_tbCommand;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button q_btnSend;
        private System.Windows.Forms.CheckBox q_ckbCloseDialog;
        private System.Windows.Forms.Button q_btnCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox q_pbWarning;

        public bool CheckedCloseDialog
        {
            get { return m_bCloseChecked; }
        }

        public TrmCDevice Device
        {
            get { return m_trmDev; }
            set { m_trmDev = value; }
        }

        public Image WarningMessage
        {
            get { return this.q_pbWarning.Image; }
            set { this.q_pbWarning.Image = value; }
        }
    }
}
