using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// Jobs that need no device: the start with nothing plugged in, About and Settings.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void MainWindow_StartsWithNoDevice_LogsTheSearchToWindowAndStatusLog()
        {
            using (Workspace ws = new Workspace())
            using (FrmMain frm = new FrmMain())
            {
                frm.Show();
                Application.DoEvents();
                string sLog = Ui.Field<RichTextBox>(frm, "q_rtbLogs").Text;
                Assert.Contains("Application Started...", sLog);
                Assert.Contains("Searching Devices...", sLog);
                Assert.Contains("0 Pelvotra/s found...", sLog);
                string[] asStatus = File.ReadAllLines(ws.LogFile("StatusLog"));
                Assert.EndsWith("0 Pelvotra/s found...", asStatus[asStatus.Length - 1]);
                frm.Close();
            }
        }

        [Fact]
        public void AboutBox_ShowsNameVersionAndCopyright()
        {
            using (frmAboutBox frm = new frmAboutBox())
            {
                Assert.Equal("About Pelvotra Manager", frm.Text);
                Assert.Equal("Version " + typeof(FrmMain).Assembly.GetName().Version, Ui.Field<Label>(frm, "lblVersion").Text);
                Assert.Contains("Copyright", Ui.Field<Label>(frm, "lblCopyright").Text);
            }
        }

        [Fact]
        public void Settings_ShowsTheConfig_AndSaveRewritesIt()
        {
            using (Workspace ws = new Workspace())
            {
                File.WriteAllText(Path.Combine(ws.Dir, "COM5"), "");
                File.WriteAllText(Path.Combine(ws.Dir, "COM7"), "");
                string sPassword = TrmCConfig.GetValue("DevicePassword");
                TrmCConfig.Set("ComPort", "COM7");
                try
                {
                    using (FrmSettings frm = new FrmSettings())
                    {
                        frm.Show();
                        Application.DoEvents();
                        Assert.Equal(sPassword, Ui.Field<TextBox>(frm, "q_tbDevicePwd").Text);
                        CheckedListBox cklbPorts = Ui.Field<CheckedListBox>(frm, "q_cklbPorts");
                        Assert.Equal(new object[] { "COM5", "COM7" }, new object[] { cklbPorts.Items[0], cklbPorts.Items[1] });
                        Assert.Equal(new object[] { "COM7" }, new object[] { cklbPorts.CheckedItems[0] });

                        Ui.Field<TextBox>(frm, "q_tbDevicePwd").Text = "4321";
                        Ui.Field<CheckBox>(frm, "q_ckbAutoDetect").Checked = false;
                        cklbPorts.SetItemChecked(0, true);
                        Ui.Call(frm, "h_btnSave_Click", null, EventArgs.Empty);
                        Assert.Equal(DialogResult.OK, frm.DialogResult);
                    }
                    Assert.Equal("4321", TrmCConfig.GetValue("DevicePassword"));
                    Assert.Equal("False", TrmCConfig.GetValue("AutoDetect"));
                    Assert.Equal("COM5,COM7", TrmCConfig.GetValue("ComPort"));
                }
                finally
                {
                    TrmCConfig.Set("DevicePassword", sPassword);
                    TrmCConfig.Set("AutoDetect", "True");
                    TrmCConfig.Set("ComPort", "");
                }
            }
        }
    }
}
