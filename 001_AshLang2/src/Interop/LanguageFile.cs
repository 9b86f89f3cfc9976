/*
 * Holds one native language-file instance and exposes its metadata as properties that query the
 * native side through the instance pointer. Each string getter makes a new native call and frees
 * the returned string through Utils, except LanguageID, which is read once and cached. Dispose and
 * the finalizer share one release path that frees the instance and zeroes the pointer.
 */
using System;
using System.Runtime.InteropServices;
using LangID2.Interop;

namespace Ash_Lang2.Interop
{
  public class LanguageFile : IDisposable
  {
    private const string DllName = "ash_lang2.dll";

    /// <summary>
    /// Filled on the first read of LanguageID and then reused for the life of the object.
    /// </summary>
    private LanguageID languageID = null;

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_FILE_getLanguageID(IntPtr instance);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_FILE_getAppID(IntPtr instance);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_FILE_getAuthor(IntPtr instance);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_FILE_getComment(IntPtr instance);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_FILE_getNativeName(IntPtr instance);

    [DllImport(DllName)]
    private static extern IntPtr ASH_LANG2_FILE_getNativeSubName(IntPtr instance);

    [DllImport(DllName)]
    private static extern void ASH_LANG2_freeAshLangFile(IntPtr instance);

    /// <summary>
    /// Owned native handle; IntPtr.Zero means it has already been released.
    /// </summary>
    private IntPtr instance = IntPtr.Zero;

    public LanguageFile(IntPtr instance)
    {
      this.instance = instance;
    }

    public LanguageID LanguageID 
    {
      get {
        if (languageID is null)
        {
          languageID = new LanguageID(Utils.getStringFromIntPtr(ASH_LANG2_FILE_getLanguageID(instance)));
        }

        return languageID;
      }
    }
    public String AppID
    {
      // Not cached: every read is a native call that yields a new managed copy.
      get => Utils.getStringFromIntPtr(ASH_LANG2_FILE_getAppID(instance));
    }
    public String Author
    {
      get => Utils.getStringFromIntPtr(ASH_LANG2_FILE_getAuthor(instance));
    }
    public String Comment
    {
      get => Utils.getStringFromIntPtr(ASH_LANG2_FILE_getComment(instance));
    }
    public String NativeName
    {
      get => Utils.getStringFromIntPtr(ASH_LANG2_FILE_getNativeName(instance));
    }
    public String NativeSubName
    {
      get => Utils.getStringFromIntPtr(ASH_LANG2_FILE_getNativeSubName(instance));
    }

    ~LanguageFile()
    {
      // Runs the same release as Dispose, so an instance that was never disposed is still freed
      // once it is collected.
      Dispose();
    }
    public void Dispose()
    {
      // Zeroing the handle after the free means later calls, including the finalizer, skip the
      // native free.
      if (instance != IntPtr.Zero)
      {
        ASH_LANG2_freeAshLangFile(instance);
        instance = IntPtr.Zero;
      }
    }
  }
}
