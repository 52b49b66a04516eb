/*
 * Runs the query scheduler and the archive migrations end to end. Schedules come from
 * QuerySchedulerService.CreateNewitem, are added to a service bound to a temp XML file named by a
 * fresh GUID, and are read back by a second service through LoadConfig; each finally block deletes
 * that file. The unload test reads and writes private fields by reflection and calls the module's
 * non-public OnUnload directly.
 */
using System;
using System.Data.Entity.Migrations.Infrastructure;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class SchedulerAndMigrationTests
    {
        // A schedule is kept in the project's schedule file and runs at its cron times (UTC).
        [Fact]
        public void SavedScheduleLoadsBackAndRunsAtItsCronTime()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var service = new QuerySchedulerService(null, file);
                var schedule = service.CreateNewitem();
                schedule.Config.Name = "Daily";
                schedule.Config.CronExpression = "30 6 * * *";
                schedule.Config.QueryDuration = TimeSpan.FromHours(12);
                service.Add(schedule);

                // A second service on the same path starts with no items in memory, so whatever
                // LoadConfig yields came from the file.
                var loaded = new QuerySchedulerService(null, file);
                loaded.LoadConfig();

                var item = Assert.Single(loaded.Items);
                Assert.Equal(schedule.Config, item.Config);
                // "30 6 * * *" means minute 30, hour 6, every day; from 07:00 on 1 March that
                // day's 06:30 has passed, so the next run is 06:30 on 2 March.
                Assert.Equal(new DateTime(2024, 3, 2, 6, 30, 0, DateTimeKind.Utc), item.GetNextOccurrence(new DateTime(2024, 3, 1, 7, 0, 0, DateTimeKind.Utc)));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ScheduleWithAMissingQueryFileReportsTheFailure()
        {
            var schedule = new QuerySchedulerService(null, "unused.xml").CreateNewitem();
            schedule.Config.QueryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".4dq");

            // Blocking on Result keeps the test synchronous; the failed run yields null and leaves
            // its message in LastResult.
            Assert.Null(schedule.RunAsync(DateTime.UtcNow, default).Result);
            Assert.StartsWith("Query failed", schedule.LastResult);
        }

        // Unloading the archive module stops the schedules that its load started.
        [Fact]
        public void UnloadingTheArchiveModuleStopsItsSchedules()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var service = new QuerySchedulerService(null, file);
                service.Add(service.CreateNewitem());
                service.StartSchedules();
                var running = ((CancellationTokenSource)typeof(QuerySchedule).GetField("cancellation", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(service.Items[0])).Token;

                // GetUninitializedObject skips the constructor, so OnUnload runs with only the
                // scheduler service field set.
                var module = FormatterServices.GetUninitializedObject(typeof(DataArchiveDatabaseModule));
                typeof(DataArchiveDatabaseModule).GetField("querySchedulerService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, service);
                typeof(DataArchiveDatabaseModule).GetMethod("OnUnload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(module, null);

                Assert.True(running.IsCancellationRequested);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Every migration finds its target model among the assembly's resources, and it reads back
        // as EF6 reads it (gzip, then an XML document).
        [Fact]
        public void EachMigrationHasItsTargetModel()
        {
            var assembly = typeof(DataArchiveContext).Assembly;
            // Each migration's embedded resource is named "<type full name>.resources"; dropping
            // that suffix gives the type name for GetType.
            var migrations = assembly.GetManifestResourceNames().Where(n => n.StartsWith("ElleVo.DataArchive.Migrations."))
                .Select(n => assembly.GetType(n.Substring(0, n.Length - ".resources".Length))).ToList();

            Assert.Equal(22, migrations.Count);
            foreach (var type in migrations)
            {
                var target = ((IMigrationMetadata)Activator.CreateInstance(type)).Target;
                // Target is base64 text of gzip data; decoding it in that order must yield XML
                // whose root is Edmx.
                using (var stream = new GZipStream(new MemoryStream(Convert.FromBase64String(target)), CompressionMode.Decompress))
                {
                    Assert.Equal("Edmx", XDocument.Load(stream).Root.Name.LocalName);
                }
            }
        }
    }
}
