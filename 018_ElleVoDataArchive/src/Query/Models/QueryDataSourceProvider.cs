using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.DataAccess;
using System.Threading.Tasks;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.Query.Models
{
    public static class QueryDataSourceProviderFactory
    {
        /// <summary>
        /// Create a query data source provider defined by core observations
        /// </summary>
        /// <param name="observationType"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static QueryDataSourceProvider Create(Type observationType, Guid id, string name, string path)
        {
            // The provider is closed over the observation type at run time, so the type must
            // satisfy the Observation constraint or construction fails.
            return (QueryDataSourceProvider)Activator.CreateInstance(
                typeof(QueryDataSourceProvider<>).MakeGenericType(observationType),
                new object[] { id, name, path });
        }

        /// <summary>
        /// Create a query data source provider defined by database observations
        /// </summary>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public static QueryDataSourceProvider Create(DataSource dataSource)
        {
            // always have name
            UniqueName.CreateForNamespace(dataSource.DataSourceId, "Query");

            // always have an observation type, so get the core observation type from the database enum type
            Type observationType = DatabaseMappers.GetCoreObservationType((DbObservationType?)dataSource.ObservationTypeId);

            // The database enum is mapped to the core observation type, e.g. a radar id gives
            // QueryDataSourceProvider<RadarObservation>.
            return (QueryDataSourceProvider)Activator.CreateInstance(
                typeof(QueryDataSourceProvider<>).MakeGenericType(observationType),
                new object[] { dataSource });
        }

        /// <summary>
        /// Create a query data source provider defined by the element. the Type
        /// will have the core observation type, such as RadarObservation
        /// </summary>
        /// <param name="xElement"></param>
        /// <returns></returns>
        public static QueryDataSourceProvider Create(XElement xElement)
        {
            // Reads the assembly-qualified name written by the generic ToXElement; if the type
            // cannot be resolved, GetType returns null and MakeGenericType throws.
            Type observationType = Type.GetType(xElement.GetAttributeValue<string>("Type"));

            return (QueryDataSourceProvider)Activator.CreateInstance(
                typeof(QueryDataSourceProvider<>).MakeGenericType(observationType),
                new object[] { xElement });
        }
    }

    public static class DataProviderHelper
    {
        /// <summary>
        /// Two providers match by identity or by equal id, name and path; a null on either side
        /// never matches.
        /// </summary>
        public static bool ProviderEquals(this IQueryDataProvider provider, IQueryDataProvider other)
        {
            if (provider == null)
                return false;

            if (other == null)
                return false;

            if (ReferenceEquals(provider, other))
                return true;

            return provider.DataSourceId == other.DataSourceId &&
                provider.Name == other.Name &&
                provider.Path == other.Path;
        }
    }

    public abstract class QueryDataSourceProvider : IQueryDataProvider
    {
        #region Constructor


        /// <summary>
        /// Create a data source provider with the data source id, name and path
        /// </summary>
        /// <param name="dataSourceId"></param>
        /// <param name="name"></param>
        /// <param name="path"></param>
        public QueryDataSourceProvider(Guid dataSourceId, string name, string path)
        {
            Name = name;
            Path = path;
            DataSourceId = dataSourceId;
        }

        public QueryDataSourceProvider(DataSource dataSource)
        {
            Name = dataSource.Name;
            Path = dataSource.FullName;
            DataSourceId = dataSource.DataSourceId;
        }

        /// <summary>
        /// Create a data source provider defined by the element
        /// </summary>
        /// <param name="element"></param>
        public QueryDataSourceProvider(XElement element)
        {
            // Missing Name or Path attributes fall back to "--" rather than failing the load.
            Name = element.GetAttributeValue<string>("Name", "--");
            Path = element.GetAttributeValue<string>("Path", "--");
            // The explicit Guid conversion throws when the DataSourceId attribute is missing or
            // not a valid guid.
            DataSourceId = (Guid)element.Attribute("DataSourceId");
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// A helper method to ensure the guid is valid. Because of the database
        /// clone and merge functionality, the guid is not guaranteed valid, so
        /// the data source is looked up again by its path.
        /// </summary>
        public void ValidateDataSource()
        {
            // Matches on full path because the saved guid may be stale; when no source matches,
            // the old id is kept.
            var ds = RealTimeObservationService.Instance.AllDataSources.
                FirstOrDefault(s => s.FullName == Path);

            if (ds != null)
                DataSourceId = ds.Id;
        }

        /// <summary>
        /// Convert this query to xml representation with the name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute(nameof(Name), Name),
                new XAttribute(nameof(Path), Path),
                new XAttribute(nameof(DataSourceId), DataSourceId));
        }

        #endregion

        #region IQueryDataProvider Members

        /// <summary>
        /// Gets the name of the data source provider
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the full path of the data source
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets the data source id being used for this
        /// </summary>
        public Guid DataSourceId { get; set; }

        #endregion

    }

    /// <summary>
    /// Data structure that holds the database observations
    /// and the observations converted from them
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="T1"></typeparam>
    public struct ProviderResult<T, T1>
        where T : Observation
        where T1 : BaseObs
    {
        public List<T> Observations { get; set; }
        public List<T1> BaseObservations { get; set; }
    }

    public class RollUpValue
    {
        public double Value { get; set; }
        public int Count { get; set; }
    }

    public class QueryDataSourceProvider<T> : QueryDataSourceProvider where T : Observation
    {
        public QueryDataSourceProvider(Guid id, string name, string path)
            : base(id, name, path)
        { }

        public QueryDataSourceProvider(DataSource dataSource)
            : base(dataSource)
        { }

        public QueryDataSourceProvider(XElement element)
            : base(element)
        { }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // Written so the factory can rebuild the same generic type from the element.
            element.Add(new XAttribute("Type", typeof(T).AssemblyQualifiedName));
            return element;
        }

        public Type ObsType => typeof(T);

        public List<T> Data { get; protected set; }

        #region Query Execution Methods

        /// <summary>
        /// This calls the service method DataService::GetObservationsAsync()
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="archiveDatabaseService"></param>
        /// <param name="startTimeUtc"></param>
        /// <param name="endTimeUtc"></param>
        /// <param name="minInterval"></param>
        /// <returns></returns>
        public async Task<List<T>> PerformQuery<T1>(IQueryableDatabaseService archiveDatabaseService, DateTime startTimeUtc, DateTime endTimeUtc, TimeSpan? minInterval)
            where T1 : BaseObs
        {
            // a collection of data services
            var allDataServices = archiveDatabaseService.CreateDataServices(startTimeUtc, endTimeUtc);

            // filter by data source id from the data data source provider
            var filter = new ObservationFilterDefinition
            {
                DataSourceGuid = DataSourceId,
                StartTime = startTimeUtc,
                EndTime = endTimeUtc,
                FilterByMinimumInterval = minInterval.HasValue,
                FilterByTime = true,
                AsTracking = false,
                Ascending = true
            };
            // Set only when an interval is given, matching FilterByMinimumInterval above.
            if (minInterval.HasValue)
                filter.MinimumInterval = minInterval.Value;

            // retrieve data from each service
            var results = new List<T1>();
            // Services are queried one after another, and results are appended in service order,
            // so the list is ascending within each service only.
            foreach (var dataService in allDataServices)
            {
                results.AddRange(await dataService.GetObservationsAsync<T1>(filter));

                // close it
                dataService.Dispose();
            }

            // transform the database observations to navview observations
            Data = results.Select(i => (T)i.GetCoreObs()).ToList();

            return Data;
        }


        #endregion

        #region Singleton Methods  (REMOTE CALLOUTS) *RTO only*

        /// <summary>
        /// Call with data source into the session. used by remote callout
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <param name="dataService"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        public async Task<ProviderResult<T, T1>> PerformQuery<T1>(IQueryableDataService dataService, Session session = null)
            where T1 : BaseObs
        {
            ObservationFilterDefinition filter = null;

            if (session != null)
            {
                // the data source from the session
                var ds = dataService.GetDataSources(session.Id, DataSourceId).FirstOrDefault();

                if (ds != null)
                {
                    filter = new ObservationFilterDefinition
                    {
                        DataSourceId = ds.Id,
                        AsTracking = true,
                        Ascending = true
                    };
                }
            }
            else
            {
                // no session filter
                filter = new ObservationFilterDefinition
                {
                    DataSourceGuid = DataSourceId,
                    AsTracking = true
                };
            }

            // default, return empty
            if (filter == null)
            {
                return new ProviderResult<T, T1>()
                {
                    BaseObservations = new List<T1>(),
                    Observations = new List<T>()
                };
            }

            var results = await dataService.GetObservationsAsync<T1>(filter);

            Data = results.Select(i => (T)i.GetCoreObs()).ToList();

            return new ProviderResult<T, T1>()
            {
                BaseObservations = results.ToList(),
                Observations = Data
            };
        }

        #endregion
    }

    class DataSourceSummary
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string ObservationType { get; set; }
    }
}
