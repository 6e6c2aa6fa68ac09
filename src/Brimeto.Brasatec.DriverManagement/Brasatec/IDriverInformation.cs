namespace Brimeto.Brasatec
{
    /// <summary>
    /// Describes a sensor driver. Implementations need a public parameterless constructor.
    /// </summary>
    public interface IDriverInformation
    {
        /// <summary>
        /// Identifies the driver; equal drivers share the unique id and version.
        /// </summary>
        string UniqueId { get; }

        /// <summary>
        /// The version of the driver.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// The name shown to the user.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The name under which the driver is licensed.
        /// </summary>
        string LicenseName { get; }
    }
}
