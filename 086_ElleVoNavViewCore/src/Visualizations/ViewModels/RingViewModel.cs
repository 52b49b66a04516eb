/*
 * Exposes a Ring's radius and colour for binding. Each change is written straight to the wrapped
 * Ring, and a notification is raised only when the new value differs from the current one.
 */
using System.Windows.Media;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class RingViewModel : BindableObject
    {
        private Ring ring;

        public RingViewModel(Ring ring)
        {
            Ring = ring;
        }

        public Ring Ring
        {
            get { return ring; }
            set
            {
                // Replacing Ring raises no notification. Bindings to Radius and Color are not
                // refreshed by a swap.
                if (value == ring) return;
                ring = value;
            }
        }

        public Length Radius
        {
            get { return Ring.Radius; }
            set
            {
                // Equal values return early without writing or notifying.
                if (value == Ring.Radius) return;
                Ring.Radius = value;
                NotifyOfPropertyChange(nameof(Radius));
            }
        }


        public Color Color
        {
            get { return Ring.Color; }
            set
            {
                if (value == Ring.Color) return;
                Ring.Color = value;
                NotifyOfPropertyChange(nameof(Color));
            }
        }
    }
}
