/*
 * Records successive versions of XML configuration documents per source Guid and logs how each
 * version differs from the previous one, to the trace output, to the project database, or to both,
 * as logSettings allows. NotifyOfChange holds the newest document per source in docBuffer while
 * the database connection is not enabled; ProcessBuffer replays that buffer when
 * DataArchiveDatabaseModule raises Ready. Otherwise NotifyOfChange calls ProcessChange directly,
 * which puts the change on a blocking queue drained by one background task. When
 * Config.ProjectName differs from the last one seen, Initialize completes the old queue, clears
 * the cache and starts a new queue and consumer. The consumer diffs each document against the
 * cached previous version, or on first sight against the highest database revision, and stores a
 * new revision together with its change descriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.DatabaseConnection;
using ElleVo.Common.Threading;
using ElleVo.Common.Time;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.DataModels;
using ElleVo.Modules.Explorer.Models;
using Microsoft.XmlDiffPatch;

namespace ElleVo.DataArchive.Models
{
    [Export(typeof(IMonitorChanges))]
    [Export(typeof(ConfigurationChangeWatcher))]
    internal class ConfigurationChangeWatcher : DatabaseModule, IMonitorChanges
    {
        /// <summary>
        /// Last processed document and its hash per source, so only the first change from a source
        /// in a project needs a database lookup; Initialize clears it on each project switch.
        /// </summary>
        private readonly Dictionary<Guid, Tuple<XDocument,string>> configFiles = new Dictionary<Guid, Tuple<XDocument, string>>();

        /// <summary>
        /// Queue of (source, document, UTC time) for the current project; the old queue is marked
        /// complete on each switch so that its consumer exits once drained.
        /// </summary>
        private BlockingCollection<Tuple<Guid, XDocument, DateTime>> changeQueue;
        /// <summary>
        /// Project the current queue was built for; it starts null, so the first ProcessChange
        /// always calls Initialize.
        /// </summary>
        private string currentProject;
        private object _syncLock = new object();
        private ExplorerItem configurationHistoryItem;
        /// <summary>
        /// Keeps only the newest pending document per source, with its notification time; two
        /// changes from one source before Ready leave only the second.
        /// </summary>
        private Dictionary<Guid, Tuple<XDocument, DateTime>> docBuffer;

        /// <summary>
        /// Each consumer sets this on its own thread to the project captured when its queue was
        /// built, so its database writes target that project even if Config.ProjectName changes
        /// meanwhile.
        /// </summary>
        [ThreadStatic]
        private static string consumerProject;

        [Import]
        private ConfigurationChangeLogSettings logSettings;

        private CancellationTokenSource cancellationTokenSource;
        private readonly TaskFactory taskFactory;

        public override LoadModes SupportedModes => LoadModes.Project;

        public override Guid Id => new Guid("3B7DEDAA-7F67-4D60-A5ED-17D415E5ADD4");
        public override string Name => "Configuration Change Watcher";
        public override string Description => "Configuration Change Watcher Tide Database Module";

        /// <summary>
        /// Subscribes to the database module's Ready event when the IoC lookup returns an instance;
        /// OnUnload removes the same handler.
        /// </summary>
        public ConfigurationChangeWatcher()
        {
            var scheduler = new LimitedConcurrencyLevelTaskScheduler(1);
            cancellationTokenSource = new CancellationTokenSource();
            taskFactory = new TaskFactory(cancellationTokenSource.Token, TaskCreationOptions.None,
                TaskContinuationOptions.None, scheduler);

            docBuffer = new Dictionary<Guid, Tuple<XDocument, DateTime>>();

            // subscribe to dbReady
            var dbModule = IoC.Get<DataArchiveDatabaseModule>();
            if (dbModule != null)
            {
                dbModule.Ready += OnDbReady;
            }
        }

        public void NotifyOfChange(Guid source, XDocument document)
        {
            // With both file and database logging off, changes are neither buffered nor processed.
            if (!logSettings.LogToFile && !logSettings.LogToDb) return;
            if (!DatabaseReady())
            {
                // Stamps the time now, so a buffered change keeps its notification time when it is
                // replayed later.
                docBuffer[source] = new Tuple<XDocument, DateTime>(document, TimeController.UtcNow);
                return;
            }

            ProcessChange(source, document, TimeController.UtcNow);
        }

        public void ProcessChange(Guid source, XDocument document, DateTime time)
        {
            var configChange = new Tuple<Guid, XDocument, DateTime>(source, document, time);

            // The project check and Initialize run under the lock so that concurrent callers
            // cannot start two consumers for one project switch.
            lock (_syncLock)
            {
                // we always want the change log to maintain [database]PK order
                if (Config.ProjectName != currentProject)
                {
                    Initialize();
                    currentProject = Config.ProjectName;
                }
            }

            changeQueue.Add(configChange);
        }

        /// <summary>
        /// Iterates over a ToList snapshot because entries are removed inside the loop; each one is
        /// queued with its stored time and then dropped.
        /// </summary>
        private void ProcessBuffer()
        {
            // process and remove task
            foreach (var bufferItem in docBuffer.ToList())
            {
                ProcessChange(bufferItem.Key, bufferItem.Value.Item1, bufferItem.Value.Item2);
                docBuffer.Remove(bufferItem.Key);
            }
        }

        protected override Task OnLoadAsync()
        {
            logSettings.Initialize();

            return Task.FromResult(0);
        }

        protected override void OnLoadWorkspace()
        {
            // The explorer item receives a factory that builds the history view model from
            // ConnectionProvider and logSettings.
            configurationHistoryItem = new ExplorerItem("Configuration History",
                () => new ViewModels.ConfigurationHistoryViewModel(ConnectionProvider, logSettings),
                null) {Priority = 300};

            DatabaseExplorerItem.Add(configurationHistoryItem);
        }

        protected override void OnUnload()
        {
            if (configurationHistoryItem != null)
            {
                DatabaseExplorerItem.Remove(configurationHistoryItem);
                configurationHistoryItem = null;
            }


            var dbModule = IoC.Get<DataArchiveDatabaseModule>();
            if (dbModule != null)
            {
                dbModule.Ready -= OnDbReady;
            }
        }

        private void Initialize()
        {
            if (changeQueue != null)
            {
                changeQueue.CompleteAdding();
            }

            // The consumer closure captures this local rather than the field, so it keeps draining
            // its own queue after changeQueue is replaced.
            var queue = new BlockingCollection<Tuple<Guid, XDocument, DateTime>>(new ConcurrentQueue<Tuple<Guid, XDocument, DateTime>>());
            changeQueue = queue;
            configFiles.Clear();

            var project = Config.ProjectName;
            Task.Run(() =>
            {
                consumerProject = project;
                // The loop ends once the queue is completed and empty; Take throws
                // InvalidOperationException when completion arrives while it waits, which leaves
                // configChange null so that IsCompleted is checked again.
                while (!queue.IsCompleted)
                {
                    Tuple<Guid, XDocument, DateTime> configChange = null;
                    try
                    {
                        configChange = queue.Take();
                    }
                    catch (InvalidOperationException) { }
                    if (configChange != null)
                    {
                        try
                        {
                            // A failure on one change is traced, and the consumer moves on to the
                            // next change.
                            ProcessConfigChange(configChange);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);
                        }
                    }
                }
            });
        }

        private void ProcessConfigChange(Tuple<Guid, XDocument, DateTime> configChange)
        {
            var source = configChange.Item1;
            var document = configChange.Item2;
            // Equal hashes count as equal documents. The hash covers the serialized text, comments
            // included, so a change made only to a comment still reaches Compare even though
            // Compare ignores comments.
            var documentHash = GetHash(document);

            Tuple<XDocument, string> previousFile;
            string[] changes = null;

            // if this document was already seen during this session
            if (configFiles.TryGetValue(source, out previousFile))
            {
                // compare with hash, skip if the same.
                if (documentHash != previousFile.Item2)
                {
                    // compare with cache version before a database call
                    changes = Compare(new XDocument(previousFile.Item1), new XDocument(document));
                }
            }
            else if (logSettings.LogToDb && DatabaseReady())
            {
                // Reached only on the first sight of a source with database logging on; when
                // logging is off, changes stays null and the document just becomes the cache
                // baseline.
                using (var projectContext = ProjectContext.Create(ConnectionProvider,
                    consumerProject))
                {
                    // Looks up the station row for Config.StationName and adds one to the context
                    // when none exists.
                    var station = projectContext.Stations.FirstOrDefault(s => s.Name == Config.StationName);
                    if (station == null)
                    {
                        var addStation = projectContext.Stations.Add(new Station()
                        {
                            Name = Config.StationName
                        });

                        station = addStation;
                    }

                    // no previous versions of file, add and return.
                    var file = projectContext.ConfigurationFiles.Where(c => c.Source == source)
                        .OrderByDescending(c => c.Revision).FirstOrDefault();

                    if (file != null)
                    {
                        // compare hashes, skip if the same
                        if (documentHash != GetHash(file.Document))
                        {
                            // compare with newest db version
                            changes = Compare(new XDocument(file.Document), new XDocument(document));
                        }
                    }
                    else
                    {
                        // With no stored revision, the document is saved as revision 1 and no
                        // change descriptions are produced.
                        var newFile = new ConfigurationFile
                        {
                            Source = source,
                            Document = document,
                            Revision = 1,
                            UtcTime = configChange.Item3,
                            UserId = Security.UserId,
                            Station = station,
                        };

                        projectContext.ConfigurationFiles.Add(newFile);
                        projectContext.SaveChanges();
                    }
                }
            }

            // A null or empty result from Compare logs nothing, but the document still becomes the
            // new baseline.
            if (changes != null && changes.Any())
            {
                if (logSettings.LogToFile)
                {
                    foreach (var change in changes)
                    {
                        Trace.WriteLine(change);
                    }
                }

                if (logSettings.LogToDb && DatabaseReady())
                { 
                
                    // A fresh context is used so that the revision number comes from the database
                    // as it is now.
                    using (var projectContext = ProjectContext.Create(ConnectionProvider,
                        consumerProject))
                    {
                        var file = projectContext.ConfigurationFiles.Where(c => c.Source == source)
                            .OrderByDescending(c => c.Revision).FirstOrDefault();

                        // Example: stored revisions 1 to 3 give 4; no stored revision gives 1.
                        var newRev = file != null ? file.Revision + 1 : 1;

                        var station = projectContext.Stations.FirstOrDefault(s => s.Name == Config.StationName);
                        if (station == null)
                        {
                            var addStation = projectContext.Stations.Add(new Station() 
                            {
                                Name = Config.StationName
                            });

                            station = addStation;
                        }

                        var newFile = new ConfigurationFile
                        {
                            Source = source,
                            Document = document,
                            Revision = newRev,
                            UtcTime = configChange.Item3,
                            UserId = Security.UserId,
                            Station = station,
                        };

                        // The file row is saved before the log items are built, because each item
                        // references newFile.Id.
                        projectContext.ConfigurationFiles.Add(newFile);
                        projectContext.SaveChanges();

                        foreach (var item in changes)
                        {
                            projectContext.ConfigurationChangeLog.Add(new ConfigurationChangeLogItem
                            {
                                ConfigurationFileId = newFile.Id,
                                Change = item,
                            });
                        }

                        projectContext.SaveChanges();
                    }
                }
            }

            // Reached only when processing does not throw; later changes from this source are then
            // compared against this document.
            configFiles[source] = new Tuple<XDocument, string>(document, documentHash);
        }

        private bool DatabaseReady()
        {
            // The database counts as ready only when a connection exists and is enabled.
            return DatabaseConnection != null && DatabaseConnection.IsEnabled;
        }

        private static string GetHash(XDocument document)
        {
            using (var md5 = MyMD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(document.ToString())));
            }
        }

        /// <summary>
        /// Callers pass copies (new XDocument), because comments and document type nodes are
        /// removed in place here.
        /// </summary>
        private string[] Compare(XDocument previous, XDocument current)
        {
            previous.DescendantNodes().OfType<XComment>().Remove();
            previous.DescendantNodes().OfType<XDocumentType>().Remove();
            current.DescendantNodes().OfType<XComment>().Remove();
            current.DescendantNodes().OfType<XDocumentType>().Remove();

            var output = new MemoryStream();

            var writer = new XmlTextWriter(new StreamWriter(output));
            // Child order is significant, while comments, processing instructions, whitespace, the
            // XML declaration, the DTD, namespaces and prefixes are all ignored.
            XmlDiff diff = new XmlDiff
            {
                IgnoreComments = true,
                IgnorePI = true,
                IgnoreWhitespace = true,
                IgnoreXmlDecl = true,
                IgnoreDtd = true,
                IgnoreNamespaces = true,
                IgnorePrefixes = true,
                IgnoreChildOrder = false,
                Algorithm = XmlDiffAlgorithm.Precise
            };

            diff.Compare(previous.CreateReader(), current.CreateReader(), writer);

            // The diffgram is written into the memory stream, so the stream is rewound before
            // XDocument.Load reads it.
            output.Seek(0, SeekOrigin.Begin);
            var doc = XDocument.Load(output);
            var processor = new XmlDiffProcessor();
            // The diffgram is interpreted against the previous document; a null ChangeDescriptions
            // yields null, which the caller treats as no changes.
            processor.Load(previous, doc);

            return processor.ChangeDescriptions?.ToArray();
        }


        private void OnDbReady(object o, EventArgs e)
        {
            ProcessBuffer();
        }

    }
}
