using System;
using System.Runtime.InteropServices;

namespace Ash_Lang2.Interop
{
  public static class Utils
  {
    private const string DllName = "ash_lang2.dll";

    [DllImport(DllName)]
    private static extern void ASH_LANG2_freeWideString(IntPtr pString);

    /// <summary>
    /// solely internal use:
    /// Creates string from ptr,
    /// calls function to free Rust-based utf16 memory,
    /// and returns string.
    /// </summary>
    public static String getStringFromIntPtr(IntPtr p)
    {
      // The string is copied before the native buffer is freed, so the returned string stays valid
      // after the free.
      String sTmp = Marshal.PtrToStringAuto(p);
      ASH_LANG2_freeWideString(p);
      return sTmp;
    }
  }
}
