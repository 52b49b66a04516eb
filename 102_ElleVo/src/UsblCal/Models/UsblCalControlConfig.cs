/*
 * Holds the settings that steer a UsblCal collection run: a centre point, radius and primary
 * heading, whether and how data is collected over the top and at the cardinals, an auto-stop
 * count, a vessel calculation Guid and five data-source references. The default constructor fills
 * in starting values, and the copy and XML constructors start from those before UpdateFrom or
 * FromXElement overwrites them. ToXElement writes the same element names that FromXElement reads,
 * so a saved config can be loaded back. Equals compares every setting.
 */
namespace ElleVo.UsblCal.Models
{
    using System;
    using System.Xml.Linq;

    using Common.Coordinates;
    using Common.Extensions;
    using Common.Units;

    using ElleVo.Common.Interfaces;

    
    public class UsblCalControlConfig :
        IEquatable<UsblCalControlConfig>,
        IHaveDataObserverSettings,
        IHaveCollectionSettings
    {
        #region Constructors

        /// <summary>
        /// Every data source starts from CreateNone rather than null; UpdateFrom is the only method
        /// here that can set one to null.
        /// </summary>
        public UsblCalControlConfig()
        {
            CenterPoint = Geographic2D.Default;
            Radius = Length.FromMetres(500);
            PrimaryHeading = Angle.FromDegrees(0);
            CollectOverTop = true;
            CollectAtCardinals = true;
            OverTopOption = UsblCalDataCollectionOption.PrimaryAndReciprocal;
            CardinalOption = UsblCalDataCollectionOption.PrimaryAndReciprocal;
            AutoStop = true;
            AutoStopCount = 100;

            Geographic2DVesselDataSource = VesselDataSourceReference.CreateNone();
            ElevationVesselDataSource = VesselDataSourceReference.CreateNone();
            HeadingVesselDataSource = VesselDataSourceReference.CreateNone();
            PitchRollVesselDataSource = VesselDataSourceReference.CreateNone();
            UsblSystemDataSource = UsblDataSourceReference.CreateNone();

            VesselCalcId = Guid.Empty;
        }

        public UsblCalControlConfig(UsblCalControlConfig other)
            : this()
        {
            UpdateFrom(other);
        }

        public UsblCalControlConfig(XElement element)
            : this()
        {
            FromXElement(element);
        }
        #endregion
        #region Methods

        public void FromXElement(XElement element)
        {
            // VesselCalcId is required, since the explicit Guid cast on a missing element throws,
            // unlike the settings below, which fall back when absent.
            VesselCalcId = (Guid) element.Element("VesselCalcId");

            CenterPoint = element.Element("CenterPoint") != null
                ? new Common.Coordinates.Geographic2D(element.Element("CenterPoint"))
                : Geographic2D.Default;

            // A missing heading or radius becomes Angle.Empty or Length.Empty, not the
            // constructor's 0° and 500 m, so a file without them does not inherit those defaults.
            PrimaryHeading = element.Element("PrimaryHeading") != null
                ? new Angle(element.Element("PrimaryHeading"))
                : Angle.Empty;
            
            Radius = element.Element("Radius") != null
                ? new Length(element.Element("Radius"))
                : Length.Empty;
            
            // An absent AutoStop reads as false even though the constructor default is true, while
            // AutoStopCount falls back to 100 either way. The nullable casts give null for a
            // missing element, which ?? then replaces.
            AutoStop = (bool?)element.Element("AutoStop") ?? false;
            AutoStopCount = (int?)element.Element("AutoStopCount") ?? 100;

            CollectOverTop = (bool?)element.Element("CollectOverTop") ?? true;
            OverTopOption = element.GetElementValue("OverTopOption", UsblCalDataCollectionOption.PrimaryAndReciprocal);
            
            CollectAtCardinals = (bool?)element.Element("CollectAtCardinals") ?? true;
            CardinalOption = element.GetElementValue("CardinalOption", UsblCalDataCollectionOption.PrimaryAndReciprocal);
            
            // Each data-source block is read only when its element exists, and its Id child is
            // cast to Guid, which throws if Id is missing. An absent block leaves the current
            // reference untouched: the CreateNone default after construction, or the earlier value
            // when FromXElement is called again on a live object.
            var pos2DSourceLink = element.Element("Geographic2DDataSource");
            if (pos2DSourceLink != null)
            {
                Geographic2DVesselDataSource = new VesselDataSourceReference((Guid)pos2DSourceLink.Element("Id"), pos2DSourceLink);
            }
            

            var elevationSourceLink = element.Element("ElevationDataSource");
            
            if (elevationSourceLink != null)
            {
                ElevationVesselDataSource = new VesselDataSourceReference(
                    (Guid)elevationSourceLink.Element("Id"),
                    elevationSourceLink);
            }
            

            var headingSourceLink = element.Element("HeadingDataSource");

            if (headingSourceLink != null)
            {
                HeadingVesselDataSource = new VesselDataSourceReference((Guid)headingSourceLink.Element("Id"), headingSourceLink);
            }
            

            var pitchRollSourceLink = element.Element("PitchRollDataSource");

            if (pitchRollSourceLink != null)
            {
                PitchRollVesselDataSource = new VesselDataSourceReference((Guid)pitchRollSourceLink.Element("Id"), pitchRollSourceLink);
            }
            

            var posSystemLink = element.Element("UsblSystemDataSource");

            if (posSystemLink != null)
            {
                UsblSystemDataSource = new UsblDataSourceReference((Guid)posSystemLink.Element("Id"), posSystemLink);
            }
        }

        /// <summary>
        /// Copies every setting, including VesselCalcId. The centre point and each data-source
        /// reference are rebuilt as new objects, so the two configs share none of them, while
        /// PrimaryHeading and Radius are assigned as they are.
        /// </summary>
        public void UpdateFrom(UsblCalControlConfig other)
        {
            CollectAtCardinals = other.CollectAtCardinals; 
            CollectOverTop = other.CollectOverTop;
            OverTopOption = other.OverTopOption;
            CardinalOption = other.CardinalOption;
            AutoStopCount = other.AutoStopCount;
            AutoStop = other.AutoStop;
            // A null centre point in the source becomes Geographic2D.Default here, but a null
            // data-source reference stays null instead of becoming CreateNone.
            CenterPoint = other.CenterPoint != null ? new Geographic2D(other.CenterPoint) : Geographic2D.Default;
            PrimaryHeading = other.PrimaryHeading;
            Radius = other.Radius;

            VesselCalcId = other.VesselCalcId;

            Geographic2DVesselDataSource = other.Geographic2DVesselDataSource != null
                ? new VesselDataSourceReference(other.Geographic2DVesselDataSource)
                : null;

            HeadingVesselDataSource = other.HeadingVesselDataSource != null
                ? new VesselDataSourceReference(other.HeadingVesselDataSource)
                : null;

            PitchRollVesselDataSource = other.PitchRollVesselDataSource != null
                ? new VesselDataSourceReference(other.PitchRollVesselDataSource)
                : null;

            ElevationVesselDataSource = other.ElevationVesselDataSource != null
                ? new VesselDataSourceReference(other.ElevationVesselDataSource)
                : null;
            
            UsblSystemDataSource = other.UsblSystemDataSource != null
                ? new UsblDataSourceReference(other.UsblSystemDataSource)
                : null;
        }

        /// <summary>
        /// Writes the element names FromXElement looks for. The bools go out as XML true/false
        /// text, which the bool? casts read back, and the two options go out as their enum text.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);

            element.Add(new XElement("VesselCalcId", VesselCalcId));
            element.Add(CenterPoint.ToXElement("CenterPoint"));
            element.Add(PrimaryHeading.ToXElement("PrimaryHeading"));
            element.Add(Radius.ToXElement("Radius"));
            element.Add(new XElement("AutoStop", AutoStop));
            element.Add(new XElement("AutoStopCount", AutoStopCount));
            element.Add(new XElement("CollectOverTop", CollectOverTop));
            element.Add(new XElement("CollectAtCardinals", CollectAtCardinals));
            element.Add(new XElement("OverTopOption", OverTopOption));
            element.Add(new XElement("CardinalOption", CardinalOption));

            // Each data-source reference writes its own block under the given name, matching the
            // names read back in FromXElement.
            element.Add(Geographic2DVesselDataSource.ToXElement("Geographic2DDataSource"));
            element.Add(ElevationVesselDataSource.ToXElement("ElevationDataSource"));
            element.Add(HeadingVesselDataSource.ToXElement("HeadingDataSource"));
            element.Add(PitchRollVesselDataSource.ToXElement("PitchRollDataSource"));
            
            element.Add(UsblSystemDataSource.ToXElement("UsblSystemDataSource"));

            return element;
        }
        #endregion
        #region Properties
        public bool CollectOverTop { get; set; }
        public bool CollectAtCardinals { get; set; }
        public UsblCalDataCollectionOption OverTopOption { get; set; }
        public UsblCalDataCollectionOption CardinalOption { get; set; }
        public bool AutoStop { get; set; }
        public int AutoStopCount { get; set; }
        public Geographic2D CenterPoint { get; set; }
        public Angle PrimaryHeading { get; set; }
        public Length Radius { get; set; }
        
