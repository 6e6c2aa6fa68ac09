/*
 * Base for V2 application licenses: subclasses supply license group and encrypted license lookups,
 * and this class decides from the group's features whether a sensor driver may load. The ID is
 * read through a delegate on each access. The change notification calls each handler on its own,
 * so a failing handler is logged and the rest still run.
 */
using System;
using System.Linq;
using Brimeto.Licensing.V2;

namespace Brimeto.Brasatec.DriverManagement
{
  /// <summary>
  /// The application license implementation
  /// </summary>
  internal abstract class ApplicationLicenseV2Base : IApplicationLicenseV2
  {
    /// <summary>
    /// May be null, in which case BrimetoId returns null.
    /// </summary>
    Func<string> _getBrimetoId;

    protected ApplicationLicenseV2Base(
      Func<string> getBrimetoId)
    {
      this._getBrimetoId = getBrimetoId;
    }

    public abstract ILicenseGroup GetLicenseGroup(
      string applicationId);

    public abstract string GetEncryptedLicense(string applicationId);

    #region IApplicationLicense

    public string ApplicationId
    {
      get;
      protected set;
    }

    public string HostSerialNumber
    {
      get;
      protected set;
    }

    //----------------------------------------------------------------------------------------------
    // Feature-based license enforcements

    public bool IsSensorDriverAllowed(string sensorModel)
    {
      // Models that the director exempts are allowed without looking up a license group at all.
      if (!LicenseDirector.NeedsLicenseCheck(this.ApplicationId, sensorModel))
      {
        return true;
      }
      var licenseGroup = this.GetLicenseGroup(ApplicationId);
      if (licenseGroup == null)
      {
        return false;
      }

      // Catalyst receivers are licensed by their own feature.
      if (sensorModel == "BrimetoCatalyst")
      {
        if (licenseGroup.HasExpired)
        {
          return false;
        }

        // A Catalyst model is allowed when the group has not expired and at least one of its
        // licenses carries the Receiver.Catalyst feature.
        var catalystFeatures = licenseGroup
          .Licenses
          .Select(x => x.GetLicenseFeature("Receiver.Catalyst"))
          .Where(x => x != null);

        return catalystFeatures.Any();
      }
      
      if (licenseGroup.HasExpired)
      {
        return false;
      }

      // SingleOrDefault throws if more than one license in the group carries the device type
      // feature, and gives null if none does.
      var sensorFeature = licenseGroup
        .Licenses
        .Select(x => x.GetLicenseFeature("TPSDK.BRASATEC.DeviceType"))
        .Where(x => x != null)
        .SingleOrDefault();

      if (sensorFeature == null)
      {
        return false;
      }

      var drivers = sensorFeature.GetDataField("Drivers");
      // A model is allowed only when it is named in the feature's Drivers field; a missing field
      // refuses it.
      return drivers == null ? false :drivers.Contains(sensorModel);
    }

    /// <summary>
    /// Returns Brimeto profile associated with Logged In Tough Device
    /// </summary>
    public string BrimetoId { get { return this._getBrimetoId == null ? null : this._getBrimetoId();} }

    #endregion

    /// <summary>
    /// TLM/TLS chages a file while logged in. We may have an open reference to that file
    /// while we are logged in.
    /// </summary>
    public event EventHandler LicenseFileChangedNotification;

    public Func<string> GetCorrectionUserSettings
    {
      get;
      protected set;
    }

    public Func<string,string> SyncGeoidFile
    {
      get;
      protected set;
    }

    protected void OnLicenseFileChangedNotification()
    {
      // Copying the field first keeps the delegate from turning null if a handler is removed
      // between the check and the loop.
      var del = LicenseFileChangedNotification; 
      if (del != null)
      {
        foreach (Delegate handler in del.GetInvocationList())
        {
          try
          {
            handler.DynamicInvoke(this, EventArgs.Empty);
          }
          catch (Exception ex)
          {
            DriverManager.LogError("SyncFileCheck- Failed to call instrument method {0}", ex.Message);
          }
        }
      }
    }
  }
}
