#region Company, Copyright, and Version Info
// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Defines the CommonAssemblyInfo type.  Refer to this type for Copyright, as well as the build number and
//   build revision.  This is done to ensure that all products have the same build number, if desired.
// </summary>
// --------------------------------------------------------------------------------------------------------------------
internal static class CommonAssemblyInfo
{
    internal const string Company = "Brimeto Inc.";
    internal const string Product = "Brimeto Precision SDK";
    internal const string Copyright = "Copyright (c) 2023, Brimeto Inc.";
    internal const string Version = "2023.1.26696.79";
    internal const string FileVersion = "2023.1.26696.79";
}
#endregion
