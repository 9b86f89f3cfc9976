using System.Runtime.InteropServices;
using System.Windows;

namespace MouseTracker.Classes
{
	public static class MouseUtilities
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct Win32Point
		{
			public int X;
			public int Y;
		}

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetCursorPos(ref Win32Point pt);

		/// <summary>
		/// The pointer position in screen pixels, read even when the pointer is outside the window.
		/// </summary>
		public static Point GetMousePos()
		{
			Win32Point pt = new Win32Point();
			GetCursorPos(ref pt);
			return new Point(pt.X, pt.Y);
		}
	}
}
