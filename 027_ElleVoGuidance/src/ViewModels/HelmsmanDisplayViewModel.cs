/*
 * Supplies the data for a helmsman display: guidance title, line heading, vehicle heading, course
 * made good, speed and off-line distance. It also holds flags that choose which readouts are
 * shown. Each value has a property that raises notifications for itself or its display string, and
 * a Set method that also moves the matching gauge where one exists. The constructor builds a
 * vertical speed gauge coloured by sign and a horizontal off-line gauge coloured by distance
 * bands. Setters and Set methods return early on an unchanged value, so repeated identical updates
 * raise nothing.
 */
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;

namespace ElleVo.Guidance.ViewModels
{
    class HelmsmanDisplayViewModel : BindableObject
    {
        #region Fields
        bool showSpeed;
        bool showHeading;
        bool showOffline;
        string guidanceTitle;

        Angle lineHeading;
        Angle vehicleHeading;
        Angle courseMadeGood;
        Speed speed;
        Length offline;
        #endregion

        #region CTOR

        public HelmsmanDisplayViewModel()
        {
            // Only the off-line readout starts visible; speed and heading stay hidden until their
            // flags are set.
            showOffline = true;
            showSpeed = false;
            showHeading = false;

            // Speed Gauge Setup.
            {
                // The speed gauge spans -10 to 10 and fills vertically, with green as the positive
                // brush, red as the negative brush and an Interval of 0.
                SpeedGaugeBrushSelector = new PositiveNegativeBrushSelector
                {
                    PositiveBrush = Brushes.ForestGreen,
                    NegativeBrush = Brushes.Red
                };
                SpeedGaugeViewModel = new LinearGaugeViewModel(SpeedGaugeBrushSelector)
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                    MinimumValue = -10,
                    MaximumValue = 10,
                    Interval = 0
                };
            }

            // Offline Gauge Setup.
            {
                // Bands open at 0, 150 and 300 with green, orange and red brushes; the gauge spans
                // -450 to 450, which is 150 beyond the highest threshold.
                OfflineGaugeBrushSelector = new AbsoluteRangeBrushSelector
                {
                    RangeBrushes = new ObservableCollection<RangeBrush>
                    {
                        new RangeBrush(false)
                        {
                            ThreshHold = Length.FromDistance(0),
                            Brush = Brushes.ForestGreen
                        },
                        new RangeBrush(false)
                        {
                            ThreshHold = Length.FromDistance(150),
                            Brush = Brushes.Orange
                        },
                        new RangeBrush(false)
                        {
                            ThreshHold = Length.FromDistance(300),
                            Brush = Brushes.Red
                        }
                    }
                };
                OfflineGaugeViewModel = new LinearGaugeViewModel(OfflineGaugeBrushSelector)
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    MinimumValue = -450,
                    MaximumValue = 450
                };
            }

