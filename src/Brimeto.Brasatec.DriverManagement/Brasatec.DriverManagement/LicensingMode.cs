namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// The licensing scheme a driver manager runs under.
    /// </summary>
    public enum LicensingMode
    {
        /// <summary>
        /// Licence-file licensing.
        /// </summary>
        V1,

        /// <summary>
        /// TLS licensing by Brimeto ID.
        /// </summary>
        V2,

        /// <summary>
        /// TLS licensing, connected.
        /// </summary>
        V2Connected,

        /// <summary>
        /// TLS licensing, offline.
        /// </summary>
        V2Offline,
    }
}
