/*
 * Tests TLSApplicationLicense built from delegates for the user, the licence group, the encrypted
 * licence and the licence file's last-modified time, with Elteza, HOST and a fresh temp storage
 * folder that Dispose deletes. Feature, License and Group are in-memory licence objects, so each
 * case sets only the feature name, its Drivers field and whether the group has expired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Brimeto.Licensing.V2;
using Xunit;

namespace Brimeto.Brasatec.DriverManagement.Windows.Tests
{
    public class TLSApplicationLicenseTests : IDisposable
    {
        const string Elteza = DriverManagerTests.Elteza;
        readonly string _storage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        class Feature : ILicenseFeature
        {
            public string Drivers;

            /// <summary>
            /// Only the Drivers field has a value, and any other field name gives null.
            /// </summary>
            public string GetDataField(string name) => name == "Drivers" ? Drivers : null;
        }

        class License : ILicense
        {
            public string FeatureName;
            public Feature Feature = new Feature();

            /// <summary>
            /// The feature is given only under FeatureName, so a licence can lack the feature being
            /// looked up.
            /// </summary>
            public ILicenseFeature GetLicenseFeature(string name) => name == FeatureName ? Feature : null;
        }

        class Group : ILicenseGroup
        {
            public bool HasExpired { get; set; }
            public IEnumerable<ILicense> Licenses { get; set; }
        }

        public void Dispose()
        {
            if (Directory.Exists(_storage))
                Directory.Delete(_storage, true);
        }

        TLSApplicationLicense Create(ILicenseGroup group, Func<string, long> lastModified = null)
        {
            return new TLSApplicationLicense(() => "surveyor", appId => group, appId => null, lastModified ?? (appId => 0), Elteza, "HOST", _storage);
        }

        static Group WithFeature(string featureName, string drivers = null, bool expired = false)
        {
            var license = new License { FeatureName = featureName };
            license.Feature.Drivers = drivers;
            // The Other licence comes first, so the lookup has to pass over a licence without the
            // feature.
            return new Group { HasExpired = expired, Licenses = new[] { new License { FeatureName = "Other" }, license } };
        }

        [Fact]
        public void LicensedDriversNeedAGroupThatHasNotExpired()
        {
            // With no group, only drivers Elteza frees are allowed. An expired group refuses even
            // a listed driver, and Catalyst too.
            Assert.True(Create(null).IsSensorDriverAllowed("BrimetoPLT"));
            Assert.False(Create(null).IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.False(Create(WithFeature("TPSDK.BRASATEC.DeviceType", "BrimetoSSeries", true)).IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.False(Create(WithFeature("Receiver.Catalyst", null, true)).IsSensorDriverAllowed("BrimetoCatalyst"));
        }

        [Fact]
        public void CatalystIsAllowedByItsFeatureAndOtherDriversByTheDeviceTypeDrivers()
        {
            // Catalyst is allowed only by the Receiver.Catalyst feature, and not through the
            // DeviceType Drivers list. Other drivers must be named in that comma-separated list,
            // and a missing list allows none.
            Assert.True(Create(WithFeature("Receiver.Catalyst")).IsSensorDriverAllowed("BrimetoCatalyst"));
            Assert.False(Create(WithFeature("TPSDK.BRASATEC.DeviceType", "BrimetoCatalyst")).IsSensorDriverAllowed("BrimetoCatalyst"));

            var license = Create(WithFeature("TPSDK.BRASATEC.DeviceType", "BrimetoRSeries,BrimetoSSeries"));
            Assert.True(license.IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.False(license.IsSensorDriverAllowed("BrimetoSPS"));
            Assert.False(Create(WithFeature("TPSDK.BRASATEC.DeviceType")).IsSensorDriverAllowed("BrimetoSSeries"));
            Assert.False(Create(WithFeature("Receiver.Catalyst")).IsSensorDriverAllowed("BrimetoSSeries"));
        }

        [Fact]
        public void CorrectionUserSettingsAreReadFromTheUsersFile()
        {
            var license = Create(null);
            // With no settings file present, the result is an empty string.
            Assert.Equal(string.Empty, license.GetCorrectionUserSettings());

            // The file name is Base64 of a SHA-256 hash over a fixed string that includes the user
            // name, with the trailing '=' removed and '/' replaced by '_'.
            var name = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes("AB3surveyorkkl"))).TrimEnd('=').Replace('/', '_');
            var folder = Path.Combine(_storage, "Brimeto", "CorrectionHub");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), "settings");

            Assert.Equal("settings", license.GetCorrectionUserSettings());
        }

        [Fact]
        public void GeoidFileIsPutUnderGeoData()
        {
            var license = Create(null);
            var rooted = Path.Combine(Path.GetTempPath(), "geoid.ggf");

            // A bare file name is put under GeoData in storage, a rooted path is returned
            // unchanged, and an empty name gives an empty string.
            Assert.Equal(Path.Combine(_storage, "GeoData", "geoid.ggf"), license.SyncGeoidFile("geoid.ggf"));
            Assert.Equal(rooted, license.SyncGeoidFile(rooted));
            Assert.Equal(string.Empty, license.SyncGeoidFile(string.Empty));
        }

        [Fact]
        public void LicenseFileChangeIsNotified()
        {
            long lastModified = 1;
            var license = Create(null, appId => Interlocked.Read(ref lastModified));
            using (var changed = new ManualResetEventSlim())
            {
                license.LicenseFileChangedNotification += (sender, e) => changed.Set();

                // Nothing else changes, so the event can only come from the licence rereading the
                // last-modified time and seeing 2 instead of 1.
                Interlocked.Exchange(ref lastModified, 2);

                Assert.True(changed.Wait(30000));
            }
            // Keeps the licence reachable until the wait ends, so it is not collected while the
            // test is still waiting.
            GC.KeepAlive(license);
        }
    }
}
