/*
 * A screen that checks a sound velocity profile by comparing two depths for every sample. The
 * first is a UNESCO depth worked out from pressure and latitude. The second is a true depth
 * integrated from the profile's pressure and density values. The user picks the latitude, the
 * gravity equation and the gravity gradient, and CheckDepthsCommand runs the check only when every
 * sample has valid pressure and density. The results go to a chosen CSV file and to a message box
 * that shows the largest absolute deviation.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.SeaWaterCalcs;
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    internal class SoundVelocityVerificationViewModel : Screen
    {
        private SoundVelocityProfile profile;
        private Common.Units.Latitude latitude;
        private double gravityGradient;
        private GravityEquation gravityEquation;

        private RelayCommand checkDepthsCommand;

        /// <summary>
        /// The method passed to UnescoTrueDepth for the geopotential part of the true depth
        /// calculation.
        /// </summary>
        public IGeopotentialCtdMethod GeopotentialCtdMethod { get; set; } = new Eos80DynamicDepth3();

        public SoundVelocityVerificationViewModel(SoundVelocityProfile profile)
        {
            DisplayName = "Sound Velocity Verification";
            this.profile = profile;
            // Starts with a latitude of 45 degrees, ISO 80000 gravity and the Fofonoff–Millard
            // gradient. The gradient choices are limited to two constants.
            latitude = Common.Units.Latitude.FromDegrees(45.0);
            var gradients = new BindableCollection<double>();
            gradients.Add(Common.SeaWaterCalcs.GravityGradient.FofonoffMillard);
            gradients.Add(Common.SeaWaterCalcs.GravityGradient.Saunders);
            GravityGradientOptions = gradients;
            GravityEquationOptions = new BindableCollection<GravityEquation>(Enum.GetValues(typeof(GravityEquation)).Cast<GravityEquation>());
            GravityEquation = GravityEquation.Iso80000;
            GravityGradient = Common.SeaWaterCalcs.GravityGradient.FofonoffMillard;
        }

        public Common.Units.Latitude Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                NotifyOfPropertyChange("Latitude");
            }
        }

        public double GravityGradient
        {
            get { return gravityGradient; }
            set
            {
                gravityGradient = value;
                NotifyOfPropertyChange("GravityGradient");
            }
        }

        public BindableCollection<double> GravityGradientOptions { get; }

        public GravityEquation GravityEquation
        {
            get { return gravityEquation; }
            set
            {
                gravityEquation = value;
                NotifyOfPropertyChange("GravityEquation");
            }
        }

        public BindableCollection<GravityEquation> GravityEquationOptions { get; }

        public ICommand CheckDepthsCommand
        {
            // The command is created on first access. Its enabled state comes from CanCheckDepths.
            get { return checkDepthsCommand ?? (checkDepthsCommand = new RelayCommand(param => CheckDepths(), param => CanCheckDepths())); }
        }

        private void CheckDepths()
        {
            var fileName = FileHelpers.GetSaveFileName("Sound Profile Deviation Report (*.csv)|*.csv");
            // If the save dialog is cancelled, nothing is written and no message is shown.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            // The maximum starts at double.MinValue metres, so the first absolute deviation always
            // replaces it. If every sample fails, the report shows these starting values,
            // including −1 dbar.
            var maxDeviation = Common.Units.Length.FromMetres(double.MinValue);
            Common.Units.Pressure maxDeviationPressure = Common.Units.Pressure.FromDecibars(-1.0);
            // The integration input is built once from every sample, whether or not IsUsed is set,
            // and is reused for each depth.
            var data = profile.Select(s => new SeaWaterCalcs.PressureDensityValue() { Pressure = s.Pressure, Density = s.Density }).ToList();
            using (var f = File.CreateText(fileName))
            {
                f.WriteLine("Unesco (" + Common.Units.Length.ElevationUnit.Symbol + "), True Depth (" + Common.Units.Length.ElevationUnit.Symbol + "), Deviation (" + Common.Units.Length.ElevationUnit.Symbol + ")");
                foreach (var s in profile)
                {
                    try
                    {
                        var unescoDepth = SeaWaterCalcs.PressureToDepthUnesco(s.Pressure, latitude, GravityEquation, GravityGradient);
                        Common.Units.LinearAcceleration geopotential, geostaticPressure;
                        // Deviation is true depth minus UNESCO depth. For example, 100.3 minus
                        // 100.0 gives 0.3, and its absolute value is what gets compared with the
                        // running maximum.
                        var trueDepth = SeaWaterCalcs.UnescoTrueDepth(latitude, s.Pressure, data, GravityEquation, GravityGradient, GeopotentialCtdMethod, out geopotential, out geostaticPressure);
                        var deviation = trueDepth - unescoDepth;
                        var absoluteDev = deviation.Absolute();
                        if (absoluteDev > maxDeviation)
                        {
                            maxDeviation = absoluteDev;
                            maxDeviationPressure = s.Pressure;
                        }

                        f.WriteLine(unescoDepth.ToElevationValueCsvString() + ", " + trueDepth.ToElevationValueCsvString() + ", " + deviation.ToElevationValueCsvString());
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }

                // A blank line separates the data rows from the summary row.
                f.WriteLine("");
                f.WriteLine("Result: Max Deviation " + maxDeviation.ToElevationString() + " at " + maxDeviationPressure.ToPressureDisplayString());
            }

            // This runs after the file is closed and repeats the summary written to the file.
            MessageBox.Show("Result: Max Deviation " + maxDeviation.ToElevationString() + " at " + maxDeviationPressure.ToPressureDisplayString(), "Check Result", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Every sample must have valid pressure and density. An empty profile passes, because All
        /// returns true for no items.
        /// </summary>
        public bool CanCheckDepths()
        {
            return profile.All(s => s.Pressure.IsValid && s.Density.IsValid);
        }
    }
}
