using System.IO;

namespace Infragistics.Documents.Reports.PDF
{
	/// <summary>
	/// A font resource of a PDF file: resource name F{index}, the font file, and its PostScript name.
	/// </summary>
	internal class Font : Object
	{
		private readonly TTF.Font _file;

		public Font(int index, Stream stream)
		{
			Index = index;
			_file = new TTF.Font(stream);
		}

		public int Index { get; }

		public string ResourceName
		{
			get { return "F" + Index; }
		}

		/// <summary>
		/// The PostScript name (the BaseFont); the resource name when the file has none.
		/// </summary>
		public string InternalName
		{
			get { return _file.PostScriptName ?? ResourceName; }
		}

		public byte[] Data
		{
			get { return _file.Data; }
		}
	}
}
