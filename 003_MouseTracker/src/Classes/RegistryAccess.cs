namespace MouseTracker.Classes
{
	/// <summary>
	/// The values handed to the vendor's registration manager. They are not part of this source,
	/// so they are empty and registration is refused.
	/// </summary>
	public static class RegistryAccess
	{
		public const string Secret = "";
		public const string KeyVersion = "";
		public const string KeyID = "";
		public const string Val1 = "";
		public const string Val2 = "";
		public const string Val3 = "";
	}
}
