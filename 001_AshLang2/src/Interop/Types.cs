namespace Ash_Lang2.Interop
{
  public class Types
  {
    /// <summary>
    /// Indicates that a function has failed
    /// with a general cause.
    /// Use GetLastError() to determine the cause.
    /// </summary>
    public const int ASH_LANG2_FAILED = -1;

    /// <summary>
    /// Indicates that a function has performed its
    /// intended purpose. Also indicates successful initialization.
    /// </summary>
    public const int ASH_LANG2_OK = 0;

    /// <summary>
    /// Attempt to validate an empty string as LanguageID
    /// </summary>
    public const int ASH_LANG2_INVALID_LANGUAGEID = 20;
  }
}
