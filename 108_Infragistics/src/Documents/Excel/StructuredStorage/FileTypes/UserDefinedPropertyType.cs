using Infragistics.Documents;
using Infragistics.Documents.Excel.Serialization;
using Infragistics.Documents.Excel.StructuredStorage.Serialization;

namespace Infragistics.Documents.Excel.StructuredStorage.FileTypes
{
	/// <summary>
	/// Specifies the type of the user defined property type. The value of the property refers to the what is expected in
	/// <see cref="UserDefinedPropertySet.DataTypeAndPropertyID"/>.
	/// </summary>
	internal enum UserDefinedPropertyType
	{
		/// <summary>
		/// Dictionaries.
		/// </summary>
		Dictionary = 0,

		/// <summary>
		/// Self-defining structures.
		/// </summary>
		SelfDefStructure = 0x01000002,

		/// <summary>
		/// Structure instances.
		/// </summary>
		StructureInstance = 0x01000004,

		/// <summary>
		/// The locale property, it's value is <see cref="CodePage"/>.
		/// </summary>
		Locale = unchecked((int)0x80000000)
	}
}
