/*
 * Modal dialog with a status label and a progress bar. Callers drive it through three properties:
 * the bar style, the percent value and the status text. With no control box, the dialog closes
 * only from code.
 */
using System;
using System.Windows.Forms;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Modal progress dialog shown while firmware or a configuration is loaded into a device.
    /// </summary>
    public class TrmUCProgress : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label q_lblStatus;
        private ProgressBar q_prbProgress;

        public TrmUCProgress()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// A marquee bar moves on its own, for work whose length is not known.
        /// </summary>
        public bool IsMarquee
        {
            get { return q_prbProgress.Style == ProgressBarStyle.Marquee; }
            // Continuous shows ProgressValue; a marquee bar ignores the value.
            set { q_prbProgress.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous; }
        }

        /// <summary>
        /// Percent done; values outside 0..100 show as the nearest end of the bar.
        /// </summary>
        public int ProgressValue
        {
            get { return q_prbProgress.Value; }
            // The designer sets no range, so the ProgressBar defaults of 0 and 100 apply: 130
            // shows as 100 and -5 as 0. The clamp keeps the setter from throwing
            // ArgumentOutOfRangeException for out-of-range values.
            set { q_prbProgress.Value = Math.Max(q_prbProgress.Minimum, Math.Min(q_prbProgress.Maximum, value)); }
        }

        public string ProgressStatus
        {
            get { return q_lblStatus.Text; }
            // The label is 30 pixels high, so a status can wrap to a second line.
            set { q_lblStatus.Text = value; }
        }

        #endregion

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
            this.SuspendLayout();
            // 
            // q_lblStatus
            // 
            this.q_lblStatus.Location = new System.Drawing.Point(12, 14);
            this.q_lblStatus.Name = "q_lblStatus";
            this.q_lblStatus.Size = new System.Drawing.Size(455, 30);
            this.q_lblStatus.TabIndex = 0;
            this.q_lblStatus.Text = "Please wait...";
            // 
            // q_prbProgress
            // 
            this.q_prbProgress.Location = new System.Drawing.Point(12, 52);
            this.q_prbProgress.Name = "q_prbProgress";
            this.q_prbProgress.Size = new System.Drawing.Size(455, 25);
            this.q_prbProgress.TabIndex = 1;
            // 
            // TrmUCProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(479, 96);
            this.ControlBox = false;
            this.Controls.Add(this.q_prbProgress);
            this.Controls.Add(this.q_lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TrmUCProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Loading";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
