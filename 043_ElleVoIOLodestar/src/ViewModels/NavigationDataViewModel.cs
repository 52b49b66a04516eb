/*
 * Exposes one navigation data sentence as text properties for a property grid, grouped into time,
 * position, attitude, and linear and angular velocity and acceleration. Only the time uses a fixed
 * pattern; every other value goes through its own default ToString, so digits and separators
 * follow the underlying type. Update accepts only NavigationData and otherwise keeps the previous
 * sentence, and it raises no change notifications itself. All getters read the current sentence
 * through the typed accessor, so a view that re-reads them after an update shows the new values.
 */
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class NavigationDataViewModel : DataSentenceViewModel
    {
        public NavigationDataViewModel(NavigationData dataSentence) : base(dataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            var newObject = dataSentence as NavigationData;
            // Null from the as-cast covers both other sentence types and a null argument; either
            // way nothing changes.
            if (newObject == null)
                return;

            DataSentence = newObject;
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "Navigation Data";
            }
        }

        /// <summary>
        /// The constructor and Update only store NavigationData, so this cast succeeds for
        /// sentences set through this class.
        /// </summary>
        private NavigationData NavigationData
        {
            get { return DataSentence as NavigationData; }
        }

        [Category("Navigation Data")]
        [DisplayName("Time (LodeStar)")]
        public string SonSystemTime
        {
            get
            {
                // Uses the same hundredths-of-a-second pattern as the other Lodestar sentence
                // views, so their times line up in the grid.
                return NavigationData.SonSystemTime.ToString(@"hh\:mm\:ss\.ff");
            }
        }

        [Category("Navigation Data")]
        [DisplayName("Mode")]
        public string Mode
        {
            get
            {
                // Mode is shown by its default ToString with no lookup or mapping here.
                return NavigationData.Mode.ToString();
            }
        }

        [Category("Position")]
        [DisplayName("Latitude")]
        public string Latitude
        {
            get
            {
                // No format is given, so the number of digits shown follows the value's default
                // ToString rather than a fixed precision.
                return NavigationData.Lat.ToString();
            }
        }

        [Category("Position")]
        [DisplayName("Longitude")]
        public string Longitude
        {
            get
            {
                return NavigationData.Lon.ToString();
            }
        }

        [Category("Position")]
        [DisplayName("Depth")]
        public string Depth
        {
            get
            {
                return NavigationData.Depth.ToString();
            }
        }

        [Category("Position")]
        [DisplayName("Altitude")]
        public string Altitude
        {
            get
            {
                return NavigationData.Altitude.ToString();
            }
        }

        [Category("Attitude")]
        [DisplayName("Roll")]
        public string Roll
        {
            get
            {
                // Attitude values are passed through as stored in NavigationData; no unit
                // conversion happens here.
                return NavigationData.Roll.ToString();
            }
        }

        [Category("Attitude")]
        [DisplayName("Pitch")]
        public string Pitch
        {
            get
            {
                return NavigationData.Pitch.ToString();
            }
        }

        [Category("Attitude")]
        [DisplayName("Heading")]
        public string Heading
        {
            get
            {
                return NavigationData.Heading.ToString();
            }
        }

        [Category("Linear Velocity")]
        [DisplayName("Vx (forward)")]
        public string Vx
        {
            get
            {
                // The display names carry the axis frame, x forward, y starboard and z down; the
                // values themselves are not transformed.
                return NavigationData.Vx.ToString();
            }
        }

        [Category("Linear Velocity")]
        [DisplayName("Vy (starboard)")]
        public string Vy
        {
            get
            {
                return NavigationData.Vy.ToString();
            }
        }

        [Category("Linear Velocity")]
        [DisplayName("Vz (down)")]
        public string Vz
        {
            get
            {
                return NavigationData.Vz.ToString();
            }
        }

        [Category("Angular Velocity")]
        [DisplayName("Wx (x-axis)")]
        public string Wx
        {
            get
            {
                // Angular rates are shown per axis exactly as NavigationData holds them.
                return NavigationData.Wx.ToString();
            }
        }

        [Category("Angular Velocity")]
        [DisplayName("Wy (y-axis)")]
        public string Wy
        {
            get
            {
                return NavigationData.Wy.ToString();
            }
        }

        [Category("Angular Velocity")]
        [DisplayName("Wz (z-axis)")]
        public string Wz
        {
            get
            {
                return NavigationData.Wz.ToString();
            }
        }

        [Category("Linear Acceleration")]
        [DisplayName("Ax (forward)")]
        public string Ax
        {
            get
            {
                // Accelerations use the same forward, starboard and down axes as the velocities
                // above.
                return NavigationData.Ax.ToString();
            }
        }

        [Category("Linear Acceleration")]
        [DisplayName("Ay (starboard)")]
        public string Ay
        {
            get
            {
                return NavigationData.Ay.ToString();
            }
        }

        [Category("Linear Acceleration")]
        [DisplayName("Az (down)")]
        public string Az
        {
            get
            {
                return NavigationData.Az.ToString();
            }
        }


    }
}
