using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MouseTracker
{
	/// <summary>
	/// A speedometer: a half circle scale from 0 to the top speed, with a needle for the speed.
	/// </summary>
	public class TachoControl : UserControl
	{
		private double speed = 0;
		private double maxSpeedTotal = 0;

		public TachoControl()
		{
			this.Width = 100;
			this.Height = 50;
		}

		public double Speed
		{
			get { return speed; }
			set { speed = value; this.InvalidateVisual(); }
		}

		public double MaxSpeedTotal
		{
			get { return maxSpeedTotal; }
			set { maxSpeedTotal = value; this.InvalidateVisual(); }
		}

		protected override void OnRender(DrawingContext dc)
		{
			Point center = new Point(ActualWidth / 2, ActualHeight - 2);
			double radius = Math.Min(ActualWidth / 2, ActualHeight) - 4;
			Pen scalePen = new Pen(this.Foreground, 1);

			// ten steps from the left (0) to the right (top speed)
			for (int i = 0; i <= 10; i++)
			{
				double angle = Math.PI * (1 - i / 10.0);
				Vector dir = new Vector(Math.Cos(angle), -Math.Sin(angle));
				dc.DrawLine(scalePen, center + dir * (radius - 4), center + dir * radius);
			}

			double part = maxSpeedTotal > 0 ? Math.Min(speed / maxSpeedTotal, 1) : 0;
			double needleAngle = Math.PI * (1 - part);
			Vector needle = new Vector(Math.Cos(needleAngle), -Math.Sin(needleAngle));
			dc.DrawLine(new Pen(Brushes.Red, 2), center, center + needle * (radius - 2));
		}
	}
}
