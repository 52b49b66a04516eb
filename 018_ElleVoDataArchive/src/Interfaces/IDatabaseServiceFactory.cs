/*
 * Creates the archive, on-demand and pipelay database services; only the archive one takes a
 * replay flag and an id.
 */
using System;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.Interfaces
{
  public interface IDatabaseServiceFactory
  {
    IArchiveDatabaseService CreateArchiveDatabaseService(string serviceName, bool replayMode, Guid id);
    IOnDemandDatabaseService CreateOnDemandDatabaseService(string serviceName);
    IPipelayDatabaseService CreatePipelayDatabaseService();
  }
}
