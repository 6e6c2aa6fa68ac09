// Stand-in for the maker's licence-file (V1) licensing (Brimeto.Licensing.V1), which no registry serves.
// It holds no key and verifies nothing, so it finds no licence file.
namespace Brimeto.Licensing.V1
{
    /// <summary>
    /// The outcome of a licensing request.
    /// </summary>
    public enum Status
    {
        Success,
        InvalidArgument,
        LicenseFileInvalid,
        SerialNumberInvalid,
        SignatureInvalid,
        FileNotFound,
    }

    /// <summary>
    /// Licence-file licensing.
    /// </summary>
    public interface ILicensing
    {
        /// <summary>
        /// The serial number of this host.
        /// </summary>
        SerialNumber SerialNumber { get; }

        /// <summary>
        /// The licence file of this host.
        /// </summary>
        DefaultLicense DefaultLicense { get; }
    }

    /// <summary>
    /// The licence file of this host.
    /// </summary>
    public class DefaultLicense
    {
        /// <summary>
        /// The text of the verified licence file; none here.
        /// </summary>
        public string License
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the licence file could be loaded and verified; never here.
        /// </summary>
        public Status Status
        {
            get { return Status.FileNotFound; }
        }
    }

    class Licensing : ILicensing
    {
        public SerialNumber SerialNumber { get; } = new SerialNumber();

        public DefaultLicense DefaultLicense { get; } = new DefaultLicense();
    }
}
