using System;

namespace Brimeto.Brasatec
{
    /// <summary>
    /// Marks a class as a sensor driver and names its driver information type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class SensorDriverAttribute : Attribute
    {
        /// <summary>
        /// Marks a sensor driver described by the given driver information type.
        /// </summary>
        /// <param name="driverInformation">The <see cref="IDriverInformation"/> type of the driver.</param>
        public SensorDriverAttribute(Type driverInformation)
        {
            DriverInformation = driverInformation;
        }

        /// <summary>
        /// The <see cref="IDriverInformation"/> type of the driver.
        /// </summary>
        public Type DriverInformation { get; private set; }
    }
}
