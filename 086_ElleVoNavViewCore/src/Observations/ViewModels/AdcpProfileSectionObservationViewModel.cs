/*
 * Shows one ADCP profile section observation in a property grid. The constructor and Update each
 * fill Cells with one DepthCellViewModel per depth cell in the observation's data. The scalar
 * properties read the current observation's section on every get and wrap its raw numbers in unit
 * types. Cells is marked expandable and given CustomTypeConverter, so the grid shows it as a
 * collapsible node with a fixed label. DepthCellViewModel turns each cell's offset and four
 * velocities into display strings.
 */
using System.ComponentModel;

using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("ADCP Section Observation")]
    public class AdcpProfileSectionObservationViewModel : ObservationViewModel
    {

        public AdcpProfileSectionObservationViewModel(AdcpProfileSectionObservation observation)
            : base(observation)
        {
            // Cells is get-only, so this one collection instance lasts as long as the view model;
            // Update clears and refills it instead of replacing it, so anything bound to it stays
            // attached.
            Cells = new ExpandableCollection<DepthCellViewModel>();
            foreach (var cell in observation.Data.DepthCells)
            {
                Cells.Add(new DepthCellViewModel(cell));
            }
        }

        public override void Update(Observation observation)
        {
            // The check below tests the Observation property after the base update, not the
            // argument; if it is not an AdcpProfileSectionObservation, Cells keeps the previous
            // section's cells.
            base.Update(observation);
            if (Observation is AdcpProfileSectionObservation profileObs)
            {
                // Clearing first keeps cells from the previous section from mixing with the new
                // ones; a section with no depth cells leaves Cells empty.
                Cells.Clear();
                foreach (var cell in profileObs.Data.DepthCells)
                {
                    Cells.Add(new DepthCellViewModel(cell));
                }
            }
        }

        /// <summary>
        /// The as-cast yields null for any other observation type, and section dereferences it with
        /// no check, so every scalar property below needs Observation to be an
        /// AdcpProfileSectionObservation.
        /// </summary>
        private AdcpProfileSectionObservation ProfileObs { get { return Observation as AdcpProfileSectionObservation; } }

        private AdcpProfileSection section { get { return ProfileObs.Data; } }

        public System.DateTime RecordingTime
        {
            get { return section.RecordingTime; }
        }

        public string Orientation
        {
            get { return section.Orientation.ToString(); }
        }

        public string CoordSysType
        {
            get { return section.CoordinateSystem.ToString(); }
        }

        /// <summary>
        /// The section's raw depth is taken as metres, and heading, pitch and roll below as
        /// degrees; for example, a section depth of 12.5 becomes a Length of 12.5 m.
        /// </summary>
        public Length Depth
        {
            get { return Length.FromMetres(section.Depth); }
        }

        public Angle Heading
        {
            get { return Angle.FromDegrees(section.Heading); }
        }

        public Angle Pitch
        {
            get { return Angle.FromDegrees(section.Pitch); }
        }

        public Angle Roll
        {
            get { return Angle.FromDegrees(section.Roll); }
        }

        [ExpandableObject]
        [DisplayName("Cells")]
        [TypeConverter(typeof(CustomTypeConverter))]
        public ExpandableCollection<DepthCellViewModel> Cells { get; }
    }

    public class CustomTypeConverter : System.ComponentModel.TypeConverter
    {
        /// <summary>
        /// Ignores the context, culture, value and destination type and returns the same text for
        /// every call, so the grid header never shows the collection's generic type name.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            // Provide the display name without picking up namespace
            return "Cells";
        }
    }

    /// <summary>
    /// Adds no members, so it behaves exactly as Caliburn.Micro's BindableCollection&lt;T&gt;, the
    /// observable collection the grid binds to.
    /// </summary>
    public class ExpandableCollection<T> : BindableCollection<T>
    {
    }

    [DisplayName("Depth Cell")]
    public class DepthCellViewModel : Common.ViewModel.BindableObject
    {
        /// <summary>
        /// Kept as given; each property recomputes its string from it on every read, so nothing is
        /// cached.
        /// </summary>
        private DepthCell cell;

        public DepthCellViewModel(DepthCell cell)
        {
            this.cell = cell;
        }

        /// <summary>
        /// The raw offset is taken as metres and formatted as an elevation string; the four
        /// velocities below are taken as metres per second.
        /// </summary>
        public string DepthOffset { get { return Length.FromMetres(cell.DepthOffset).ToElevationString(); } }
        public string Vel1 { get { return Speed.FromMetersPerSecond(cell.Vel1).ToSpeedDisplayString(); } }
        public string Vel2 { get { return Speed.FromMetersPerSecond(cell.Vel2).ToSpeedDisplayString(); } }
        public string Vel3 { get { return Speed.FromMetersPerSecond(cell.Vel3).ToSpeedDisplayString(); } }
        public string Vel4 { get { return Speed.FromMetersPerSecond(cell.Vel4).ToSpeedDisplayString(); } }

        public override string ToString()
        {
            // Joins the five already formatted strings with commas, offset first and then Vel1 to
            // Vel4.
            return string.Format("{0},{1},{2},{3},{4}", DepthOffset, Vel1, Vel2, Vel3, Vel4);
        }

    }

}
