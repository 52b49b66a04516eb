using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.NavViewCore.Visualizations
{
	/// <summary>The raster object.</summary>
	public class RasterObject : IEquatable<RasterObject>
	{
		private string fileName;

		/// <summary>Initializes a new instance of the <see cref="RasterObject" /> class.</summary>
		public RasterObject()
		{
			this.FileName = string.Empty;
			// Zero offsets and a scale of 1 place the image unchanged.
			this.PixelOffsetX = 0;
			this.PixelOffsetY = 0;
			this.Scale = 1;
		}

		/// <summary>Initializes a new instance of the <see cref="RasterObject" /> class.</summary>
		/// <param name="other">The other.</param>
		public RasterObject(RasterObject other)
		{
			this.FileName = other.FileName;
			this.PixelOffsetX = other.PixelOffsetX;
			this.PixelOffsetY = other.PixelOffsetY;
			this.Scale = other.Scale;
		}

		/// <summary>The to x element.</summary>
		/// <param name="xName">The x name.</param>
		/// <returns>
		/// The <see cref="XElement" />.
		/// </returns>
		public XElement ToXElement(XName xName)
		{
			return new XElement(xName,
				new XAttribute("Version", "1.0"),
				new XElement("FileName", this.FileName),
				new XElement("PixelOffsetX", this.PixelOffsetX),
				new XElement("PixelOffsetY", this.PixelOffsetY),
				new XElement("Scale", this.Scale));
		}

		/// <summary>The from x element.</summary>
		/// <param name="xElement">The x element.</param>
		public void FromXElement(XElement xElement)
		{
			if (xElement == null)
			{
				return;
			}

			// Each element that is missing keeps the current value, so loading a partial document
			// only overwrites the fields it contains.
			this.FileName = (string)xElement.Element("FileName") ?? this.FileName;
			this.PixelOffsetX = (double?)xElement.Element("PixelOffsetX") ?? this.PixelOffsetX;
			this.PixelOffsetY = (double?)xElement.Element("PixelOffsetY") ?? this.PixelOffsetY;
			this.Scale = (double?)xElement.Element("Scale") ?? this.Scale;
		}

		public string FileName
		{
			get => this.fileName;
			set
			{
				if (this.fileName == value)
				{
					return;
				}

				// Paths are stored project-relative and null becomes empty, so FileName never
				// returns null. The equality check compares the raw incoming value with the stored
				// one.
				this.fileName = value?.ToProjectRelativePath() ?? string.Empty;
			}
		}

		public double PixelOffsetX { get; set; }

		public double PixelOffsetY { get; set; }

		public double Scale { get; set; }

		public bool Equals(RasterObject? other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Equality compares the file name and the exact double values of the offsets and
			// scale, with no tolerance. A value that changed by a rounding step counts as
			// different.
			return
				this.FileName.Equals(other.FileName) &&
				this.PixelOffsetX == other.PixelOffsetX &&
				this.PixelOffsetY == other.PixelOffsetY &&
				this.Scale == other.Scale;
		}
	}
}
