/*
 * Exception type that driver loading and registration throw, offering the three usual exception
 * constructors.
 */
using System;

namespace Brimeto.Brasatec.DriverManagement
{
    public class InvalidDriverException : Exception
    {
        public InvalidDriverException() { }
        public InvalidDriverException(string message) : base(message) { }
        public InvalidDriverException(string message, Exception inner) : base(message, inner) { }
    }
}
