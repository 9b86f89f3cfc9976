using Ash_Lang2.Interop;
using LangID2.Interop;

namespace MouseTracker
{
	/// <summary>
	/// A language in the combo box, read from its language file.
	/// </summary>
	public class CultureItem
	{
		public LanguageID LanguageID { get; private set; }

		/// <summary>
		/// The native name with the native sub-name, e.g. "Deutsch (Deutschland)"; the combo box
		/// sorts by it.
		/// </summary>
		public string DisplayName { get; private set; }

		/// <summary>
		/// Takes the file, reads it and frees it.
		/// </summary>
		public CultureItem(LanguageFile file)
		{
			using (file)
			{
				LanguageID = file.LanguageID;
				DisplayName = string.IsNullOrEmpty(file.NativeSubName) ? file.NativeName : file.NativeName + " (" + file.NativeSubName + ")";
			}
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
