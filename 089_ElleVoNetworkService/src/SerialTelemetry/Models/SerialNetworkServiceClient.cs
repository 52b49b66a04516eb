/*
 * Base for serial network clients that keeps a job runner for derived classes to queue work on.
 * Unloading removes every data link synchronously and returns an already finished task.
 */
using System.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	public abstract class SerialNetworkServiceClient : NetworkServiceClient
	{
		protected readonly IJobRunner JobRunner;

		protected SerialNetworkServiceClient( IUniqueName item, IJobRunner jobRunner )
			: base( item )
		{
			JobRunner = jobRunner;
		}

		public virtual SaveableScreen CreateViewModel()
		{
			return null;
		}

		public override System.Threading.Tasks.Task UnloadAsync()
		{
			// Iterates a copy, so removing links during the loop does not change the sequence
			// being enumerated.
			foreach (var link in DataLinks.ToList())
			{
				RemoveDataLink( link );
			}

			return System.Threading.Tasks.Task.CompletedTask;
		}
	}
}
