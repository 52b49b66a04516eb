using System.Collections.Generic;

namespace Infragistics.Documents.Excel.StructuredStorage.Serialization
{
	/// <summary>
	/// The user defined property set of a document summary stream: each property's identifier with the type
	/// of its value.
	/// </summary>
	internal class UserDefinedPropertySet
	{
		private readonly Dictionary<uint, uint> _dataTypeAndPropertyID = new Dictionary<uint, uint>();

		/// <summary>
		/// The type of each property's value, by property identifier.
		/// </summary>
		public IDictionary<uint, uint> DataTypeAndPropertyID
		{
			get { return _dataTypeAndPropertyID; }
		}
	}
}
