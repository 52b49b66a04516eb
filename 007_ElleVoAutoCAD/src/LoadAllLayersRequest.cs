using System;
using System.Diagnostics;
using System.Threading;

using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	internal class LoadAllLayersRequest : AutoCadDwgRequest
	{
		public LoadAllLayersRequest(AutoCadDwg autoCadDwg, Action<CadLayer> onLayerLoaded, Action<bool> onComplete) : base(autoCadDwg)
		{
			this.OnLayerLoaded = onLayerLoaded;
			this.OnComplete = onComplete;
		}

		public Action<CadLayer> OnLayerLoaded { get; protected set; }
		public Action<bool> OnComplete { get; protected set; }

		/// <summary>
		/// Reports each layer, then completes with true once all were loaded; a drawing that could
		/// not be read completes with false. A cancelled request does not report back.
		/// </summary>
		public override void Process(CancellationTokenSource cancellationTokenSource)
		{
			var completed = false;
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

				// LoadAllLayers calls back only when the entity ids are loaded.
				AutoCadDwg.LoadAllLayers(this.OnLayerLoaded, () =>
				{
					completed = true;
					this.OnComplete?.Invoke(true);
				});
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}

			if (!completed && !cancellationTokenSource.IsCancellationRequested)
			{
				this.OnComplete?.Invoke(false);
			}
		}
	}
}
