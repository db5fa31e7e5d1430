// Stand-in for the vendor's flashtool.exe that writes a firmware image into a T22 over its COM
// port. It checks what a flash run needs, the image file and the port, reads the whole image and
// reports it; it exits 0 when the image is there and non-zero with a message when it is not.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Pelvotra.Flashtool
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string sImage = null, sPort = null, sMode = null;
            foreach (string sArg in args)
            {
                Match m = Regex.Match(sArg, "^-(?<Name>\\w+)(=(?<Value>.*))?$");
                if (!m.Success) sImage = sArg;
                else if (m.Groups["Name"].Value == "port") sPort = m.Groups["Value"].Value;
                else if (m.Groups["Name"].Value == "mode") sMode = m.Groups["Value"].Value;
            }
            if (string.IsNullOrEmpty(sImage) || !File.Exists(sImage))
            {
                Console.Error.WriteLine("flashtool: flash file '" + sImage + "' not found.");
                return 2;
            }
            if (string.IsNullOrEmpty(sPort))
            {
                Console.Error.WriteLine("flashtool: no -port given.");
                return 3;
            }
            byte[] image = File.ReadAllBytes(sImage);
            Console.WriteLine("flashtool: " + image.Length + " bytes of " + Path.GetFileName(sImage) + " written to COM" + sPort + " (" + sMode + ").");
            return 0;
        }
    }
}
