/*
 * Holds the settings for one simulated USBL target: absolute or relative type, heading reference,
 * reporting latency, a simulated position ellipse, a relative offset with its standard deviation,
 * and an optional beacon. Changes to Reference, Latency and Beacon are relayed through this
 * object's ConfigChanged event, as is any ConfigChanged raised by the position ellipse. The type,
 * offset and deviation setters raise nothing. The XML constructor reads what ToXElement writes,
 * except the beacon, which is resolved later, once the beacon service reports that it has loaded.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    public class UsblTargetSimulation
    {
        /// <summary>
        /// A new simulation defaults to Absolute with a 2 s latency. The XML path defaults to
        /// Relative when the Type attribute is missing.
        /// </summary>
        public UsblTargetSimulation()
        {
            UsblTargetSimulationType = UsblTargetSimulationTypes.Absolute;
            PositionSimulation = new SimulatedGeographic2DEllipse(Guid.NewGuid());
            PositionSimulation.ConfigChanged += (o, e) => NotifyConfigChanged();
            UsblRelativeXYZ = new Engineering3D();
            UsblRelativeStdDeviation = Length.Empty;
            Latency = TimeSpan.FromSeconds(2.0);
        }

        public UsblTargetSimulation(XElement element)
        {
            UsblTargetSimulationType = element.GetAttributeValue("Type", UsblTargetSimulationTypes.Relative);
            Reference = element.GetElementValue<UsblReference>("Reference");
            Latency = (TimeSpan?)element.Element("Latency") ?? TimeSpan.FromSeconds(2.0);
            PositionSimulation = new SimulatedGeographic2DEllipse(element.Element("PositionSimulation") );
            PositionSimulation.ConfigChanged += (o, e) => NotifyConfigChanged();
            UsblRelativeXYZ = new Engineering3D(element.Element("UsblXYZ") );
            UsblRelativeStdDeviation = new Length(element.Element("StdDeviation"));

            // The beacon is looked up only after the beacon service raises Loaded. Until that
            // happens the field stays null, so ToXElement writes no BeaconId.
            var beaconId = (Guid?)element.Element("BeaconId");
            if( beaconId.HasValue )
            { 
                var beaconService = IoC.Get<IBeaconService>();
                if( beaconService != null)
                { 
                    // The handler variable is declared before it is assigned so the lambda can
                    // unsubscribe itself the first time it runs.
                    EventHandler handleBeaconsLoaded = null;
                    handleBeaconsLoaded = (o, e) =>
                    {
                        beaconService.Loaded -= handleBeaconsLoaded;
                        // An id with no matching beacon leaves the field null. Assigning the field
                        // directly, instead of Beacon, raises no ConfigChanged.
                        beacon = beaconService.Beacons.FirstOrDefault(i => i.Id == beaconId);
                    };
                    beaconService.Loaded += handleBeaconsLoaded;
                
                }
            }
        }

        public XElement ToXElement(XName name)
        {
           var element = new XElement(name,
                new XAttribute("Type", UsblTargetSimulationType),
                new XElement("Reference", Reference),
                new XElement("Latency", Latency),
                PositionSimulation.ToXElement("PositionSimulation"),
                UsblRelativeXYZ.ToXElement("UsblXYZ"),
               UsblRelativeStdDeviation.ToXElement("StdDeviation"));
            // BeaconId is optional and is written only when a beacon is set.
            if( beacon != null )
                element.Add(new XElement("BeaconId", beacon.Id));

            return element;
        }

        public UsblTargetSimulationTypes UsblTargetSimulationType { get; set; }

        private Beacon beacon;
        public Beacon Beacon
        {
            get => beacon;
            set
            {
                if (beacon != value)
                {
                    beacon = value;
                    NotifyConfigChanged();
                }
            }
        }
        
        private UsblReference reference;
        public UsblReference Reference
        {
            get => reference;
            set
            {
                if (value != reference)
                {
                    reference = value;
                    NotifyConfigChanged();
                }
            }
        }

        /// <summary>
        /// These bounds are applied by the Latency setter.
        /// </summary>
        public static  TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static  TimeSpan MaximumLatency = TimeSpan.FromSeconds(5);
      
        private TimeSpan latency;

        /// <summary>
        /// Setting false is ignored, so only a true value changes Reference. IsVesselReference and
        /// IsGridNorthReference then act as the options of one exclusive choice.
        /// </summary>
        public bool IsVesselReference
        {
            get => Reference == UsblReference.VesselNorth;
            set { if (value) Reference = UsblReference.VesselNorth; }
        }

        public bool IsGridNorthReference
        {
            get => Reference == UsblReference.GridNorth;
            set { if (value) Reference = UsblReference.GridNorth; }
        }

        /// <summary>
        /// The change check compares the raw value, then the setter stores it clamped to the range
        /// MinimumLatency to MaximumLatency. For example, setting 7 s stores 5 s, and setting -1 s
        /// stores 0 s.
        /// </summary>
        public TimeSpan Latency
        {  
            get => latency;
            set
            {
                if (value != latency)
                {
                    latency = value.Clamp(MinimumLatency, MaximumLatency);
                    NotifyConfigChanged();
                }
            }
        }

        public Engineering3D UsblRelativeXYZ { get; set; }
      
        public Length UsblRelativeStdDeviation { get; set; }
     
        public SimulatedGeographic2DEllipse PositionSimulation { get; set; }

        public event EventHandler ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }


}
