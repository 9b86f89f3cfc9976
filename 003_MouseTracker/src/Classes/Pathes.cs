/*
 * Builds the folders the program reads from, each a subfolder of the directory holding the running
 * executable, ending in a backslash so a file name can be appended by plain string concatenation.
 */
using System.IO;

namespace MouseTracker.Classes
{
	public static class Pathes
	{

		public static string ApplicationPath
		{
			get
			{
				return Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			}
		}

		public static string DesignPath
		{
			get
			{
				return Path.Combine(ApplicationPath, @"Designs\");
			}
		}

		public static string FlagsPath
		{
			get
			{
				return Path.Combine(ApplicationPath, @"skins\common\flags\");
			}
		}

		public static string LangPath
		{
			get
			{
				return Path.Combine(ApplicationPath, @"Lang\");
			}
		}
	}
}
