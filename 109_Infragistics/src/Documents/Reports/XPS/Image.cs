namespace Infragistics.Documents.Reports.XPS
{
	/// <summary>
	/// An image part of an XPS document, stored as /Resources/Images/{index}.png or .jpg.
	/// </summary>
	internal class Image
	{
		public Image(int index, int relationId, Graphics.Image image, Graphics.Color transparentColor)
		{
			Index = index;
			RelationId = relationId;
			Data = image.ToBytes();
			TransparentColor = transparentColor;
		}

		public int Index { get; }

		public int RelationId { get; }

		public byte[] Data { get; }

		public Graphics.Color TransparentColor { get; }

		public bool IsJpeg
		{
			get { return Data.Length > 2 && Data[0] == 0xFF && Data[1] == 0xD8; }
		}

		public string PartName
		{
			get { return "/Resources/Images/" + Index + (IsJpeg ? ".jpg" : ".png"); }
		}
	}
}
