namespace Pelvotra.Manager
{
    partial class TrmUCStatusEventsProgress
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.q_lblStatus = new System.Windows.Forms.Label();
            this.q_prbProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // q_lblStatus
            // 
            this.q_lblStatus.AutoEllipsis = true;
            this.q_lblStatus.Location = new System.Drawing.Point(12, 31);
            this.q_lblStatus.Name = "q_lblStatus";
            this.q_lblStatus.Size = new System.Drawing.Size(301, 14);
            this.q_lblStatus.TabIndex = 11;
            // 
            // q_prbProgress
            // 
            this.q_prbProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.q_prbProgress.BackColor = System.Drawing.Color.White;
            this.q_prbProgress.Location = new System.Drawing.Point(12, 52);
            this.q_prbProgress.MarqueeAnimationSpeed = 25;
            this.q_prbProgress.Name = "q_prbProgress";
            this.q_prbProgress.Size = new System.Drawing.Size(455, 25);
            this.q_prbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.q_prbProgress.TabIndex = 10;
            // 
            // TrmUCStatusEventsProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(479, 96);
            this.ControlBox = false;
            this.Controls.Add(this.q_lblStatus);
            this.Controls.Add(this.q_prbProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TrmUCStatusEventsProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send Status and Events Logs";
            this.Load += new System.EventHandler(this.TrmUCStatusEventsProgress_Load);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label q_lblStatus;
        private System.Windows.Forms.ProgressBar q_prbProgress;
    }
}
