namespace ElleVo.IO.Hydrins.LocalizedResources
{
	/// <summary>
	/// A wrapper class for the Strings resource strings.
	/// </summary>
	public class LocalizedResources
	{
		/// <summary>
		/// A single shared Strings instance backs every wrapper, so bindings reach the static
		/// resources through an instance.
		/// </summary>
		private static Strings strings = new Strings();
		public LocalizedResources()
		{ }

		public Strings Strings { get { return strings; } }
	}

}
