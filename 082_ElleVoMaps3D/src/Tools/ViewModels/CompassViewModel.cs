/*
 * Holds the compass overlay's heading and tilt as display strings and a visibility flag, and each
 * setter raises a property-changed notification under the property's name so bound views refresh.
 * A new instance starts hidden, with both readings formatted from a zero angle.
 */
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    public class CompassViewModel : BindableObject
    {
        public CompassViewModel()
        {
            IsVisible = false;
            Heading = new Angle(0).ToDisplayAngleString();
            Tilt = new Angle(0).ToDisplayAngleString();
        }

        private string heading;
        public string Heading
        {
            get { return heading; }
            set
            {
                heading = value;
                OnPropertyChanged("Heading");
            }
        }

        private string tilt;
        public string Tilt
        {
            get { return tilt; }
            set
            {
                tilt = value;
                OnPropertyChanged("Tilt");
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

    }
}
