/*
 * Shows six caption and value rows for one device, with all labels built in code. Row i sits at y
 * = 8 + 20i, captions at x = 8 and values at x = 120. Each property reads or writes the value
 * label at the fixed index of its caption, so the caption order and the property indexes must stay
 * in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvotra.Manager
{
    /// <summary>
    /// Shows one device's name, IMEI, firmware, LD and LF versions and COM port. The main window
    /// uses it on the information tab and inside the hover popup of the device list.
    /// </summary>
    public class TrmUCDeviceInfoToolTip : UserControl
    {
        /// <summary>
        /// The order here sets each property's index. Adding a caption adds a row but needs a
        /// matching property to reach its value.
        /// </summary>
        private static readonly string[] c_asCaptions = { "Name:", "IMEI:", "Firmware Version:", "LD Version:", "LF Version:", "COM Port:" };
        /// <summary>
        /// Sized from the captions, so every row has a value label.
        /// </summary>
        private readonly Label[] m_lblValues = new Label[c_asCaptions.Length];

        public TrmUCDeviceInfoToolTip()
        {
            this.SuspendLayout();
            for (int i = 0; i < c_asCaptions.Length; i++)
            {
                Label lblCaption = new Label();
                lblCaption.AutoSize = true;
                // Bold is taken from the control's font at construction, so later font changes do
                // not reach the captions.
                lblCaption.Font = new Font(this.Font, FontStyle.Bold);
                // The last row (i = 5) starts at y = 108. The 132-pixel height set below leaves
                // about 24 pixels for it.
                lblCaption.Location = new Point(8, 8 + i * 20);
                lblCaption.Text = c_asCaptions[i];
                m_lblValues[i] = new Label();
                m_lblValues[i].AutoSize = true;
                m_lblValues[i].Location = new Point(120, 8 + i * 20);
                this.Controls.Add(lblCaption);
                this.Controls.Add(m_lblValues[i]);
            }
            this.BackColor = SystemColors.Info;
            this.Size = new Size(260, 132);
            this.ResumeLayout(false);
        }

        #region Properties

        public string DeviceName
        {
            // Index 0 pairs with "Name:", and each property below uses the next index in caption
            // order.
            get { return m_lblValues[0].Text; }
            set { m_lblValues[0].Text = value; }
        }

        public string IMEI
        {
            get { return m_lblValues[1].Text; }
            set { m_lblValues[1].Text = value; }
        }

        public string FirmwareVersion
        {
            get { return m_lblValues[2].Text; }
            set { m_lblValues[2].Text = value; }
        }

        public string LDVersion
        {
            get { return m_lblValues[3].Text; }
            set { m_lblValues[3].Text = value; }
        }

        public string LFVersion
        {
            get { return m_lblValues[4].Text; }
            set { m_lblValues[4].Text = value; }
        }

        public string ComPort
        {
            get { return m_lblValues[5].Text; }
            set { m_lblValues[5].Text = value; }
        }

        #endregion
    }
}
