namespace Infragistics.Documents.Excel.Serialization.BIFF8.OBJRecords
{
	/// <summary>
	/// The ft values that identify the subrecords of an Obj record ([MS-XLS] 2.4.181).
	/// </summary>
	internal enum OBJRecordType : ushort
	{
		End = 0x0000,
		Macro = 0x0004,
		Button = 0x0005,
		Gmo = 0x0006,
		Cf = 0x0007,
		PioGrbit = 0x0008,
		PictFmla = 0x0009,
		Cbls = 0x000A,
		Rbo = 0x000B,
		Sbs = 0x000C,
		Nts = 0x000D,
		SbsFmla = 0x000E,
		GboData = 0x000F,
		EdoData = 0x0010,
		RboData = 0x0011,
		CblsData = 0x0012,
		LbsData = 0x0013,
		CblsFmla = 0x0014,
		Cmo = 0x0015,
		LinkFmlaFor = 0x000E,
		LinkFmlaLb = 0x0014,
	}
}
