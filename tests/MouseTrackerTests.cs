/*
 * Round-trips the settings and the distance record through their real storage and checks how the
 * legend is pruned to thirty days. Each test instance points the application data folder at a new
 * temporary path, and Dispose removes the settings key and the Run value. Every test therefore
 * starts from default settings and with no Lapse.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LangID2.Interop;
using Microsoft.Win32;
using MouseTracker;
using MouseTracker.Classes;
using Xunit;

namespace Tests
{
  public class MouseTrackerTests : IDisposable
  {
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    /// <summary>
    /// A new folder per instance means no Lapse.xml exists yet, which the zero and empty checks in
    /// LapseSurvivesSave rely on.
    /// </summary>
    public MouseTrackerTests()
    {
      // Lapse.xml goes to the application data folder, which Mono takes from XDG_CONFIG_HOME.
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "mousetracker-" + Guid.NewGuid()));
    }

    public void Dispose()
    {
      // The false arguments keep both deletions quiet when nothing was stored.
      Registry.CurrentUser.DeleteSubKeyTree(Codeman.WindowsRegistryKey, false);
      using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
        run.DeleteValue("MouseTracer", false);
    }

    [Fact]
    public void SettingsSurviveSave()
    {
      // These defaults hold only while the settings key is absent, which the previous test's
      // Dispose ensures.
      Settings defaults = new Settings();
      Assert.Equal("en-US", defaults.LanguageID.FullID);
      Assert.Equal("Default", defaults.Design);
      Assert.Equal(22, defaults.Monitor.Value);
      Assert.Equal(Settings.Measure.Metric, defaults.Measurement);
      Assert.False(defaults.InStartUp);

      defaults.LanguageID = new LanguageID("de-DE");
      // A negative coordinate checks that an int stored as a DWORD comes back signed.
      defaults.Left = -1200;
      defaults.Top = 300;
      defaults.AlwaysOnTop = true;
      defaults.Design = "Dark";
      defaults.Text1 = "Eins";
      defaults.Text2 = "Zwei";
      defaults.Text3 = "Drei";
      // 15.6 tests the invariant-culture string round trip of the monitor size.
      defaults.Monitor = new MouseTracker.Monitor(15.6);
      defaults.Measurement = Settings.Measure.Imperial;
      defaults.InStartUp = true;
      defaults.Save();

      Settings loaded = new Settings();
      Assert.Equal("de-DE", loaded.LanguageID.FullID);
      Assert.Equal(-1200, loaded.Left);
      Assert.Equal(300, loaded.Top);
      Assert.True(loaded.AlwaysOnTop);
      Assert.Equal("Dark", loaded.Design);
      Assert.Equal(new[] { "Eins", "Zwei", "Drei" }, new[] { loaded.Text1, loaded.Text2, loaded.Text3 });
      Assert.Equal(15.6, loaded.Monitor.Value);
      Assert.Equal(Settings.Measure.Imperial, loaded.Measurement);
      Assert.True(loaded.InStartUp);
      using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
        Assert.NotEmpty((string)run.GetValue("MouseTracer"));

      // Turning the flag off must remove the Run value, so a fresh load reads false.
      loaded.InStartUp = false;
      loaded.Save();
      Assert.False(new Settings().InStartUp);
    }

    [Fact]
    public void LapseSurvivesSave()
    {
      DateTime day = new DateTime(2026, 3, 5);
      Lapse lapse = new Lapse();
      Assert.Equal(0, lapse.TotalDistance);
      Assert.Empty(lapse.Legend);

      lapse.DistanceToday = new KeyValuePair<DateTime, double>(day, 1.5);
      lapse.DistanceThisMonth = new KeyValuePair<DateTime, double>(day, 2.5);
      lapse.DistanceThisYear = new KeyValuePair<DateTime, double>(day, 3.5);
      lapse.TopDistanceDay = new KeyValuePair<DateTime, double>(day.AddDays(-1), 4.5);
      lapse.TopDistanceMonth = new KeyValuePair<DateTime, double>(day.AddMonths(-1), 5.5);
      lapse.TopDistanceYear = new KeyValuePair<DateTime, double>(day.AddYears(-1), 6.5);
      // 7.25 and 1234567.75 are exact in binary, so exact equality still holds after the text
      // round trip.
      lapse.TopSpeed = 7.25;
      lapse.TotalDistance = 1234567.75;
      lapse.UpdateLegend(day, 1.5);
      lapse.Save();

      Lapse loaded = new Lapse();
      Assert.Equal(lapse.DistanceToday, loaded.DistanceToday);
      Assert.Equal(lapse.DistanceThisMonth, loaded.DistanceThisMonth);
      Assert.Equal(lapse.DistanceThisYear, loaded.DistanceThisYear);
      Assert.Equal(lapse.TopDistanceDay, loaded.TopDistanceDay);
      Assert.Equal(lapse.TopDistanceMonth, loaded.TopDistanceMonth);
      Assert.Equal(lapse.TopDistanceYear, loaded.TopDistanceYear);
      Assert.Equal(7.25, loaded.TopSpeed);
      Assert.Equal(1234567.75, loaded.TotalDistance);
      Assert.Equal(lapse.Legend, loaded.Legend);
    }

    [Fact]
    public void UpdateLegendKeepsOneEntryADayForThirtyDays()
    {
      Lapse lapse = new Lapse();
      DateTime start = new DateTime(2026, 1, 1);
      for (int i = 0; i < 40; i++)
      {
        // Both updates of a day fall on the same date key, so the evening value replaces the
        // morning one.
        lapse.UpdateLegend(start.AddDays(i).AddHours(8), i);
        lapse.UpdateLegend(start.AddDays(i).AddHours(20), i + 0.5);
      }

      // After the last update, on day 39, the cutoff is day 9, which leaves days 10 to 39: 30
      // entries, the last holding 39.5.
      Assert.Equal(30, lapse.Legend.Count);
      Assert.Equal(start.AddDays(10), lapse.Legend.Keys.First());
      Assert.Equal(39.5, lapse.Legend[start.AddDays(39)]);
    }
  }
}
