/*
 * Formats pitch/roll observations as a compound row with one angle column per enabled item.
 * OutputItems holds the columns. It is restored from an Items element in XML, written back in
 * ToXElement, or filled with a default pitch and a default roll item. Interpolate picks or blends
 * one observation for a requested time. CreateFormatter walks the enabled items in list order,
 * emitting one string per pitch or roll item, so the list order fixes the column order.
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
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// Represents a query formatter for pitch/roll model types.
    /// </summary>
    public class PitchRollFormatter : MultiFormatter<PitchRollObservation, PitchRollObs>
    {
        /// <summary>
        /// List of format used for the gui combo box display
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
        public PitchRollFormatter (QueryDataSourceProvider<PitchRollObservation> provider, bool headerIsFullpath = false)
            : base (provider, headerIsFullpath)
        {
        }

        //  xml constructor
        public PitchRollFormatter (XElement element)
            : base (element)
        {
            // A missing Items element means no saved columns, so the else branch builds the
            // default pair.
            var elementItems = element.Element ("Items");
            if (elementItems != null)
            {
                // Items are collected into a fresh list and assigned only after the loop, so
                // OutputItems is never seen half loaded.
                var collection = new List<FormattableItem>();
                // Might throw an exception
                foreach (var elementItem in elementItems.Elements ("Item"))
                {
                    try
                    {
                        var item = new FormattableItem (elementItem);
                        collection.Add (item);
                    }
                    catch (Exception e)
                    {
                        // A bad Item is logged and skipped, and the rest still load. The restored
                        // list can therefore hold fewer columns than were saved.
                        Trace.WriteLine (string.Format ("Failed to load field in queries output {0} : {1}", Name, e.Message));
                    }
                }
                OutputItems = collection;
                // Restored items get the angle format choices attached, because only the loaded
                // fields come from the XML.
                SetupExistingItems();
            }
            else
            {
                OutputItems = new List<FormattableItem>();
                // Defaults from XML always use short headers, since false is passed.
                SetupNewItems (false);
            }
        }

        public override XElement ToXElement (XName name)
        {
            var element = base.ToXElement (name);

            // With null OutputItems no Items element is written, so reloading that XML takes the
            // default-items path.
            if (OutputItems != null)
            {
                var elementItems = new XElement ("Items");
                foreach (var item in OutputItems)
                {
                    // Items are written in list order, which keeps the column order across a save
                    // and load.
                    elementItems.Add (item.ToXElement ("Item"));
                }

                element.Add (elementItems);
            }
            return element;
        }
        
        // ITrackedType interface
        public override string DisplayName
        {
            get { return Strings.PitchRollFormatter; }
        }

        // FormatterWithUnits interface.
        protected override void SetupExistingItems()
        {
            // Every item gets the same angle format list, whatever its type.
            foreach (var item in OutputItems)
            {
                item.FormatOptions = FormatOptions;
            }
        }

        protected override void SetupNewItems (bool headerIsFullPath = false)
        {
            // With headerIsFullPath the header is prefixed by the formatter name; for the name
            // Motion this gives Motion/Pitch, otherwise just Pitch. Both default items are enabled
            // and use the default angle format.
            OutputItems.Add (new FormattableItem
            {
                HeaderName = headerIsFullPath ? Name + "/Pitch" : "Pitch",
                Output = true,
                Type = OutputItem.Pitch,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = FormatOptions
            });
            // Roll is added after pitch, so by default the pitch column comes first.
            OutputItems.Add (new FormattableItem
            {
                Type = OutputItem.Roll,
                HeaderName = headerIsFullPath ? Name + "/Roll" : "Roll",
                Output = true,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = FormatOptions
            });
        }

        // IQueryFormatter<PitchRollObservation> interface.
        protected override ObservationInterpolation<PitchRollObservation> Interpolator
        {
            // Wraps the static Interpolate so it can also be called without an instance.
            get { return new ObservationInterpolation<PitchRollObservation> (Interpolate); }
        }

        public static PitchRollObservation Interpolate (TimeSpan systemTime, IList<PitchRollObservation> observations)
        {
            // Empty input or a time outside the sample span gives an observation with both angles
            // invalid. The list must be in ascending time order for First and Last to mark that
            // span.
            if (
                (!observations.Any ())
                || (observations.First ().SystemTime > systemTime)
                || (systemTime > observations.Last ().SystemTime)
                )
            {
                return new PitchRollObservation (systemTime, Angle.Invalid, Angle.Invalid);
            }

            var nextIndex = GetNext (systemTime, observations);
            var next = observations.ElementAt (nextIndex);

            // An exact time match returns the stored sample without blending.
            if (next.SystemTime == systemTime)
            {
                return next;
            }

            // Without an earlier sample the next one is returned; otherwise Lerp combines the pair
            // for the requested time.
            var previous = GetPrevious (nextIndex, observations);
            if (previous != null)
            {
                return previous.Lerp (next, systemTime);
            }
            return next;
        }

        protected override CompoundObservationFormatter<PitchRollObservation> CompoundObservationFormatter
        {
            // Built from the current OutputItems on each read.
            get { return CreateFormatter (OutputItems); }
        }

        // Public static methods.
        public static CompoundObservationFormatter<PitchRollObservation> CreateFormatter (
            IEnumerable<FormattableItem>items)
        {
            return new CompoundObservationFormatter<PitchRollObservation>
                (obs =>
                    {
                        var resultList = new List<string>();
                        // The Where filter is applied again for each observation, so the output
                        // flag is read at format time. Items with Output false add no string. With
                        // pitch enabled and roll disabled, each row has one string.
                        foreach (var item in items.Where (s => s.Output))
                        {
                            // Items whose Type is neither Pitch nor Roll add nothing to the row.
                            if (item.Type == OutputItem.Pitch)
                            {
                                resultList.Add (obs.Pitch.ToString (item.Format));
                            }
                            else if (item.Type == OutputItem.Roll)
                            {
                                resultList.Add (obs.Roll.ToString (item.Format));
                            }
                        }
                        return resultList;
                    });
        }
    }
}
