/*
 * Models a target whose horizontal angle, vertical angle and slope distance each come from a
 * swappable source: either a fixed value, or a live observation stream chosen by data source id. A
 * target is built with defaults, from a DynamicTargetConfig or from XML. ToXElement writes the
 * same element names that the XML constructor reads back. Current values are read through the
 * three sources with a 30-second age limit. Load and Dispose are forwarded to all three sources,
 * so Dispose releases any observation providers they hold.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Simulation.Models
{
    public class DynamicTarget : BindableObject, IUniqueName
    {
        private IObservableAngle horizontalAngleObservable;
        private IObservableAngle verticalAngleObservable;
        private IObservableDistance slopeDistanceObservable;
    
        private string code;

        /// <summary>
        /// The defaults give a level sight line with no range: horizontal angle Angle.Empty,
        /// vertical angle 90 degrees and slope distance 0 m.
        /// </summary>
        public DynamicTarget(Guid id)
        {
            Id = id;
            Code = string.Empty;
            horizontalAngleObservable = new ObservableConstantAngle(Angle.Empty);
            verticalAngleObservable = new ObservableConstantAngle(Angle.FromDegrees(90));
            slopeDistanceObservable = new ObservableConstantDistance(Length.FromMetres(0));
        }

        public DynamicTarget(DynamicTargetConfig other) : this(other.Id)
        {
            ApplyConfig(other);
        }

        /// <summary>
        /// The explicit Guid cast throws if the Id attribute is absent. The chained constructor
        /// sets the defaults first, so a missing Code element keeps the empty string.
        /// </summary>
        public DynamicTarget(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Code = (string)element.Element("Code") ?? Code;
            horizontalAngleObservable = ObservableAngleFactory.Create(element.Element("HorizontalAngleSource"));
            verticalAngleObservable = ObservableAngleFactory.Create(element.Element("VerticalAngleSource"));
            slopeDistanceObservable = ObservableDistanceFactory.Create(element.Element("SlopeDistanceSource"));
        }
        /// <summary>
        /// A null source id selects a constant source built from the supplied value, which falls
        /// back to Angle.Empty or Length.Empty. For the vertical angle that fallback is
        /// Angle.Empty, not the 90 degrees the Id constructor uses. A non-null id selects an
        /// observation-backed source for that id.
        /// </summary>
        public void ApplyConfig(DynamicTargetConfig other)
        {
            Code = other.Code;
            horizontalAngleObservable = other.HorizontalAngleSourceId == null
                ? ObservableConstantAngle.Create(other.HorizontalAngleSourceValue ?? Angle.Empty)
                : ObservableObservationAngle.Create(other.HorizontalAngleSourceId.Value);
            verticalAngleObservable = other.VerticalAngleSourceId == null
                ? ObservableConstantAngle.Create(other.VerticalAngleSourceValue ?? Angle.Empty)
                : ObservableObservationAngle.Create(other.VerticalAngleSourceId.Value);
            slopeDistanceObservable = other.SlopeDistanceSourceId == null
                ? ObservableConstantDistance.Create(other.SlopeDistanceSourceValue ?? Length.Empty)
                : ObservableObservationDistance.Create(other.SlopeDistanceSourceId.Value);
        }
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XElement("Code", Code),
                horizontalAngleObservable.ToXElement("HorizontalAngleSource"),
                verticalAngleObservable.ToXElement("VerticalAngleSource"),
                slopeDistanceObservable.ToXElement("SlopeDistanceSource"));
        }

        public Guid Id { get; private set; }

        public string Name => Code;

        public string Description => string.Empty;

        public string Code
        {
            get => code;
            set
            {
                code = value;
                NotifyOfPropertyChange(nameof(Code));
            }
        }

        /// <summary>
        /// Each Id/Value pair depends on the runtime type of its source. An observation-backed
        /// source yields an id and a null value; a constant source yields a null id and a value.
        /// </summary>
        public Guid? HorizontalAngleSourceId => (horizontalAngleObservable as ObservableObservationAngle)?.DataSourceId;
        public Angle? HorizontalAngleSourceValue => (horizontalAngleObservable as ObservableConstantAngle)?.AngleValue;
        public Guid? VerticalAngleSourceId => (verticalAngleObservable as ObservableObservationAngle)?.DataSourceId;
        public Angle? VerticalAngleSourceValue => (verticalAngleObservable as ObservableConstantAngle)?.AngleValue;
        public Guid? SlopeDistanceSourceId => (slopeDistanceObservable as ObservableObservationDistance)?.DataSourceId;
        public Length? SlopeDistanceSourceValue => (slopeDistanceObservable as ObservableConstantDistance)?.DistanceValue;

        /// <summary>
        /// Observation-backed sources get a 30-second maximum age and fall back to their Invalid
        /// value when no reading qualifies. The constant distance source ignores the age.
        /// </summary>
        public Angle HorizontalAngleValue => horizontalAngleObservable.GetAngle(TimeSpan.FromSeconds(30));
        public Angle VerticalAngleValue => verticalAngleObservable.GetAngle(TimeSpan.FromSeconds(30));
        public Length SlopeDistanceValue => slopeDistanceObservable.GetDistance(TimeSpan.FromSeconds(30));

        /// <summary>
        /// Load repoints each observation-backed source at its stored id. The constant distance
        /// source does nothing here.
        /// </summary>
        public void Load()
        {
            horizontalAngleObservable.Load();
            verticalAngleObservable.Load();
            slopeDistanceObservable.Load();
        }

        public void Dispose()
        {
            horizontalAngleObservable.Dispose();
            verticalAngleObservable.Dispose();
            slopeDistanceObservable.Dispose();
        }

    }
}
