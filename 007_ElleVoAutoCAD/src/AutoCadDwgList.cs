/*
 * Keeps one process-wide registry of open drawings keyed by file name, with a reference count per
 * entry, and runs all work on them as request objects started through a single TaskFactory. Open
 * and close calls adjust the count under syncLock. Load calls look up the entry under the same
 * lock and queue a request whose Process method later invokes the caller's callback. ShutDown
 * cancels pending work, closes every drawing and disposes the host that the AutoCAD runtime was
 * initialized with.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.AutoCAD
{
	public class AutoCadDwgList
	{
		/// <summary>
		/// Lazy creates the list, and so initializes the AutoCAD runtime, on first access to
		/// Instance.
		/// </summary>
		static Lazy<AutoCadDwgList> instance = new Lazy<AutoCadDwgList>(() => new AutoCadDwgList());

		public static AutoCadDwgList Instance => instance.Value;

		private DwgHost dwgHost;
		private readonly object syncLock;
		private readonly List<AutoCadDwg> autoCadDwgs;
		private readonly TaskFactory factory;
		private CancellationTokenSource cancellationTokenSource;

		public static void ShutDown()
		{
			// Checking IsValueCreated avoids initializing the runtime only to tear it down again.
			if (instance.IsValueCreated)
			{
				instance.Value.Close();
			}
		}

		public bool EnsureValid()
		{
			var retVal = dwgHost != null;

			return retVal;
		}

		AutoCadDwgList()
		{
			dwgHost = new DwgHost();
			Autodesk.AutoCAD.Runtime.RuntimeSystem.Initialize(dwgHost, 1033);
			syncLock = new object();
			autoCadDwgs = new List<AutoCadDwg>();

			// Every request goes through this scheduler, which is built with a concurrency level
			// of 1.
			var lcts = new ElleVo.Common.Threading.LimitedConcurrencyLevelTaskScheduler(1);
			
			cancellationTokenSource = new CancellationTokenSource();
			factory = new TaskFactory(
				cancellationTokenSource.Token,
				TaskCreationOptions.None,
				TaskContinuationOptions.None,
				lcts
			);
		}

		void Close()
		{
			// Cancelling first makes any request still queued return without processing. Every
			// drawing is then flagged before any of them is closed.
			cancellationTokenSource.Cancel();
			foreach (var autoCadDwg in autoCadDwgs)
			{
				autoCadDwg.shutDown = true;
			}

			foreach (var autoCadDwg in autoCadDwgs)
			{
				autoCadDwg.Close();
			}

			dwgHost.Dispose();
		}

		public void OpenDwg(string autoCadFileName)
		{
			lock (syncLock)
			{
				// FileName is compared with ordinal, case-sensitive string equality, so "A.dwg"
				// and "a.dwg" become two separate entries.
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();
				if (dwg == null)
				{
					dwg = new AutoCadDwg() { FileName = autoCadFileName };
					autoCadDwgs.Add(dwg);
				}
				else
				{
					dwg.ReferenceCount++;
				}
			}
		}

		public void OpenDwg(string autoCadFileName, bool useRelativeCoordinates)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();
				if (dwg == null)
				{
					dwg = new AutoCadDwg() { FileName = autoCadFileName, UseRelativeCoordinates = useRelativeCoordinates };
					autoCadDwgs.Add(dwg);
				}
				else
				{
					// An existing entry keeps the coordinate mode it was created with, and the
					// flag passed here is ignored.
					dwg.ReferenceCount++;
				}
			}
		}

		public void CloseDwg(string autoCadFileName)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();
				if (dwg != null)
				{
					// The post-decrement tests the count before lowering it. An entry at 1 drops
					// to 0 on the first close and is closed and removed on the second.
					if (dwg.ReferenceCount-- == 0)
					{
						dwg.Close();
						autoCadDwgs.Remove(dwg);
					}
				}
			}
		}

		public void LoadDrawingGeometry(string autoCadFileName, Action<string, System.Windows.Media.Geometry> onComplete)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();

				if (dwg != null)
				{
					var request = new LoadDrawingGeometryRequest(dwg, onComplete);
					QueueRequest(request);
				}
				else
				{
					// Loading requires a prior OpenDwg for the same name. A name whose entry was
					// closed and removed also ends up here.
					throw new InvalidOperationException(string.Format("Error: {0} Has not be opened", autoCadFileName));
				}
			}
		}

		public void LoadDrawingLayers(string autoCadFileName, Action<string, IReadOnlyList<Common.Cad.CadLayer>> onComplete)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();

				if (dwg != null)
				{
					var request = new LoadDrawingLayersRequest(dwg, onComplete);
					QueueRequest(request);
				}
				else
				{
					throw new InvalidOperationException(string.Format("Error: {0} Has not be opened", autoCadFileName));
				}
			}
		}

		public void LoadAllLayers(string autoCadFileName, Action<Common.Cad.CadLayer> onLayerLoaded, Action<bool> onComplete = null)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();

				if (dwg != null)
				{
					var request = new LoadAllLayersRequest(dwg, onLayerLoaded, onComplete);
					QueueRequest(request);
				}
				else
				{
					throw new InvalidOperationException(string.Format("Error: {0} Has not be opened", autoCadFileName));
				}
			}
		}

		public void LoadDrawingSummary(string autoCadFileName, Action<IEnumerable<Common.Cad.CadLayer>> onComplete)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();

				if (dwg != null)
				{
					var request = new LoadDwgSummaryRequest(dwg, onComplete);
					QueueRequest(request);
				}
				else
				{
					throw new InvalidOperationException(string.Format("Error: {0} Has not be opened", autoCadFileName));
				}
			}
		}

		public void LoadLayer(string autoCadFileName, string layerName, Action<Common.Cad.CadLayer> onComplete)
		{
			lock (syncLock)
			{
				var dwg = autoCadDwgs.Where(a => a.FileName == autoCadFileName).FirstOrDefault();

				if (dwg != null)
				{
					var request = new LoadLayerRequest(dwg, layerName, onComplete);
					QueueRequest(request);
				}
				else
				{
					throw new InvalidOperationException(string.Format("Error: {0} Has not be opened", autoCadFileName));
				}
			}
		}

		void QueueRequest(AutoCadDwgRequest request)
		{
			try
			{
				// A scheduling exception is swallowed, so the caller gets no error and its
				// callback is not run.
				factory.StartNew(() => ProcessMessage(request));
			}
			catch { }
		}
		void ProcessMessage(AutoCadDwgRequest request)
		{
			try
			{
				// After Close cancels the token, queued requests end here without Process being
				// called.
				if (cancellationTokenSource.IsCancellationRequested)
				{
					return;
				}
				request.Process(cancellationTokenSource);
			}
			catch (Exception e)
			{
				// Exceptions from Process are written to Trace and are not rethrown to the
				// scheduler.
				Trace.WriteLine(e.ToString());
			}
		}
	}
}
