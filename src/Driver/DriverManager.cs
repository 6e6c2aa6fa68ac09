/*
 * Manages driver assemblies under one of two licensing schemes, chosen by the credentials type:
 * TLSCredentials selects V2 and any other details select V1. The constructor gives the base class
 * CreateApplicationLicense and CreateConfigFilePath as factories, sets the mode and attaches the
 * default handlers. Those handlers also log the SDK version and host serial when a log directory
 * exists. RegisterDriverAssembly caches the assembly, gets driver information from the base, then
 * builds each driver and raises NewDriver for it; RefreshLicense rebuilds the license and
 * registers the cached assemblies again. The licensing back end is created lazily, at most once
 * per instance, and every log write goes through one static lock.
 */
using System;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Linq;
using Brimeto.Licensing;
using Brimeto.Licensing.V1;

namespace Brimeto.Brasatec.DriverManagement
{
  /// <summary>
  /// Driver Management class providing services for managing Brasatec Drivers.
  /// </summary>
  public class DriverManager : DriverManagerBase
  {
    /// <summary>
    /// Created by LoadILicensing; at most one of these two fields is ever set per instance, because
    /// that method returns early once either is non-null.
    /// </summary>
    Brimeto.Licensing.V1.ILicensing _licensingV1;
    Brimeto.Licensing.V2.ILicensing _licensingV2;
    /// <summary>
    /// Shared by all instances so that appends from different threads are not interleaved in the
    /// log file.
    /// </summary>
    static object _logLock;
    const string DriverManagerLogTag = nameof(DriverManager);


    /// <summary>
    /// Driver Manager constructor.
    /// </summary>
    /// <param name="isvDetails"></param>
    public DriverManager(IIsvDetails isvDetails)
        : base(isvDetails)
    {
      this.AppLicenseCreator = CreateApplicationLicense;
      this.ConfigFilePathCreator = CreateConfigFilePath;
      // Must be set before AddDefaultEventHandlers runs, because that method logs the mode; a
      // TLSCredentials argument gives V2 and any other type gives V1.
      this.LicensingMode = isvDetails is TLSCredentials ? LicensingMode.V2 : LicensingMode.V1;
      this.AddDefaultEventHandlers();
    }

    /// <summary>
    /// Takes the first line of a fixed-name file in the temp folder as the log directory and
    /// creates that directory if needed; a missing file or any failure returns an empty string,
    /// which turns logging off in LogToFile.
    /// </summary>
    static string GetLogPathFromMagicFile()
    {
      try
      {
        string magicFilePath = Path.Combine(Path.GetTempPath(), "BRASATECLogFilePath.txt");
        if (File.Exists(magicFilePath))
        {
          using (StreamReader sr = new StreamReader(File.Open(magicFilePath, FileMode.Open)))
          {
            // An empty file gives a null line, so CreateDirectory throws and the catch returns an
            // empty string.
            string logFilePath = sr.ReadLine();
            if (!Directory.Exists(logFilePath))
              Directory.CreateDirectory(logFilePath);

            return logFilePath;
          }
        }
      }
      catch (Exception)
      {
        return string.Empty;
      }
      return string.Empty;
    }
    /// <summary>
    /// Reads the log file path from the magic file when required.
    /// </summary>
    static DriverManager()
    {
      _logLock = new object();

      // Runs once per process, before first use, and only fills the path when nothing has already
      // set it on the base class.
      if (string.IsNullOrEmpty(DriverManagerBase.DriverLogFilePath))
      {
        DriverManagerBase.DriverLogFilePath = GetLogPathFromMagicFile(); // Provide magic file path.
      }
    }

    /// <summary>
    /// Writes nothing unless the log directory is set and exists; each line holds a millisecond
    /// timestamp, the type, the class tag and the message, and write failures are swallowed.
    /// </summary>
    private static void LogToFile(string type, string msg)
    {
      if (!string.IsNullOrEmpty(DriverManagerBase.DriverLogFilePath) && Directory.Exists(DriverManagerBase.DriverLogFilePath))
      {
        string logString = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}| DriverManager| {2}{3}", DateTime.Now, type, msg, Environment.NewLine);
        lock (_logLock)
        {
          try
          {
            using (StreamWriter log = File.AppendText(LogFile))
            {
              log.Write(logString);
            }
          }
          catch (Exception) { /* Do not show exceptions on UI since this is just for logging. */ }
        }
      }
    }

