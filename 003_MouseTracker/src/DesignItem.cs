namespace MouseTracker
{
	/// <summary>
	/// A design in the combo box: the file name without extension and the shown name.
	/// </summary>
	public class DesignItem
	{
		public string Filename { get; private set; }
		public string DisplayName { get; private set; }

		public DesignItem(string filename, string displayName)
		{
			Filename = filename;
			DisplayName = displayName;
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
