/*
 * Runs DriverManager against the BrimetoSSeries driver assembly from the test output folder. The
 * tests cover registration and driver caching, config-file listing, support and licence checks,
 * the host serial, logging, and TLS login. Some tests change static state: the log folder and a
 * config file beside the library. Test parallelization is switched off for the assembly.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brimeto.Brasatec.Drivers.SSeries;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.Brasatec.DriverManagement.Windows.Tests
{
    public class DriverManagerTests
    {
        internal const string Penmap = "3C4E1054-7743-4910-8DEA-DCEE627B753F";
        internal const string Elteza = "FC86389A-4601-44DA-8879-EED6460ACDA0";
        internal static readonly string DriverPath = Path.Combine(AppContext.BaseDirectory, "BrimetoSSeries.dll");
        /// <summary>
        /// Loaded once per test run from a path, so every test registers the same Assembly object.
        /// </summary>
        internal static readonly Assembly DriverAssembly = Assembly.LoadFrom(DriverPath);

        /// <summary>
        /// Its version "1.0" differs from the SDK version the S-Series driver reports, so
        /// registering this test assembly is refused as a version mismatch.
        /// </summary>
        class OtherVersionInformation : IDriverInformation
        {
            public string UniqueId => "other";
            public string Version => "1.0";
            public string DisplayName => "Other";
            public string LicenseName => "BrimetoMockTS";
        }

        [SensorDriver(typeof(OtherVersionInformation))]
        class OtherVersionDriver : IDriver
        {
            public IDriverInformation Information => new OtherVersionInformation();
        }

        /// <summary>
        /// No driver is registered with this type, so CreateDriver rejects it with
        /// ArgumentException.
        /// </summary>
        class UnknownInformation : OtherVersionInformation { }

        /// <summary>
        /// Builds a manager for the given application id. SetBrimetoUser on such a manager throws
        /// NotSupportedException.
        /// </summary>
        static DriverManager Manager(string applicationId)
        {
            return new DriverManager(new IsvDetails("Tests", applicationId));
        }

        [Fact]
        public void DeveloperRegistrationIsRefusedWithoutALicenseFile()
        {
            var manager = new DriverManager(IsvDetails.Developer);
            Exception raised = null;
            manager.LicenseException += (sender, e) => raised = e;

            // The licence-file lookup shown reports FileNotFound, so registration throws. The same
            // exception object is first raised through the LicenseException event.
            var thrown = Assert.Throws<LicenseException>(() => manager.RegisterDriverAssembly(DriverAssembly));

            Assert.Contains("License File not found", thrown.Message);
            Assert.Same(thrown, raised);
        }

        [Fact]
        public void RegisteringCreatesOneDriverPerTypeAndRaisesNewDriver()
        {
            var manager = Manager(Penmap);
            IDriver raised = null;
            manager.NewDriver += (sender, e) => raised = e.Driver;

            // Registration returns one description per driver type and raises NewDriver.
            // CreateDriver then returns that very instance rather than a new one.
            var information = Assert.Single(manager.RegisterDriverAssembly(DriverAssembly));

            Assert.Equal("BrimetoSSeries", information.LicenseName);
            Assert.NotNull(raised);
            Assert.Equal(information.UniqueId, raised.Information.UniqueId);
            Assert.Same(raised, manager.CreateDriver(information));
            Assert.Throws<ArgumentException>(() => manager.CreateDriver(new UnknownInformation()));
        }

        [Fact]
        public void LoadFromGivesTheDriver()
        {
            Assert.Equal("BrimetoSSeries", Manager(Penmap).LoadFrom(DriverPath).Information.LicenseName);
        }

        [Fact]
        public void ListsADriverNamedInTheConfigFileBesideTheLibrary()
        {
            // The config is named after the AppDomain's friendly name and lies beside the
            // DriverManager assembly. It is deleted in finally so later tests don't list its
            // driver.
            var config = Path.Combine(Path.GetDirectoryName(typeof(DriverManager).Assembly.Location), AppDomain.CurrentDomain.FriendlyName + ".config");
            File.WriteAllText(config, "<configuration><DriverAssemblies><add value=\"" + DriverPath + "\"/></DriverAssemblies></configuration>");
            try
            {
                Assert.Contains(Manager(Penmap).ListAvailableDrivers(), d => d.LicenseName == "BrimetoSSeries");
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Fact]
        public void SupportAndLicenseChecks()
        {
            var manager = Manager(Penmap);
            var noDrivers = typeof(DriverManager).Assembly;
            var missing = Path.Combine(AppContext.BaseDirectory, "Missing.dll");

            // Both checks take an assembly or a path. The DriverManager assembly has no drivers
            // and Missing.dll does not exist, and both give false rather than throwing. Elteza is
            // not licensed for the S-Series driver.
            Assert.True(manager.IsSupported(DriverAssembly) && manager.IsSupported(DriverPath));
            Assert.True(manager.IsLicensed(DriverAssembly) && manager.IsLicensed(DriverPath));
            Assert.False(manager.IsSupported(noDrivers) || manager.IsSupported(missing));
            Assert.False(manager.IsLicensed(noDrivers) || manager.IsLicensed(missing));
            Assert.False(Manager(Elteza).IsLicensed(DriverAssembly));
        }

        [Fact]
        public void AssemblyOfAnotherVersionOrWithoutDriversIsInvalid()
        {
            var manager = Manager(Penmap);
            var otherVersion = Assert.Throws<InvalidDriverException>(() => manager.RegisterDriverAssembly(typeof(OtherVersionDriver).Assembly));
            Assert.Contains("Version does not match", otherVersion.Message);
            var noDrivers = Assert.Throws<InvalidDriverException>(() => manager.RegisterDriverAssembly(typeof(DriverManager).Assembly));
            Assert.Contains("does not contain any driver", noDrivers.Message);
        }

        [Fact]
        public void HostSerialIsReadSynchronouslyAndAsynchronously()
        {
            var manager = Manager(Penmap);
            using (var called = new ManualResetEventSlim())
            {
                // The serial equals the machine name because SerialNumber.Serial returns it. The
                // callback may run after EndGetHostSerial returns, so the test waits for it.
                var asyncResult = manager.BeginGetHostSerial(result => called.Set());
                var serial = manager.EndGetHostSerial(asyncResult);

                Assert.Equal(Environment.MachineName, serial);
                Assert.False(asyncResult.CompletedSynchronously);
                Assert.Equal(serial, manager.GetHostSerial());
                Assert.True(called.Wait(5000));
            }
        }

        [Fact]
        public void RegisteringADriverWritesToTheLogFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // The log path is static, so it is reset in finally. Otherwise later tests would log
            // into the deleted folder.
            DriverManagerBase.DriverLogFilePath = folder;
            try
            {
                Manager(Penmap).RegisterDriverAssembly(DriverAssembly);

                Assert.Contains(File.ReadAllLines(DriverManagerBase.LogFile), line => line.Contains("Loaded Brimeto S-Series"));
            }
            finally
            {
                DriverManagerBase.DriverLogFilePath = string.Empty;
                Directory.Delete(folder, true);
            }
        }
        static DriverManager TlsManager(string applicationId)
        {
            // Unlike Manager, this builds the manager from TLS credentials, so SetBrimetoUser is
            // accepted.
            return new DriverManager(new TLSCredentials(null, applicationId, "com.example.host", new string[0]));
        }

        [Fact]
        public void TlsLoginClearsAndReRegistersTheCachedDrivers()
        {
            var manager = TlsManager(Penmap);
            manager.RegisterDriverAssembly(DriverAssembly);
            var cleared = false;
            var drivers = new BlockingCollection<IDriver>();
            manager.ClearDrivers += (sender, e) => cleared = drivers.Count == 0;
            manager.NewDriver += (sender, e) => drivers.Add(e.Driver);

            // Logging in raises ClearDrivers before any NewDriver, and then the drivers are
            // re-created on another thread. That is why a BlockingCollection with timeouts
            // collects them. After login they hold a V2 licence, and after logging out with an
            // empty id they hold a non-V2 licence.
            manager.SetBrimetoUser("surveyor");

            Assert.True(cleared);
            Assert.True(drivers.TryTake(out var driver, 5000));
            Assert.IsAssignableFrom<IApplicationLicenseV2>(((BrimetoSSeriesDriver)driver).License);

            manager.SetBrimetoUser(string.Empty);

            Assert.True(drivers.TryTake(out driver, 5000));
            Assert.False(((BrimetoSSeriesDriver)driver).License is IApplicationLicenseV2);
        }

        [Fact]
        public void TlsLoginRaisesLicenseExceptionForADriverThatNeedsALicense()
        {
            var manager = TlsManager(Elteza);
            // Elteza is not freed for the S-Series driver, so registration throws. After login,
            // the re-registration reports the refusal through the LicenseException event instead
            // of throwing.
            Assert.Throws<LicenseException>(() => manager.RegisterDriverAssembly(DriverAssembly));
            using (var refused = new ManualResetEventSlim())
            {
                manager.LicenseException += (sender, e) => refused.Set();

                manager.SetBrimetoUser("surveyor");

                Assert.True(refused.Wait(5000));
            }
        }

        [Fact]
        public void LicenseFileManagerRefusesTlsLogin()
        {
            Assert.Throws<NotSupportedException>(() => Manager(Penmap).SetBrimetoUser("surveyor"));
        }
    }
}