    /// <summary>
    /// Failures for single drivers are logged and skipped, so one bad driver does not stop the
    /// rest; failures while caching or registering go to the outer catch.
    /// </summary>
    public override IDriverInformation[] RegisterDriverAssembly(Assembly assembly)
    {
      if (assembly == null)
        throw new ArgumentNullException("Assembly");

      // Starts as an empty array, so a failure that is swallowed still leaves the caller with a
      // non-null result unless registration set it otherwise.
      var driverInformations = new IDriverInformation[0];
      try
      {
        this.CacheAssembly(assembly);
        driverInformations = this.RegisterDriverAssemblyInternal(assembly);

        foreach (var driverInformation in driverInformations)
        {
          try
          {
            var driver = this.CreateDriver(driverInformation);
            this.OnNewDriver(driver);
          }
          catch (Exception ex)
          {
            LogError("CreateDriver exception:{0}", ex.Message);
          }
        }
      }
      catch (Exception ex)
      {
        LogError("RegisterDriverAssembly exception:{0}", ex.Message);
        TLSCredentials tlsCred = _isvDetails as TLSCredentials;
        // A login without an ID only reports the failure when no license is required.
        if (tlsCred == null || !string.IsNullOrEmpty(tlsCred.BrimetoId) || LicenseDirector.IsNoLicenseRequired(this._isvDetails.ApplicationId))
        {
          // Handlers see the exception before it is rethrown; in the one swallowed case, TLS
          // credentials with no ID for an app that needs a license, the method falls through and
          // returns driverInformations as it stood.
          this.OnLicenseException(ex);
          throw ex;
        }
      }

      return driverInformations;
    }

    /// <summary>
    /// Does nothing if a back end already exists; null details leave both fields null, which is why
    /// GetHostSerial can report "Unknown".
    /// </summary>
    private void LoadILicensing()
    {
      if (_licensingV1 != null || _licensingV2 != null)
      {
        return;
      }

      if (this._isvDetails is TLSCredentials)
      {
        _licensingV2 = LicensingFactory.CreateV2Licensing();
      }
      else if (this._isvDetails != null)
      {
        _licensingV1 = LicensingFactory.CreateV1Licensing();
      }
    }

    public override string GetHostSerial()
    {
      this.LoadILicensing();
      if (_licensingV1 != null)
      {
        return this._licensingV1.SerialNumber.Serial;
      }
      else if (_licensingV2 != null)
      {
        return this._licensingV2.SerialNumber.Serial;
      }
      return "Unknown";
    }

    // This is in a seperate method because the add from here prevents the garbage collector from
    // releasing the object which prevents testability.
    protected sealed override void AddDefaultEventHandlers()
    {
      this.LicenseException += this.LogLicenseException;
      this.NewDriver += OnNewDriver;
      try
      {
        // Calling GetHostSerial here loads the licensing back end during construction, but only
        // when a log directory exists; the line logged reads like "V2 " followed by the serial.
        if (!string.IsNullOrEmpty(DriverManagerBase.DriverLogFilePath) && Directory.Exists(DriverManagerBase.DriverLogFilePath))
        {
          LogInfo("TPSDK Version " + DriverVersion.SdkVersion);
          string serialInfo = this.LicensingMode + " " + this.GetHostSerial();
          LogInfo("Device Serial " + serialInfo);
        }
      }
      catch (Exception ex)
      {
        // Any failure, including a back end that fails to load, is logged rather than thrown, so
        // construction still succeeds.
        LogError("{0}", ex.Message);
      }
    }

    /// <summary>
    /// Handles the event (in the generic sense) of the firmware license becoming available or expiring.
    /// </summary>
    protected override void RefreshLicense()
    {
      // The new license is stored before the cached assemblies are registered again, so that pass
      // runs after the license change.
      this._applicationLicense = CreateApplicationLicense(this._isvDetails);
      RegisterCachedDriverAssemblies();
    }

