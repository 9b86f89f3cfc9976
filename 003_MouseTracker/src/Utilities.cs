/*
 * Turns pixel distances and km/h speeds into the user's unit system. Both distance methods get a
 * pixel density from the primary screen's diagonal in pixels and the monitor's diagonal in inches,
 * then convert pixels to metres and return either the number or a localized string. Any Measure
 * other than Metric or Imperial throws.
 */
using System;
using MouseTracker.Classes;

namespace MouseTracker
{
	public static class Utilities
	{
		public static double DistanceToMonitor(double distance, Settings.Measure measure, Monitor currentMonitor)
		{
			double screenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
			double screenHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

			double cornerDistance = Math.Sqrt(screenWidth * screenWidth + screenHeight * screenHeight); // in Pixel
			// Example: a 2202.9 px diagonal on a 24 inch monitor (0.6096 m) is about 3614 px per
			// metre; 3.2808399 turns metres into feet.
			double pixelsPerMeter = cornerDistance / (currentMonitor.Value * 0.0254);

			switch (measure)
			{
				case Settings.Measure.Imperial:
					return (distance / pixelsPerMeter) * 3.2808399;
				case Settings.Measure.Metric:
					return (distance / pixelsPerMeter);
				default:
					throw new Exception("Unknown Measurement");
			}
		}

		public static string DistanceToString(double distance, Settings.Measure measure, Monitor currentMonitor)
		{
			double screenWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
			double screenHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

			double cornerDistance = Math.Sqrt(screenWidth * screenWidth + screenHeight * screenHeight); // in Pixel
			double pixelsPerMeter = cornerDistance / (currentMonitor.Value * 0.0254);

			double value;
			switch (measure)
			{
				case Settings.Measure.Imperial:
					return string.Format(Ash_Lang2.AshLangManager._("MouseTracer.Utitlities.FeetDistance", "{0:0.00} ft"), (distance / pixelsPerMeter) * 3.2808399);
				case Settings.Measure.Metric:
					value = (distance / pixelsPerMeter);
					// Metric switches to kilometres above 1000 m, so 2500 m shows as 2.50 km,
					// while imperial always stays in feet. The format strings come from the
					// language files, so a translation can change the layout.
					if (value > 1000)
						return string.Format(Ash_Lang2.AshLangManager._("MouseTracer.Utitlities.KilometerDistance", "{0:0.00} km"), value / 1000);
					else
						return string.Format(Ash_Lang2.AshLangManager._("MouseTracer.Utitlities.MeterDistance",  "{0:0.00} m"), value);
				default:
					throw new Exception("Unknown Measurement");
			}
		}

		public static string SpeedToString(double speed, Settings.Measure measure)
		{
			switch (measure)
			{
				case Settings.Measure.Imperial:
					// 0.621371192 converts km/h to mph, so 3.6 km/h gives 2.24 mph. The unit
					// suffixes here are not translated.
					return (speed * 0.621371192).ToString("0.00") + " mph";
				case Settings.Measure.Metric:
					return speed.ToString("0.00") + " km/h";
				default:
					throw new Exception("Unknown Measurement");
			}
		}
	}
}
