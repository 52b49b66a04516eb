/*
 * Adds to the write-event contract a start into a database id that returns an int, a stop yielding
 * an optional time, disposal and the recorded session. ServiceState lists four lifecycle states.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using Observation = ElleVo.NavViewCore.Observations.Observation;

namespace ElleVo.DataArchive.Models
{
  public enum ServiceState
  {
    Stopped,
    Starting,
    Started,
    Stopping
  }

  public interface IOnDemandDataService : IDataService
  {
    Task<int> StartAsync(int databaseId);
    Task<DateTime?> StopAsync();
    void Dispose();
    Session Session { get; }
  }
}
