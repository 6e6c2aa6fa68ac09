/*
 * Builds the V1 license for one application from a license file that has already been verified.
 * The constructor finds the product entry for the ID and refuses a missing or expired one. Driver
 * checks then read the sensor drivers that entry lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Brasatec.DriverManagement;

namespace Brimeto.Licensing.Internal
{
  internal class AppLicense
  {
    readonly LicenseFile _LicenseFile;
    readonly ProductLicense _ProductLicense;
    readonly bool _developer;
    /// <summary>
    /// Matching this fixed application ID makes IsSensorDriverAllowed return true for every
    /// non-empty model.
    /// </summary>
    static string _developerId = "dd151e93-0b8c-4148-ba41-0406ae6383cd";

    public AppLicense(LicenseFile licenseFile, string applicationId, string hostSerialNumber)
    {
      this._LicenseFile = licenseFile;
      this.HostSerialNumber = hostSerialNumber;

      this._ProductLicense = this._LicenseFile.ExtractProductLicense(applicationId);

      if (this._ProductLicense == null)
      {
        throw new Exception("Invalid application id for given license file.");
      }

      // An entry with no expiration element gets DateTime.MaxValue from the license file and so
      // never expires.
      if (this._ProductLicense.Expiration < DateTime.UtcNow)
      {
        throw new Exception("The license is expired.");
      }

      this._developer = (applicationId == _developerId);
    }

    #region "IApplicationLicense"

    public string ApplicationId
    {
      get { return this._ProductLicense.ApplicationId; }
    }

    public string HostSerialNumber { get; private set; }

    public bool IsSensorDriverAllowed(string sensorModel)
    {
      if (string.IsNullOrEmpty(sensorModel))
      {
        throw new ArgumentNullException("sensorModel", "The sensor model must not be null or empty.");
      }

      if (this._developer)
      {
        return true;
      }

      if (!LicenseDirector.NeedsLicenseCheck(this.ApplicationId, sensorModel))
      {
        return true;
      }

      // Names in the list are already mapped to current model names by ProductLicense.
      IList<string> allowedModels = this._ProductLicense.GetSensorDrivers();

      // No sensor drivers listed in the license and the product requires no license.
      if (allowedModels.Count == 0 && LicenseDirector.IsNoLicenseRequired(this.ApplicationId))
      {
        return true;
      }

      // Matching ignores case, so "abc" matches a licensed "ABC".
      return allowedModels.Contains(sensorModel, new OrdinalIgnoreCaseComparer());
    }

    /// <summary>
    /// Returns true for every input; the same holds for IsSensorFeatureAllowed.
    /// </summary>
    public bool IsSensorTypeAllowed(string sensorType)
    {
      return true;
    }

    public bool IsSensorFeatureAllowed(string sensorFeature)
    {
      return true;
    }

    class OrdinalIgnoreCaseComparer : IEqualityComparer<string>
    {
      public bool Equals(string x, string y)
      {
        return x.Equals(y, StringComparison.OrdinalIgnoreCase);
      }

      public int GetHashCode(string obj)
      {
        return obj.GetHashCode();
      }
    }

    #endregion
  }
}
