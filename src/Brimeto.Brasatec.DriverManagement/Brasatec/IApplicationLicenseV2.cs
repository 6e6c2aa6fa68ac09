using System;
using Brimeto.Licensing.V2;

namespace Brimeto.Brasatec
{
    /// <summary>
    /// The TLS (V2) licence of the host application, as drivers see it.
    /// </summary>
    public interface IApplicationLicenseV2 : IApplicationLicense
    {
        /// <summary>
        /// The licence group of the logged in Brimeto user for the application.
        /// </summary>
        ILicenseGroup GetLicenseGroup(string applicationId);

        /// <summary>
        /// The encrypted licence (JWE) of the logged in Brimeto user for the application.
        /// </summary>
        string GetEncryptedLicense(string applicationId);

        /// <summary>
        /// The Brimeto id of the logged in user.
        /// </summary>
        string BrimetoId { get; }

        /// <summary>
        /// Raised when the licence file changes while the user is logged in.
        /// </summary>
        event EventHandler LicenseFileChangedNotification;

        /// <summary>
        /// Returns the CorrectionHub settings of the logged in user.
        /// </summary>
        Func<string> GetCorrectionUserSettings { get; }

        /// <summary>
        /// Returns the fully-qualified path of a geoid file.
        /// </summary>
        Func<string, string> SyncGeoidFile { get; }
    }
}
