// Stand-in for the DES helper that reveals the FTP password stored in the program's .config.
// That password is hidden from readers of the config on purpose and is not decoded here: this
// stand-in hands the stored text back unchanged, so the config of this build holds it as is.
using System;

namespace Pelvotra.Manager
{
    public class SymmCrypto
    {
        public enum SymmProvEnum { DES }

        public SymmCrypto(SymmProvEnum eProvider)
        {
        }

        /// <summary>
        /// Returns sSource as it is stored; the key is not used.
        /// </summary>
        public string Decrypting(string sSource, string sKey)
        {
            return sSource;
        }
    }
}
