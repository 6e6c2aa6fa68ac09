/*
 * Exposes an AppLicense through IApplicationLicense by passing each member straight through, and
 * turns construction failures into LicenseException.
 */
using Brimeto.Licensing.Internal;

namespace Brimeto.Brasatec
{
  /// <summary>
  /// The application license implementation
  /// </summary>
  internal class ApplicationLicense : IApplicationLicense
  {
    AppLicense _license;

    public ApplicationLicense(LicenseFile licenseFile, string applicationId, string hostSerialNumber)
    {
      try
      {
        this._license = new AppLicense(licenseFile, applicationId, hostSerialNumber);
      }
      catch (LicenseException)
      {
        throw;
      }
      catch (System.Exception e)
      {
        // AppLicense reports a missing product or an expired license with a plain Exception, so
        // callers receive those as LicenseException with only the message kept.
        throw new LicenseException(e.Message);
      }
    }

    #region IApplicationLicense

    public string ApplicationId
    {
      get { return this._license.ApplicationId; }
    }

    public string HostSerialNumber
    {
      get { return this._license.HostSerialNumber; }
    }

    public bool IsSensorDriverAllowed(string sensorModel)
    {
      return this._license.IsSensorDriverAllowed(sensorModel);
    }

    #endregion
  }
}
