/*
 * Follows incoming field values through to published observations. Collection builds one map that
 * copies a field's value into DoubleObservation.Value, and links it to a dictionary of
 * time-stamped fields keyed by id. Listen subscribes to the single typed child source that the
 * collection creates, so each Publish on the map appears in the returned list. The tests cover
 * buffered readings, a map whose field id is absent, and the sources found for a mixed set of
 * field definitions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.DataToObs.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class DataToObsTests
    {
        /// <summary>
        /// A fixed UTC instant; expected system times are converted from it through TimeController.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        // One map: a DoubleObservation whose Value comes from the field with the given id.
        private static DataToObsCollection Collection(Guid fieldId, Dictionary<Guid, TimeStampedField> fields)
        {
            var map = new DataToObsConfig { Name = "Depth", ObservationType = typeof(DoubleObservation) };
            map.Properties.Add(new ObsPropertyMapConfig<double>
            {
                Source = fieldId, PropertyName = nameof(DoubleObservation.Value), SourceType = ObsPropertyMapSourceType.Observation,
            });
            var config = new DataToObsCollectionConfig();
            config.Add(map);
            // The map looks up its source id in this dictionary. The second test passes an empty
            // dictionary, so the id finds nothing.
            return new DataToObsCollection(new DataSource(new UniqueName("Mqtt", Guid.NewGuid())), config, fields);
        }

        private static List<DoubleObservation> Listen(DataToObsCollection collection)
        {
            // The event handler added below fills this list, so callers read it after publishing.
            // Single throws unless the collection made exactly one child.
            var received = new List<DoubleObservation>();
            ((DataSource<DoubleObservation>)collection.DataSource.Children.Single()).NewObservation += (s, e) => received.Add(e.Observation);
            return received;
        }

        [Fact]
        public void EachBufferedFieldReadingIsPublishedOnceAsAnObservationAtItsTime()
        {
            var field = new MqttFieldDefinition(FieldType.Double) { CultureInfo = CultureInfo.InvariantCulture };
            field.UpdateField();
            var stamped = new TimeStampedField(field);
            var fieldId = Guid.NewGuid();
            var collection = Collection(fieldId, new Dictionary<Guid, TimeStampedField> { [fieldId] = stamped });
            var received = Listen(collection);

            // Both readings are buffered before any Publish. Each Publish then emits one of them,
            // oldest first.
            stamped.SetFieldString(T0, "4.5");
            stamped.SetFieldString(T0.AddSeconds(1), "5.25");
            collection.Maps.Single().Publish();
            collection.Maps.Single().Publish();

            Assert.Equal(new[] { 4.5, 5.25 }, received.Select(o => o.Value));
            // The second observation carries the second reading's time, converted from UTC to
            // system time.
            Assert.Equal(TimeController.SystemFromUtc(T0.AddSeconds(1)), received[1].SystemTime);
        }

        [Fact]
        public void AMapWhoseFieldIsMissingPublishesNothing()
        {
            var collection = Collection(Guid.NewGuid(), new Dictionary<Guid, TimeStampedField>());
            var received = Listen(collection);

            collection.Maps.Single().Publish();

            Assert.Empty(received);
        }

        [Fact]
        public void ARecordWithSurgeSwayAndUsblFieldsStillGetsItsOtherSources()
        {
            // Only Heave yields a source here. Surge, Sway and UsblX must not stop it from being
            // found.
            var fields = new[] { FieldType.Heave, FieldType.Surge, FieldType.Sway, FieldType.UsblX }
                .Select(t => (FieldDefinition)new MqttFieldDefinition(t) { Id = Guid.NewGuid() });

            var sources = ObservationHelpers.GetDataSourcesFromFieldDefinitions(fields.ToList(), new UniqueName("Telegram", Guid.NewGuid()), null);

            // Assert.Single checks that there is exactly one source and returns it for the type
            // check.
            Assert.Equal(typeof(HeaveObservation), Assert.Single(sources.Keys).ObservationType);
        }
    }
}
