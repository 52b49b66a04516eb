/*
 * Maps each event observation onto four named text items under a parent item, so that latitude,
 * longitude, station and count show as separate lines.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;

    /// <summary>
    /// Shows an event's position, station and count, all stamped with the observation's SystemTime.
    /// A null position leaves the latitude and longitude showing their last values.
    /// </summary>
    internal class EventObservationText : ObservationText<EventObservation>
    {
        private readonly TextItem<Latitude> latitudeText;
        private readonly TextItem<Longitude> longitudeText;
        private readonly TextItem<Length> stationText;
        private readonly TextItem<int> countText;

        public EventObservationText(TextItem parent) : base(parent)
        {
            // Each item gets its own formatter. Station uses ToDistanceString, and the other three
            // use plain ToString.
            latitudeText = new TextItem<Latitude>(CreateUniqueName("Lat"), o => o.ToString());
            longitudeText = new TextItem<Longitude>(CreateUniqueName("Long"), o => o.ToString());
            stationText = new TextItem<Length>(CreateUniqueName("Station"), o => o.ToDistanceString());
            countText = new TextItem<int>(CreateUniqueName("Count"), o => o.ToString());

            AddItem(latitudeText);
            AddItem(longitudeText);
            AddItem(stationText);
            AddItem(countText);
        }

        public override void UpdateData(EventObservation observation)
        {
            // A null observation changes nothing at all. Even the base class update is skipped.
            if (observation == null)
            {
                return;
            }

            // The base class is updated first, before the item values.
            base.UpdateData(observation);
            if (observation.Position != null)
            {
                latitudeText.UpdateData(observation.SystemTime, observation.Position.Lat);
                longitudeText.UpdateData(observation.SystemTime, observation.Position.Lon);
            }

            // Station and count are written on every call, even when the position is missing.
            stationText.UpdateData(observation.SystemTime, observation.Station);
            countText.UpdateData(observation.SystemTime, observation.Count);
        }
    }
}
