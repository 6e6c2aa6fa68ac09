/*
 * Contract for loading a license as an XML document, verifying it, and checking its serial number.
 */
using System.Xml;

namespace Brimeto.Licensing.Internal
{
    internal interface ILicenseVerifier
    {
        #region Public methods

        XmlDocument LoadAndVerifyLicense();

        void CheckSerialNumberMatches(XmlDocument license);
        #endregion Public methods
    }
}
