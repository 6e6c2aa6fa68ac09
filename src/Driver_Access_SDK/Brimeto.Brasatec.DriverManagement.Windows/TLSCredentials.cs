namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// Used to initialize a brimeto driver manager
    /// </summary>
    public class TLSCredentials : IIsvDetails
    {
        /// <summary>
        /// Initialize a TLS driver manager
        /// </summary>
        public TLSCredentials(string brimetoId, string applicationId, string packageName, string[] fingerprints) {
            // Values are stored without validation. BrimetoId may be set later through
            // SetBrimetoUser.
            BrimetoId = brimetoId;
            ApplicationId = applicationId;
            PackageName = packageName;
            Fingerprints = fingerprints;
        }

        /// <summary>
        /// Throws on every read, so code working with IIsvDetails must not read IsvName from TLS
        /// credentials.
        /// </summary>
        public string IsvName => throw new System.InvalidOperationException();

        /// <summary>
        /// ISV Application ID. Allocated to individual ISV by Brimeto.
        /// </summary>
        public string ApplicationId { get; private set; }

        /// <summary>
        /// TLS Brimeto ID, used to identify user for TLS v2 access.
        /// </summary>
        public string BrimetoId { get; set; }

        /// <summary>
        /// APK info extracted from application signatures
        /// </summary>
        public string PackageName { get; private set; }

        /// <summary>
        /// Certificate fingerprints extracted from application signatures
        /// </summary>
        public string[] Fingerprints { get; private set; }
    }
}
