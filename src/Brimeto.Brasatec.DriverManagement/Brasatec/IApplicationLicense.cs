namespace Brimeto.Brasatec
{
    /// <summary>
    /// The licence of the host application, handed to each driver's constructor.
    /// </summary>
    public interface IApplicationLicense
    {
        /// <summary>
        /// The application id the licence is for.
        /// </summary>
        string ApplicationId { get; }

        /// <summary>
        /// The serial number of the host the licence is for.
        /// </summary>
        string HostSerialNumber { get; }

        /// <summary>
        /// Whether the licence allows the driver with the given licence name.
        /// </summary>
        bool IsSensorDriverAllowed(string sensorModel);
    }
}
