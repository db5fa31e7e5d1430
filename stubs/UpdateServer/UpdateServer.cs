// Stand-in for Pelvotra's update server, on 127.0.0.1. It serves the files of DIR/updates:
//   /manager/<file>                 a file as it is, e.g. version.txt, the newest program version
//   /firmware[2]/check/<hex>        the device-update check: the hex is the device's version reply,
//                                   RC4-encrypted with the program's own engine and key; the answer
//                                   is the <responce> XML the program reads
//   /firmware[2]/download/<hex>     a zip holding the newest firmware image, or an ERROR <responce>
// The newest firmware is the highest-versioned DIR/updates/firmware/T22_<version>.bin; the lines of
// DIR/updates/firmware/countries.txt name the countries it is used in.
//   usage: mono UpdateServer.exe DIR PORT
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using Pelvotra.KeyManager;

namespace Pelvotra.UpdateServer
{
    internal static class Program
    {
        private const string c_sRequestKey = "YOUR_RC4_ENCRYPTION_KEY";
        private static string s_sUpdates;

        private static void Main(string[] args)
        {
            s_sUpdates = Path.Combine(Path.GetFullPath(args[0]), "updates");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Answer(ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    ctx.Response.StatusCode = 500;
                }
                ctx.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext ctx)
        {
            string[] asPath = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath);
            if (asPath.Length == 2 && asPath[0] == "manager" && File.Exists(Path.Combine(s_sUpdates, asPath[1])))
            {
                Send(ctx, "text/plain", File.ReadAllBytes(Path.Combine(s_sUpdates, asPath[1])));
                return;
            }
            if (asPath.Length != 3 || !asPath[0].StartsWith("firmware"))
            {
                ctx.Response.StatusCode = 404;
                return;
            }

            string sFirmware = DeviceFirmware(asPath[2]);
            string sNewestFile = NewestFirmware();
            if (sFirmware == null || sNewestFile == null)
            {
                Send(ctx, "text/xml", Encoding.UTF8.GetBytes(Responce("ERROR", "<error ui_text=\"" +
                    (sFirmware == null ? "The device version could not be read." : "No firmware is available.") + "\" />")));
                return;
            }
            Version verNewest = FileVersion(sNewestFile);
            if (asPath[1] == "download")
            {
                Send(ctx, "application/zip", Zip(sNewestFile));
                return;
            }
            if (new Version(sFirmware) >= verNewest)
            {
                Send(ctx, "text/xml", Encoding.UTF8.GetBytes(Responce("IS_UP_TO_DATE", Countries())));
                return;
            }
            string sComponent = string.Format("<updated_components><component type=\"Firmware\" name=\"{0}\" old_version=\"{1}\" version=\"{2}\" /></updated_components>",
                SecurityElement.Escape(Path.GetFileName(sNewestFile)), sFirmware, verNewest);
            Send(ctx, "text/xml", Encoding.UTF8.GetBytes(Responce("NOT_UP_TO_DATE", sComponent + Countries())));
        }

        /// <summary>
        /// The firmware version in the decrypted version reply, or null when there is none.
        /// </summary>
        private static string DeviceFirmware(string sHex)
        {
            if (sHex.Length == 0 || sHex.Length % 2 != 0 || !Regex.IsMatch(sHex, "^[0-9A-Fa-f]+$"))
                return null;
            byte[] request = new byte[sHex.Length / 2];
            for (int i = 0; i < request.Length; i++)
                request[i] = Convert.ToByte(sHex.Substring(2 * i, 2), 16);
            RC4Engine rc4 = new RC4Engine();
            rc4.EncryptionKey = c_sRequestKey;
            rc4.ByteInput = request;
            if (!rc4.Decrypt())
                return null;
            Match m = Regex.Match(rc4.InClearText, @"Firmware: (\d+(\.\d+){1,3})");
            return m.Success ? m.Groups[1].Value : null;
        }

        private static string NewestFirmware()
        {
            string sDir = Path.Combine(s_sUpdates, "firmware");
            string sNewest = null;
            if (Directory.Exists(sDir))
                foreach (string sFile in Directory.GetFiles(sDir, "T22_*.bin"))
                    if (FileVersion(sFile) != null && (sNewest == null || FileVersion(sFile) > FileVersion(sNewest)))
                        sNewest = sFile;
            return sNewest;
        }

        private static Version FileVersion(string sFile)
        {
            Version ver;
            return Version.TryParse(Path.GetFileNameWithoutExtension(sFile).Substring(4), out ver) ? ver : null;
        }

        private static string Countries()
        {
            string sFile = Path.Combine(s_sUpdates, "firmware", "countries.txt");
            if (!File.Exists(sFile))
                return string.Empty;
            StringBuilder sb = new StringBuilder("<used_in_countries ui_text=\"This firmware is approved for use in:\">");
            foreach (string sCountry in File.ReadAllLines(sFile))
                if (sCountry.Trim().Length > 0)
                    sb.Append("<country name=\"" + SecurityElement.Escape(sCountry.Trim()) + "\" />");
            return sb.Append("</used_in_countries>").ToString();
        }

        private static string Responce(string sType, string sBody)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><responce type=\"" + sType + "\">" + sBody + "</responce>";
        }

        private static byte[] Zip(string sFile)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                zip.PutNextEntry(new ZipEntry(Path.GetFileName(sFile)));
                byte[] data = File.ReadAllBytes(sFile);
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
            }
            return ms.ToArray();
        }

        private static void Send(HttpListenerContext ctx, string sContentType, byte[] body)
        {
            ctx.Response.ContentType = sContentType;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
