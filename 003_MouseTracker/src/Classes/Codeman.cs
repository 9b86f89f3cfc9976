using System.Reflection;

namespace MouseTracker.Classes
{
	public static class Codeman
	{
		public const string ApplicationName = "Pelmerel MouseTracer";

		/// <summary>
		/// The product ID handed to the vendor library.
		/// </summary>
		public const string ProductNumber = "MouseTracer";

		/// <summary>
		/// Below HKEY_CURRENT_USER; the vendor library's keys are below it too.
		/// </summary>
		public const string WindowsRegistryKey = @"Software\Pelmerel\MouseTracer";

		/// <summary>
		/// Major and minor number of the assembly version, e.g. "1.0".
		/// </summary>
		public static string VersionShort
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
			}
		}
	}
}
