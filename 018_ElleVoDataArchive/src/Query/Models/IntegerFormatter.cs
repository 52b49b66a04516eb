/*
 * Formats integer observations for query output with a numeric pattern. Times outside the sample
 * span produce an Int32.MinValue sentinel instead of an invalid state. Interpolator chooses or
 * blends a sample for a requested time. CreateFormatter turns the sentinel into an empty string
 * and sends every other value through DoubleFormatter with the chosen pattern.
 */
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Formatters.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    internal class IntegerFormatter : BasicFormatter<IntegerObservation, IntegerObs>
    {
        /// <summary>
        /// A plain pattern with no grouping and no decimals, applied by the provider constructor.
        /// </summary>
        public const string DefaultFormat = "0";

        // Constructor.
        public IntegerFormatter (QueryDataSourceProvider<IntegerObservation> provider, bool headerIsFullpath = false)
            : base (provider, headerIsFullpath)
        {
            // Provider-built formatters start with DefaultFormat. The XML constructor sets no
            // format here.
            Format = DefaultFormat;
        }

        // Constructor.
        public IntegerFormatter (XElement element)
            : base (element)
        {
        }

        /// <summary>
        /// Adds nothing beyond the base serialization.
        /// </summary>
        public override XElement ToXElement (XName name)
        {
            var element = base.ToXElement (name);
            return element;
        }

        // ITrackedType interface
        public override string DisplayName
        {
            get { return Strings.IntegerFormatter; }
        }

        // IQueryFormatter<IntegerObservation> interface.

        protected override ObservationInterpolation<IntegerObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<IntegerObservation>
                    ((systemTime, observations) =>
                    {
                        // Empty input, or a time before the first or after the last sample, takes
                        // this branch. The list must be in ascending time order for that check to
                        // hold. For samples at 10 s and 20 s, a request at 30 s yields the
                        // sentinel stamped 30 s.
                        if (
                            (!observations.Any ())
                            || (observations.First ().SystemTime > systemTime)
                            || (systemTime > observations.Last ().SystemTime)
                            )
                        {
                            // Int32.MinValue marks "no value" here, because an integer has no
                            // invalid state; the formatter renders it as an empty cell.
                            return new IntegerObservation (systemTime, Int32.MinValue);
                        }

                        var nextIndex = GetNext (systemTime, observations);
                        var next = observations.ElementAt (nextIndex);

                        // An exact time match is returned as stored.
                        if (next.SystemTime == systemTime)
                        {
                            return next;
                        }

                        // Lerp needs an earlier neighbour; without one the next sample is used
                        // unchanged.
                        var previous = GetPrevious (nextIndex, observations);
                        if (previous != null)
                        {
                            return previous.Lerp (next, systemTime);
                        }

                        return next;
                    });
            }
        }

        protected override ObservationFormatter<IntegerObservation> ObservationFormatter
        {
            // A new formatter is built per read, so a changed Format applies immediately.
            get { return CreateFormatter (Format); }
        }

        // Public static methods.
        public static ObservationFormatter<IntegerObservation> CreateFormatter (string itemFormat)
        {
            // Only the exact sentinel is mapped to an empty string; every other value, negative
            // ones included, is formatted.
            return new ObservationFormatter<IntegerObservation>
                (obs => obs.Value == Int32.MinValue ? string.Empty : DoubleFormatter.FormatValue (obs.Value, itemFormat));
        }

        // List of format used for the gui combo box display
        public static string[] FormatOptions = new[]
            {
                "0",
                "#,##0",
                "#.##0",
                "#.##0,0",
                "#.##0,00",
                "#.##0,000"
            };
    }
}
