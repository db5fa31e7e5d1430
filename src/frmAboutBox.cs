using System;
using System.Reflection;
using System.Windows.Forms;

namespace Pelvotra.Manager
{
    /// <summary>
    /// About box: the program's product name, version, copyright, company and description, all
    /// read from the assembly's attributes.
    /// </summary>
    public class frmAboutBox : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblProductName;
        private Label lblVersion;
        private Label lblCopyright;
        private Label lblCompanyName;
        private TextBox txtDescription;
        private Button btnOK;

        public frmAboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // AssemblyProduct looks up the attribute again on each read.
            this.Text = "About " + AssemblyProduct;
            this.lblProductName.Text = AssemblyProduct;
            this.lblVersion.Text = "Version " + assembly.GetName().Version.ToString();
            this.lblCopyright.Text = GetAttribute<AssemblyCopyrightAttribute>(assembly).Copyright;
            this.lblCompanyName.Text = GetAttribute<AssemblyCompanyAttribute>(assembly).Company;
            this.txtDescription.Text = GetAttribute<AssemblyDescriptionAttribute>(assembly).Description;
        }

        #region Assembly Attribute Accessors

        public string AssemblyProduct
        {
            get { return GetAttribute<AssemblyProductAttribute>(Assembly.GetExecutingAssembly()).Product; }
        }

        private static T GetAttribute<T>(Assembly assembly) where T : Attribute
        {
            // GetCustomAttribute returns null when the attribute is absent and throws
            // AmbiguousMatchException when it appears more than once.
            return (T)Attribute.GetCustomAttribute(assembly, typeof(T));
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
            this.lblProductName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProductName
            // 
            this.lblProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblProductName.Location = new System.Drawing.Point(12, 12);
            this.lblProductName.Name = "lblProductName";
            this.lblProductName.Size = new System.Drawing.Size(330, 20);
            this.lblProductName.TabIndex = 0;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(12, 38);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(330, 17);
            this.lblVersion.TabIndex = 1;
            // 
            // lblCopyright
            // 
            this.lblCopyright.Location = new System.Drawing.Point(12, 60);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(330, 17);
            this.lblCopyright.TabIndex = 2;
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.Location = new System.Drawing.Point(12, 82);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(330, 17);
            this.lblCompanyName.TabIndex = 3;
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(12, 106);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.Size = new System.Drawing.Size(330, 60);
            this.txtDescription.TabIndex = 4;
            this.txtDescription.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(267, 176);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "&OK";
            // 
            // frmAboutBox
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 211);
            this.Controls.Add(this.lblProductName);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblCompanyName);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAboutBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
