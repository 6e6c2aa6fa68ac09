/*
 * Provides license group and encrypted license data through delegates given to the constructor,
 * and watches the license file for changes. Each instance records the current last-modified
 * timestamp and registers itself, by weak reference, in a static list shared by all instances. One
 * static timer, created by the first instance, polls every 10 seconds and calls
 * OnLicenseFileChangedNotification on any instance whose timestamp moved. The constructor also
 * hooks handlers that read CorrectionHub user settings from a file named by a salted hash of the
 * Brimeto ID and that resolve relative geoid file names under the storage location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// TLS application license.
    /// </summary>
    internal class TLSApplicationLicense : ApplicationLicenseV2Base
    {
        private const int SyncFileCheckInterval = 10000; // 10 seconds
        /// <summary>
        /// Weak references let instances be collected even though this static list names them;
        /// SyncFileCheck prunes entries whose target is gone.
        /// </summary>
        private static readonly List<WeakReference<TLSApplicationLicense>> LicenseInstances = new List<WeakReference<TLSApplicationLicense>>();
        private long _lastSyncFileTimestamp;
        private readonly Func<string, Brimeto.Licensing.V2.ILicenseGroup> _getLicenseGroup;
        private readonly Func<string, string> _getEncryptedLicense;
        private readonly Func<string, long> _getLicenseLastModified;
        private static Timer _syncFileCheckTimer;
        private readonly string _storageLocation;

        public TLSApplicationLicense(Func<string> getBrimetoId, Func<string, Brimeto.Licensing.V2.ILicenseGroup> getLicenseGroup, Func<string, string> getEncryptedLicense, Func<string, long> getLicenseLastModified, string applicationId, string serial, string storageLocation) : base(getBrimetoId) {
            _getLicenseGroup = getLicenseGroup;
            _getEncryptedLicense = getEncryptedLicense;
            _getLicenseLastModified = getLicenseLastModified;
            ApplicationId = applicationId;
            HostSerialNumber = serial;
            _storageLocation = storageLocation;
            // Wires the local handlers for CorrectionHub settings and geoid paths into the base
            // class delegates.
            GetCorrectionUserSettings = LocalGetCorrectionUserSettings;
            SyncGeoidFile = LocalSyncGeoidFile;
            // Must come after ApplicationId is set, because StartSyncFileCheck reads the baseline
            // timestamp with it.
            StartSyncFileCheck();
        }

        private void StartSyncFileCheck()
        {
            lock (LicenseInstances)
            {
                // The baseline is taken at construction so the first tick only signals when the
                // file changed after this instance existed.
                _lastSyncFileTimestamp = _getLicenseLastModified(ApplicationId);
                if (_syncFileCheckTimer == null)
                {
                    // The first tick comes 10 seconds after creation and then every 10 seconds;
                    // later instances reuse this timer.
                    _syncFileCheckTimer = new Timer(SyncFileCheck, null, SyncFileCheckInterval, SyncFileCheckInterval);
                }

                LicenseInstances.Add(new WeakReference<TLSApplicationLicense>(this));
            }
        }

        private static void SyncFileCheck(object state)
        {
            // Without this catch, an exception thrown by a delegate on the timer thread would go
            // unhandled; instead it is logged and the remaining instances wait for the next tick.
            try
            {
                lock (LicenseInstances)
                {
                    // Iterating a copy lets dead entries be removed from the list inside the loop.
                    var weakRefs = LicenseInstances.ToArray();

                    foreach (var weakRef in weakRefs)
                    {
                        if (!weakRef.TryGetTarget(out var instance))
                        {
                            LicenseInstances.Remove(weakRef);
                            continue;
                        }

                        var currentTimestamp = instance._getLicenseLastModified(instance.ApplicationId);
                        // Any difference counts, not only a newer time: baseline 100 then 250
                        // notifies, and once 250 is stored, a later 250 stays quiet.
                        if (instance._lastSyncFileTimestamp != currentTimestamp)
                        {
                            instance.OnLicenseFileChangedNotification();
                        }

                        instance._lastSyncFileTimestamp = currentTimestamp;
                    }
                }
            }
            catch (Exception exception)
            {
                DriverManager.LogError("SyncFileCheck - {0}", exception.Message);
            }
        }

        private static string GetCorrectionUserSettingsFileName(string brimetoId)
        {
            // A fixed prefix and suffix around the ID make the file name depend on the ID without
            // containing it.
            var saltedBrimetoId = "AB3" + brimetoId + "kkl";
            // SHA-256 gives 32 bytes, 44 Base64 characters with one '=' pad; trimming leaves 43,
            // and '/' becomes '_' so the name holds no path separator.
            return Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(saltedBrimetoId))).TrimEnd('=').Replace('/', '_');
        }

        private static string GetCorrectionUserSettingsFilePath(string brimetoId, string storageLocation)
        {
            return Path.Combine(storageLocation, "Brimeto", "CorrectionHub", GetCorrectionUserSettingsFileName(brimetoId));
        }

        /// <summary>
        /// Handler to get user settings for CorrectionHub.
        /// </summary>
        private string LocalGetCorrectionUserSettings()
        {
            // A missing or unreadable file both yield an empty string, so callers cannot tell
            // those apart from an empty file.
            var data = string.Empty;

            var path = GetCorrectionUserSettingsFilePath(BrimetoId, _storageLocation);
            if (!File.Exists(path)) return data;

            try
            {
                data = File.ReadAllText(path);
            }
            catch (Exception)
            {
                // ignored
            }

            return data;
        }

        private static bool CompareBytes(byte[] src, byte[] target)
        {
            if (src == null || target == null || src.Length != target.Length)
                return false;

            for (var i = 0; i < src.Length; i++)
                if (src[i] != target[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Handler to get the fully-qualified geoid file name.
        /// </summary>
        /// <param name="path">File name.</param>
        private string LocalSyncGeoidFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // Null, empty or whitespace-only names give an empty string.
                return string.Empty;
            }

            // A relative name such as geoid.bin becomes storageLocation\GeoData\geoid.bin; rooted
            // paths come back unchanged.
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(_storageLocation, "GeoData", path);
            }

            return path;
        }

        public override Brimeto.Licensing.V2.ILicenseGroup GetLicenseGroup(string applicationId)
        {
            return _getLicenseGroup(ApplicationId);
        }

        public override string GetEncryptedLicense(string applicationId)
        {
            return _getEncryptedLicense(applicationId);
        }
    }
}
