// Stand-in for the maker's TLS (V2) licensing (Brimeto.Licensing.V2), which no registry serves.
// It holds no key and verifies nothing, so it gives no licence group and no encrypted licence.
using System;
using System.Collections.Generic;
using System.IO;

namespace Brimeto.Licensing.V2
{
    /// <summary>
    /// TLS licensing by Brimeto ID.
    /// </summary>
    public interface ILicensing
    {
        /// <summary>
        /// The serial number of this host.
        /// </summary>
        SerialNumber SerialNumber { get; }

        /// <summary>
        /// Logs the Brimeto user in.
        /// </summary>
        Session Login(string brimetoId);

        /// <summary>
        /// The licence group of the user for the application; null when there is none.
        /// </summary>
        ILicenseGroup GetLicenseGroup(Session session, string applicationId);

        /// <summary>
        /// The encrypted licence (JWE) of the user for the application; null when there is none.
        /// </summary>
        string GetJWE(Session session, string applicationId);

        /// <summary>
        /// The last-write time, in ticks, of the application's licence file; 0 when there is none.
        /// </summary>
        long GetLastModified(Session session, string applicationId);
    }

    /// <summary>
    /// A Brimeto user's session.
    /// </summary>
    public class Session
    {
        internal Session(string brimetoId)
        {
            BrimetoId = brimetoId;
        }

        internal string BrimetoId { get; private set; }
    }

    /// <summary>
    /// The licences of a user for an application.
    /// </summary>
    public interface ILicenseGroup
    {
        /// <summary>
        /// Whether the licences have expired.
        /// </summary>
        bool HasExpired { get; }

        /// <summary>
        /// The licences.
        /// </summary>
        IEnumerable<ILicense> Licenses { get; }
    }

    /// <summary>
    /// A licence.
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// The feature of the given name; null when the licence has none.
        /// </summary>
        ILicenseFeature GetLicenseFeature(string name);
    }

    /// <summary>
    /// A licensed feature.
    /// </summary>
    public interface ILicenseFeature
    {
        /// <summary>
        /// The value of the given data field; null when there is none.
        /// </summary>
        string GetDataField(string name);
    }

    class Licensing : ILicensing
    {
        public SerialNumber SerialNumber { get; } = new SerialNumber();

        public Session Login(string brimetoId)
        {
            return new Session(brimetoId);
        }

        public ILicenseGroup GetLicenseGroup(Session session, string applicationId)
        {
            return null;
        }

        public string GetJWE(Session session, string applicationId)
        {
            return null;
        }

        public long GetLastModified(Session session, string applicationId)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Brimeto", "Licenses", applicationId);
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks : 0;
        }
    }
}