        public Guid VesselCalcId { get; set; }
        
        public VesselDataSourceReference Geographic2DVesselDataSource { get; set; }
        public VesselDataSourceReference HeadingVesselDataSource { get; set; }
        public VesselDataSourceReference PitchRollVesselDataSource { get; set; }
        public VesselDataSourceReference ElevationVesselDataSource { get; set; }

        public UsblDataSourceReference UsblSystemDataSource { get; set; }
        #endregion

        /// <summary>
        /// Value equality over every property: the centre point and the data-source references go
        /// through static object.Equals, which treats two nulls as equal, and the rest use their
        /// own Equals.
        /// </summary>
        public bool Equals(UsblCalControlConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return CollectOverTop == other.CollectOverTop && 
                   CollectAtCardinals == other.CollectAtCardinals && 
                   OverTopOption == other.OverTopOption && 
                   CardinalOption == other.CardinalOption && 
                   AutoStop == other.AutoStop && 
                   AutoStopCount == other.AutoStopCount && 
                   Equals(CenterPoint, other.CenterPoint) && 
                   PrimaryHeading.Equals(other.PrimaryHeading) && 
                   Radius.Equals(other.Radius) && 
                   VesselCalcId.Equals(other.VesselCalcId) && 
                   Equals(Geographic2DVesselDataSource, other.Geographic2DVesselDataSource) && 
                   Equals(HeadingVesselDataSource, other.HeadingVesselDataSource) && 
                   Equals(PitchRollVesselDataSource, other.PitchRollVesselDataSource) && 
                   Equals(ElevationVesselDataSource, other.ElevationVesselDataSource) && 
                   Equals(UsblSystemDataSource, other.UsblSystemDataSource);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only an object of exactly this runtime type can match, so derived types compare
            // unequal.
            if (obj.GetType() != GetType()) return false;
            return Equals((UsblCalControlConfig) obj);
        }
    }
}
