/*
 * Bridges the CAD loader interface to the shared AutoCadDwgList. The factory registers or
 * re-references a drawing by file name and returns a helper bound to that name. Each load method
 * on the helper queues a request through the list and waits for its callback. The synchronous
 * variants block on an AutoResetEvent for a timeout and return null if the callback has not
 * arrived, while the async variants await a SemaphoreSlim with no timeout. Close or Dispose hands
 * the helper's reference back to the list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;

namespace ElleVo.AutoCAD
{
	[System.ComponentModel.Composition.Export(typeof(ElleVo.Common.Cad.ICadFileLoaderFactory))]
	public class AutoCadHelperFactory : Common.Cad.ICadFileLoaderFactory
	{
		public Common.Cad.ICadFileLoader Create(string filename, bool isRelative = false)
		{
			// Opening first guarantees the list holds an entry for this name before any load call,
			// which would otherwise throw InvalidOperationException.
			AutoCadDwgList.Instance.OpenDwg(filename, isRelative);

			return new AutoCadHelper(filename);
		}
	}

	public class AutoCadHelper : Common.Cad.ICadFileLoader, IDisposable
	{
		internal AutoCadHelper(string filename)
		{
			this.Filename = filename;
		}

		public string Filename { get; set; }

		public Geometry LoadDrawingGeometry(TimeSpan? timeToWait = null)
		{
			Geometry retVal = null;
			var blockingEvent = new System.Threading.AutoResetEvent(false);
			AutoCadDwgList.Instance.LoadDrawingGeometry(Filename, (string fn, Geometry geo) =>
			{
				retVal = geo;
				blockingEvent.Set();
			});

			// A null timeToWait means a 2-second wait. WaitOne's timeout result is ignored: if the
			// callback has not run by then, retVal is still null and null is returned.
			var wt = timeToWait.HasValue ? timeToWait.Value : TimeSpan.FromSeconds(2);
			blockingEvent.WaitOne(wt);
			return retVal;
		}



		public Geometry LoadLayerGeometry(string layerName, TimeSpan? timeToWait = null)
		{
			Geometry retVal = null;

			var blockingEvent = new System.Threading.AutoResetEvent(false);
			Common.Cad.CadLayer cadLayer = null;
			AutoCadDwgList.Instance.LoadLayer(Filename, layerName, (Common.Cad.CadLayer l) =>
			{
				cadLayer = l;
				blockingEvent.Set();
			});

			var wt = timeToWait.HasValue ? timeToWait.Value : TimeSpan.FromSeconds(2);
			blockingEvent.WaitOne(wt);
			// cadLayer is null both on timeout and when the callback passed null, so both cases
			// return null.
			if (!ReferenceEquals(cadLayer, null))
			{
				retVal = cadLayer.GetCombinedGeometry();
			}

			return retVal;
		}
		public IEnumerable<Common.Cad.CadLayer> LoadDrawingSummary(TimeSpan? timeToWait = null)
		{
			IEnumerable<Common.Cad.CadLayer> retVal = null;
			var blockingEvent = new System.Threading.AutoResetEvent(false);
			AutoCadDwgList.Instance.LoadDrawingSummary(Filename, (IEnumerable<Common.Cad.CadLayer> layers) =>
			{
				retVal = layers;
				blockingEvent.Set();
			});

			var wt = timeToWait.HasValue ? timeToWait.Value : TimeSpan.FromSeconds(2);
			blockingEvent.WaitOne(wt);
			return retVal;
		}

		public async Task<Geometry> LoadDrawingGeometryAsync()
		{
			Geometry retVal = null;

			var waiter = new System.Threading.SemaphoreSlim(0, 1);
			AutoCadDwgList.Instance.LoadDrawingGeometry(Filename, (string fn, Geometry geo) =>
			{
				retVal = geo;
				waiter.Release();
			});

			// There is no timeout here: the task completes only once the request's callback
			// releases the semaphore.
			await waiter.WaitAsync();

			return retVal;
		}
		public async Task<IReadOnlyList<Common.Cad.CadLayer>> LoadDrawingLayersAsync()
		{
			IReadOnlyList<Common.Cad.CadLayer> retVal = null;
			var waiter = new System.Threading.SemaphoreSlim(0, 1);
			AutoCadDwgList.Instance.LoadDrawingLayers(Filename, (string fn, IReadOnlyList<Common.Cad.CadLayer> layers) =>
			{
				retVal = layers;
				waiter.Release();
			});

			await waiter.WaitAsync();

			return retVal;
		}

		public async Task<Geometry> LoadLayerGeometryAsync(string layerName)
		{
			Geometry retVal = null;

			var waiter = new System.Threading.SemaphoreSlim(0, 1);
			Common.Cad.CadLayer cadLayer = null;
			AutoCadDwgList.Instance.LoadLayer(Filename, layerName, (Common.Cad.CadLayer l) =>
			{
				cadLayer = l;
				waiter.Release();
			});

			await waiter.WaitAsync();
			if (!ReferenceEquals(cadLayer, null))
			{
				retVal = cadLayer.GetCombinedGeometry();
			}
			return retVal;
		}
		public async Task<IEnumerable<Common.Cad.CadLayer>> LoadDrawingSummaryAsync()
		{
			IEnumerable<Common.Cad.CadLayer> retVal = null;
			var waiter = new System.Threading.SemaphoreSlim(0, 1);
			AutoCadDwgList.Instance.LoadDrawingSummary(Filename, (IEnumerable<Common.Cad.CadLayer> layers) =>
			{
				retVal = layers;
				waiter.Release();
			});

			await waiter.WaitAsync();
			return retVal;
		}


		public void LoadAllLayers(Action<Common.Cad.CadLayer> onLayerLoaded, Action<bool> onComplete = null)
		{
			AutoCadDwgList.Instance.LoadAllLayers(Filename, onLayerLoaded, onComplete);
		}

		private int _closed;

		public void Close()
		{
			// Exchange makes only the first of any number of Close or Dispose calls, even from
			// several threads, release the drawing reference.
			if (System.Threading.Interlocked.Exchange(ref _closed, 1) != 0)
				return;
			AutoCadDwgList.Instance.CloseDwg(Filename);
		}

		/// <summary>
		/// Dispose and Close share one release, so calling both releases only one reference.
		/// </summary>
		public void Dispose()
		{
			Close();
		}
	}
}
