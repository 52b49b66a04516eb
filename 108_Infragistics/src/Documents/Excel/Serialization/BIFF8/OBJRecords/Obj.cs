namespace Infragistics.Documents.Excel.Serialization.BIFF8.OBJRecords
{
	/// <summary>
	/// An Obj record ([MS-XLS] 2.4.181): a drawing object's common data and subrecords.
	/// </summary>
	internal class Obj
	{
		private readonly FtCmo _cmo;

		public Obj(FtCmo cmo)
		{
			_cmo = cmo;
		}

		/// <summary>
		/// The common object data, which names the object's type.
		/// </summary>
		public FtCmo Cmo
		{
			get { return _cmo; }
		}
	}

	/// <summary>
	/// The common object data subrecord (ftCmo) of an Obj record ([MS-XLS] 2.5.143).
	/// </summary>
	internal class FtCmo
	{
		public FtCmo(ObjectType ot, ushort id)
		{
			Ot = ot;
			Id = id;
		}

		public ObjectType Ot { get; private set; }

		public ushort Id { get; private set; }
	}
}
