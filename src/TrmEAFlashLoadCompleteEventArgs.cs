/*
 * Holds an integer exit code and a message, both set once by the constructor and exposed through
 * read-only properties. The class has no base class.
 */
using System;

namespace Pelvotra.Manager
{
    public class TrmEAFlashLoadCompleteEventArgs
    {
        private int _exitCode;
        private String _message;

        /// <summary>
        /// The message is stored as given, including null.
        /// </summary>
        public TrmEAFlashLoadCompleteEventArgs(int exitCode, String message)
        {
            _exitCode = exitCode;
            _message = message;
        }

        /// <summary>
        /// The message
        /// </summary>
        public String Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// The exit code
        /// </summary>
        public int ExitCode
        {
            get
            {
                return _exitCode;
            }
        }
    }
}
