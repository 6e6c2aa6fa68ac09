/*
 * Exposes the SDK version, taken from CommonAssemblyInfo.Version.
 */
namespace Brimeto.Brasatec.DriverManagement
{
    public static class DriverVersion
    {
        public static string SdkVersion => CommonAssemblyInfo.Version;
    }
}
