namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// Holds the Isv-Level information (as much as we can from known versions), for a reasonable default about how to store data about an ISV application.
    /// </summary>
    public interface IIsvDetails
    {
        /// <summary>
        /// Provides a reasonable application name, if not for consumer use in writing reports, etc., at least for debug purposes for a developer.
        /// </summary>
        string IsvName { get; }

        /// <summary>
        /// Returns a readily identifiable string what whatever identifier an Isv may use for an "assembly, Product or AppDomain key".
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item>
        /// It could very well just be a random hash, and that would be deterministic of the same "application"
        /// in some future version such as when checking back against an end point for updates.
        /// </item>
        /// <item>
        /// It does not always have to be in a GUID format.  Some companies, including Brimeto, have
        /// used "user-friendly" Ids for easier tracking, recording or transcribing purposes (from one
        /// device to another).  If there is a purpose for <see cref="System.Guid.Parse(string)"/> you'll just need
        /// to dig deeper.
        /// </item>
        /// </list>
        /// </remarks>
        string ApplicationId { get; }
    }
}
