/*
 * Tests ApplicationLicense by feeding it hand-written licence XML through XmlVerifier. Each
 * licence holds one product, and the tests check which ids and expirations make construction throw
 * and which driver names IsSensorDriverAllowed accepts, as set by the SensorDriver tag in the
 * product's application data.
 */
using System.Xml;
using Brimeto.Licensing.Internal;
using Xunit;

namespace Brimeto.Brasatec.DriverManagement.Windows.Tests
{
    public class ApplicationLicenseTests
    {
        const string AppId = "6F1A2B3C-4D5E-4F60-8172-93A4B5C6D7E8";
        const string Elteza = "FC86389A-4601-44DA-8879-EED6460ACDA0";
        const string Developer = "dd151e93-0b8c-4148-ba41-0406ae6383cd";

        /// <summary>
        /// Parses the given XML as it stands and accepts any serial number, so the tests reach the
        /// licence's own parsing without a signed file or a host match.
        /// </summary>
        class XmlVerifier : ILicenseVerifier
        {
            readonly string _xml;

            public XmlVerifier(string xml)
            {
                _xml = xml;
            }

            public XmlDocument LoadAndVerifyLicense()
            {
                var doc = new XmlDocument();
                doc.LoadXml(_xml);
                return doc;
            }

            public void CheckSerialNumberMatches(XmlDocument license) { }
        }

        /// <summary>
        /// The far-future default expiration keeps expiry out of every test except the one that
        /// passes a past date.
        /// </summary>
        static ApplicationLicense License(string applicationId, string guid, string applicationData, string expiration = "2099-12-31")
        {
            var xml = "<license><serialnumber>HOST</serialnumber><product><guid>" + guid + "</guid><type>full</type>" +
                "<expiration>" + expiration + "</expiration><applicationdata>" + applicationData + "</applicationdata></product></license>";
            return new ApplicationLicense(new LicenseFile(new XmlVerifier(xml)), applicationId, "HOST");
        }

        [Fact]
        public void ProductIsFoundByGuidAndRefusedWhenUnknownOrExpired()
        {
            // The guid is in braces and upper case, yet it still matches the lower-cased id, and
            // ApplicationId comes back as it was given.
            var license = License(AppId.ToLowerInvariant(), "{" + AppId + "}", "");
            Assert.Equal(AppId.ToLowerInvariant(), license.ApplicationId);
            Assert.Equal("HOST", license.HostSerialNumber);

            // A product guid that differs from the id throws at construction, and so does a past
            // expiration.
            Assert.Throws<LicenseException>(() => License(Elteza, AppId, ""));
            Assert.Throws<LicenseException>(() => License(AppId, AppId, "", "2001-01-01"));
        }

        [Fact]
        public void SensorDriverListAllowsListedDriversWithOldNamesMapped()
        {
            // Matching ignores case and surrounding spaces. The names SP80 and FOCUS30 allow
            // SpectraPrecisionGNSS and SpectraPrecisionFOCUS30, but not themselves.
            var license = License(AppId, AppId, "|Features:X|SensorDriver:brimetosseries, SP80,FOCUS30|SensorType:TS|");
            Assert.True(license.IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.True(license.IsSensorDriverAllowed("SpectraPrecisionGNSS"));
            Assert.True(license.IsSensorDriverAllowed("SpectraPrecisionFOCUS30"));
            Assert.False(license.IsSensorDriverAllowed("SP80"));
            Assert.False(license.IsSensorDriverAllowed("BrimetoRSeries"));
        }

        [Fact]
        public void EmptyTagAllowsNoDriverWhereNoTagFreesANoLicenseApplication()
        {
            // An empty SensorDriver tag allows nothing, even for Elteza. Having no tag at all
            // allows the driver for Elteza but not for AppId.
            Assert.False(License(Elteza, Elteza, "|SensorDriver:|").IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.True(License(Elteza, Elteza, "").IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.False(License(AppId, AppId, "").IsSensorDriverAllowed("BrimetoSSeries"));
        }

        [Fact]
        public void DeveloperIdAllowsAnyDriver()
        {
            Assert.True(License(Developer, Developer, "|SensorDriver:BrimetoPLT|").IsSensorDriverAllowed("BrimetoSSeries"));
        }
    }
}
