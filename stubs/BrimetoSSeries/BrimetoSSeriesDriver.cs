// Stand-in for a Brimeto S-Series total-station driver. No instrument can be had here:
// the driver only describes itself and keeps the licence the driver manager hands it.
using Brimeto.Brasatec.DriverManagement;

namespace Brimeto.Brasatec.Drivers.SSeries
{
    /// <summary>
    /// Describes the S-Series driver.
    /// </summary>
    public class BrimetoSSeriesInformation : IDriverInformation
    {
        /// <inheritdoc/>
        public string UniqueId => "Brimeto.Brasatec.Drivers.SSeries";

        /// <inheritdoc/>
        public string Version => DriverVersion.SdkVersion;

        /// <inheritdoc/>
        public string DisplayName => "Brimeto S-Series";

        /// <inheritdoc/>
        public string LicenseName => "BrimetoSSeries";
    }

    /// <summary>
    /// The S-Series driver, created by the driver manager.
    /// </summary>
    [SensorDriver(typeof(BrimetoSSeriesInformation))]
    public class BrimetoSSeriesDriver : IDriver
    {
        internal BrimetoSSeriesDriver(IApplicationLicense license)
        {
            License = license;
        }

        /// <inheritdoc/>
        public IDriverInformation Information { get; } = new BrimetoSSeriesInformation();

        /// <summary>
        /// The licence the driver manager handed to the driver.
        /// </summary>
        public IApplicationLicense License { get; private set; }
    }
}
