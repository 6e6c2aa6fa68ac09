namespace Brimeto.Brasatec
{
    /// <summary>
    /// A sensor driver created by the driver manager.
    /// </summary>
    public interface IDriver
    {
        /// <summary>
        /// The information describing this driver.
        /// </summary>
        IDriverInformation Information { get; }
    }
}
