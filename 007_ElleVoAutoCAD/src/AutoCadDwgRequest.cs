/*
 * Base for a unit of work on one drawing; subclasses implement Process and check the passed
 * cancellation source themselves.
 */
using System.Threading;

namespace ElleVo.AutoCAD
{
	internal abstract class AutoCadDwgRequest
	{
		protected AutoCadDwgRequest(AutoCadDwg autoCadDwg)
		{
			this.AutoCadDwg = autoCadDwg;
		}

		public AutoCadDwg AutoCadDwg { get; protected set; }

		public abstract void Process(CancellationTokenSource cancellationTokenSource);
	}
}
