/*
 * Checks rules of the program that need no device or window: the command formatter, config command
 * files, licence key validation, parsing the device's version reply and the RC4 engine. Each test
 * calls the method directly and compares against fixed values.
 */
using System;
using System.IO;
using Pelvotra.KeyManager;
using Xunit;

namespace Pelvotra.Manager.Tests
{
    /// <summary>
    /// The rules the jobs rest on that need no device: command formatting, configuration files,
    /// licence keys, version replies and RC4.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// One version reply shared by the parsing tests; it carries name, firmware, LD, LF, HW and
        /// IMEI fields.
        /// </summary>
        private const string c_sVersionReply = "T22: Firmware: 2.1.0, LD: 1.0, LF: 1.3, HW: B, IMEI: 356938035643809";

        [Fact]
        public void Format_AddsPrefixAndLineEnd_KeepsAnyCasePrefix()
        {
            // A bare command gets the $PFST, prefix and CRLF; one already starting with $pfst in
            // lower case keeps its own prefix and gets no second one.
            Assert.Equal("$PFST,Info,11\r\n", TrmCCommanFormatter.Format("Info,11"));
            Assert.Equal("$pfst,Version\r\n", TrmCCommanFormatter.Format("$pfst,Version"));
        }

        [Fact]
        public void GetConfigCommands_SkipsBlankAndCommentLines_AndKeepsOnePrefix()
        {
            using (Workspace ws = new Workspace())
            {
                string sPath = Path.Combine(ws.Dir, "places.cfg");
                // Only empty lines and lines starting with // are expected to be dropped; the
                // indented // line stays a command, and lines with no prefix get $PFST, added.
                File.WriteAllLines(sPath, new[] { "// places", "", "$PFST,AddPlace,Home,52.5,13.4", "PAUSE 1", "  // indented is no comment" });
                string[] asCommands = TrmCCommanFormatter.GetConfigCommands(sPath);
                // TrimEnd removes the line end each command may carry, so only the text is
                // compared.
                Assert.Equal(new[] { "$PFST,AddPlace,Home,52.5,13.4", "$PFST,PAUSE 1", "$PFST,  // indented is no comment" },
                    Array.ConvertAll(asCommands, s => s.TrimEnd()));
            }
        }

        [Fact]
        public void GetConfigCommands_BlankPathGivesNull_MissingFileThrows()
        {
            // A path of only whitespace gives null instead of an exception, unlike a missing file.
            Assert.Null(TrmCCommanFormatter.GetConfigCommands("  "));
            Assert.Throws<FileNotFoundException>(() => TrmCCommanFormatter.GetConfigCommands("/nonexistent/x.cfg"));
        }

        [Fact]
        public void ValidateKey_RefusesExpiredKey_AndOtherDevice()
        {
            // A key with both IMEI and Date asks for both checks; its date lies before the given
            // date 20261214, so it is expired even though the IMEI matches.
            string sExpired = "IMEI=356938035643809\r\nDate=20200101";
            Assert.Equal(TrmEValidationKeyMethod.Both, TrmCKeyValidator.GetValidationMethod(sExpired));
            Assert.Equal(TrmEValidationKeyResult.Expired,
                TrmCKeyValidator.ValidateKey(sExpired, "356938035643809", "20261214", TrmEValidationKeyMethod.Both));

            // An IMEI-only key for another IMEI fails as InvalidIMEI, with an empty date passed
            // in.
            string sOtherDevice = "IMEI=356938035640000\r\n";
            Assert.Equal(TrmEValidationKeyResult.InvalidIMEI,
                TrmCKeyValidator.ValidateKey(sOtherDevice, "356938035643809", "", TrmCKeyValidator.GetValidationMethod(sOtherDevice)));
        }

        [Fact]
        public void CreateInstance_ReadsVersionReply_MalformedGivesUnknown_EmptyThrows()
        {
            TrmCDevice dev = TrmCDevice.CreateInstance(c_sVersionReply, "COM5");
            Assert.Equal(new[] { "T22", "2.1.0", "1.0", "1.3", "356938035643809", "5" },
                new[] { dev.Name, dev.FirmwareVersion, dev.LocationDirectoryFileVersion, dev.LanguageFileVersion, dev.IMEI, dev.PortNumber });

            // A reply without fields still builds a device, with Unknown values.
            TrmCDevice devBad = TrmCDevice.CreateInstance("OK", "COM5");
            Assert.Equal("Unknown", devBad.IMEI);
            Assert.Equal("Unknown", devBad.FirmwareVersion);

            // An empty reply is expected to throw.
            Assert.Throws<Exception>(() => TrmCDevice.CreateInstance("", "COM5"));
        }

        [Fact]
        public void RefreshFromVersionResponse_UpdatesDevice_ThrowsOnReplyWithoutFirmwareOrFields()
        {
            TrmCDevice dev = new TrmCDevice("COM5");
            // The port number comes from the COM name, so COM7 gives 7.
            dev.RefreshFromVersionResponse(c_sVersionReply.Replace("2.1.0", "2.2.0"), "COM7");
            Assert.Equal("2.2.0", dev.FirmwareVersion);
            Assert.Equal("7", dev.PortNumber);

            // A reply without a firmware part and one with too few fields are expected to throw
            // with different messages.
            Exception ex = Assert.Throws<Exception>(() => dev.RefreshFromVersionResponse("OK", "COM5"));
            Assert.Equal("Unexpected Pelvotra Firmware Respose.", ex.Message);
            ex = Assert.Throws<Exception>(() => dev.RefreshFromVersionResponse("T22: Firmware: 2.1.0", "COM5"));
            Assert.Equal("Unable to parse t22 firmware response string.", ex.Message);
        }

        [Fact]
        public void RC4Engine_MatchesPublishedVector_AndDecryptsBack()
        {
            RC4Engine rc4 = new RC4Engine();
            rc4.EncryptionKey = "Key";
            rc4.ByteInput = System.Text.Encoding.ASCII.GetBytes("Plaintext");
            Assert.True(rc4.Encrypt());
            Assert.Equal("BBF316E8D940AF0AD3", BitConverter.ToString(rc4.ByteOutput).Replace("-", ""));

            // Decrypting the output with the same key gives back the text, since RC4 applies the
            // same keystream both ways.
            rc4.ByteInput = rc4.ByteOutput;
            Assert.True(rc4.Decrypt());
            Assert.Equal("Plaintext", rc4.InClearText);

            // With an empty key, Decrypt is expected to return false.
            rc4.EncryptionKey = "";
            Assert.False(rc4.Decrypt());
        }
    }
}
