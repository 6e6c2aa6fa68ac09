using System;
using Xunit;

namespace Brimeto.Brasatec.DriverManagement.Windows.Tests
{
    public class DriverManagerTests
    {
        [Fact]
        public void DeveloperRegistrationIsRefusedWithoutALicenseFile()
        {
            var manager = new DriverManager(IsvDetails.Developer);
            Exception raised = null;
            manager.LicenseException += (sender, e) => raised = e;

            var thrown = Assert.Throws<LicenseException>(() => manager.RegisterDriverAssembly(typeof(DriverManager).Assembly));

            Assert.Contains("License File not found", thrown.Message);
            Assert.Same(thrown, raised);
        }
    }
}
