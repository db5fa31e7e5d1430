using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// A temporary working folder for one test: the stand-ins' COM and WMI files live there, and
    /// the program's log files are pointed into it through the test's copy of the config.
    /// </summary>
    public sealed class Workspace : IDisposable
    {
        private static readonly string[] s_logKeys = { "ErrorEvents", "StatusLog", "T22DebugFile" };
        private readonly string m_sOldDirectory = Environment.CurrentDirectory;
        public readonly string Dir;

        public Workspace()
        {
            Dir = Path.Combine(Path.GetTempPath(), "pelvotra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            File.WriteAllText(Path.Combine(Dir, "Win32_Processor.txt"), "ProcessorId=BFEBFBFF000906EA\n");
            // The program writes its logs at Application.StartupPath\<setting>.
            Uri uriStartup = new Uri(Application.StartupPath.TrimEnd('/') + "/");
            foreach (string sKey in s_logKeys)
            {
                string sRelative = Uri.UnescapeDataString(uriStartup.MakeRelativeUri(new Uri(Path.Combine(Dir, sKey + ".log"))).ToString());
                TrmCConfig.Set(sKey, sRelative);
            }
        }

        public string LogFile(string sKey)
        {
            return Path.Combine(Dir, sKey + ".log");
        }

        public void Dispose()
        {
            foreach (string sKey in s_logKeys)
                TrmCConfig.Set(sKey, sKey + ".log");
            Environment.CurrentDirectory = m_sOldDirectory;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Reaches the forms' private controls and handlers, as a user's clicks would.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Field<T>(object target, string sName)
        {
            return (T)target.GetType().GetField(sName, c_flags).GetValue(target);
        }

        public static object Call(object target, string sName, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(sName, c_flags).Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Pumps the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int nSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(nSeconds);
            while (!condition())
            {
                if (DateTime.Now > dtEnd) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }
    }
}
