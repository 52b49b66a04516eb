/*
 * Holds the settings for converting pressure to depth: latitude, water density, the gravity
 * equation and gradient, the pressure-to-depth method, a geopotential CTD method code, and links
 * to a selected CTD and a survey. The parameterless constructor supplies defaults. The copy
 * constructor and UpdateFrom copy every member from another instance, and Equals compares them
 * all.
 */
using System;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    public class DepthCalcConfig : IEquatable<DepthCalcConfig>
    {
        /// <summary>
        /// Defaults are a density of 1030 kg/m³, a latitude of 45 degrees, the Saunders gravity
        /// gradient, UNESCO pressure-to-depth, the UNESCO83 gravity equation and method code "B6".
        /// Id, SelectedCtdId and SurveyId stay at zero or Guid.Empty.
        /// </summary>
        public DepthCalcConfig()
        {
            this.GravityGradient = Common.SeaWaterCalcs.GravityGradient.Saunders;
            this.Density = Density.FromKilogramsPerCubicMetre(1030);
            this.Lat = Latitude.FromDegrees(45);
            this.Name = "Depth Calc";
            this.PressureToDepthMethod = Common.SeaWaterCalcs.PressureToDepthMethod.Unesco;
            this.GravityEquation = GravityEquation.UNESCO83;
            this.GeopotentialCtdMethodCode = "B6";
        }

        /// <summary>
        /// Skips the defaults entirely: every member comes from other through UpdateFrom, and a
        /// null other throws NullReferenceException.
        /// </summary>
        public DepthCalcConfig(DepthCalcConfig other)
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Overwrites every member, including Id, so the target takes on the identity of the source
        /// as well as its settings.
        /// </summary>
        public void UpdateFrom(DepthCalcConfig other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            this.Lat = other.Lat;
            this.Density = other.Density;
            this.GravityEquation = other.GravityEquation;
            this.GravityGradient = other.GravityGradient;
            this.PressureToDepthMethod = other.PressureToDepthMethod;
            this.SelectedCtdId = other.SelectedCtdId;
            this.SurveyId = other.SurveyId;
            this.GeopotentialCtdMethodCode = other.GeopotentialCtdMethodCode;
            // A null, empty or whitespace code copied from other is replaced with "B7" rather than
            // left blank. This fallback is not the constructor's default of "B6".
            if (string.IsNullOrWhiteSpace(GeopotentialCtdMethodCode))
                GeopotentialCtdMethodCode = "B7";
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public Latitude Lat { get; set; }
        public Density Density { get; set; }
        public double GravityGradient { get; set; }
        public GravityEquation GravityEquation { get; set; }
        public PressureToDepthMethod PressureToDepthMethod { get; set; }
        public string GeopotentialCtdMethodCode { get; set; }
        public Guid SelectedCtdId { get; set; }
        public int SurveyId { get; set; }
        /// <summary>
        /// Checks reference identity after the null check to skip the member comparisons.
        /// GravityGradient uses double.Equals, so two NaN values count as equal where == would not.
        /// </summary>
        public bool Equals(DepthCalcConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (Id != other.Id)
                return false;

            if (Name != other.Name)
                return false;

            if (!Lat.Equals(other.Lat))
                return false;

            if (!Density.Equals(other.Density))
                return false;

            if (GeopotentialCtdMethodCode != other.GeopotentialCtdMethodCode)
                return false;

            if (!GravityGradient.Equals(other.GravityGradient))
                return false;

            if (GravityEquation != other.GravityEquation)
                return false;

            if (PressureToDepthMethod != other.PressureToDepthMethod)
                return false;

            if (SurveyId != other.SurveyId)
                return false;

            return SelectedCtdId.Equals(other.SelectedCtdId);
        }
    }
}
