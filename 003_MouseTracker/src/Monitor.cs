using System.Collections.Generic;

namespace MouseTracker
{
	/// <summary>
	/// A monitor size: the screen diagonal in inches.
	/// </summary>
	public class Monitor
	{
		public double Value { get; private set; }

		public Monitor(double value)
		{
			Value = value;
		}

		/// <summary>
		/// The usual sizes from 12 to 32 inches.
		/// </summary>
		public static List<Monitor> GetList()
		{
			List<Monitor> list = new List<Monitor>();
			foreach (double size in new double[] { 12, 13.3, 14, 15, 15.6, 17, 19, 20, 21.5, 22, 23, 24, 27, 30, 32 })
				list.Add(new Monitor(size));

			return list;
		}

		public override string ToString()
		{
			return Value + "\"";
		}
	}
}
