/*
 * Creates query data services, either for one database id or for the databases matching a UTC time
 * range.
 */
using System;
using System.Collections.Generic;

using ElleVo.DataArchive.DataAccess;

namespace ElleVo.DataArchive.Interfaces
{
  public interface IQueryableDatabaseService
  {
    IQueryableDataService CreateDataService(int databaseId);
    IEnumerable<IQueryableDataService> CreateDataServices(DateTime startUtcTime, DateTime endUtcTime);
  }
}
