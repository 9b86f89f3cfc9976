/*
 * Console walk-through of the language and news libraries. It registers a folder of language
 * files, lists them, switches to German and prints translated strings. It then starts the news
 * library, toggles the first channel and prints the channel list before and after the toggle. The
 * calls follow the application's order: Init, then the registration manager, then the checks, and
 * Deinit at the end.
 */
using System;
using Ash_Lang2;
using Ash_Lang2.Interop;
using IxveNo;
using LangID2.Interop;

namespace LibrariesExample
{
  /// <summary>
  /// Uses AshLang2 and IxveNo the way MouseTracker does.
  /// Argument: the folder of MouseTracker's language files.
  /// </summary>
  public static class Program
  {
    private static void printChannels()
    {
      // Channels are counted and reached by index, then queried by the ID that the index returns.
      for (int i = 0; i < IxveNoManager.ChannelsGetCount(); i++)
      {
        String id = IxveNoManager.ChannelsGetID(i);
        Console.WriteLine("  {0}: {1} ({2}) enabled: {3}", id, IxveNoManager.ChannelsGetDescription(id), IxveNoManager.ChannelsGetHint(id), IxveNoManager.ChannelsGetEnabled(id));
      }
    }

    public static void Main(string[] args)
    {
      // args[0] must be supplied; the prefix picks out which files in the folder belong to the
      // application ID.
      AshLangManager.Add(args[0], "MouseTracer-", "MouseTracer");
      Console.WriteLine("Languages:");
      for (int i = 0; i < AshLangManager.GetLanguageCount("MouseTracer"); i++)
      {
        using (LanguageFile file = AshLangManager.GetLanguageFile("MouseTracer", i))
        {
          Console.WriteLine("  {0}: {1} ({2})", file.LanguageID.FullID, file.NativeName, file.NativeSubName);
        }
      }

      AshLangManager.CurrentLanguage = new LanguageID("de-DE");
      Console.WriteLine("Current language: " + AshLangManager.CurrentLanguage.FullID);
      Console.WriteLine("  " + AshLangManager._("MouseTracer.Mainwindow.total", "Total:"));
      Console.WriteLine("  " + AshLangManager._("MouseTracer.Mainwindow.today", "Today:"));
      Console.WriteLine("  " + AshLangManager._("MouseTracer.MainWindow.Minimize", "Minimize to Tray"));
      // The second argument is what _ returns when no file has the key, as happens here.
      Console.WriteLine("  " + AshLangManager._("MouseTracer.Example.unknown", "(no file has this key)"));

      IxveNoManager.Init();
      IxveNoManager.InitRegistrationManager("", "", "", "", "", "");
      Console.WriteLine("Checks done, program goes on: " + IxveNoManager.StartAllChecks(IntPtr.Zero));

      Console.WriteLine("News channels:");
      printChannels();
      // Relies on at least one channel existing.
      String first = IxveNoManager.ChannelsGetID(0);
      IxveNoManager.ChannelsEnable(first, !IxveNoManager.ChannelsGetEnabled(first));
      Console.WriteLine("News channels after toggling " + first + ":");
      printChannels();

      IxveNoManager.OpenWebTargetInBrowser("links");
      IxveNoManager.Deinit();
    }
  }
}