            // Placeholder title shown until a guidance title is set.
            guidanceTitle = "--";
        }

        #endregion

        #region Props
        /// <summary>
        /// Like the other setters here, the flag raises its notification only when the value
        /// actually changes.
        /// </summary>
        public bool ShowSpeed { get => showSpeed; set
            {
                if (showSpeed != value)
                {
                    showSpeed = value;
                    RaisePropertyChanged("ShowSpeed");
                }
            }
        }

        public bool ShowHeading { get => showHeading; set
            {
                if (showHeading != value)
                {
                    showHeading = value;
                    RaisePropertyChanged("ShowHeading");
                }
            }
        }

        public bool ShowOffline { get => showOffline; set
            {
                if (showOffline != value)
                {
                    showOffline = value;
                    RaisePropertyChanged("ShowOffline");
                }
            }
        }

        public ICommand ConfigureCommand
        {
            get
            {
                // A new command is returned on each read, and it can always execute.
                return new RelayCommand((param) => this.Configure(), (param) => true);
            }
        }

        private void Configure()
        {
        }

        public string GuidanceTitle
        {
            get => guidanceTitle;
            set 
            {
                if (guidanceTitle != value)
                {
                    this.guidanceTitle = value;
                    RaisePropertyChanged("GuidanceTitle");
                }
            }
        }

        #region Line Heading Data

        /// <summary>
        /// A change raises the notification for LineHeadingString, the formatted form of this
        /// angle.
        /// </summary>
        public Angle LineHeading { get => lineHeading;
            set 
            {
                if (value != lineHeading)
                {
                    lineHeading = value;
                    RaisePropertyChanged("LineHeadingString");
                }
            }
        }

        public string LineHeadingString
        {
            get => lineHeading.ToDisplayAngleString();
        }

        /// <summary>
        /// The Set methods repeat the setter's equality check, so calling one with an unchanged
        /// value does nothing.
        /// </summary>
        public void SetLineHeading(Angle value)
        {
            if (LineHeading != value)
            {
                LineHeading = value;
            }
        }
        #endregion
        #region Vehicle Heading Data

        public Angle VehicleHeading
        {
            get => vehicleHeading;
            set
            {
                if(value != vehicleHeading)
                {
                    vehicleHeading = value;
                    // Both the raw angle and its display string are announced, so bindings to
                    // either refresh.
                    RaisePropertyChanged("VehicleHeading");
                    RaisePropertyChanged("VehicleHeadingString");
                }
            }
        }

        public string VehicleHeadingString
        {
            get => vehicleHeading.ToDisplayAngleString();
        }

        public void SetVehicleHeading(Angle value)
        {
            if(VehicleHeading != value)
            {
                VehicleHeading = value;
            }
        }
        #endregion

        #region CMG Data

        public Angle CourseMadeGood
        {
            get => courseMadeGood;
            set
            {
                if (value != courseMadeGood)
                {
                    courseMadeGood = value;
                    RaisePropertyChanged("CourseMadeGood");
                    RaisePropertyChanged("CourseMadeGoodString");
                }
            }
        }

        public string CourseMadeGoodString
        {
            get => courseMadeGood.ToDisplayAngleString();
        }

        public void SetCourseMadeGood(Angle value)
        {
            if(CourseMadeGood != value)
            {
                CourseMadeGood = value;
            }
        }
        #endregion

        #region Speed Data
        public PositiveNegativeBrushSelector SpeedGaugeBrushSelector { get; private set; }

        public LinearGaugeViewModel SpeedGaugeViewModel { get; private set; }

        public Speed Speed { get => speed; set
            {
                if(value != speed)
                {
                    speed = value;
                    RaisePropertyChanged("Speed");
                    RaisePropertyChanged("SpeedString");
                }
            }
        }

        public string SpeedString { get => speed.ToSpeedDisplayString(); }

        /// <summary>
        /// Also drives the gauge: a valid speed is plotted by its DisplayValue, and an invalid one
        /// puts the gauge at 0. The gauge moves only when the speed changes, so two identical
        /// invalid readings in a row leave it where the first one put it.
        /// </summary>
        public void SetSpeed(Speed value)
        {
            if(Speed != value)
            {
                Speed = value;

                if (Speed.IsValid)
                {
                    this.SpeedGaugeViewModel.SetValue(value.DisplayValue);
                }
                else
                {
                    this.SpeedGaugeViewModel.SetValue(0);
                }
            }
        }
        #endregion

        #region Offline Data
        public AbsoluteRangeBrushSelector OfflineGaugeBrushSelector { get; private set; }

        public LinearGaugeViewModel OfflineGaugeViewModel { get; private set; }

        public Length Offline { get => offline; set
            {
                if(value != offline)
                {
                    offline = value;
                    RaisePropertyChanged("Offline");
                    RaisePropertyChanged("OfflineString");
                }
            }
        }

        public string OfflineString { get => offline.ToDistanceString(); }

        /// <summary>
        /// Same scheme as SetSpeed, except that a valid distance goes to the gauge as its raw
        /// Value; an invalid one sets the gauge to 0.
        /// </summary>
        public void SetOfflineDistance(Length value)
        {
            if(Offline != value)
            {
                Offline = value;

                if (Offline.IsValid)
                {
                    this.OfflineGaugeViewModel.SetValue(value.Value);
                }
                else
                {
                    OfflineGaugeViewModel.SetValue(0);
                }
            }
        }
        #endregion

        #endregion
    }
}
