/*
 * A bindable row holding one vehicle's identity and latest motion values for display in vehicle
 * tables. Every property except Id raises OnPropertyChanged, but only when its setter receives a
 * value that differs under !=. Repeated writes of an unchanged value therefore cause no UI
 * refresh.
 */
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Rows are filled by VehicleStatusViewModel and VehiclesTableViewModel, which write these
    /// properties on every periodic update.
    /// </summary>
    public class VehicleTableItem : BindableObject
    {
        private string name;
        /// <summary>
        /// Stored as already formatted text, so the row does no time formatting itself.
        /// </summary>
        private string age;
        private Latitude latitude;
        private Longitude longitude;

        private Length northing;
        private Length easting;
        /// <summary>
        /// Depth and elevation are kept separately, and both are written from the same state
        /// elevation.
        /// </summary>
        private Length depth;
        private Length elevation;

        private Speed sog;

        private Angle cog;

        private Angle heading;
        private Angle pitch;
        private Angle roll;

        /// <summary>
        /// A plain auto-property that raises no change notification. VehiclesTableViewModel
        /// compares it against the vehicle Id to decide whether a row can be reused.
        /// </summary>
        public Guid Id { get; set; }

        public string Name
        {
            get { return name; }

            set
            {

                // String != compares values, so assigning an equal name does not notify.
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Age
        {
            get { return age; }

            set
            {
                if (value != age)
                {
                    age = value;
                    OnPropertyChanged(nameof(Age));
                }
            }
        }

        public Latitude Latitude
        {
            get { return latitude; }

            set
            {
                // Whether notification fires depends on the != operator of the Latitude type.
                if (value != latitude)
                {
                    latitude = value;
                    OnPropertyChanged(nameof(Latitude));
                }
            }
        }

        public Longitude Longitude
        {
            get { return longitude; }

            set
            {
                if (value != longitude)
                {
                    longitude = value;
                    OnPropertyChanged(nameof(Longitude));
                }
            }
        }

        public Length Northing
        {
            get { return northing; }

            set
            {
                if (value != northing)
                {
                    northing = value;
                    OnPropertyChanged(nameof(Northing));
                }
            }
        }

        public Length Easting
        {
            get { return easting; }

            set
            {
                if (value != easting)
                {
                    easting = value;
                    OnPropertyChanged(nameof(Easting));
                }
            }
        }

        public Length Depth
        {
            get { return depth; }

            set
            {
                if (value != depth)
                {
                    depth = value;
                    OnPropertyChanged(nameof(Depth));
                }
            }
        }

        public Length Elevation
        {
            get { return elevation; }

            set
            {
                if (value != elevation)
                {
                    elevation = value;
                    OnPropertyChanged(nameof(Elevation));
                }
            }
        }

        /// <summary>
        /// Speed over ground, written from the state's SOG.
        /// </summary>
        public Speed SOG
        {
            get { return sog; }

            set
            {
                if (value != sog)
                {
                    sog = value;
                    OnPropertyChanged(nameof(SOG));
                }
            }
        }

        /// <summary>
        /// Course over ground, written from the state's COG.
        /// </summary>
        public Angle COG
        {
            get { return cog; }

            set
            {
                if (value != cog)
                {
                    cog = value;
                    OnPropertyChanged(nameof(COG));
                }
            }
        }
        /// <summary>
        /// Heading, pitch and roll are copied from the state as they are, with no normalization
        /// here.
        /// </summary>
        public Angle Heading
        {
            get { return heading; }

            set
            {
                if (value != heading)
                {
                    heading = value;
                    OnPropertyChanged(nameof(Heading));
                }
            }
        }
        public Angle Pitch
        {
            get { return pitch; }

            set
            {
                if (value != pitch)
                {
                    pitch = value;
                    OnPropertyChanged(nameof(Pitch));
                }
            }
        }
        public Angle Roll
        {
            get { return roll; }

            set
            {
                if (value != roll)
                {
                    roll = value;
                    OnPropertyChanged(nameof(Roll));
                }
            }
        }

        /// <summary>
        /// A parameterless constructor, so rows can be created empty or with object initializers
        /// and filled in later.
        /// </summary>
        public VehicleTableItem()
        {
        }
    }
}
