using System;
using System.IO;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Visualizations
{
	public class Visual3DObject : IDisposable, IConfigChanged
	{
		private FileSubscriber? fileSubscriber;

		private Lazy<Transform3D>? _lazyTransform3D;

		private IProjectedCrs? transformCrs;

		/// <summary>Initializes a new instance of the <see cref="Visual3DObject" /> class.</summary>
		/// <param name="fileSyncService">The file sync service.</param>
		/// <param name="config">The config.</param>
		public Visual3DObject(
			IFileSyncService fileSyncService,
			Visual3DObjectConfig? config = null)
		{
			this.FileSyncService = fileSyncService;
			this.Config = config ?? new Visual3DObjectConfig();
		}

		/// <summary>Converts to an xelement.</summary>
		/// <param name="name">The name.</param>
		/// <returns>The <see cref="XElement" />.</returns>
		public XElement ToXElement(XName name)
		{
			return this.Config.ToXElement(name);
		}

		/// <summary>Froms the xelement.</summary>
		/// <param name="element">The element.</param>
		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			this.Config.FromXElement(element);
			this._lazyTransform3D = null;
		}

		public Visual3DObjectConfig Config { get; private set; }

		public IFileSyncService FileSyncService { get; }

		public event EventHandler<EventArgs>? ConfigChanged;

		public void NotifyConfigChanged()
		{
			this.ConfigChanged?.Invoke(this, EventArgs.Empty);
		}

		public void UpdateConfig(Visual3DObjectConfig config)
		{
			if (config == null ||
				this.Config.Equals(config))
			{
				return;
			}

			// The config is stored as a copy, so later changes to the caller's object have no
			// effect here. The file watch and the cached transform both belong to the old config,
			// so they are dropped.
			this.Config = new Visual3DObjectConfig(config);
			this.fileSubscriber?.Dispose();
			this.fileSubscriber = null;

			// Invalidate the transform
			this._lazyTransform3D = null;

			// Notify of change
			this.NotifyConfigChanged();
		}

		/// <summary>Gets the transform.</summary>
		/// <returns>The <see cref="Transform3D" />.</returns>
		public Transform3D GetTransform3D(IProjectedCrs crs)
		{
			// Only create a new transform when the crs has changed
			if (this._lazyTransform3D == null ||
				this.transformCrs?.CrsCode != crs.CrsCode)
			{
				// Lazy delays building the transform until Value is read, and the lambda captures
				// this crs.
				this._lazyTransform3D = new Lazy<Transform3D>(() => this.Config.CreateTransform3D(crs));
				this.transformCrs = crs;
			}

			return this._lazyTransform3D.Value;
		}

		/// <summary>Gets the file.</summary>
		/// <returns>The <see cref="string" />.</returns>
		public string? GetFile()
		{
			// When the file is missing, a subscriber is created that calls NotifyConfigChanged,
			// and null is returned. Each such call disposes the previous subscriber before replacing
			// the field.
			if (File.Exists(this.Config.FileName))
			{
				return this.Config.FileName;
			}

			this.fileSubscriber?.Dispose();
			this.fileSubscriber = new FileSubscriber(this.Config.FileName, this.FileSyncService, this.NotifyConfigChanged);
			return null;
		}

		/// <summary>
		/// Only the file subscriber is released. The ConfigChanged handlers stay attached.
		/// </summary>
		public void Dispose()
		{
			this.fileSubscriber?.Dispose();
		}
	}
}
