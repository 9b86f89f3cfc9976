/*
 * Loads the distance record from its XML file when constructed, keeps changes in memory, and
 * writes everything back only when Save is called. readPair and writePair turn a date and distance
 * pair into an element with date and value attributes and back, so the two must use the same
 * attribute names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MouseTracker
{
	/// <summary>
	/// The distances travelled, in pixels, with their records, kept in Lapse.xml in the user's
	/// application data folder. Dates and numbers are written in the invariant XML form.
	/// </summary>
	public class Lapse
	{
		public KeyValuePair<DateTime, double> DistanceToday { get; set; }
		public KeyValuePair<DateTime, double> DistanceThisMonth { get; set; }
		public KeyValuePair<DateTime, double> DistanceThisYear { get; set; }
		public KeyValuePair<DateTime, double> TopDistanceDay { get; set; }
		public KeyValuePair<DateTime, double> TopDistanceMonth { get; set; }
		public KeyValuePair<DateTime, double> TopDistanceYear { get; set; }
		public double TopSpeed { get; set; }
		public double TotalDistance { get; set; }

		/// <summary>
		/// The distance of each of the last 30 days, by date.
		/// </summary>
		public SortedDictionary<DateTime, double> Legend { get; private set; }

		private static string FileName
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MouseTracer", "Lapse.xml");
			}
		}

		public Lapse()
		{
			Legend = new SortedDictionary<DateTime, double>();
			// A missing file gives an empty root, so every pair below falls back to today's date
			// with zero, and both totals fall back to zero.
			XElement doc = File.Exists(FileName) ? XElement.Load(FileName) : new XElement("Lapse");

			DistanceToday = readPair(doc, "DistanceToday");
			DistanceThisMonth = readPair(doc, "DistanceThisMonth");
			DistanceThisYear = readPair(doc, "DistanceThisYear");
			TopDistanceDay = readPair(doc, "TopDistanceDay");
			TopDistanceMonth = readPair(doc, "TopDistanceMonth");
			TopDistanceYear = readPair(doc, "TopDistanceYear");
			// The nullable cast gives null for a missing element, which ?? turns into 0; an
			// element that is present but not numeric throws.
			TopSpeed = (double?)doc.Element("TopSpeed") ?? 0;
			TotalDistance = (double?)doc.Element("TotalDistance") ?? 0;

			// Each day is keyed by its date attribute; if a date repeats, the last value read
			// wins.
			foreach (XElement day in doc.Elements("Legend").Elements("Day"))
				Legend[(DateTime)day.Attribute("date")] = (double)day.Attribute("value");
		}

		private static KeyValuePair<DateTime, double> readPair(XElement doc, string name)
		{
			XElement elem = doc.Element(name);
			// An element that is present must carry both attributes, because the non-nullable
			// casts throw when one is missing.
			if (elem == null)
				return new KeyValuePair<DateTime, double>(DateTime.Now.Date, 0);

			return new KeyValuePair<DateTime, double>((DateTime)elem.Attribute("date"), (double)elem.Attribute("value"));
		}

		private static XElement writePair(string name, KeyValuePair<DateTime, double> pair)
		{
			return new XElement(name, new XAttribute("date", pair.Key), new XAttribute("value", pair.Value));
		}

		/// <summary>
		/// Sets the distance of the day of date and drops the days older than 30 days.
		/// </summary>
		public void UpdateLegend(DateTime date, double distance)
		{
			Legend[date.Date] = distance;

			// ToList copies the keys first, because removing entries while enumerating the
			// dictionary throws. For a date on day D the cutoff is D-30, so days D-29 through D
			// remain, at most 30 entries; later dates are left untouched.
			foreach (DateTime old in Legend.Keys.Where(d => d <= date.Date.AddDays(-30)).ToList())
				Legend.Remove(old);
		}

		public void Save()
		{
			XElement doc = new XElement("Lapse",
				writePair("DistanceToday", DistanceToday),
				writePair("DistanceThisMonth", DistanceThisMonth),
				writePair("DistanceThisYear", DistanceThisYear),
				writePair("TopDistanceDay", TopDistanceDay),
				writePair("TopDistanceMonth", TopDistanceMonth),
				writePair("TopDistanceYear", TopDistanceYear),
				new XElement("TopSpeed", TopSpeed),
				new XElement("TotalDistance", TotalDistance),
				new XElement("Legend", Legend.Select(day => writePair("Day", day))));

			// Creates the folder on the first save and does nothing if it already exists; the file
			// is then overwritten as a whole.
			Directory.CreateDirectory(Path.GetDirectoryName(FileName));
			doc.Save(FileName);
		}
	}
}
