using System.IO;

namespace Infragistics.Documents.Reports.XPS
{
	/// <summary>
	/// A font part of an XPS document: the font file, stored as /Resources/Fonts/{index}.ttf.
	/// </summary>
	internal class Font
	{
		public Font(int index, int relationId, Stream stream)
		{
			Index = index;
			RelationId = relationId;
			using (var copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				Data = copy.ToArray();
			}
		}

		public int Index { get; }

		public int RelationId { get; }

		public byte[] Data { get; }

		public string PartName
		{
			get { return "/Resources/Fonts/" + Index + ".ttf"; }
		}
	}
}
