namespace Brimeto.Brasatec.DriverManagement
{
    public static class DriverVersion
    {
        public static string SdkVersion => "2023.1.26696.79";
    }
}
