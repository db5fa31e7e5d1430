using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvotra.Manager
{
    /// <summary>
    /// A borderless drop-down that holds one control, used for the device list's hover details.
    /// </summary>
    public class Popup : ToolStripDropDown
    {
        public Popup(Control content)
        {
            ToolStripControlHost tschHost = new ToolStripControlHost(content);
            tschHost.AutoSize = false;
            tschHost.Margin = Padding.Empty;
            tschHost.Padding = Padding.Empty;
            tschHost.Size = content.Size;
            this.Padding = Padding.Empty;
            this.AutoSize = false;
            this.Size = content.Size;
            this.Items.Add(tschHost);
        }

        /// <summary>
        /// Shows the popup below the given area of the control, e.g. a grid cell.
        /// </summary>
        public void Show(Control control, Rectangle area)
        {
            this.Show(control, new Point(area.Left, area.Bottom));
        }
    }
}
