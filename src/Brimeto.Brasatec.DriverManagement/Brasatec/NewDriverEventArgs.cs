using System;

namespace Brimeto.Brasatec
{
    /// <summary>
    /// Event data for a newly registered driver.
    /// </summary>
    public class NewDriverEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data for the given driver.
        /// </summary>
        public NewDriverEventArgs(IDriver driver)
        {
            Driver = driver;
        }

        /// <summary>
        /// The new driver.
        /// </summary>
        public IDriver Driver { get; private set; }
    }
}