    internal static string CreateConfigFilePath()
    {
      // With a friendly name of "App.exe", the result is the executing assembly's directory joined
      // with "App.exe.config".
      string applicationName = AppDomain.CurrentDomain.FriendlyName;

      var configLoc = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), applicationName + ".config");
      // May need to strip the leading "file:" From the UNC URL.
      if (configLoc.StartsWith("file:"))
      {
        return configLoc.Substring(6); // strips "file:" and the following separator.
      }
      return configLoc;
    }
    
    /// <summary>
    /// Factory method for creating an instance of the InstrumentManagement.ApplicationLicense type.
    /// </summary>
    /// <param name="isvDetails">The details of the application.</param>
    /// <returns>the Application license info object</returns>
    internal IApplicationLicense CreateApplicationLicense(IIsvDetails isvDetails)
    {
      // The no-license cases are checked first: TLS credentials with an empty ID, or other details
      // whose app needs no license, get a NoLicenseLicense and never load the back end.
      TLSCredentials isvDetailsTLS = isvDetails as TLSCredentials;
      if (isvDetailsTLS != null)
      {
        if(String.IsNullOrEmpty(isvDetailsTLS.BrimetoId))
        {
          // Both no-license branches pass the same fixed identifier.
          return new DriverManagerBase.NoLicenseLicense(isvDetails.ApplicationId, "F73D10BA-7866-4a45-8C8F-3211698003C6");
        }
      }
      else
      {
        if( LicenseDirector.IsNoLicenseRequired(isvDetails.ApplicationId))
        {
          return new DriverManagerBase.NoLicenseLicense(isvDetails.ApplicationId, "F73D10BA-7866-4a45-8C8F-3211698003C6");
        }
      }
      this.LoadILicensing();
      TLSCredentials cred = isvDetails as TLSCredentials;
      if (cred != null)
      {
        // Each delegate logs in again with the ID current at the moment of the call, so license
        // queries follow later ID changes; the host serial, however, is read only once, here.
        return new TLSApplicationLicense(
          ()=> cred.BrimetoId,
          (string appId)=>this._licensingV2.GetLicenseGroup(this._licensingV2.Login(cred.BrimetoId), appId),
          (string appId) => this._licensingV2.GetJWE(this._licensingV2.Login(cred.BrimetoId), appId),
          (string appId) => this._licensingV2.GetLastModified(this._licensingV2.Login(cred.BrimetoId), appId),
          cred.ApplicationId,
          this._licensingV2.SerialNumber.Serial,
          // These are the folder names which TLS uses.
          System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));
      }
      
      Brimeto.Licensing.Internal.LicenseFile license;
      try
      {
        // The LicenseFile constructor loads the default license through the verifier and then
        // checks its serial number, so either failure surfaces here.
        license = new Brimeto.Licensing.Internal.LicenseFile(new V1LicenseVerifier()
        {
          LicensingV1 = this._licensingV1
        });
      }
      catch (LicenseException)
      {
        throw;
      }
      catch (Exception e)
      {
        // Any other failure is rewrapped as LicenseException carrying only the message, so callers
        // have a single exception type to catch.
        throw new LicenseException(e.Message);
      }
      // ApplicationLicense throws if the file has no entry for this application ID or if that
      // entry has expired.
      return new ApplicationLicense(license, isvDetails.ApplicationId, this._licensingV1.SerialNumber.Serial);
    }

    #region log methods
    public static void LogInfo(string format, params object[] args)
    {
      // Arguments that do not fit the format throw FormatException here, before LogToFile's catch
      // is reached.
      LogToFile("Info", string.Format(format, args));
    }

    public static void LogError(string format, params object[] args)
    {
      LogToFile("Error", string.Format(format, args));
    }
    #endregion

    /// <summary>
    /// Verifies the license using Licensing V1
    /// </summary>
    private class V1LicenseVerifier : Brimeto.Licensing.Internal.ILicenseVerifier
    {
      /// <summary>
      /// Must be set before either verifier method is called; CreateApplicationLicense sets it with
      /// an object initializer.
      /// </summary>
      public Brimeto.Licensing.V1.ILicensing LicensingV1 { get; set; }

      /// <summary>
      /// Turns a failed status into a readable exception: FileNotFound with "License file load
      /// failed" gives "License file load failed: License File not found", and any unlisted status
      /// gives the operation text alone.
      /// </summary>
      private static LicenseException MapExceptions(Status status, string operation)
      {
        if (status == Status.InvalidArgument)
        {
          return new LicenseException(string.Format("{0}: invalid args", operation));
        }
        else if (status == Status.LicenseFileInvalid)
        {
          return new LicenseException(string.Format("{0}: License File Invalid", operation));
        }
        else if (status == Status.SerialNumberInvalid)
        {
          return new LicenseException(string.Format("{0}: Invalid Serial Number", operation));
        }
        else if (status == Status.SignatureInvalid)
        {
          return new LicenseException(string.Format("{0}: Invalid Signature", operation));
        }
        else if (status == Status.FileNotFound)
        {
          return new LicenseException(string.Format("{0}: License File not found", operation));
        }
        return new LicenseException(operation);
      }

      public void CheckSerialNumberMatches(XmlDocument license)
      {
        var status =  this.LicensingV1.SerialNumber.Status;
        if (status == Status.Success)
        {
          var serialNumber = this.LicensingV1.SerialNumber.Serial;
          // The path is relative to the root element, so only a direct child named serialnumber is
          // found.
          XmlElement licenseSN = license.DocumentElement.SelectSingleNode("serialnumber") as XmlElement;
          if (licenseSN == null)
          {
            throw new LicenseException("No serial number found in license file.");
          }

          // The comparison ignores case, so "ab12" in the file matches a device serial of "AB12".
          if (!licenseSN.InnerText.Equals(serialNumber, StringComparison.OrdinalIgnoreCase))
          {
            throw new LicenseException("Invalid serial number.");
          }
        }
        else
        {
          throw V1LicenseVerifier.MapExceptions(status, "Serial number check Failed");
        }
      }

      public XmlDocument LoadAndVerifyLicense()
      {
        var doc = new XmlDocument();

        // Only the status is checked here; on success the license text is parsed, and a parse
        // error becomes a LicenseException that keeps the XmlException as its inner exception.
        var status = this.LicensingV1.DefaultLicense.Status;
        if (status == Status.Success)
        {
          try
          {
            doc.LoadXml(this.LicensingV1.DefaultLicense.License);
            return doc;
          }
          catch (XmlException xx)
          {
            throw new LicenseException("License file corrupt.", xx);
          }
        }
        else
        {
          throw V1LicenseVerifier.MapExceptions(status, "License file load failed");
        }
      }
    }

  }
}
