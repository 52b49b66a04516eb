namespace ElleVo.SubseaStructures.LocalizedResources
{
	public class LocalizedResources
	{
		#region Public Methods

		public LocalizedResources()
		{
		}

		#endregion

		#region Public Properties

		public Strings Strings
		{
			get
			{
				return strings;
			}
		}

		#endregion

		#region Private Fields

		private static Strings strings = new Strings();

		#endregion
	}
}
