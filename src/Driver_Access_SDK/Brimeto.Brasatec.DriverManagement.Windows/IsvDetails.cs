namespace Brimeto.Brasatec.DriverManagement
{
    /// <summary>
    /// Shared definition of ISV details. Should be initialized by client.
    /// </summary>
    public class IsvDetails : IIsvDetails
    {
        /// <summary>
        /// ISV details of the developer kit.
        /// </summary>
        public static readonly IIsvDetails Developer = new IsvDetails("Brimeto Survey", "00000000-0000-0000-0000-000000000000"); // Brimeto Surveying Developer Kit

        /// <summary>
        /// Initializes ISV details with the ISV name and application id.
        /// </summary>
        public IsvDetails(string isvName, string applicationId)
        {
            // Values are stored as given, without validation. ApplicationId is the value that
            // license checks and the license cache key on.
            IsvName = isvName;
            ApplicationId = applicationId;
        }

        public string IsvName { get; private set; }
        public string ApplicationId { get; private set; }
    }
}
