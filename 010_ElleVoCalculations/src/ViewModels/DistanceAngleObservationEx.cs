/*
 * Wraps a distance and angle observation so a view can bind to an opacity that fades as the
 * observation ages. Create copies an existing observation's time, distance and angle.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
	internal class DistanceAngleObservationEx : DistanceAngleObservation, INotifyPropertyChanged
	{
		private double opacity;

		public static DistanceAngleObservationEx Create(DistanceAngleObservation observation)
		{
			return new DistanceAngleObservationEx(observation.SystemTime, observation.Distance, observation.Angle);
		}

		private DistanceAngleObservationEx(TimeSpan systemTime, Length distance, Angle angle)
			: base(systemTime, distance, angle)
		{
			Opacity = 1.0;
		}

		public double Opacity
		{
			get { return opacity; }
			set
			{
				// Notifies only on a real change, so repeated updates with the same value raise no
				// event.
				if (opacity != value)
				{
					opacity = value;
					NotifyOfPropertyChange();
				}
			}
		}

		public void UpdateOpacity(double halfLife)
		{
			// Halves opacity every halfLife seconds of Age: with halfLife 10 and an age of 20
			// seconds, 2^-2 gives 0.25.
			Opacity = 1.0 * Math.Pow(2, -Age.TotalSeconds / halfLife);
		}
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called from the Opacity setter, the property name defaults to "Opacity".
		/// </summary>
		public void NotifyOfPropertyChange([CallerMemberName] string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
	}
}
