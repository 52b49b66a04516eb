/*
 * Formats heading observations as angle text for query output. There is no unit handling. Format
 * is set from the angle default or restored by the base class from XML. The public static
 * Interpolate picks or blends a sample for a requested time, and CreateFormatter prints the
 * heading with the chosen pattern. Both are static, so they can be used without a formatter
 * instance.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// Represents a query formatter for heading model types.
    /// </summary>
    public class HeadingFormatter : BasicFormatter<HeadingObservation, HeadingObs>
    {
        /// <summary>
        ///  List of format used for the gui combo box display
        /// </summary>
        public static string[] FormatOptions = new[]
        {
            "d",
            "d.d",
            "d.dd",
            "d.ddd",
            "d°",
            "d.d°",
            "d.dd°",
            "d.ddd°",
            "d° mm'",
            "d° mm.m'",
            "d° mm.mm'",
            "d° mm.mmm'",
            "d° mm.mmmm'",
            "d° mm.mmmmm'",
            "d° mm' ss\"",
            "d° mm' ss.s\"",
            "d° mm' ss.ss\"",
            "d° mm' ss.sss\"",
            "d° mm' ss.ssss\""
        };
        
        // Constructor.
        public HeadingFormatter (QueryDataSourceProvider<HeadingObservation> provider, bool headerIsFullpath = false)
            : base (provider, headerIsFullpath)
        {
            // New heading columns start from the generic angle display format.
            Format = Angle.DefaultDisplayValueFormat;
        }

        //  xml constructor
        public HeadingFormatter (XElement element)
            : base (element)
        {
        }

        // ITrackedType interface
        public override string DisplayName
        {
            get { return Strings.HeadingFormatter; }
        }

        /// <summary>
        /// Adds nothing to what the base class serializes.
        /// </summary>
        public override XElement ToXElement (XName name)
        {
            var element = base.ToXElement (name);
            return element;
        }

        // IQueryFormatter<HeadingObservation> interface.
        protected override ObservationInterpolation<HeadingObservation> Interpolator
        {
            // Wraps the static Interpolate, so the same routine serves instances and direct
            // callers.
            get { return new ObservationInterpolation<HeadingObservation> (Interpolate); }
        }

        public static HeadingObservation Interpolate (TimeSpan systemTime, IList<HeadingObservation> observations)
        {
            // An empty list, or a time before the first or after the last sample, yields
            // Angle.Invalid at the requested time. The list must be in ascending time order for
            // First and Last to bound it. With samples at 10 s and 20 s, 5 s is rejected and 10 s
            // passes.
            if (
                (!observations.Any ())
                || (observations.First ().SystemTime > systemTime)
                || (systemTime > observations.Last ().SystemTime)
                )
            {
                return new HeadingObservation (systemTime, Angle.Invalid);
            }

            var nextIndex = GetNext (systemTime, observations);
            var next = observations.ElementAt (nextIndex);

            // An exact time match returns the stored sample untouched.
            if (next.SystemTime == systemTime)
            {
                return next;
            }

            // Lerp is used only when an earlier neighbour exists; otherwise the next sample stands
            // in.
            var previous = GetPrevious (nextIndex, observations);
            if (previous != null)
            {
                return previous.Lerp (next, systemTime);
            }

            return next;
        }

        protected override ObservationFormatter<HeadingObservation> ObservationFormatter
        {
            get { return CreateFormatter (Format); }
        }

        // Public static methods.
        public static ObservationFormatter<HeadingObservation> CreateFormatter (string itemFormat)
        {
            return new ObservationFormatter<HeadingObservation>
                (obs =>
                    {
                        // Invalid headings, including those Interpolate returns outside the sample
                        // span, print as two dashes instead of going through the angle format.
                        if (obs.Heading.IsValid)
                        {
                            return obs.Heading.ToString (itemFormat);
                        }
                        return "--";
                    });
        }
    }
}
