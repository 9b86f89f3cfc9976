// Replacement of the absent LangID2 library (LangID2.Interop.LanguageID):
// only the members AshLang2 and MouseTracker call.
using System;

namespace LangID2.Interop
{
  public class LanguageID
  {
    private String fullID;

    /// <summary>
    /// sID is a language ID such as "de-DE".
    /// </summary>
    public LanguageID(String sID)
    {
      fullID = sID;
    }

    public String FullID
    {
      get => fullID;
    }
  }
}
