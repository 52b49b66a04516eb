using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Media;

using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	internal class LoadDrawingGeometryRequest : AutoCadDwgRequest
	{
		public LoadDrawingGeometryRequest(AutoCadDwg autoCadDwg, Action<string, Geometry> onComplete) : base(autoCadDwg)
		{
			this.OnComplete = onComplete;
		}

		public Action<string, Geometry> OnComplete { get; protected set; }

		/// <summary>
		/// Loads every layer and reports the combined geometry of the layers the drawing shows (not
		/// off, not frozen), frozen for use on any thread; a drawing that could not be read reports
		/// null. A cancelled request does not report back.
		/// </summary>
		public override void Process(CancellationTokenSource cancellationTokenSource)
		{
			try
			{
				if (cancellationTokenSource.IsCancellationRequested)
				{
					return;
				}

				AutoCadDwg.LoadSymbolTables();
				if (cancellationTokenSource.IsCancellationRequested)
				{
					return;
				}

				AutoCadDwg.LoadEntityIds();
				if (cancellationTokenSource.IsCancellationRequested)
				{
					return;
				}

				var geometryGroup = new GeometryGroup();
				var completed = false;
				AutoCadDwg.LoadAllLayers((CadLayer cadLayer) =>
				{
					if (cadLayer != null && cadLayer.DefaultVisibility)
					{
						var geometry = cadLayer.GetCombinedGeometry();
						if (!Equals(geometry, Geometry.Empty))
						{
							geometryGroup.Children.Add(geometry);
						}
					}
				}, () => completed = true);

				if (completed)
				{
					geometryGroup.Freeze();
					this.OnComplete(AutoCadDwg.FileName, geometryGroup);
					return;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}

			this.OnComplete(AutoCadDwg.FileName, null);
		}
	}
}
