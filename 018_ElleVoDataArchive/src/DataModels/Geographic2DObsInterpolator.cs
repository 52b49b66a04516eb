/*
 * Builds the interpolation delegate for 2D geographic observations. Given a time and a list the
 * code treats as ordered by time, it returns an exact match if there is one. Outside the list's
 * range it returns the first or last entry. Otherwise it blends latitude and longitude linearly
 * between the two neighbours found by the base class helpers.
 */
using System.Linq;

namespace ElleVo.DataArchive.DataModels
{
    public class Geographic2DObsInterpolator : ObsInterpolator<Geographic2DObs>
    {
        public override ObsInterpolation<Geographic2DObs> Interpolator
        {
            get
            {
                return new ObsInterpolation<Geographic2DObs>((systemTime, observations) =>
                {
                    if (!observations.Any())
                    {
                        return null;
                    }
                    // An observation at exactly the requested time is returned as it is, without
                    // creating a new object.
                    var onSystemTime = observations.FirstOrDefault(s => s.UtcTime == systemTime);
                    if (onSystemTime != null)
                    {
                        return onSystemTime;
                    }
                    var firstSystemTime = observations.First().UtcTime;
                    if (systemTime < firstSystemTime)
                    {
                        return observations.First();
                    }
                    var lastSystemTime = observations.Last().UtcTime;
                    if (systemTime > lastSystemTime)
                    {
                        return observations.Last();
                    }

                    // Inside the range, the helper's index is taken as the first observation at or
                    // after the time, and the entry before it becomes the previous neighbour.
                    var nextIndex = GetNext(systemTime, observations);
                    var next = observations.ElementAt(nextIndex);
                    if (next.UtcTime == systemTime)
                    {
                        return next;
                    }
                    var previous = GetPrevious(nextIndex, observations);
                    if (previous == null && next != null)
                    {
                        return next;
                    }
                    if (previous != null && next == null)
                    {
                        return previous;
                    }
                    if (previous == null && next == null)
                    {
                        return null;
                    }
                    // The blend is linear: previous at 0 s with latitude 50, next at 10 s with
                    // latitude 51, and a request at 4 s give a ratio of 0.4 and a latitude of
                    // 50.4.
                    var ratio = Ratio(systemTime, previous, next);
                    var latitudeDifference = next.Latitude - previous.Latitude;
                    var longitudeDifference = next.Longitude - previous.Longitude;

                    var latitude = previous.Latitude + latitudeDifference * ratio;
                    var longitude = previous.Longitude + longitudeDifference * ratio;

                    // The result carries the requested time, and it takes the CRS and sigmas from
                    // the next observation without interpolating them.
                    return new Geographic2DObs
                    {
                        UtcTime = systemTime,
                        Latitude = latitude,
                        Longitude = longitude,
                        CrsCode = next.CrsCode,
                        SigmaLatitude = next.SigmaLatitude,
                        SigmaLongitude = next.SigmaLongitude
                    };
                });

            }
        }
    }
}
