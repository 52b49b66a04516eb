/*
 * Holds a signed offline distance and turns it into what a display binds to: a colour from the
 * brush selector, a range bar running from zero to the value, a text form, and bounds from minus
 * MaxValue to plus MaxValue. Setting Offline is the single entry point; it recomputes RangeBrush
 * and the range ends, then raises notifications for the values derived from it. Only MaxValue,
 * DisplayTrueDistance and the brush selector's settings are written to XML and read back; the
 * offline value, orientation and range are not persisted.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class OfflineDisplayViewModel : BindableObject, IXSerializable
    {
        public OfflineDisplayViewModel()
        {
            // Until MaxValue is set or loaded, the display spans -50 to 50.
            maxValue = Length.FromDistance(50);
            // The selector is created once here; FromXElement loads settings into this same
            // instance, and the private setter keeps outside code from swapping it.
            OfflineGaugeBrushSelector = new AbsoluteRangeBrushSelector();
            RangeBrush = Brushes.RoyalBlue;
        }

        private Orientation orientation;

        public Orientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                if (value != orientation)
                {
                    orientation = value;
                    RaisePropertyChanged("Orientation");
                }
            }
        }

        private Brush rangeBrush;

        public Brush RangeBrush
        {
            get
            {
                return rangeBrush;
            }
            set
            {
                if (value != rangeBrush)
                {
                    rangeBrush = value;
                    RaisePropertyChanged("RangeBrush");
                }
            }
        }

        /// <summary>
        /// The brush selector that selects a brush based on the Offline value
        /// </summary>
        public AbsoluteRangeBrushSelector OfflineGaugeBrushSelector { get; private set; }

        private Length offline;
        /// <summary>
        /// The Offline value
        /// </summary>
        public Length Offline
        {
            get { return offline; }
            set
            {
                if (value != offline)
                {
                    offline = value;
                    // update brush
                    RangeBrush = OfflineGaugeBrushSelector.GetBrush(value);

                    // The range always has zero at one end, so the bar grows from zero toward the
                    // value. For example, Offline 12 gives 0 to 12, and Offline -7 gives -7 to 0.
                    // Offline 0 takes the last branch and yields 0 to 0.
                    if (value.IsInvalid)
                    {
                        // can't figure out distance so hide range
                        RangeStartLength = Length.FromDistance(0);
                        RangeEndLength = Length.FromDistance(0);
                    }
                    else if (value.DistanceValue > 0)
                    {
                        RangeStartLength = Length.FromDistance(0);
                        RangeEndLength = value;
                    }
                    else
                    {
                        RangeStartLength = value;
                        RangeEndLength = Length.FromDistance(0);
                    }

                    // OfflineString and CurrentValue are computed from offline, so bindings to
                    // them are refreshed here. A change to DisplayTrueDistance alone raises
                    // nothing.
                    RaisePropertyChanged("Offline");
                    RaisePropertyChanged("OfflineString");
                    RaisePropertyChanged("CurrentValue");
                }
            }
        }

        /// <summary>
        /// The Offline value as a string
        /// </summary>
        public string OfflineString
        {
            get
            {
                // A valid value renders as its distance string plus "T" or "G", chosen by
                // DisplayTrueDistance.
                if (!offline.IsValid)
                    return "Not Tracking";
                else
                    return offline.ToDistanceString() + " " + (DisplayTrueDistance ? "T" : "G");
            }
        }

        private Length rangeStartLength;
        /// <summary>
        /// The start of the displayed offline range
        /// </summary>
        public Length RangeStartLength
        {
            get
            {
                return rangeStartLength;
            }
            set
            {
                // Both the Length and its double form are notified, because RangeStart has no
                // setter of its own.
                rangeStartLength = value;
                NotifyOfPropertyChange("RangeStartLength");
                NotifyOfPropertyChange("RangeStart");
            }
        }

        /// <summary>
        /// Plain number form of the range start, for bindings that need a double rather than a
        /// Length.
        /// </summary>
        public double RangeStart
        {
            get
            {
                return RangeStartLength.DistanceValue;
            }
        }

        private Length rangeEndLength;
        /// <summary>
        /// The end of the displayed offline range
        /// </summary>
        public Length RangeEndLength
        {
            get
            {
                return rangeEndLength;
            }
            set
            {
                rangeEndLength = value;
                NotifyOfPropertyChange("RangeEndLength");
                NotifyOfPropertyChange("RangeEnd");
            }
        }

        public double RangeEnd
        {
            get
            {
                return RangeEndLength.DistanceValue;
            }
        }

        /// <summary>
        /// Reads through Offline, so it is refreshed by the notification raised in the Offline
        /// setter.
        /// </summary>
        public double CurrentValue
        {
            get
            {
                return Offline.DistanceValue;
            }
        }

        private Length maxValue;
        /// <summary>
        /// The max value of the display; its negation is the minimum value
        /// </summary>
        public Length MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                // MinimumValue and MaximumValue both derive from MaxValue, so all three names are
                // raised on every set, without comparing to the old value.
                maxValue = value;
                RaisePropertyChanged("MaxValue");
                RaisePropertyChanged("MaximumValue");
                RaisePropertyChanged("MinimumValue");
            }
        }

        public double MinimumValue
        {
            get
            {
                // Mirrors MaximumValue around zero, so MaxValue 50 gives a minimum of -50 and a
                // maximum of 50.
                return -MaxValue.DistanceValue;
            }
        }

        public double MaximumValue
        {
            get
            {
                return MaxValue.DistanceValue;
            }
        }

        /// <summary>
        /// Selects the suffix of the offline string: "T" if true, otherwise "G".
        /// </summary>
        public bool DisplayTrueDistance { get; set; }

        public XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                MaxValue.ToXElement("MaxValue"),
                new XElement("DisplayTrueDistance", DisplayTrueDistance)
                );
            result.Add(OfflineGaugeBrushSelector.ToXElement("OfflineBrushSelector"));
            return result;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // When an element is absent, a null cast result falls back to the current value
            // through ??. The cast for bool? yields null for a missing element.
            MaxValue = (Length?)element.Element("MaxValue") ?? MaxValue;
            DisplayTrueDistance = (bool?)element.Element("DisplayTrueDistance") ?? DisplayTrueDistance;
            // Selector settings are applied only when the element exists; otherwise the selector
            // keeps its current settings.
            var brushSelector = element.Element("OfflineBrushSelector");
            if (brushSelector != null)
                OfflineGaugeBrushSelector.FromXElement(brushSelector);
        }
    }
}
