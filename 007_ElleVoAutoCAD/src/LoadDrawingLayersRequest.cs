using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	internal class LoadDrawingLayersRequest : AutoCadDwgRequest
	{
		public LoadDrawingLayersRequest(AutoCadDwg autoCadDwg, Action<string, IReadOnlyList<CadLayer>> onComplete) : base(autoCadDwg)
		{
			this.OnComplete = onComplete;
		}

		public Action<string, IReadOnlyList<CadLayer>> OnComplete { get; protected set; }

		/// <summary>
		/// Loads every layer and reports them together with the file name; a drawing that could
		/// not be read reports null. A cancelled request does not report back.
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

				var layers = new List<CadLayer>();
				var completed = false;
				AutoCadDwg.LoadAllLayers(l => layers.Add(l), () => completed = true);
				if (completed)
				{
					this.OnComplete(AutoCadDwg.FileName, layers);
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
