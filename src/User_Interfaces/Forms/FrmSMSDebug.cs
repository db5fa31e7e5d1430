/*
 * Shows an empty SMS Debug tool window with a fixed 624 by 399 client area and no child controls.
 */
using System.Windows.Forms;

namespace Pelvotra.Manager.User_Interfaces.Forms
{
    public class FrmSMSDebug : Form
    {
        private System.ComponentModel.IContainer components;

        public FrmSMSDebug()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Nothing here assigns components, so it stays null and only the base form's disposal
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmSMSDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 399);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FrmSMSDebug";
            this.Text = "SMS Debug";
            this.ResumeLayout(false);

        }
    }
}
