/*
 * One threshold band for AbsoluteRangeBrushSelector, holding a distance threshold, a solid brush
 * and a read-only flag. ToXElement and FromXElement write and read it as XML.
 */
using ElleVo.Common.Extensions;
using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class RangeBrush : BindableObject, IXSerializable
    {
        private bool isReadOnly;
        private Length threshHold;
        // Red until a brush is assigned, as for a band read without a Brush element.
        private SolidColorBrush brush = new SolidColorBrush(Colors.Red);

        public RangeBrush(bool isReadOnly = false)
        {
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// A null element leaves the defaults in place: not read-only, a default threshold and a
        /// red brush.
        /// </summary>
        public RangeBrush(XElement element)
        {
            FromXElement(element);
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value; NotifyOfPropertyChange("IsReadOnly");
            }
        }

        public double ThreshHoldValue { get { return ThreshHold.DistanceValue; } }

        public Length ThreshHold
        {
            get { return threshHold; }
            // Also raises ThreshHoldValue, the derived double that the selector's double overload
            // compares against.
            set { threshHold = value; NotifyOfPropertyChange("ThreshHold"); NotifyOfPropertyChange("ThreshHoldValue"); }
        }

        public SolidColorBrush Brush
        {
            get { return brush; }
            set { brush = value; NotifyOfPropertyChange("Brush"); NotifyOfPropertyChange("Color"); }
        }
        public Color Color
        {
            get { return Brush.Color; }
            // Goes through the Brush setter, so setting Color creates a new brush and notifies
            // both Brush and Color.
            set { Brush = new SolidColorBrush(value); }
        }

        public XElement ToXElement(XName name)
        {
            // Writes an IsReadOnly attribute plus ThreshHold and Brush child elements, the same
            // names FromXElement reads back.
            return new XElement(name,
                           new XAttribute("IsReadOnly", IsReadOnly),
                           ThreshHold.ToXElement("ThreshHold"),
                           new XElement("Brush", Brush.Color.ToColorString()));
        }

        public void FromXElement(XElement element)
        {
            if (element != null)
            {
                // A missing IsReadOnly attribute reads as false through the nullable cast.
                IsReadOnly = ((bool?)element.Attribute("IsReadOnly")).GetValueOrDefault();
                ThreshHold = new Length(element.Element("ThreshHold"));
                // Colors.Red is passed to FromColorString as the fallback colour.
                Brush = new SolidColorBrush(element.Element("Brush").FromColorString(Colors.Red));
            }
        }
    }
}
