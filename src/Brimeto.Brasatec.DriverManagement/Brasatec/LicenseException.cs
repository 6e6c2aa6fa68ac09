using System;

namespace Brimeto.Brasatec
{
    /// <summary>
    /// Thrown when a licence is missing, invalid or does not allow a driver.
    /// </summary>
    public class LicenseException : Exception
    {
        /// <summary>
        /// Creates the exception with a message.
        /// </summary>
        public LicenseException(string message) : base(message) { }

        /// <summary>
        /// Creates the exception with a message and the exception that caused it.
        /// </summary>
        public LicenseException(string message, Exception inner) : base(message, inner) { }
    }
}
