using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// Defines the interface to use to load and manage drivers and their information.
    /// </summary>
    public interface IDriverManager
    {
        /// <summary>
        /// Creates an instance of the driver described by the driverInformation object.
        /// </summary>
        /// <param name="driverInformation">The driver to load.</param>
        /// <returns>an <see cref="IDriver"/> implementation of the driver described by driverInformation</returns>
        IDriver CreateDriver(IDriverInformation driverInformation);

        /// <summary>
        /// Loads the information about the drivers supported in a given driver assembly.
        /// </summary>
        /// <param name="driverAssemblyPath">The file path of the driver assembly.</param>
        IDriver LoadFrom(string driverAssemblyPath);

        /// <summary>
        /// List the driver information for all usable drivers
        /// </summary>
        /// <returns>a list of all usable drivers</returns>
        IList<IDriverInformation> ListAvailableDrivers();

        /// <summary>
        /// Determines if the assembly contains at least one licensed
        /// <see cref="IDriver"/> implementation that the host application can use.
        /// </summary>
        /// <param name="assembly">the driver assembly to load.</param>
        /// <returns>boolean indicating if at least one driver is supported.</returns>
        bool IsSupported(Assembly assembly);

        /// <summary>
        /// Determines if the assembly contains at least one licensed
        /// <see cref="IDriver"/> implementation that the host application can use.
        /// </summary>
        /// <param name="driverAssemblyPath">the path of the driver assembly to load.</param>
        /// <returns>boolean indicating if at least one driver is supported.</returns>
        bool IsSupported(string driverAssemblyPath);

        /// <summary>
        /// Determines if the assembly's license can be verified. Why would it not be valid?
        /// The serial number of the host, or OS account it is run under may not match.
        /// </summary>
        /// <param name="assembly">the assembly to check the license on.</param>
        /// <returns>boolean indicating if the license is valid.</returns>
        bool IsLicensed(Assembly assembly);

        /// <summary>
        /// Determines if the assembly's license can be verified. Why would it not be valid?
        /// The serial number of the host, or OS account it is run under may not match.
        /// </summary>
        /// <param name="driverAssemblyPath">the path to the assembly to check the license on.</param>
        /// <returns>boolean indicating if the license is valid.</returns>
        bool IsLicensed(string driverAssemblyPath);

        /// <summary>
        /// Loads the driver assembly represented by the <paramref name="assembly"/> object.
        /// </summary>
        /// <param name="assembly">the assembly to query</param>
        /// <returns>the driver information contained within the driver assembly.</returns>
        IDriverInformation[] RegisterDriverAssembly(Assembly assembly);

        /// <summary>
        /// Synchronously return the hosting system's serial number. See remarks.
        /// Good candidate for a very slow operation.
        /// </summary>
        /// <remarks>
        /// This method may take several seconds to return and cause a very
        /// noticeable slow down for the end user. It may be better to use some async execution model
        /// such as returning a Task instance and spinning off an operation to the thread pool until
        /// it returns, and the invokes some form of a BeginGetHostSerial for UI coordination.
        /// - or -
        /// You may use the BeginGetHostSerial and EndGetHostSerial methods instead, out after your application
        /// launches some (likely better UX to bury this call in some background processing such as
        /// logging into a remote license server).
        /// </remarks>
        /// <returns>a string representing the current hosting system's serial number</returns>
        string GetHostSerial();

        /// <summary>
        /// Initiates an async waiter to return the host system serial number.
        /// Should be called from a UI thread of a hosting application.
        /// </summary>
        /// <param name="asyncCallback">the callback to invoke once the EndGetHostSerial() method may be called.</param>
        /// <returns>the current system IAsyncResult for the OS call of getting the serial number</returns>
        IAsyncResult BeginGetHostSerial(AsyncCallback asyncCallback);

        /// <summary>
        /// Returns the current host system serial number
        /// </summary>
        /// <param name="asyncResult">the IAsyncResult previously returned from the BeginGetHostSerial call.</param>
        /// <returns>the current host's system serial number</returns>
        string EndGetHostSerial(IAsyncResult asyncResult);
    }
}
