/*
 * Loads one named layer from a drawing and passes it, converted for export, to a callback. Symbol
 * tables load first, then entity ids, then the layer, with cancellation checked before each step.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Autodesk.AutoCAD.DatabaseServices;

using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	internal class LoadLayerRequest : AutoCadDwgRequest
	{
		public LoadLayerRequest(AutoCadDwg autoCadDwg, string layerName, Action<CadLayer> onComplete) : base(autoCadDwg)
		{
			this.LayerName = layerName;
			this.OnComplete = onComplete;
		}

		public string LayerName { get; protected set; }
		public Action<CadLayer> OnComplete { get; protected set; }

		public override void Process(CancellationTokenSource cancellationTokenSource)
		{
			try
			{
				if (cancellationTokenSource.IsCancellationRequested)
				{
					// Returning on cancellation skips the callback, so the caller receives neither
					// a layer nor null.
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

				var autoCadDwgLayer = AutoCadDwg.LoadLayer(this.LayerName);
				if (autoCadDwgLayer != null)
				{
					this.OnComplete(autoCadDwgLayer.ToExportLayer());
					return;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}

			// Reached when the layer is not found or a load step throws; the callback then
			// receives null.
			this.OnComplete(null);
		}
	}
}
