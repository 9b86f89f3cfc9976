/*
 * P/Invoke bindings to a native library named by DllName, plus a static wrapper that exposes part
 * of it to managed callers. IxveNo2 holds the raw extern entry points together with the int flags
 * and enums whose values cross the native boundary. IxveNoManager forwards to a subset of those
 * entry points. Along the way it turns int flags into bool, reduces the StartAllChecks result to a
 * continue-or-stop answer, and copies native strings into managed ones before releasing them. The
 * wrapper class has no fields, so all configuration set through it lives in the native library
 * between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace IxveNo
{
  /// <summary>
  /// Raw bindings: every method is an extern declaration resolved in DllName at first call, and
  /// yes/no values travel as ints rather than bool.
  /// </summary>
  public static class IxveNo2
  {
    //version
    public const int AINET_API_VERSION = 2;
    
    //custom types
    public const int AINET_FALSE = 0x00000000;
    /// <summary>
    /// Native yes/no values are ints; the wrappers below compare against AINET_FALSE, so any
    /// nonzero result, not just 1, reads as true.
    /// </summary>
    public const int AINET_TRUE = 0x00000001;
    
    //options
    public const int AINET_OP_USE_SETTINGS_DIALOG = 1;
    
    //common
    public const string DllName = "garrilia.dll";
    
    //import functions
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern int ainet_Init(int nVersion);
    
    /// <summary>
    /// bActivate follows the same int flag convention, for example AINET_OP_USE_SETTINGS_DIALOG
    /// with AINET_TRUE.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern void ainet_SetOption(int nOption, int bActivate);
    
    /// <summary>
    /// CharSet.Unicode with LPWStr marshals the string as a null-terminated UTF-16 buffer, and
    /// ExactSpelling=true makes the runtime look up exactly this export name without appending an A
    /// or W suffix.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetBaseFolder([MarshalAs(UnmanagedType.LPWStr)] String sBaseFolder);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetProductID([MarshalAs(UnmanagedType.LPWStr)] String sProduct);
      
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetProductVersion([MarshalAs(UnmanagedType.LPWStr)] String sVersion);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetProductName([MarshalAs(UnmanagedType.LPWStr)] String sName);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetProductLang([MarshalAs(UnmanagedType.LPWStr)] String sLang);
    
    /// <summary>
    /// The returned int is read straight into AinetResult, so the enum numbering below has to match
    /// the native values.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern AinetResult ainet_StartAllChecks(IntPtr hParentWnd);
    
    /// <summary>
    /// hBaseKey has the same UIntPtr type as the HKEY_ helper fields further down, which can be
    /// passed here directly.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetRegistryKey(UIntPtr hBaseKey, [MarshalAs(UnmanagedType.LPWStr)] String sKey);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetUserRegistryKey(UIntPtr hBaseKey, [MarshalAs(UnmanagedType.LPWStr)] String sKey);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern void ainet_Shutdown(IntPtr hParentWnd);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern void ainet_Destroy();
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern int ainet_RegistrationManagerIsFullVersion();
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern int ainet_GetMenuItemsCount(AinetMenuType menu);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern AinetMenuID ainet_GetMenuItemsID (AinetMenuType menu, int nIndex);
    
    /// <summary>
    /// Returns a native pointer, not a managed string; the wrapper treats such pointers as buffers
    /// to copy first and release afterwards, as stringFromIntPtr does.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern IntPtr ainet_GetMenuItemsText(AinetMenuType menu, int nIndex);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern IntPtr ainet_GetMenuItemsImage (AinetMenuType menu, int nIndex);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern AinetMenuID ainet_ProcessMenuItem(IntPtr hParentWnd,int nID);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern IntPtr ainet_GetProductDisplayVersion([MarshalAs(UnmanagedType.LPWStr)] String sVersion);
    
    /// <summary>
    /// Two release functions exist, one named for narrow and one for wide strings; stringFromIntPtr
    /// uses the wide one for every pointer it receives.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern void ainet_FreeString(IntPtr sBuffer);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern void ainet_FreeWideString(IntPtr sBuffer);
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern int ainet_ChannelsGetCount();
    
    /// <summary>
    /// The wrapper passes the index through unchecked; ChannelsGetCount is the matching count call.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern IntPtr ainet_ChannelsGetID(int nIndex);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern IntPtr ainet_ChannelsGetDescription([MarshalAs(UnmanagedType.LPWStr)] String sID);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern IntPtr ainet_ChannelsGetHint([MarshalAs(UnmanagedType.LPWStr)] String sID);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern IntPtr ainet_ChannelsGetName([MarshalAs(UnmanagedType.LPWStr)] String sID);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_ChannelsEnable([MarshalAs(UnmanagedType.LPWStr)] String sID, int bEnable);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_ChannelsGetEnabled([MarshalAs(UnmanagedType.LPWStr)] String sID);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_ChannelsSettingsAllowed([MarshalAs(UnmanagedType.LPWStr)] String sID);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_OpenWebTargetInBrowser([MarshalAs(UnmanagedType.LPWStr)] String sTarget);
    
    //register manager
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_InitRegistrationManager([MarshalAs(UnmanagedType.LPWStr)] String sSecret, [MarshalAs(UnmanagedType.LPWStr)] String sKeyVersion, [MarshalAs(UnmanagedType.LPWStr)] String sKeyID, [MarshalAs(UnmanagedType.LPWStr)] String sVal1, [MarshalAs(UnmanagedType.LPWStr)] String sVal2, [MarshalAs(UnmanagedType.LPWStr)] String sVal3);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetRegisterRegistryKey(UIntPtr hBaseKey, [MarshalAs(UnmanagedType.LPWStr)] String sKey);
    
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern void ainet_SetSystemRegistryKey(UIntPtr hBaseKey, [MarshalAs(UnmanagedType.LPWStr)] String sKey);
    
    
    //analytics
    
    [DllImport(DllName, CharSet=CharSet.Ansi,ExactSpelling=true)]
    public static extern int ainet_InitAnalyticsManager();

    /// <summary>
    /// The analytics calls return an int that the wrapper hands back unchanged.
    /// </summary>
    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_AnalyticsManagerStartFeature([MarshalAs(UnmanagedType.LPWStr)] String sID);

    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_AnalyticsManagerEndFeature([MarshalAs(UnmanagedType.LPWStr)] String sID);

    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_AnalyticsManagerAddFeature([MarshalAs(UnmanagedType.LPWStr)] String sID, int nDurationSeconds);


    [DllImport(DllName, CharSet=CharSet.Unicode,ExactSpelling=true)]
    public static extern int ainet_AnalyticsManagerAddInfo([MarshalAs(UnmanagedType.LPWStr)] String sID, [MarshalAs(UnmanagedType.LPWStr)] String sValue);
       
    
    
    //helper
    public static UIntPtr HKEY_LOCAL_MACHINE=(UIntPtr)2147483650; 
    /// <summary>
    /// Static UIntPtr helpers used as the hBaseKey argument of the registry-key setters.
    /// </summary>
    public static UIntPtr HKEY_CURRENT_USER=(UIntPtr)2147483649; 
    
    //enums
    public enum AinetMenuType
    {
      /// <summary>
      /// Passed by value as the menu argument, so each number must agree with the native side.
      /// </summary>
      Settings = 0,
      MyPelmerel = 1,
      Help = 2    
    }
    
    public enum AinetResult
    {
      /// <summary>
      /// Values are compared by number after marshalling; renumbering any member would misread
      /// native results, for example 1 would no longer mean CloseApp.
      /// </summary>
      Ok=0,
      CloseApp=1,
      NothingToDo=2,
      Error=3,
      Aborted=4,
      InvalidConfiguration=5,
      NoLangPack=6,
      RestartApplication = 7,
      True = 8,
      False = 9
      
    }
    
    /// <summary>
    /// Both ainet_GetMenuItemsID and ainet_ProcessMenuItem return this type directly, so these
    /// numbers must match the native IDs as well.
    /// </summary>
    public enum AinetMenuID {
      Seperator = 0,
      SettingsServiceChannel = 1,
      InetBuy = 2,
      InetTellAFriend = 3,
      InetMyPelmerel = 4,
      TodaysOffers = 5,
      Newsletter = 6,
      PelmerelHomepage = 7,
      PelmerelProducts = 8,
      PelmerelSupport = 9,
      PelmerelOnlineUpgrades = 10,
      PelmerelOnlineUpdates = 11,
      InetRegister = 12
    }
  } 
  
  /// <summary>
  /// Holds no fields; every member is static and forwards to IxveNo2, adapting types where needed.
  /// </summary>
  public class IxveNoManager 
  {
    static public void Init ()
    {
      // Passes AINET_API_VERSION, currently 2, and drops the int result, so callers get no status
      // from Init.
      IxveNo2.ainet_Init (IxveNo2.AINET_API_VERSION);
    }
    
    static public void Deinit ()
    {
      // Calls ainet_Destroy, which takes no window handle, rather than ainet_Shutdown.
      IxveNo2.ainet_Destroy();
    }
    static public void SetBaseFolder(string folder)
    {
      IxveNo2.ainet_SetBaseFolder(folder);
    }
    
    static public void SetProductID(string id)
    {
      IxveNo2.ainet_SetProductID(id);
    }
    
    static public void SetProductVersion(string version)
    {
      IxveNo2.ainet_SetProductVersion(version);
    }
    
    static public void SetProductName(string name)
    {
      IxveNo2.ainet_SetProductName(name);
    }
    
    static public void SetProductLang(string iso)
    {
      IxveNo2.ainet_SetProductLang(iso);
    }
    
    static public void SetRegistryKey(UIntPtr hBaseKey, string sKey)
    {
      IxveNo2.ainet_SetRegistryKey(hBaseKey, sKey);
    }
    
    static public void SetUserRegistryKey(UIntPtr hBaseKey, string sKey)
    {
      IxveNo2.ainet_SetUserRegistryKey(hBaseKey, sKey);
    }
    
    static public void SetRegisterRegistryKey(UIntPtr hBaseKey, string sKey)
    {
      IxveNo2.ainet_SetRegisterRegistryKey(hBaseKey, sKey);
    }
    
    static public void SetSystemRegistryKey(UIntPtr hBaseKey, string sKey)
    {
      IxveNo2.ainet_SetSystemRegistryKey(hBaseKey, sKey);
    } 
    
    /// <summary>
    /// The int returned by the native call is dropped, so a failed initialisation is not reported
    /// to the caller.
    /// </summary>
    static public void InitRegistrationManager(string sSecret, string sKeyVersion, String sKeyID, String sVal1, String sVal2, String sVal3)
    {
      IxveNo2.ainet_InitRegistrationManager(sSecret, sKeyVersion, sKeyID, sVal1, sVal2, sVal3);
    }
    
    static public bool StartAllChecks(IntPtr hParentWnd)
    {
      IxveNo2.AinetResult result = IxveNo2.ainet_StartAllChecks(hParentWnd);
      // Only CloseApp and RestartApplication give false; every other result, including Error or
      // Aborted, gives true. Trace: a native return of 3 maps to Error, which matches neither
      // case, so the method returns true.
      return !(result == IxveNo2.AinetResult.CloseApp || result == IxveNo2.AinetResult.RestartApplication);
    }
    
    protected static string stringFromIntPtr (IntPtr p)
    {
      // The text is copied into a managed string before the buffer is released; releasing first
      // would leave PtrToStringAuto reading freed memory.
      string str = Marshal.PtrToStringAuto (p);
      // Freed with the wide-string release after the copy, so callers receive only the managed
      // copy and must not release the pointer again.
      IxveNo2.ainet_FreeWideString (p);
      return str;
    }
    
    static public int ChannelsGetCount()
    {
      return IxveNo2.ainet_ChannelsGetCount();
    }
    
    static public String ChannelsGetID(int index)
    {
      // The native ID string is copied and then freed inside stringFromIntPtr, so the returned
      // string stays valid with no further release.
      return stringFromIntPtr(IxveNo2.ainet_ChannelsGetID(index));
    }
    
    static public bool ChannelsSettingsAllowed(string id)
    {
      int setting = IxveNo2.ainet_ChannelsSettingsAllowed(id);
      // Any nonzero value means allowed, so a native 2 also yields true.
      return setting != IxveNo2.AINET_FALSE;
    }
    
    static public String ChannelsGetHint(string id)
    {
      return stringFromIntPtr(IxveNo2.ainet_ChannelsGetHint(id));
    }
    
    static public String ChannelsGetDescription(string id)
    {
      return stringFromIntPtr(IxveNo2.ainet_ChannelsGetDescription(id));
    }
    
    static public bool ChannelsGetEnabled(string id)
    {
      int setting = IxveNo2.ainet_ChannelsGetEnabled(id);
      // Same nonzero test as ChannelsSettingsAllowed: only 0 reads as disabled.
      return setting != IxveNo2.AINET_FALSE;
    }
    
    static public void ChannelsEnable(string id, bool enabled)
    {
      // Maps true to AINET_TRUE (1) and false to AINET_FALSE (0), the only two values this wrapper
      // ever sends.
      IxveNo2.ainet_ChannelsEnable(id,enabled ? IxveNo2.AINET_TRUE : IxveNo2.AINET_FALSE);
    }
    
    static public bool OpenWebTargetInBrowser (string target)
    {
      // Any nonzero return counts as success; the wrapper compares against a literal 0 here rather
      // than AINET_FALSE, which has the same value.
      return (IxveNo2.ainet_OpenWebTargetInBrowser (target) != 0);
    }

    static public int InitAnalyticsManager ()
    {
       // Returns the native int unchanged; the wrapper itself attaches no meaning to the value.
       return IxveNo2.ainet_InitAnalyticsManager ();
    }

    static public int AnalyticsManagerStartFeature (string sID)
    {
      // Forwards the feature ID unchanged; pairing it with AnalyticsManagerEndFeature on the same
      // ID is left to the caller.
      return IxveNo2.ainet_AnalyticsManagerStartFeature (sID);
    }
    
    static public int AnalyticsManagerEndFeature (string sID)
    {
      return IxveNo2.ainet_AnalyticsManagerEndFeature (sID);
    }

    static public int AnalyticsManagerAddFeature (string sID, int nDurationSeconds)
    {
      // Records a duration in seconds passed in directly by the caller, with no start and end
      // calls involved.
      return IxveNo2.ainet_AnalyticsManagerAddFeature (sID, nDurationSeconds);
    }

    static public int AnalyticsManagerAddInfo (string sID, string sValue)
    {
      // Forwards an ID and value pair as two UTF-16 strings and returns the native int unchanged.
      return IxveNo2.ainet_AnalyticsManagerAddInfo (sID, sValue);
    }
  }
}
