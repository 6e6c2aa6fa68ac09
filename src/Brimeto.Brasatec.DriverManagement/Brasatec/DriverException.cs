using System;

namespace Brimeto.Brasatec
{
    /// <summary>
    /// Thrown when the driver manager is used in a way it does not support.
    /// </summary>
    public class DriverException : Exception
    {
        /// <summary>
        /// Creates the exception with a message and an error code, kept as the <see cref="Exception.HResult"/>.
        /// </summary>
        public DriverException(string message, int code) : base(message)
        {
            HResult = code;
        }
    }
}
