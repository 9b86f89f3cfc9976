/*
 * Reads every setting from the registry in the constructor, using a default for each value not yet
 * stored, and writes them all back in Save. The start-at-logon flag lives apart from the others,
 * in the current user's Run key. Numbers, flags and the enum are stored as DWORDs and everything
 * else as strings, which matches the casts used when loading.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using LangID2.Interop;
using MouseTracker.Classes;

namespace MouseTracker
{
	/// <summary>
	/// The user's settings, kept under HKEY_CURRENT_USER\Codeman.WindowsRegistryKey.
	/// </summary>
	public class Settings
	{
		public enum Measure
		{
			Metric,
			Imperial
		}

		private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string RunValue = "MouseTracer";

		public LanguageID LanguageID { get; set; }
		public int Left { get; set; }
		public int Top { get; set; }
		public bool AlwaysOnTop { get; set; }
		public string Design { get; set; }
		public string Text1 { get; set; }
		public string Text2 { get; set; }
		public string Text3 { get; set; }
		public Monitor Monitor { get; set; }
		public Measure Measurement { get; set; }

		/// <summary>
		/// Whether Windows starts the program at logon: the MouseTracer value of the Run key.
		/// </summary>
		public bool InStartUp { get; set; }

		/// <summary>
		/// Loads the stored settings; what is not stored yet keeps its default.
		/// </summary>
		public Settings()
		{
			// CreateSubKey opens the key or creates an empty one, so a first run gets every
			// default; a value stored with a different registry type than its cast expects throws.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Codeman.WindowsRegistryKey))
			{
				LanguageID = new LanguageID((string)key.GetValue("LanguageID", "en-US"));
				Left = (int)key.GetValue("Left", 0);
				Top = (int)key.GetValue("Top", 0);
				AlwaysOnTop = (int)key.GetValue("AlwaysOnTop", 0) != 0;
				Design = (string)key.GetValue("Design", "Default");
				Text1 = (string)key.GetValue("Text1", "");
				Text2 = (string)key.GetValue("Text2", "");
				Text3 = (string)key.GetValue("Text3", "");
				// The size is kept as an invariant-culture string, so 15.6 is stored as "15.6"
				// under any regional setting and parses back unchanged.
				Monitor = new Monitor(double.Parse((string)key.GetValue("Monitor", "22"), CultureInfo.InvariantCulture));
				Measurement = (Measure)(int)key.GetValue("Measurement", (int)Measure.Metric);
			}

			// OpenSubKey returns null when the Run key is absent; only whether the value exists
			// counts, not the path it holds.
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
				InStartUp = run != null && run.GetValue(RunValue) != null;
		}

		public void Save()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Codeman.WindowsRegistryKey))
			{
				key.SetValue("LanguageID", LanguageID.FullID);
				key.SetValue("Left", Left);
				key.SetValue("Top", Top);
				key.SetValue("AlwaysOnTop", AlwaysOnTop ? 1 : 0);
				key.SetValue("Design", Design);
				key.SetValue("Text1", Text1);
				key.SetValue("Text2", Text2);
				key.SetValue("Text3", Text3);
				key.SetValue("Monitor", Monitor.Value.ToString(CultureInfo.InvariantCulture));
				key.SetValue("Measurement", (int)Measurement);
			}

			using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
			{
				// The path is quoted so that a path with spaces stays a single command.
				// DeleteValue with false does nothing when the value is already gone.
				if (InStartUp)
					run.SetValue(RunValue, "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
				else
					run.DeleteValue(RunValue, false);
			}
		}
	}
}
