/*
 * Wraps a Background so it can be handled as a shared asset with blobs. Identity, name,
 * description and version are read straight from the wrapped object, its XML form is rebuilt on
 * each access, and ToDTO packs the Id together with that XML text.
 */
using ElleVo.Backgrounds.Models;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using System;
using System.Xml.Linq;

namespace ElleVo.Backgrounds.NetworkServices
{
	internal class BackgroundAsset : ISharedAsset, IUniqueName, IHaveBlobs
	{
		private readonly Background background;

		public BackgroundAsset(Background background)
		{
			if (background == null)
			{
				throw new ArgumentNullException();
			}

			this.background = background;
			// Blobs starts as a one-element array holding a FileBlob for the background's
			// FileName, and the public setter lets callers replace that array later.
			this.Blobs = new IDbBlob[]
			{
				new FileBlob(background.FileName, false)
			};
		}

		public Guid Id
		{
			get { return this.background.Id; }
		}

		public string Name
		{
			get { return this.background.Name; }
		}

		public string Description
		{
			get { return this.background.Description; }
		}

		public string Version
		{
			get { return this.background.RowVersion; }
		}

		public XElement Element
		{
			get { return background.ToXElement("Background"); }
		}

		public IDbBlob[] Blobs
		{
			get;
			set;
		}

		public AssetDTO ToDTO()
		{
			return new AssetDTO
			{
				Id = this.Id,
				XmlData = this.Element.ToString()
			};
		}

	}
}
