/*
 * Presents one Structure as display strings for data binding. Setting Structure copies the model's
 * name, description, runtime type name, formatted position, depth and attitude into string
 * properties, and each property raises PropertyChanged only when its value really changes. The
 * strings are a snapshot taken at assignment: nothing here listens to the structure afterwards,
 * and edits to the strings are not written back to it.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using Common.Coordinates;
    using Common.Units;
    using Common.ViewModel;
    using Models;
    using Properties;

    public class StructureViewModel : BindableObject
    {
        /// <summary>
        /// Assigned only through the Structure setter, which fills every display field from it.
        /// </summary>
        private Structure structure;

        private string name;
        private string description;
        private string type;
        private string northing;
        private string easting;
        private string depth;
        private string heading;
        private string pitch;
        private string roll;
        private string comment;

        /// <summary>
        /// A null structure fails in the setter on the first member access with a
        /// NullReferenceException.
        /// </summary>
        public StructureViewModel(Structure structure)
        {
            Structure = structure;
        }

        public Structure Structure
        {
            get { return structure; }
            // Being protected, subclasses can rebind to another structure, which refreshes every
            // field except Comment.
            protected set
            {
                structure = value;
                Name = structure.Name;
                Description = structure.Description;
                // Uses the runtime class name, so a subclass instance shows the subclass name
                // rather than the base name.
                Type = structure.GetType().Name;
                // Northing and easting use the distance display format; depth uses the elevation
                // format after Inverse() is applied to the elevation.
                Northing = structure.Projected2D.Northing.ToProjected2D().ToString(Length.DisplayDistanceFormat);
                Easting = structure.Projected2D.Easting.ToProjected2D().ToString(Length.DisplayDistanceFormat);
                Depth = structure.Elevation.Inverse().ToElevation().ToString(Length.DisplayElevationFormat);
                // Heading, pitch and roll use their type's default ToString with no display
                // format.
                Heading = structure.Heading.ToString();
                Pitch = structure.Pitch.ToString();
                Roll = structure.Roll.ToString();
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // String != compares by value, so assigning equal text raises no notification,
                // while a change between null and empty does raise one.
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (value != description)
                {
                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public string Type
        {
            get { return type; }
            set
            {
                if (value != type)
                {
                    type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
        }

        public string Northing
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

        public string Easting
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

        public string Depth {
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

        public string Heading {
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

        public string Pitch {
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
 
        public string Roll {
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
        /// Comment is never filled from the structure and starts out null.
        /// </summary>
        public string Comment {
            get { return comment; }
            set
            {
                if (value != comment)
                {
                    comment = value;
                    OnPropertyChanged(nameof(Comment));
                }
            }
        }
    }
}
