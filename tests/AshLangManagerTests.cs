/*
 * Exercises the language manager against small language files written to a fresh temporary folder
 * for each test instance. It covers listing by file prefix, switching the current language,
 * reloading and locating localized files. The manager's state is static and shared by all tests,
 * so each test registers under its own application ID to keep its counts apart.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Ash_Lang2;
using Ash_Lang2.Interop;
using LangID2.Interop;
using Xunit;

namespace Tests
{
  public class AshLangManagerTests
  {
    private readonly string folder = Path.Combine(Path.GetTempPath(), "ashlang-" + Guid.NewGuid());

    public AshLangManagerTests()
    {
      Directory.CreateDirectory(folder);
    }

    /// <summary>
    /// Writes an Info section with the header fields the tests read back, then a Strings section of
    /// key=value lines.
    /// </summary>
    private void writeFile(string name, string nativeName, string strings)
    {
      File.WriteAllText(Path.Combine(folder, name),
        "; test file\n[Info]\nAuthor=Tester\nComment=For tests\nNativeName=" + nativeName + "\nNativeSubName=Sub\n[Strings]\n" + strings);
    }

    [Fact]
    public void AddListsLanguagesWithHeader()
    {
      writeFile("App-de-DE.lang", "Deutsch", "");
      writeFile("App-en-US.lang", "English", "");
      writeFile("Other-fr-FR.lang", "Français", "");

      // Only names that start with "App-" are taken, so the fr-FR file is left out and the count
      // is 2.
      Assert.Equal(Types.ASH_LANG2_OK, AshLangManager.Add(folder, "App-", "add"));
      Assert.Equal(2, AshLangManager.GetLanguageCount("add"));

      // The order of the languages is not asserted, so the names are joined and checked with
      // Contains.
      string names = "";
      for (int i = 0; i < 2; i++)
      {
        using (LanguageFile file = AshLangManager.GetLanguageFile("add", i))
        {
          Assert.Equal(AshLangManager.GetLanguage("add", i).FullID, file.LanguageID.FullID);
          Assert.Equal("add", file.AppID);
          Assert.Equal("Tester", file.Author);
          Assert.Equal("For tests", file.Comment);
          Assert.Equal("Sub", file.NativeSubName);
          names += file.LanguageID.FullID + "=" + file.NativeName + ";";
        }
      }
      Assert.Contains("de-DE=Deutsch;", names);
      Assert.Contains("en-US=English;", names);
      Assert.Equal(Types.ASH_LANG2_FAILED, AshLangManager.Add(Path.Combine(folder, "missing"), "App-", "add"));
    }

    [Fact]
    public void SwitchingLanguageChangesStringsAndRaisesEvent()
    {
      writeFile("Sw-de-DE.lang", "Deutsch", "Sw.total=Gesamt: ÄÖÜ\n");
      AshLangManager.Add(folder, "Sw-", "switch");
      int raised = 0;
      EventHandler handler = (s, e) => raised++;
      AshLangManager.LanguageChanged += handler;
      try
      {
        AshLangManager.CurrentLanguage = new LanguageID("en-US");
        // No en-US file exists for this application ID, so the default text comes back.
        Assert.Equal("Total:", AshLangManager._("Sw.total", "Total:"));

        AshLangManager.CurrentLanguage = new LanguageID("de-DE");
        Assert.Equal(2, raised);
        Assert.Equal("de-DE", AshLangManager.CurrentLanguage.FullID);
        Assert.Equal("Gesamt: ÄÖÜ", AshLangManager._("Sw.total", "Total:"));
        Assert.Equal("Default", AshLangManager._("Sw.unknown", "Default"));

        // An empty ID throws and leaves both the current language and the event count unchanged.
        Assert.Throws<Exception>(() => AshLangManager.CurrentLanguage = new LanguageID(""));
        Assert.Equal(2, raised);
        Assert.Equal("de-DE", AshLangManager.CurrentLanguage.FullID);

        // Translation items that nothing holds any more are freed and no longer notified.
        int notified = 0;
        // The helper builds 101 items and returns only the last one. The collect, wait for
        // finalizers and collect sequence frees the other 100 before the switch, so only the kept
        // item is notified.
        INotifyPropertyChanged kept = addTranslationItems(100, () => notified++);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        AshLangManager.CurrentLanguage = new LanguageID("en-US");
        Assert.Equal(1, notified);
        // Keeps the returned item reachable until after the assertion.
        GC.KeepAlive(kept);
      }
      finally
      {
        AshLangManager.LanguageChanged -= handler;
      }
    }

    /// <summary>
    /// NoInlining keeps the helper's locals out of the test's stack frame, so nothing there holds
    /// the dropped items alive.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static INotifyPropertyChanged addTranslationItems(int dropped, Action notified)
    {
      // The type is fetched by name from the assembly that holds _Extension and built by
      // reflection with a key and a default text.
      Type type = typeof(_Extension).Assembly.GetType("Ash_Lang2.Interop.TranslationItem");
      INotifyPropertyChanged item = null;
      for (int i = 0; i <= dropped; i++)
      {
        item = (INotifyPropertyChanged)Activator.CreateInstance(type, "Sw.total", "Total:");
        item.PropertyChanged += (s, e) => notified();
      }
      return item;
    }

    [Fact]
    public void ReloadReadsFilesAddedLater()
    {
      writeFile("Re-de-DE.lang", "Deutsch", "");
      AshLangManager.Add(folder, "Re-", "reload");
      Assert.Equal(1, AshLangManager.GetLanguageCount("reload"));

      writeFile("Re-it-IT.lang", "Italiano", "");
      Assert.Equal(Types.ASH_LANG2_OK, AshLangManager.Reload());
      Assert.Equal(2, AshLangManager.GetLanguageCount("reload"));
    }

    [Fact]
    public void FindLocalizedFilePrefersFullIDThenLanguagePart()
    {
      // The trailing slash makes relative URIs resolve inside the folder instead of replacing its
      // last segment.
      Uri uri = new Uri(folder + "/");
      AshLangManager.CurrentLanguage = new LanguageID("de-AT");

      // With no file present the full-ID name is returned anyway. Once only the language-part file
      // exists it is chosen, and once the full-ID file exists it wins again.
      Assert.Equal(new Uri(uri, "help-de-AT.txt"), AshLangManager.FindLocalizedFile(uri, "help-", "", ".txt"));

      File.WriteAllText(Path.Combine(folder, "help-de.txt"), "");
      Assert.Equal(new Uri(uri, "help-de.txt"), AshLangManager.FindLocalizedFile(uri, "help-", "", ".txt"));

      File.WriteAllText(Path.Combine(folder, "help-de-AT.txt"), "");
      Assert.Equal(new Uri(uri, "help-de-AT.txt"), AshLangManager.FindLocalizedFile(uri, "help-", "", ".txt"));
    }
  }
}
