/*
 * Turns boolean observations into text. The lookup holds a known value instead of blending, and
 * the formatter writes either 0/1 or the bool's own text.
 */
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    internal class BooleanFormatter : BasicFormatter<BooleanObservation, BooleanObs>
    {
        /// <summary>
        /// Lists the choices offered for Format. CreateFormatter checks only for "0/1", and every
        /// other string falls back to the bool's own text.
        /// </summary>
        public static IEnumerable<string> FormatOptions
        {
            get
            {
                yield return "true/false";
                yield return "0/1";
            }
        }

        public BooleanFormatter(QueryDataSourceProvider<BooleanObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
        }

        public BooleanFormatter(XElement element) : base(element)
        {
        }

        public override string DisplayName => Strings.BooleanFormatter;

        protected override ObservationInterpolation<BooleanObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<BooleanObservation>((systemTime, observations) =>
                {
                    // An empty list yields false, stamped with the requested time.
                    if (!observations.Any())
                    {
                        return new BooleanObservation(systemTime, false);
                    }

                    TimeSpan first = observations.First().SystemTime;
                    // Before the first or after the last sample, that end sample is returned as
                    // stored. It keeps its own time rather than the requested one, and is not
                    // replaced by an invalid value.
                    if (systemTime < first)
                    {
                        return observations.First();
                    }

                    TimeSpan last = observations.Last().SystemTime;
                    if (systemTime > last)
                    {
                        return observations.Last();
                    }

                    int next = GetNext(systemTime, observations);
                    BooleanObservation obsNext = observations.ElementAt(next);
                    if (obsNext.SystemTime == systemTime)
                    {
                        return obsNext;
                    }

                    BooleanObservation prev = GetPrevious(next, observations);
                    if (prev == null)
                    {
                        // With no earlier sample, the result is false at the requested time.
                        return new BooleanObservation(systemTime, false);
                    }

                    // Between samples, the earlier one is returned as it is. Its value holds until
                    // the next sample, so a request between a true and a false sample gives true.
                    return prev;
                });
            }
        }

        protected override ObservationFormatter<BooleanObservation> ObservationFormatter => CreateFormatter(Format);

        public static ObservationFormatter<BooleanObservation> CreateFormatter(string format)
        {
            return new ObservationFormatter<BooleanObservation>(obs =>
            {
                if (format == "0/1")
                {
                    return obs.Value ? "1" : "0";
                }

                // Any format other than "0/1", including "true/false" and null, gives
                // bool.ToString, which yields "True" or "False" with a capital letter.
                return obs.Value.ToString();
            });
        }
    }
}
