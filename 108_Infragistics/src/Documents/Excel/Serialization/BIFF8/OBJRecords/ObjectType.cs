namespace Infragistics.Documents.Excel.Serialization.BIFF8.OBJRecords
{
	/// <summary>
	/// The ot values of the common object data (ftCmo) of an Obj record ([MS-XLS] 2.5.143).
	/// </summary>
	internal enum ObjectType : ushort
	{
		Group = 0x0000,
		Line = 0x0001,
		Rectangle = 0x0002,
		Oval = 0x0003,
		Arc = 0x0004,
		Chart = 0x0005,
		Text = 0x0006,
		Button = 0x0007,
		Picture = 0x0008,
		Polygon = 0x0009,
		CheckBox = 0x000B,
		OptionButton = 0x000C,
		EditBox = 0x000D,
		Label = 0x000E,
		DialogBox = 0x000F,
		Spinner = 0x0010,
		ScrollBar = 0x0011,
		ListBox = 0x0012,
		GroupBox = 0x0013,
		ComboBox = 0x0014,
		Comment = 0x0019,
		MicrosoftOfficeDrawing = 0x001E,
	}
}
