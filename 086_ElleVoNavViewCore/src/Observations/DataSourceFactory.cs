/*
 * Builds DataSource instances and compares them. Callers pick the factory method that matches what
 * the source supplies: nothing extra, one data sentence type, a set of observation flags, or a
 * single observation class. The observation-class overload with a parent makes a generic
 * DataSource<T> whose identity comes from the parent's id and a derived name. FindDataSource looks
 * a source up among those held by RealTimeObservationService.Instance. The two comparers support
 * set and dictionary use keyed on the source Id, and one of them also checks the geographic CRS.
 */
using System;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations
{
    static public class DataSourceFactory
    {
        static public DataSource Create(IUniqueName source)
        {
            // A plain source with no config serializer and no data sentence type.
            return new DataSource(source, null, null);
        }

        static public DataSource CreateForDataSentence(IUniqueName source, Type dataSentenceType, IXSerializable configSerializer = null)
        {
            return new DataSource(source, configSerializer, dataSentenceType);
        }

        static public DataSource CreateForObservations(IUniqueName source, ObservationType observationType, IXSerializable configSerializer = null)
        {
            var result = new DataSource(source, configSerializer, null);

            // MaskToList turns the flag mask into ObservationType values. None is dropped, and
            // each remaining value maps to its observation class, so a mask that holds only None
            // gives an empty type list.
            var types = observationType.MaskToList().Where(s => s != ObservationType.None).Select(t => ObservationTypes.GetObservationObjectType(t)).ToList();
            result.UpdateObservationTypes(types);

            return result;
        }

        static public BodyStateDataSource CreateBodyStateSource(IUniqueName source, int capacity = 30)
        {
            return new BodyStateDataSource(source, capacity);
        }

        static public DataSource CreateForObservationType(IUniqueName source, Type observationType, IXSerializable configSerializer = null)
        {
            var result = new DataSource(source, configSerializer, null);
            result.UpdateObservationTypes(observationType);
            return result;
        }

        static public DataSource CreateForObservationType(Type observationType, IUniqueName parentSource, string key = null)
        {
            // Only Observation or its subclasses are accepted, because the type becomes the
            // argument of DataSource<T> below.
            if (!typeof(Observation).IsAssignableFrom(observationType))
            {
                throw new ArgumentException("observationType must be a type of observation");
            }

            // A null key becomes empty so that Tag is never null and the name gets no suffix.
            if (key == null)
            {
                key = string.Empty;
            }
            var name = observationType.Name;
            // With key "port" and type HeadingObservation, the name becomes
            // "HeadingObservation(port)".
            if (!string.IsNullOrEmpty(key)) name += $"({key})";
            
            // The Id is made from the parent's Id plus the name, so sibling sources that differ
            // only by key get different ids.
            var source = new UniqueName(
                name, 
                GuidUtility.Create(parentSource.Id, name));

            var type = typeof(DataSource<>).MakeGenericType(observationType);
            // The second argument is null, and the result is cast to DataSource, so DataSource<T>
            // must have a matching two-argument constructor and derive from DataSource.
            var result = (DataSource)Activator.CreateInstance(type, new object[] { source, null });
            result.Tag = key;
            return result;
        }

        static public DataSource FindDataSource(Guid id)
        {
            // Returns null when no registered source has this Id.
            return RealTimeObservationService.Instance.FirstOrDefault(d => d.Id == id);
        }
    }

    /// <summary>
    /// Two sources are equal when their Ids match. Both arguments must be non-null because Id is
    /// read directly.
    /// </summary>
    public class DataSourceIdComparer : System.Collections.Generic.IEqualityComparer<DataSource>
    {
        public bool Equals(DataSource x, DataSource y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(DataSource obj)
        {
            return obj.Id.GetHashCode();
        }
    }

    public class DataSourceIdCrsComparer : System.Collections.Generic.IEqualityComparer<DataSource>
    {
        public bool Equals(DataSource x, DataSource y)
        {
            // The CRS check applies only when both sides are geographic sources. A mixed pair, or
            // two non-geographic sources, compare by Id alone.
            if (x is Geographic2DDataSource xg && y is Geographic2DDataSource yg)
            {
                if (!this.CrsEqual(xg, yg)) return false;
            }
                
            return x.Id.Equals(y.Id);
        }

        private bool CrsEqual(Geographic2DDataSource x, Geographic2DDataSource y)
        {
            return x.PublishGeog2DCrsCode == y.PublishGeog2DCrsCode;

        }

        /// <summary>
        /// Hashing by Id alone stays consistent with Equals, because any two equal sources always
        /// share an Id.
        /// </summary>
        public int GetHashCode(DataSource obj)
        {
            return obj.Id.GetHashCode();
        }
    }

}
