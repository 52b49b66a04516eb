using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	internal class LoadDwgSummaryRequest : AutoCadDwgRequest
	{
		public LoadDwgSummaryRequest(AutoCadDwg autoCadDwg, Action<IEnumerable<CadLayer>> onComplete) : base(autoCadDwg)
		{
			this.OnComplete = onComplete;
		}

		public Action<IEnumerable<CadLayer>> OnComplete { get; protected set; }

		/// <summary>
		/// Reads only the symbol tables and reports the drawing's layers (names, colours, states)
		/// without their entities; a drawing that could not be read reports null. A cancelled
		/// request does not report back.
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

				if (AutoCadDwg.LayersLoaded)
				{
					this.OnComplete(AutoCadDwg.LayerList.Select(l => l.ToExportLayer()).ToList());
					return;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}

			this.OnComplete(null);
		}
	}
}
