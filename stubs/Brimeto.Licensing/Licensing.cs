// Stand-in for the maker's licensing service (Brimeto.Licensing), which no registry serves.
// It holds no key and verifies nothing, so every licence request is refused.
using System;

namespace Brimeto.Licensing
{
    /// <summary>
    /// Creates the licensing services.
    /// </summary>
    public static class LicensingFactory
    {
        /// <summary>
        /// Creates the licence-file (V1) licensing.
        /// </summary>
        public static V1.ILicensing CreateV1Licensing()
        {
            return new V1.Licensing();
        }

        /// <summary>
        /// Creates the TLS (V2) licensing.
        /// </summary>
        public static V2.ILicensing CreateV2Licensing()
        {
            return new V2.Licensing();
        }
    }

    /// <summary>
    /// The serial number of this host: its host name.
    /// </summary>
    public class SerialNumber
    {
        /// <summary>
        /// The serial number.
        /// </summary>
        public string Serial
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Whether the serial number could be read.
        /// </summary>
        public V1.Status Status
        {
            get { return V1.Status.Success; }
        }
    }
}
