using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Brimeto.Licensing.Internal
{
  internal class LicenseFile
  {
    XmlDocument _signedLicense;

    /// <summary>
    /// The document is loaded and verified before the serial check. If either step throws, no
    /// LicenseFile exists.
    /// </summary>
    internal LicenseFile(ILicenseVerifier licenseVerifier)
    {
      this._signedLicense = licenseVerifier.LoadAndVerifyLicense();

      licenseVerifier.CheckSerialNumberMatches(this._signedLicense);
    }

    internal ProductLicense ExtractProductLicense(string appId)
    {
      // A malformed appId throws here. Guid equality is by value, so formatting differences
      // between the argument and the license text do not matter.
      Guid inId = new Guid(appId);

      foreach (XmlElement productNode in this._signedLicense.DocumentElement.SelectNodes("product"))
      {
        XmlElement guidNode = productNode.SelectSingleNode("guid") as XmlElement;
        // Products without a guid element are skipped, but a malformed guid throws. The first
        // matching product is used.
        if (guidNode != null && inId == new Guid(guidNode.InnerText))
        {
          // These are the defaults for missing elements: no type gives None, no activation gives
          // MinValue, no expiration gives MaxValue (never expires), and no applicationdata gives
          // an empty string.
          ProductLicense.LicenseType type = ProductLicense.LicenseType.None;
          DateTime activation = DateTime.MinValue;
          DateTime expiration = DateTime.MaxValue;
          string applicationdata = string.Empty;

          XmlElement typeNode = productNode.SelectSingleNode("type") as XmlElement;
          if (typeNode != null)
          {
            // Matching ignores case. Any unrecognised type text becomes Demo, while a missing type
            // element stays None.
            switch (typeNode.InnerText.ToLower())
            {
              case "timed":
                type = ProductLicense.LicenseType.Timed;
                break;

              case "full":
                type = ProductLicense.LicenseType.Full;
                break;

              default:
                type = ProductLicense.LicenseType.Demo;
                break;
            }
          }

          XmlElement actNode = productNode.SelectSingleNode("activation") as XmlElement;
          if (actNode != null)
          {
            // Invariant culture keeps parsing independent of the host's regional settings.
            // Unparseable text throws.
            activation = DateTime.Parse(actNode.InnerText, CultureInfo.InvariantCulture);
          }

          XmlElement expNode = productNode.SelectSingleNode("expiration") as XmlElement;
          if (expNode != null)
          {
            expiration = DateTime.Parse(expNode.InnerText, CultureInfo.InvariantCulture);
          }
          
          XmlElement appDataNode = productNode.SelectSingleNode("applicationdata") as XmlElement;
          if (appDataNode != null)
          {
            applicationdata = appDataNode.InnerText;
          }

          return new ProductLicense(appId, type, activation, expiration, applicationdata);
        }
      }

      // Null means no product matched. AppLicense turns that into an exception.
      return null;
    }
  }

  internal class ProductLicense
  {
    public ProductLicense(string appId, LicenseType type, DateTime activation, DateTime expiration, string applicationdata)
    {
      this.ApplicationId = appId;
      this.Type = type;
      this.Activation = activation;
      this.Expiration = expiration;
      this.ApplicationData = applicationdata;
    }

    public string ApplicationId { get; private set; }

    public LicenseType Type { get; private set; }

    public DateTime Activation { get; private set; }

    public DateTime Expiration { get; private set; }

    public string ApplicationData { get; private set; }

    /// <summary>
    /// The licensed drivers for the application.
    /// </summary>
    /// <returns>the models of the drivers licensed</returns>
    public IList<string> GetSensorDrivers()
    {
      return this.GetTaggedList("SensorDriver");
    }

    /// <summary>
    /// The types of sensors for which the application is licensed.
    /// </summary>
    /// <returns>the types of sensors licensed</returns>
    public IList<string> GetSensorTypes()
    {
      return this.GetTaggedList("SensorType");
    }

    /// <summary>
    /// The features of sensors for which the application is licensed.
    /// </summary>
    /// <returns>the features of the sensors licensed</returns>
    public IList<string> GetSensorFeatures()
    {
      return this.GetTaggedList("Features");
    }

    /// <summary>
    /// Gets the new sensor driver name if the name in the license file is obsolete.
    /// </summary>
    /// <param name="nameInLicenseFile">The driver name from the license.</param>
    /// <returns>The new name, or the same name if there is no change.</returns>
    string MapToCurrentLicenseName(string nameInLicenseFile)
    {
      switch (nameInLicenseFile)
      {
        case "SP80":
        case "BrimetoSP80":
          return "SpectraPrecisionGNSS";
        case "FOCUS30":
          return "SpectraPrecisionFOCUS30";
        default:
          return nameInLicenseFile;
      }
    }

    /// <summary>
    /// Splits a |tag:zero,one,two| format string into a list ['zero', 'one', 'two'].
    /// </summary>
    /// <param name="tag">The tag that starts the desired sub-string.</param>
    /// <returns>The list of strings.</returns>
    IList<string> GetTaggedList(string tag)
    {
      // Example: "|SensorDriver:SP80, FOCUS30|" gives ["SpectraPrecisionGNSS",
      // "SpectraPrecisionFOCUS30"]. A missing tag gives an empty list, but a tag with no value
      // gives ["nolicense"].
      string substring = this.GetTaggedSubstring(tag);
      if (string.IsNullOrEmpty(substring))
      {
        return new List<string>();
      }

      IList<string> list = new List<string>();
      string[] parts = substring.Split(new char[] { ',' });
      foreach (string part in parts)
      {
        list.Add(this.MapToCurrentLicenseName(part.Trim()));
      }

      return list;
    }

    /// <summary>
    /// Gets a |tag:val| value from the application data string
    /// </summary>
    string GetTaggedSubstring(string tag)
    {
      tag = "|" + tag + ":";
      int tagStart = this.ApplicationData.IndexOf(tag);
      if (tagStart == -1)
      {
        return string.Empty;
      }

      // The search starts after the tag's leading bar. The value runs to the next bar, or to the
      // end of the string when there is none.
      int tagEnd = this.ApplicationData.IndexOf('|', tagStart + 1);
      if (tagEnd == -1)
      {
        tagEnd = this.ApplicationData.Length;
      }

      // Example: in "|SensorDriver:A,B|", the tag has length 14, tagStart is 0 and tagEnd is 17,
      // which yields Substring(14, 3), i.e. "A,B".
      string substring = this.ApplicationData.Substring(tagStart + tag.Length, tagEnd - tagStart - tag.Length);
      if (string.IsNullOrEmpty(substring))
      {
        substring = "nolicense";
      }

      return substring;
    }

    public enum LicenseType
    {
      Full,
      Timed,
      Demo,
      None
    }

  }
}
