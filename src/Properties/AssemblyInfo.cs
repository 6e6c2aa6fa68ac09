using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyCompany(CommonAssemblyInfo.Company)]
[assembly: AssemblyProduct(CommonAssemblyInfo.Product)]
[assembly: AssemblyCopyright(CommonAssemblyInfo.Copyright)]
[assembly: AssemblyVersion(CommonAssemblyInfo.Version)]
[assembly: AssemblyFileVersion(CommonAssemblyInfo.FileVersion)]
[assembly: InternalsVisibleTo("Brimeto.Brasatec.DriverManagement.Windows.Tests")]
