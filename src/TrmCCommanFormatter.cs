/*
 * Normalizes device command strings so that each carries the "$PFST," prefix and a line ending,
 * either for one command or for every command line read from a text file. GetConfigCommands reads
 * the file through LoadFile and adds the prefix itself rather than calling Format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Pelvotra.Manager
{
    static class TrmCCommanFormatter
    {
        /// <summary>
        /// The prefix test ignores case and only checks the start, so "abc" becomes "$PFST,abc\r\n"
        /// while "$pfst,abc" keeps its lowercase prefix.
        /// </summary>
        internal static string Format(String sCommand)
        {
            if (!sCommand.ToUpper().StartsWith("$PFST"))
            {
                sCommand = "$PFST," + sCommand;
            }
            if (!sCommand.EndsWith("\r\n"))
            {
                sCommand = sCommand + "\r\n";
            }

            return sCommand;

        }

        /// <summary>
        /// Returns null for a blank path, and skips blank lines and lines whose "//" starts at
        /// column zero, so an indented comment line is still kept.
        /// </summary>
        internal static String[] GetConfigCommands(String sConfigFilePath)
        {
            if (sConfigFilePath.Trim().Length == 0)
            {
                return null;
            }
            String[] sCmd = LoadFile(sConfigFilePath);
            ArrayList sList = new System.Collections.ArrayList();
            foreach (String sCommand in sCmd)
            {
                if (sCommand.Trim().Length <= 0 || sCommand.IndexOf("//") == 0)
                {
                    continue;
                }
                String sTemp = sCommand;
                // Unlike the check in Format, this search is case-sensitive.
                int nPrefix = sCommand.IndexOf("$PFST");
                if (nPrefix != -1)
                {
                    // Drops the prefix, its comma and what stands before it, so "  $PFST,A,1"
                    // becomes "A,1" and the prefix is not doubled.
                    sTemp = sCommand.Substring(Math.Min(sCommand.Length, nPrefix + 6));
                }
                sList.Add("$PFST," + sTemp + Environment.NewLine);
            }
            return (String[])sList.ToArray(typeof(String));
        }

        internal static String[] LoadFile(String filePath)
        {
            if (File.Exists(filePath)) return File.ReadAllLines(filePath);
            throw new FileNotFoundException(String.Format("File {0} was not found.", filePath));
        }
    }
}
