using System;
using System.Runtime.InteropServices;

namespace Brimeto.Brasatec
{
  internal static class BrimetoRt71GApi
  {
    #region DLL Import

    /// <summary>
    /// Only the success code is declared. Any other return value compares unequal and counts as not
    /// running on that device.
    /// </summary>
    [DllImport("Yuma2Api.dll", EntryPoint = "QueryXBayStatus")]
    private extern static BrimetoErrorCode QueryXBayStatus(out byte byteStatus);

    enum BrimetoErrorCode
    {
      BrimetoErrorSuccess = 0,
      // Ignoring others since we are not using them.
    }

    #endregion // DLL Import

    /// <summary>
    /// Is this running on a Yuma 2 device?
    /// </summary>
    /// <returns>true - if querying for XBayStatus succeeds. false- otherwise</returns>
    internal static bool IsRunningOnYuma2()
    {
      try
      {
        byte byteStatus;
        // The status byte is ignored. Only the return code decides.
        return (BrimetoRt71GApi.QueryXBayStatus(out byteStatus) == BrimetoErrorCode.BrimetoErrorSuccess);
      }
      catch (System.Exception)
      {
        // DLL loading exceptions
        return false;
      }
    }
  }
}
