using System;
using System.Text;

namespace Pelvotra.KeyManager
{
    /// <summary>
    /// RC4 stream cipher over a byte buffer. The same keystream encrypts and decrypts, so the
    /// licence key file and the update-server request are read and written with one engine.
    /// </summary>
    public class RC4Engine
    {
        #region Fields

        private string m_sEncryptionKey = string.Empty;
        private byte[] m_byteInput;
        private byte[] m_byteOutput;

        #endregion

        #region Properties

        /// <summary>
        /// The key as text; its ASCII bytes seed the cipher.
        /// </summary>
        public string EncryptionKey
        {
            get { return m_sEncryptionKey; }
            set { m_sEncryptionKey = value; }
        }

        public byte[] ByteInput
        {
            get { return m_byteInput; }
            set { m_byteInput = value; }
        }

        /// <summary>
        /// The result of the last Encrypt or Decrypt.
        /// </summary>
        public byte[] ByteOutput
        {
            get { return m_byteOutput; }
        }

        /// <summary>
        /// ByteOutput read as ASCII text, e.g. the "IMEI=...\r\nDate=..." lines of a key file.
        /// </summary>
        public string InClearText
        {
            get { return m_byteOutput == null ? string.Empty : Encoding.ASCII.GetString(m_byteOutput); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false, leaving ByteOutput empty, when there is no key or no input.
        /// </summary>
        public bool Encrypt()
        {
            return Transform();
        }

        public bool Decrypt()
        {
            return Transform();
        }

        private bool Transform()
        {
            m_byteOutput = null;
            if (string.IsNullOrEmpty(m_sEncryptionKey) || m_byteInput == null || m_byteInput.Length == 0)
            {
                return false;
            }

            byte[] key = Encoding.ASCII.GetBytes(m_sEncryptionKey);
            byte[] state = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                state[i] = (byte)i;
            }
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + state[i] + key[i % key.Length]) & 0xFF;
                Swap(state, i, j);
            }

            m_byteOutput = new byte[m_byteInput.Length];
            for (int n = 0, i = 0, j = 0; n < m_byteInput.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + state[i]) & 0xFF;
                Swap(state, i, j);
                m_byteOutput[n] = (byte)(m_byteInput[n] ^ state[(state[i] + state[j]) & 0xFF]);
            }
            return true;
        }

        private static void Swap(byte[] state, int i, int j)
        {
            byte temp = state[i];
            state[i] = state[j];
            state[j] = temp;
        }

        #endregion
    }
}
