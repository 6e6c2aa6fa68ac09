/*
 * Checks LicenseDirector's static decisions: which application ids need no licence, and which
 * driver licence names still need a check for a given application.
 */
using Brimeto.Brasatec.DriverManagement;
using Xunit;

namespace Brimeto.Brasatec.DriverManagement.Windows.Tests
{
    public class LicenseDirectorTests
    {
        const string Elteza = "FC86389A-4601-44DA-8879-EED6460ACDA0";
        const string NoLicense = "F73D10BA-7866-4a45-8C8F-3211698003C6";
        const string Unknown = "11111111-2222-3333-4444-555555555555";

        [Fact]
        public void MockDriversNeedNoLicenseForAnyApplication()
        {
            // Mock driver names need no check for any id, and the name is matched regardless of
            // case.
            Assert.False(LicenseDirector.NeedsLicenseCheck(Unknown, "brimetomockts"));
            Assert.False(LicenseDirector.NeedsLicenseCheck(NoLicense, "BrimetoMockGnss"));
        }

        [Fact]
        public void ApplicationFreesOnlyItsFamilyOfDrivers()
        {
            Assert.True(LicenseDirector.IsNoLicenseRequired(Elteza.ToLowerInvariant()));
            // Elteza frees BrimetoPLT but not BrimetoSSeries.
            Assert.False(LicenseDirector.NeedsLicenseCheck(Elteza, "BrimetoPLT"));
            Assert.True(LicenseDirector.NeedsLicenseCheck(Elteza, "BrimetoSSeries"));
        }

        [Fact]
        public void BannedAndUnknownApplicationsNeedALicense()
        {
            // The id held in NoLicense still counts as requiring a licence, the same as an unknown
            // id.
            Assert.False(LicenseDirector.IsNoLicenseRequired(NoLicense));
            Assert.True(LicenseDirector.NeedsLicenseCheck(NoLicense, "BrimetoPLT"));
            Assert.False(LicenseDirector.IsNoLicenseRequired(Unknown));
            Assert.True(LicenseDirector.NeedsLicenseCheck(Unknown, "BrimetoSSeries"));
        }
    }
}
