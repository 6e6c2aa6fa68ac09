/*
 * Console host that builds a driver manager for the application id in args[0], hooks its
 * new-driver and license events, prints the host serial, then reports and loads each assembly path
 * in turn. A license or invalid-driver exception stops the loop with exit code 1; otherwise it
 * lists available drivers and returns 0.
 */
using System;

namespace Brimeto.Brasatec.DriverManagement.Example
{
    /// <summary>
    /// Does a host application's part: loads driver assemblies under an application id.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // At least an id and one assembly path are needed; fewer arguments give exit code 2.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example <application id> <driver assembly path>...");
                return 2;
            }

            var manager = new DriverManager(new IsvDetails("Example", args[0]));
            manager.NewDriver += (sender, e) => Console.WriteLine("NewDriver event: " + e.Driver.Information.DisplayName);
            manager.LicenseException += (sender, e) => Console.WriteLine("LicenseException event: " + e.Message);
            Console.WriteLine("Host serial: " + manager.EndGetHostSerial(manager.BeginGetHostSerial(null)));
            try
            {
                // Starts at 1 because args[0] holds the application id.
                for (int i = 1; i < args.Length; i++)
                {
                    Console.WriteLine(args[i] + ": supported " + manager.IsSupported(args[i]) + ", licensed " + manager.IsLicensed(args[i]));
                    Console.WriteLine("Loaded " + manager.LoadFrom(args[i]).Information.DisplayName);
                }
            }
            catch (Exception e) when (e is LicenseException || e is InvalidDriverException)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }

            // Reached only after every given path loaded without a caught exception.
            foreach (var information in manager.ListAvailableDrivers())
                Console.WriteLine("Available: " + information.DisplayName + " " + information.Version);
            return 0;
        }
    }
}
