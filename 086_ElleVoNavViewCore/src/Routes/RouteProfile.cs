/*
 * Builds a profile for a route as one SegmentProfile per segment, sampled against a DTM service at
 * a fixed interval, and can join the segment points or clip the profile to a station window.
 */
using ElleVo.NavViewCore.DTM;
using ElleVo.Geodetics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ElleVo.NavViewCore.Routes
{
    public class RouteProfile
    {
        public static RouteProfile Create(IEnumerable<ISegment> segments, IDtmService dtmProvider, Length profileInterval, CancellationToken token)
        {
            // Null arguments throw before any work starts. Segments whose profile comes back null
            // are left out, so the result can hold fewer entries than there are segments.
            if (segments == null) { throw new ArgumentNullException(); }
            if (dtmProvider == null) { throw new ArgumentNullException(); }

            var segmentProfiles = new List<SegmentProfile>();

            foreach (var s in segments)
            {
                var profile = SegmentProfile.Create(s, dtmProvider, profileInterval, token);

                if (profile != null)
                {
                    segmentProfiles.Add(profile);
                }
            }

            return new RouteProfile()
            {
                ProfileInterval = profileInterval,
                ProfileSegments = segmentProfiles
            };
        }

        


        public Length ProfileInterval { get; private set; }

        public IEnumerable<SegmentProfile> ProfileSegments { get; private set; }


        public static IEnumerable<ProfilePoint> GetProfile(IEnumerable<SegmentProfile> segmentProfiles)
        {
            var isFirst = true;

            foreach (var sp in segmentProfiles)
            {
                // Skips the first point of every segment after the first. For example, [a, b, c]
                // followed by [c2, d] gives a, b, c, d, leaving one point at each boundary.
                foreach (var pp in sp.ProfilePoints.Skip(isFirst ? 0 : 1))
                {
                    yield return pp;
                }


                isFirst = false;
            }
        }


        public IEnumerable<SegmentProfile> GetSubProfile(Length startStation, Length endStation)
        {
            if(!startStation.IsValid) { throw new ArgumentException("Invalid startStation"); }
            if(!endStation.IsValid) { throw new ArgumentException("Invalid endStation"); }
            // Both stations must be valid and must differ. Each stored segment is clipped through
            // the SegmentProfile overload, and null results are dropped.
            if(startStation == endStation){ throw new ArgumentException("startStation cannot equal endStation"); }

            var subSegments = new List<SegmentProfile>();
            foreach (var prof in ProfileSegments)
            {
                var sub = SegmentProfile.Create(prof, startStation, endStation);
                if (sub != null)
                {
                    subSegments.Add(sub);
                }
            }

            return subSegments;
        }

    }
}
