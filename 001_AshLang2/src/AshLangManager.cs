/*
 * Wraps the exports of ash_lang2.dll behind static methods for registering language folders,
 * listing an app's languages and files, switching the current language, and looking up localized
 * strings and files. Strings come back from the native side as pointers and are copied into
 * managed strings and then freed by Utils.getStringFromIntPtr. Setting CurrentLanguage raises
 * LanguageChanged only after the native call reports success, and subscribers are kept in a
 * delegate that is updated without locks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LangID2.Interop;
using Ash_Lang2.Interop;

namespace Ash_Lang2
{
  public class AshLangManager
  {
    private const string DllName = "ash_lang2.dll";

    /// <summary>
    /// The three strings are marshalled as UTF-16 pointers, and the int result is a status code
    /// that Add hands back unchanged for callers to compare with the Types constants, where 0 is
    /// ASH_LANG2_OK.
    /// </summary>
    [DllImport(DllName)]
    private static extern int ASH_LANG2_add(
      [MarshalAs(UnmanagedType.LPWStr)] String sLangFolder,
      [MarshalAs(UnmanagedType.LPWStr)] String sLangFilePrefix,
      [MarshalAs(UnmanagedType.LPWStr)] String sAppID);

    [DllImport(DllName)]
    private static extern int ASH_LANG2_reload();

    [DllImport(DllName)]
    private static extern int ASH_LANG2_setCurrentLanguage(
      [MarshalAs(UnmanagedType.LPWStr)] String sLanguageID);

    /// <summary>
    /// The returned pointer is a native wide string; callers here pass it to
    /// Utils.getStringFromIntPtr, which copies it and then frees it, so each pointer is read once.
    /// </summary>
    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_getCurrentLanguage();

    [DllImport(DllName)]
    private static extern int ASH_LANG2_getLanguageCount(
      [MarshalAs(UnmanagedType.LPWStr)] String sAppID);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_getLanguage(
      [MarshalAs(UnmanagedType.LPWStr)] String sAppID,
      int index);

    /// <summary>
    /// Unlike the string exports, this returns a native file instance, which is not freed here but
    /// handed to LanguageFile.
    /// </summary>
    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_getLanguageFile(
      [MarshalAs(UnmanagedType.LPWStr)] String sAppID,
      int index);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_findLocalizedFile(
      [MarshalAs(UnmanagedType.LPWStr)] String sPath,
      [MarshalAs(UnmanagedType.LPWStr)] String sPrefix,
      [MarshalAs(UnmanagedType.LPWStr)] String sAppendix,
      [MarshalAs(UnmanagedType.LPWStr)] String sExtension);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_getLocalString(
      [MarshalAs(UnmanagedType.LPWStr)] String sID,
      [MarshalAs(UnmanagedType.LPWStr)] String sDefault);
    
    /// <summary>
    /// Backing delegate for LanguageChanged; the accessors below change it only through
    /// compare-exchange retry loops.
    /// </summary>
    private static EventHandler eventListeners;

    public static event EventHandler LanguageChanged
    {
      add
      {
        // Lock-free add: combine onto a snapshot and publish only if the field still holds that
        // snapshot, otherwise retry from the value CompareExchange returned, so two concurrent
        // adds cannot drop each other's handler.
        EventHandler handler = eventListeners;
        EventHandler previous;
        do
        {
          previous = handler;
          EventHandler newHandler = (EventHandler)Delegate.Combine(previous, value);

          handler = System.Threading.Interlocked.CompareExchange(ref eventListeners, newHandler, previous);
        } while (handler != previous);
      }

      remove
      {
        EventHandler handler = eventListeners;
        EventHandler previous;
        do
        {
          previous = handler;
          // Same retry loop as add; if value was never subscribed, Delegate.Remove gives back the
          // same list and the exchange leaves the field unchanged.
          EventHandler newHandler = (EventHandler)Delegate.Remove(previous, value);

          handler = System.Threading.Interlocked.CompareExchange(ref eventListeners, newHandler, previous);
        } while (handler != previous);
      }

    }

    public static int Add(
      string sLangPath,
      string sPrefix,
      string sAppID
      )
    {
      return ASH_LANG2_add(sLangPath, sPrefix, sAppID);
    }
    public static int Reload()
    {
      return ASH_LANG2_reload();
    }
    public static LanguageID CurrentLanguage
    {
      get
      {
        // Nothing is cached, so each read makes a fresh native call and builds a new LanguageID.
        return new LanguageID(Utils.getStringFromIntPtr(ASH_LANG2_getCurrentLanguage()));
      }
      set
      {
        String sID = value.FullID;
        int err = ASH_LANG2_setCurrentLanguage(sID);

        // Any non-zero status, such as -1 (ASH_LANG2_FAILED) or 20 (ASH_LANG2_INVALID_LANGUAGEID),
        // throws before any listener runs, so handlers only ever see successful switches.
        if(err != Types.ASH_LANG2_OK)
        {
          throw new Exception("failed call to AshLangManager.CurrentLanguage to language: " + sID);
        }

        // Handlers receive a null sender because the manager is static. The field is read once,
        // so a handler removed meanwhile on another thread cannot leave it null here.
        EventHandler listeners = eventListeners;
        if(listeners != null)
        {
          listeners(null, EventArgs.Empty);
        }
      }
    }

    public static int GetLanguageCount(String sAppID)
    {
      return ASH_LANG2_getLanguageCount(sAppID);
    }

    /// <summary>
    /// nIndex is not checked here; GetLanguageCount with the same app ID gives the count to iterate
    /// against.
    /// </summary>
    public static LanguageID GetLanguage(String sAppID, int nIndex)
    {
      return new LanguageID(Utils.getStringFromIntPtr(ASH_LANG2_getLanguage(sAppID, nIndex)));
    }

    public static LanguageFile GetLanguageFile(String sAppID, int nIndex)
    {
      IntPtr retValue = ASH_LANG2_getLanguageFile(sAppID, nIndex);
      // The LanguageFile takes ownership of the pointer and frees it in Dispose, so the caller is
      // expected to dispose the result.
      return new LanguageFile(retValue);
    }

    public static Uri FindLocalizedFile(
      Uri path,
      string sPrefix,
      string sAppendix,
      string sExtension
      )
    {
      // The Uri goes out as its ToString text, and the native result must parse as an absolute URI
      // or the Uri constructor below throws.
      String sPath = Utils.getStringFromIntPtr(
        ASH_LANG2_findLocalizedFile(path.ToString(), sPrefix, sAppendix, sExtension)
      );

      return new Uri(sPath);
    }

    /// <summary>
    /// Looks up the localized string for sID.
    /// </summary>
    /// <param name="sDefault">what to return if sID is not on record or on misbehave.</param>
    public static String GetLocalString(String sID, String sDefault)
    {
      return Utils.getStringFromIntPtr(ASH_LANG2_getLocalString(sID, sDefault));
    }
    /// <summary>
    /// Short alias for GetLocalString; WindowTranslator calls it with a generated key and the
    /// control's current caption as the fallback.
    /// </summary>
    public static String _(String sID, String sDefault)
    {
      return GetLocalString(sID, sDefault);
    }
  }
}
