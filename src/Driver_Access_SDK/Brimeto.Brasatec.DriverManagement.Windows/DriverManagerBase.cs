using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// Finds driver assemblies, registers each type marked with SensorDriverAttribute, checks
    /// licenses, and keeps one created instance per driver type. Registration is asynchronous:
    /// assemblies are queued and a 20 ms timer processes them one per tick.
    /// </summary>
    public abstract class DriverManagerBase : IDriverManager, IDriverReadyListener
    {
        /// <summary>
        /// Class which holds metadata of drivers.
        /// This includes DriverInformation and the driver Type.
        /// </summary>
        protected class DriverMetadata
        {
            /// <summary>
            /// DriverType stays null until RegisterDriverAssemblyInternal confirms that the
            /// attributed type implements IDriver.
            /// </summary>
            public DriverMetadata(IDriverInformation driver)
            {
                Driver = driver;
                DriverType = null;
            }

            public IDriverInformation Driver { get; private set; }
            public Type DriverType { get; set; }

            /// <summary>
            /// Compares this drivers DriverInformation to the given.
            /// Both need to have the same unique id and version.
            /// </summary>
            /// <param name="driverInformation"></param>
            public bool IncludesEqualDriverInformation(IDriverInformation driverInformation)
            {
                // Identity is UniqueId plus Version, so two versions of the same driver are kept
                // as separate entries.
                return driverInformation.UniqueId == Driver.UniqueId &&
                    driverInformation.Version == Driver.Version;
            }
        };

        /// <summary>
        /// License which only allows drivers that need no license check.
        /// </summary>
        protected class NoLicenseLicense : IApplicationLicense
        {
            /// <summary>
            /// Allows only sensor models for which LicenseDirector requires no license check. Every
            /// sensor type is allowed.
            /// </summary>
            public NoLicenseLicense(string applicationId, string hostSerialNumber)
            {
                HostSerialNumber = hostSerialNumber;
                ApplicationId = applicationId;
            }
            public string ApplicationId { get; private set; }

            public string HostSerialNumber { get; private set; }

            public bool IsSensorDriverAllowed(string sensorModel)
            {
                return !LicenseDirector.NeedsLicenseCheck(ApplicationId, sensorModel);
            }

            public bool IsSensorTypeAllowed(string sensorType)
            {
                return true;
            }
        };

        #region I/O members

        /// <summary>
        /// ISV details used to fetch the IApplicationLicense.
        /// </summary>
        protected readonly IIsvDetails _isvDetails;

        #endregion

        /// <summary>
        /// Timer which periodically processes queued driver assemblies.
        /// </summary>
        private System.Timers.Timer _timer;

        public abstract string GetHostSerial();

        protected abstract void AddDefaultEventHandlers();

        protected abstract void RefreshLicense();

        /// <summary>
        /// Protected DriverManager constructor which should be initialized from constructor in derived classes.
        /// </summary>
        /// <param name="isvDetails"></param>
        public DriverManagerBase(IIsvDetails isvDetails)
        {
            if (isvDetails == null)
                throw new ArgumentNullException("isvDetails");

            _isvDetails = isvDetails;

            // Start periodic timer that checks for unhandled assemblies
            _timer = new System.Timers.Timer(20);
            // Elapsed runs on a thread-pool thread. AutoReset can start a new tick while a slow
            // one is still running, so the lock on _drivers makes ticks process one at a time. The
            // lock is re-entrant, so the nested locks on _drivers in registration and creation
            // still work on this thread.
            _timer.Elapsed += (o, e) => 
            { 
                lock(_drivers)
                    AssemblyQueueProcessor(); 
            };
            _timer.AutoReset = true;
            // The timer starts here and is never stopped in this class. It only has work once an
            // assembly has been queued.
            _timer.Enabled = true;
        }

        /// <summary>
        /// Cache the last license fetched.
        /// </summary>
        protected IApplicationLicense _applicationLicense;

        /// <summary>
        /// The cache is keyed on ApplicationId alone. If the creator returns null, nothing is
        /// cached in effect, and the next call asks the creator again.
        /// </summary>
        private IApplicationLicense AppLicense(IIsvDetails isvDetails)
        {
            if (_applicationLicense != null && _applicationLicense.ApplicationId == isvDetails.ApplicationId)
                return _applicationLicense;

            _applicationLicense = AppLicenseCreator(isvDetails);
            return _applicationLicense;
        }

        /// <summary>
        /// Create a new instance of a driver.
        /// This method checks license rights as well as connection constraints.
        /// </summary>
        /// <param name="driverInformation"></param>
        public IDriver CreateDriver(IDriverInformation driverInformation)
        {
            if (driverInformation == null)
                throw new ArgumentNullException("Driver information.");

            DriverMetadata driverMetaData = null;

            // SingleOrDefault throws if two entries match. Registration adds at most one entry per
            // UniqueId and Version.
            lock (_drivers)
                driverMetaData = _drivers.SingleOrDefault(d => d.IncludesEqualDriverInformation(driverInformation));

            if (driverMetaData == null)
                throw new ArgumentException("No driver known which matches the given IDriverInformation.", "driver information");

            Type driver = driverMetaData.DriverType;

            IApplicationLicense license = AppLicense(_isvDetails);

            // The license is checked on every creation, not just at registration, so a license
            // that is withdrawn later blocks new creation.
            if (LicenseDirector.NeedsLicenseCheck(_isvDetails.ApplicationId, driverMetaData.Driver.LicenseName))
            {
                if (license == null)
                    throw new LicenseException("No license found for driver " + driverInformation.DisplayName);
                if (!license.IsSensorDriverAllowed(driverInformation.LicenseName))
                    throw new LicenseException("Invalid license for driver " + driverInformation.DisplayName);
            }

            // search for suitable constructor
            ConstructorInfo driverConstructor = null;
            // Only non-public instance constructors are considered. A driver must declare a
            // non-public constructor that takes exactly one IApplicationLicense parameter; public
            // constructors are ignored.
            foreach (var constructor in driver.GetConstructors((BindingFlags.NonPublic | BindingFlags.Instance)))
            {
                var parameters = constructor.GetParameters();
                if (parameters.Length == 1)
                {
                    if (parameters[0].ParameterType == typeof(IApplicationLicense))
                    {
                        driverConstructor = constructor;
                        break;
                    }
                }
            }
            // no valid constructor found
            if (driverConstructor == null)
            {
                throw new InvalidDriverException(String.Format("'{0}' has no suitable constructor", driver));
            }

            try
            {
                // One instance is kept per driver type. Later calls return that instance, which
                // keeps the license it was built with, and only refresh its native log path.
                lock (_createdDrivers)
                {
                    var existingDriver = _createdDrivers.FirstOrDefault(createdDriver => createdDriver.GetType() == driver);

                    if (existingDriver == null)
                    {
                        var newDriver = (IDriver)driverConstructor.Invoke(new object[] { license });
                        _createdDrivers.Add(newDriver);
                        return newDriver;
                    }
                    else
                    {
                        UpdateNativeDriverLogFilePath(existingDriver);
                        return existingDriver;
                    }
                }
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps the driver constructor's exception, so the inner exception is
                // passed on as the real cause.
                throw new InvalidDriverException(string.Format("Failed to load {0} driver.", driverMetaData.Driver.DisplayName), e.InnerException);
            }
        }

        internal void UpdateNativeDriverLogFilePath(IDriver driver)
        {
            // Looks for a public static method with this name, including inherited ones. Drivers
            // without it are skipped through the null-conditional call.
            driver.GetType().GetMethod("UpdateNativeDriverLogFilePath", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                    ?.Invoke(null, null); // Set the native driver log file path
        }

        /// <summary>
        /// Load driver assembly and create driver instance.
        /// </summary>
        /// <param name="driverAssemblyPath"></param>
        public IDriver LoadFrom(String driverAssemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(driverAssemblyPath);
            // Single needs the RegisterDriverAssembly implementation in use to return exactly one
            // driver. The base version only queues the assembly and returns an empty array.
            IDriverInformation driverInformation = RegisterDriverAssembly(assembly).Single();
            return CreateDriver(driverInformation);
        }

        public IList<IDriverInformation> ListAvailableDrivers()
        {
            // The first call also queues drivers from the config file. They appear in this list
            // only after the timer has registered them.
            ScanConfiguredDrivers(_isvDetails);

            lock (_drivers)
                return new List<IDriverInformation>(_drivers.Select(d => d.Driver));
        }

        /// <summary>
        /// Returns false for a null or empty path and for any load failure, instead of throwing.
        /// </summary>
        public virtual bool IsSupported(String driverAssemblyPath)
        {
            if (String.IsNullOrEmpty(driverAssemblyPath))
                return false;

            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(driverAssemblyPath);
            }
            catch (Exception)
            {
                return false;
            }

            return IsSupported(assembly);
        }

        public virtual bool IsSupported(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly");

            try
            {
                // The first SensorDriverAttribute found decides the result. GetTypes can throw on
                // load errors, and the catch below turns that into false.
                foreach (var type in assembly.GetTypes())
                {
                    foreach (var attribute in type.GetCustomAttributes(false))
                    {
                        SensorDriverAttribute sda = attribute as SensorDriverAttribute;
                        if (sda != null)
                            return sda.DriverInformation.GetConstructor(new Type[0]) != null && type.GetInterfaces().Contains(typeof(IDriver));
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public virtual bool IsLicensed(String driverAssemblyPath)
        {
            if (String.IsNullOrEmpty(driverAssemblyPath))
                return false;

            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(driverAssemblyPath);
            }
            catch (Exception)
            {
                return false;
            }

            return IsLicensed(assembly);
        }

        /// <summary>
        /// The first attributed type decides. A driver that needs no license check counts as
        /// licensed even without any license. Any exception, including one from the
        /// DriverInformation constructor, gives false.
        /// </summary>
        public virtual bool IsLicensed(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly");

            // Fetched outside the try, so a failure in AppLicenseCreator reaches the caller.
            var license = AppLicense(_isvDetails);

            try
            {
                foreach (var type in assembly.GetTypes())
                {
                    foreach (var attribute in type.GetCustomAttributes(false))
                    {
                        SensorDriverAttribute sda = attribute as SensorDriverAttribute;
                        if (sda != null)
                        {
                            var driverInformationConstructor = sda.DriverInformation.GetConstructor(new Type[0]);
                            if (driverInformationConstructor == null)
                                return false;

                            var driverInformation = (IDriverInformation)driverInformationConstructor.Invoke(null);
                            if (!LicenseDirector.NeedsLicenseCheck(_isvDetails.ApplicationId, driverInformation.LicenseName))
                                return true;

                            if (license == null)
                                return false; // not licensed
                            else
                                return license.IsSensorDriverAllowed(driverInformation.LicenseName);
                        }
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Also used as the lock that serializes queue processing in the timer handler.
        /// </summary>
        protected readonly List<DriverMetadata> _drivers = new List<DriverMetadata>();
        protected readonly List<IDriver> _createdDrivers = new List<IDriver>();

        /// <summary>
        /// Queue of driver assemblies which needs to be scanned
        /// </summary>
        protected readonly ConcurrentQueue<Assembly> _assemblies = new ConcurrentQueue<Assembly>();

        /// <summary>
        /// Protected list of all driver assemblies which
        /// needs to be registered when managers are reset.
        /// </summary>
        protected readonly List<Assembly> _assembliesCache = new List<Assembly>();

        /// <summary>
        /// Only queues the assembly. The results arrive later through the NewDriver or
        /// LicenseException events, so the returned array is always empty here.
        /// </summary>
        public virtual IDriverInformation[] RegisterDriverAssembly(Assembly assembly)
        {
            QueueDriverAssemblyForRegistration(assembly);
            return new IDriverInformation[0];
        }

        /// <summary>
        /// Runs on the timer thread. The assembly version must equal the version of the assembly
        /// defining ISV. LicenseException and InvalidDriverException pass through unchanged, and
        /// all other exceptions are wrapped in InvalidDriverException.
        /// </summary>
        protected virtual IDriverInformation[] RegisterDriverAssemblyInternal(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly");

            IApplicationLicense license = AppLicense(_isvDetails);

            // Called outside the try, so config-file errors are not wrapped.
            ScanConfiguredDrivers(_isvDetails);

            List<IDriverInformation> driverInformationList = new List<IDriverInformation>();

            try
            {
                // check for driver and framework version compatibility;
                Version driverVersion = assembly.GetName().Version;
                Version brasatecVersion = typeof(ISensor).Assembly.GetName().Version;
                if (driverVersion != brasatecVersion)
                {
                    throw new InvalidDriverException(String.Format("Registering driver '{0}': Version does not match BRASATEC version. [Driver version: {1}, BRASATEC version: {2}]",
                           assembly.GetName().Name,
                           driverVersion,
                           brasatecVersion));
                }

                // search for driver types
                foreach (var type in assembly.GetTypes())
                {
                    foreach (Attribute attribute in type.GetCustomAttributes(false))
                    {
                        SensorDriverAttribute sda = attribute as SensorDriverAttribute;
                        if (sda != null)
                        {
                            ConstructorInfo driverInformationConstructor = sda.DriverInformation.GetConstructor(new Type[0]);
                            if (driverInformationConstructor == null)
                                throw new InvalidDriverException(String.Format("'{0}' has no default constructor.", sda.DriverInformation.Name));

                            IDriverInformation driverInformation = (IDriverInformation)driverInformationConstructor.Invoke(null);
                            
                            if (LicenseDirector.NeedsLicenseCheck(_isvDetails.ApplicationId, driverInformation.LicenseName))
                            {
                                if (license == null)
                                    throw new LicenseException("No license found for driver " + driverInformation.DisplayName);
                                if(!license.IsSensorDriverAllowed(driverInformation.LicenseName))
                                    throw new LicenseException("Invalid license for driver " + driverInformation.DisplayName);
                            }


                            lock (_drivers)
                            {
                                DriverMetadata metaData = _drivers.SingleOrDefault(d => d.IncludesEqualDriverInformation(driverInformation));
                                if (metaData == null) // check if driver is already known
                                {
                                    metaData = new DriverMetadata(driverInformation);
                                    _drivers.Add(metaData);
                                }

                                // Drivers that were already known are returned again, so requeued
                                // assemblies announce their drivers again.
                                driverInformationList.Add(driverInformation);

                                // check if type implements IDriver
                                var interfaces = type.GetInterfaces();
                                if (!interfaces.Contains(typeof(IDriver)))
                                {
                                    throw new InvalidDriverException(String.Format("'{0}' has a SensorDriverAttribute but does not implement IDriver", type.Name));
                                }

                                metaData.DriverType = type;
                            }
                        }
                    }
                }
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (InvalidDriverException) // Rethrow InvalidDriverException
            {
                throw;
            }
            catch (Exception e) // Wrap other exceptions
            {
                throw new InvalidDriverException("An exception occurred while trying to register the driver assembly.", e);
            }

            // An assembly with no attributed driver type is treated as an error, not as an empty
            // result.
            if (driverInformationList.Count == 0)
            {
                throw new InvalidDriverException(String.Format("Assembly '{0}' does not contain any driver.", assembly.FullName));
            }

            return driverInformationList.ToArray();
        }

        #region Asynchronous

        /// <summary>
        /// Asynchronous wrapper for GetHostSerial().
        /// (Calls GetHostSerial on a separate thread).
        /// </summary>
        /// <param name="asyncCallback"></param>
        public IAsyncResult BeginGetHostSerial(AsyncCallback asyncCallback)
        {
            // Runs GetHostSerial on a thread-pool thread. The callback is invoked on that thread
            // once the result is stored.
            return AsyncSerialNumberResult.StartResultMethod(
                GetHostSerial, asyncCallback);
        }
        /// <summary>
        /// Waits for GetHostSerial() started by BeginGetHostSerial()
        /// and returns its result.
        /// </summary>
        /// <param name="asyncResult"></param>
        public string EndGetHostSerial(IAsyncResult asyncResult)
        {
            // Blocks until GetHostSerial finishes and rethrows any exception it raised.
            return AsyncSerialNumberResult.EndResultMethod(asyncResult);
        }

        #endregion

        /// <summary>
        /// Scans the config file at most once per manager. Expected layout: a configuration root
        /// containing DriverAssemblies with add elements whose value attribute is an assembly path.
        /// </summary>
        private void ScanConfiguredDrivers(IIsvDetails isvDetails)
        {
            if (_scannedConfigFile) return;
            // Set before reading, so a missing or failing file is not retried.
            _scannedConfigFile = true;

            string configFilePath = ConfigFilePathCreator();
            if (!File.Exists(configFilePath))
            {
                // no default config file found
                return;
            }

            using (TextReader tr = new StreamReader(configFilePath))
            {
                XElement xelem = XElement.Load(tr);
                if (xelem.Name == "configuration")
                {
                    XElement driversNode = xelem.Element("DriverAssemblies");
                    if (driversNode == null)
                        return; // no drivers

                    foreach (XElement n in driversNode.Elements("add"))
                    {
                        XAttribute path = n.Attribute("value");
                        // Listed paths that do not exist are skipped, and unlicensed assemblies
                        // are skipped without an event.
                        if (File.Exists(path.Value))
                        {
                            Assembly assembly = Assembly.LoadFrom(path.Value);

                            if (IsLicensed(assembly))
                            {
                                RegisterDriverAssembly(assembly);
                            }
                        }
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Raised from the timer thread when registering or creating a driver fails.
        /// </summary>
        public event EventHandler<Exception> LicenseException;

        protected void OnNewDriver(object sender, NewDriverEventArgs newDriverEventArgs)
        {
            DriverManager.LogInfo("Loaded " + newDriverEventArgs.Driver.Information.DisplayName);
        }

        protected void LogLicenseException(object sender, Exception exception)
        {
            DriverManager.LogError("LicenseException:{0}", exception.Message +
                Environment.NewLine + exception.StackTrace);
        }

        #region Assemblies

        /// <summary>
        /// Assign a brimeto ID to this driver manager.
        /// Only valid for V2 TLS licensing
        /// </summary>
        public void SetBrimetoUser(String brimetoId)
        {
            // Only the V2 licensing modes carry a user id.
            if (LicensingMode != LicensingMode.V2 &&
                LicensingMode != LicensingMode.V2Connected &&
                LicensingMode != LicensingMode.V2Offline)
                throw new NotSupportedException("SetBrimetoUser only supports V2* licensing.");

            DriverManager.LogInfo("Setting brimeto id: {0}", brimetoId);

            // Dropping the cached license makes the next AppLicense call create a new one.
            if (String.IsNullOrEmpty(brimetoId))
                _applicationLicense = null;

            // Only TLSCredentials stores the id. Any other IIsvDetails is logged and rejected.
            if (_isvDetails is TLSCredentials tlsCredentials)
            {
                tlsCredentials.BrimetoId = brimetoId;
                RefreshLicense();
            }
            else
            {
                DriverManager.LogError("Incorrect DriverManager initialization. Wrong IsvDetails");
                throw new DriverException("Incorrect DriverManager initialization", 0);
            }

        }

        /// <summary>
        /// Clears all drivers and queues the cached
        /// driver assemblies for registration again.
        /// </summary>
        public void RegisterCachedDriverAssemblies()
        {
            // Both lists are cleared and ClearDrivers is raised before requeuing, so listeners
            // drop old drivers before new NewDriver events arrive. The two locks are taken
            // separately, not as one step.
            lock (_drivers)
                _drivers.Clear();
            lock (_createdDrivers)
                _createdDrivers.Clear();
            OnClearDrivers();
            lock (_assembliesCache)
            {
                DriverManager.LogInfo("Cached drivers {0}", _assembliesCache.Count);
                foreach (Assembly assembly in _assembliesCache)
                {
                    // Skips assemblies already waiting in the queue to avoid registering them
                    // twice.
                    if (!_assemblies.Contains(assembly))
                        _assemblies.Enqueue(assembly);
                }
            }
        }

        /// <summary>
        /// Handles at most one assembly per timer tick. Every driver in it is created and
        /// announced. A failed assembly is not retried until RegisterCachedDriverAssemblies
        /// requeues it from the cache.
        /// </summary>
        private void AssemblyQueueProcessor()
        {
            if (!_assemblies.TryDequeue(out Assembly assembly)) return; // nothing to do

            DriverManager.LogInfo("Trying to register <" + assembly.FullName + ">");
            try
            {
                IDriverInformation[] driverInformationArray = RegisterDriverAssemblyInternal(assembly);

                foreach (var driverInformation in driverInformationArray)
                {
                    // Create driver
                    var driver = CreateDriver(driverInformation);
                    // NewDriver handlers run on the timer thread while it holds the _drivers lock.
                    OnNewDriver(driver);
                }
            }
            catch (Exception e)
            {
                DriverManager.LogError("RegisterDriverAssembly exception:{0}", e.Message);

                // Check if license exists for Brimeto ID
                if (_isvDetails is TLSCredentials tlsCredentials && 
                    string.IsNullOrEmpty(tlsCredentials.BrimetoId) &&
                    !LicenseDirector.IsNoLicenseRequired(_isvDetails.ApplicationId)) // we got license exception while there was no available Brimeto ID
                {
                    DriverManager.LogInfo("LicenseException not triggered. Waiting for user.");
                }
                else
                {
                    OnLicenseException(e);
                }
            }
        }

        protected void OnLicenseException(Exception ex)
        {
            DriverManager.LogInfo("Triggering LicenseException");
            LicenseException?.Invoke(this, ex);
        }

        /// <summary>
        /// Queues the Driver Assembly for later processing,
        /// using AssemblyQueueProcessor.
        /// Also stores assemblies for DriverManager restart.
        /// </summary>
        /// <param name="assembly"></param>
        protected void QueueDriverAssemblyForRegistration(Assembly assembly)
        {
            // Cached before queuing, so even an assembly that fails is requeued by
            // RegisterCachedDriverAssemblies.
            CacheAssembly(assembly);

            if (!_assemblies.Contains(assembly))
            {
                DriverManager.LogInfo("Adding <" + assembly.FullName + "> to registration queue");
                _assemblies.Enqueue(assembly);
            }
        }
        /// <summary>
        /// Adds assembly to a list of assemblies
        /// </summary>
        /// <param name="assembly"></param>
        protected void CacheAssembly(Assembly assembly)
        {
            lock(_assembliesCache) {
                // The cache removes duplicates by FullName, while the queue check compares
                // Assembly references.
                if (!_assembliesCache.Where(a => a.FullName == assembly.FullName).Any())
                {
                    _assembliesCache.Add(assembly);
                    DriverManager.LogInfo("Adding <" + assembly.FullName + "> to cache");
                }
            }
        }
        #endregion

        /// <summary>
        /// Static, so it is shared by every manager in the process.
        /// </summary>
        private static string _driverLogFilePath = String.Empty;

        /// <summary>
        /// Drivers can use this property to determine where to create log files. 
        /// The value is only set by the first instance of DriverManager.
        /// The host application can manually update this value to inform the managed and native driver to a different directory. 
        /// Note that in the native drivers, this only affects new instances of the native driver class - 
        ///   any existing instances will continue to write to the location at time of construction.
        /// </summary>
        public static string DriverLogFilePath
        {
            get { return _driverLogFilePath; }
            set {
                // Only an actual change creates a new log file name. The name carries the local
                // time of the change in yyyy-MM-dd-HH.mm.ss form. Setting null or an empty string
                // clears LogFile.
                if (_driverLogFilePath != value)
                {
                    _driverLogFilePath = value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        LogFile = Path.Combine(value, $"BRASATEC_DRIVER_MANAGER-{DateTime.Now:yyyy-MM-dd-HH.mm.ss}.log");
                    }
                    else
                    {
                        LogFile = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The log file path. Contains no value unless <see cref="DriverLogFilePath"/> is set. 
        /// </summary>        
        public static string LogFile { get; private set; } = string.Empty;
        
        internal LicensingMode LicensingMode { get; set; }

        /// <summary>
        /// Licence creator.
        /// </summary>
        internal Func<IIsvDetails, IApplicationLicense> AppLicenseCreator { get; set; }

        /// <summary>
        /// File path creator.
        /// </summary>
        internal Func<string> ConfigFilePathCreator { get; set; }

        /// <summary>
        /// Called when DriverManager should clear all drivers and
        /// throw out all events for drivers.
        /// This happens when a new user is logged in and
        /// a change in licensing is noted.
        /// </summary>
        public virtual event System.EventHandler<EventArgs> ClearDrivers;

        /// <summary>
        /// Triggers ClearDrivers event.
        /// </summary>
        protected void OnClearDrivers()
        {
            // Listeners are invoked synchronously on the caller's thread.
            DriverManager.LogInfo("Triggering ClearDrivers");
            ClearDrivers?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event triggered when a new driver is
        /// registered with the driver manager.
        /// </summary>
        public virtual event EventHandler<NewDriverEventArgs> NewDriver;
        
        /// <summary>
        /// Triggers NewDriver event with the provided driver.
        /// </summary>
        /// <param name="driver"></param>
        protected void OnNewDriver(IDriver driver)
        {
            DriverManager.LogInfo("Triggering NewDriver");
            NewDriver?.Invoke(this, new NewDriverEventArgs(driver));
        }

        /// <summary>
        /// Used to track whether or not we have scanned the config file for driver assemblies
        /// </summary>
        private bool _scannedConfigFile = false;

        /// <summary>
        /// Used to get asynchronous serial numbere retrieval.
        /// </summary>
        private class AsyncSerialNumberResult : IAsyncResult
        {
            #region Properties

            public object AsyncState { get; private set; }

            #region IAsyncResult

            public bool CompletedSynchronously
            {
                // Always false: SetAsCompleted only ever stores StateCompletedAsynchronously.
                get { return _completedState == StateCompletedSynchronously; }
            }

            public bool IsCompleted
            {
                get { return _completedState != StatePending; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    // Created lazily. If two threads race, the loser closes its own event. If
                    // completion happened between reading IsCompleted and publishing the event,
                    // the event is set here so waiters do not hang.
                    if (_asyncWaitHandle == null)
                    {
                        bool done = IsCompleted;
                        var mre = new ManualResetEvent(done);
                        if (Interlocked.CompareExchange(ref _asyncWaitHandle, mre, null) != null)
                        {
                            // Another thread created this object's event; dispose
                            // the event we just created
                            mre.Close();
                        }
                        else
                        {
                            if (!done && IsCompleted)
                            {
                                // If the operation wasn't done when we created
                                // the event but now it is done, set the event
                                _asyncWaitHandle.Set();
                            }
                        }
                    }
                    return _asyncWaitHandle;
                }
            }

            #endregion
            #endregion
            #region Access methods

            /// <summary>
            /// The result fields are written before the Interlocked exchange, which is a full
            /// fence, so any thread that sees IsCompleted also sees the value. A second call
            /// throws.
            /// </summary>
            private void SetAsCompleted(string value, Exception ex)
            {
                _serialNumber = value;
                _exception = ex;

                // Mark that the user's method has completed 
                if (Interlocked.Exchange(ref _completedState, StateCompletedAsynchronously) != StatePending)
                    throw new InvalidOperationException("You can set a result only once");

                // If the event exists, set it 
                if (_asyncWaitHandle != null) _asyncWaitHandle.Set();

                // If a callback method was set, call it 
                if (_asyncCallback != null) _asyncCallback(this);
            }

            #endregion
            #region Wait method

            private AsyncSerialNumberResult(AsyncCallback asyncCallback)
            {
                _asyncCallback = asyncCallback;
            }

            /// <summary>
            /// Waits only when not yet complete. The handle is then closed and cleared, so it must
            /// not be used afterwards.
            /// </summary>
            private string EndInvoke()
            {
                // This method assumes that only 1 thread calls EndInvoke 
                // for this object
                if (!IsCompleted)
                {
                    // If the operation isn't done, wait for it 
                    AsyncWaitHandle.WaitOne();
                    AsyncWaitHandle.Close();
                    _asyncWaitHandle = null;  // Allow early GC 
                }

                // Operation is done: rethrow the exception or return the result
                if (_exception != null) throw _exception;
                return _serialNumber;
            }

            #endregion
            #region
            /// <summary>
            /// Returns immediately. The work runs on the thread pool.
            /// </summary>
            internal static IAsyncResult StartResultMethod(Func<string> func, AsyncCallback asyncCallback)
            {
                // Create a special result object for this method 
                AsyncSerialNumberResult result =
                   new AsyncSerialNumberResult(asyncCallback);

                // Asynchronously call this method passing it the result object 
                ThreadPool.QueueUserWorkItem(s => RunMethod(result, func));

                // Return the result object to the caller 
                return result;
            }

            /// <summary>
            /// Exceptions are captured rather than left to escape the pool thread, and EndInvoke
            /// rethrows them to the caller.
            /// </summary>
            private static string RunMethod(AsyncSerialNumberResult ar, Func<string> method)
            {
                Exception exceptionThrown = null;
                string serialNumber = null;

                // This is the user's method; it can return a value and/or 
                // throw exceptions 
                try { serialNumber = method(); }
                catch (Exception e) { exceptionThrown = e; }

                // Method is done, tell the result object 
                if (exceptionThrown != null)
                    ar.SetAsCompleted(null, exceptionThrown);
                else
                    ar.SetAsCompleted(serialNumber, null);
                return serialNumber;
            }

            /// <summary>
            /// Accepts only results created by StartResultMethod.
            /// </summary>
            internal static string EndResultMethod(IAsyncResult asyncResult)
            {
                // Check for the correct type
                AsyncSerialNumberResult ar = asyncResult as AsyncSerialNumberResult;
                if (ar == null)
                    throw new ArgumentException("Unknown IAsyncResult", "asyncResult");

                // Wait for operation to complete, then return result
                return ar.EndInvoke();
            }

            #endregion

            #region Fields
            /// <summary>
            /// The state moves from StatePending to a completed value exactly once, through
            /// Interlocked.Exchange.
            /// </summary>
            const int StatePending = 0;
            const int StateCompletedSynchronously = 1;
            const int StateCompletedAsynchronously = 2;

            private AsyncCallback _asyncCallback;
            private ManualResetEvent _asyncWaitHandle;
            private int _completedState;
            private string _serialNumber;
            private Exception _exception;


            #endregion Fields
        }
    }
}
