/*
 * Exported through MEF as the IDatabaseServiceFactory. Each method creates a new service on every
 * call and passes any arguments straight to its constructor, so callers never share or get back a
 * cached service.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.DataArchive.Factories
{
    [Export(typeof(IDatabaseServiceFactory))]
    public class DatabaseServiceFactory : IDatabaseServiceFactory
    {
        public IArchiveDatabaseService CreateArchiveDatabaseService(string serviceName, bool replayMode, Guid id)
        {
            return new Models.ArchiveDatabaseService(serviceName, replayMode, id);
        }
        public IOnDemandDatabaseService CreateOnDemandDatabaseService(string serviceName)
        {
            return new Models.OnDemandDatabaseService(serviceName);
        }
        public IPipelayDatabaseService CreatePipelayDatabaseService()
        {
            return new Models.PipelayDatabaseService();
        }
    }
}
