/*
 * Holds one beacon's reference position, taken from a BeaconReferenceConfig, together with the
 * results of a position solve for it: computed position and elevation, standard deviations,
 * covariances, error ellipse, unit variance, chi-squared outcome and X/Y/Z shifts. Each settable
 * value raises a property-change notification so bound views refresh. Identity, name, description
 * and starting position are read live from the config, which must be set before any of them are
 * read. ToXElement and FromXElement persist the calculation flag, the computed position and
 * elevation, the sigmas and the covariances.
 */
namespace ElleVo.UsblCal.Models
{
    using System;
    using System.Xml.Linq;
    using ElleVo.Common;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;
    using ElleVo.Common.ViewModel;
    using ElleVo.Geodetics.Extensions;

    public class BeaconReference : BindableObject, IUniqueLocation, IUniqueName
    {
        #region Fields
        /// <summary>
        /// Fixed base value passed with the config Id text to GuidUtility.Create, so Id is derived
        /// from the config Id rather than stored.
        /// </summary>
        private static readonly Guid BaseGuid = new Guid("9034FFD8-6855-4CF6-822B-62482E9AE267");
        /// <summary>
        /// Chooses whether ComputedBeaconGeo2D and ComputedBeaconElevation return their stored
        /// results or fall back to the config's starting values.
        /// </summary>
        private bool isBoxinCalculated;
        private Geographic2D computedBeaconGeo2D;
        private Length computedElevation;
        private Length computedBeaconSigmaNorth;
        private Length computedBeaconSigmaEast;
        private Length computedBeaconSigmaElevation;
        private Area computedBeaconCovarianceXy;
        private Area computedBeaconCovarianceXz;
        private Area computedBeaconCovarianceYz;
        private ErrorEllipse computedBeaconErrorEllipse;
        private double unitVariance;
        private bool passedChiSquaredTest;
        private Length shiftX;
        private Length shiftY;
        private Length shiftZ;
        #endregion
        public BeaconReference(BeaconReferenceConfig config)
        {
            // Sets Config first. The setters below only fill backing fields; while
            // IsBoxinCalculated is false, the computed getters keep returning the config values.
            // Sigmas start as Length.Invalid and elevation as Length.Empty. Covariances and the
            // error ellipse keep their type defaults.
            this.UpdateConfig(config);

            this.ComputedBeaconGeo2D = new Geographic2D();
            this.ComputedBeaconElevation = Length.Empty;
            this.ComputedBeaconSigmaEast = Length.Invalid;
            this.ComputedBeaconSigmaNorth = Length.Invalid;
            this.ComputedBeaconSigmaElevation = Length.Invalid;
        }

        public BeaconReference(BeaconReferenceConfig config, XElement element)
            : this(config)
        {
            // Runs after the chained constructor, so saved values overwrite the defaults. A null
            // element leaves those defaults in place.
            this.FromXElement(element);
        }

        #region Properties
        public BeaconReferenceConfig Config { get; private set; }
        #endregion

        public Geographic2D Geographic2D
        {
            get { return this.Config.StartingBeaconGeo2D; }
        }

        public Length Elevation
        {
            get { return this.Config.StartingBeaconElevation; }
        }

        public bool IsBoxinCalculated
        {
            get { return this.isBoxinCalculated; }
            set
            {
                this.isBoxinCalculated = value;
                this.NotifyOfPropertyChange("IsBoxinCalculated");
            }
        }

        /// <summary>
        /// Before a solve, this returns Config.StartingBeaconGeo2D even if a value was assigned.
        /// Setting the value does not set IsBoxinCalculated, so a caller must assign the result and
        /// also set the flag true for it to show.
        /// </summary>
        public Geographic2D ComputedBeaconGeo2D
        {
            get
            {
                if (this.IsBoxinCalculated)
                {
                    return this.computedBeaconGeo2D;
                }
                else
                {
                    return this.Config.StartingBeaconGeo2D;
                }
            }

            set
            {
                this.computedBeaconGeo2D = value;
                this.NotifyOfPropertyChange("ComputedBeaconGeo2D");
            }
        }

        /// <summary>
        /// Same fallback rule as ComputedBeaconGeo2D: the stored elevation is visible only once
        /// IsBoxinCalculated is true.
        /// </summary>
        public Length ComputedBeaconElevation
        {
            get
            {
                if (this.IsBoxinCalculated)
                {
                    return this.computedElevation;
                }
                else
                {
                    return this.Config.StartingBeaconElevation;
                }
            }

            set
            {
                this.computedElevation = value;
                this.NotifyOfPropertyChange("ComputedBeaconElevation");
            }
        }

        /// <summary>
        /// Unlike the position and elevation, the sigma and covariance getters have no fallback and
        /// return whatever was last assigned, e.g. Length.Invalid straight after construction.
        /// </summary>
        public Length ComputedBeaconSigmaNorth
        {
            get { return this.computedBeaconSigmaNorth; }

            set
            {
                this.computedBeaconSigmaNorth = value;
                this.NotifyOfPropertyChange("ComputedBeaconSigmaNorth");
            }
        }

        public Length ComputedBeaconSigmaEast
        {
            get { return this.computedBeaconSigmaEast; }

            set
            {
                this.computedBeaconSigmaEast = value;
                this.NotifyOfPropertyChange("ComputedBeaconSigmaEast");
            }
        }

        public Length ComputedBeaconSigmaElevation
        {
            get { return this.computedBeaconSigmaElevation; }

            set
            {
                this.computedBeaconSigmaElevation = value;
                this.NotifyOfPropertyChange("ComputedBeaconSigmaElevation");
            }
        }

        public Area ComputedBeaconCovarianceXy
        {
            get { return this.computedBeaconCovarianceXy; }

            set
            {
                this.computedBeaconCovarianceXy = value;
                this.NotifyOfPropertyChange("ComputedBeaconCovarianceXy");
            }
        }

        public Area ComputedBeaconCovarianceXz
        {
            get { return this.computedBeaconCovarianceXz; }

            set
            {
                this.computedBeaconCovarianceXz = value;
                this.NotifyOfPropertyChange("ComputedBeaconCovarianceXz");
            }
        }

        public Area ComputedBeaconCovarianceYz
        {
            get { return this.computedBeaconCovarianceYz; }

            set
            {
                this.computedBeaconCovarianceYz = value;
                this.NotifyOfPropertyChange("ComputedBeaconCovarianceYz");
            }
        }

        public ErrorEllipse ComputedBeaconErrorEllipse
        {
            get { return this.computedBeaconErrorEllipse; }

            set
            {
                this.computedBeaconErrorEllipse = value;
                this.NotifyOfPropertyChange("ComputedBeaconErrorEllipse");
            }
        }

        /// <summary>
        /// Projects the config's starting position, not ComputedBeaconGeo2D, so it does not move
        /// after a solve.
        /// </summary>
        public Projected2D Projected2D
        {
            get { return this.Geographic2D.ToProjected2D(); }
        }

        /// <summary>
        /// Recomputed on every read from Config.Id, so replacing the config through UpdateConfig
        /// can change the Id.
        /// </summary>
        public Guid Id
        {
            get
            {
                return GuidUtility.Create(BaseGuid, this.Config.Id.ToString());
            }
        }

        public string Name
        {
            get
            {
                return this.Config.Name;
            }
        }

        public string Description
        {
            get
            {
                return this.Config.Description;
            }
        }

        /// <summary>
        /// Unit variance, chi-squared result, shifts and error ellipse are kept only in memory;
        /// ToXElement does not write them.
        /// </summary>
        public double UnitVariance
        {
            get
            {
                return this.unitVariance;
            }

            set
            {
                this.unitVariance = value;
                this.NotifyOfPropertyChange("UnitVariance");
            }
        }

        public bool PassedChiSquaredTest
        {
            get
            {
                return this.passedChiSquaredTest;
            }

            set
            {
                this.passedChiSquaredTest = value;
                this.NotifyOfPropertyChange("PassedChiSquaredTest");
            }
        }

        public Length ShiftX
        {
            get
            {
                return this.shiftX;
            }

            set
            {
                this.shiftX = value;
                this.NotifyOfPropertyChange("ShiftX");
            }
        }

        public Length ShiftY
        {
            get
            {
                return this.shiftY;
            }

            set
            {
                this.shiftY = value;
                this.NotifyOfPropertyChange("ShiftY");
            }
        }

        public Length ShiftZ
        {
            get
            {
                return this.shiftZ;
            }

            set
            {
                this.shiftZ = value;
                this.NotifyOfPropertyChange("ShiftZ");
            }
        }

        /// <summary>
        /// Replaces the config without raising notifications. Geographic2D, Elevation, Id, Name,
        /// Description and the fallback computed getters change silently.
        /// </summary>
        public void UpdateConfig(BeaconReferenceConfig config)
        {
            this.Config = config;
        }

        /// <summary>
        /// Id is written as an attribute from the derived Guid. Covariance element names use
        /// upper-case XY/XZ/YZ, and FromXElement must read the same names.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name);

            element.Add(new XAttribute("Id", this.Id));
            element.Add(new XElement("Name", this.Name));
            element.Add(new XElement("Description", this.Description));
            element.Add(new XAttribute("IsBoxinCalculated", this.IsBoxinCalculated));
            // Read through the getter, so when IsBoxinCalculated is false this writes the config's
            // starting position under the computed name.
            element.Add(ComputedBeaconGeo2D.ToXElement("ComputedBeaconGeo2D"));
            element.Add(this.ComputedBeaconElevation.ToXElement("ComputedBeaconElevation"));
            element.Add(this.ComputedBeaconSigmaEast.ToXElement("ComputedBeaconSigmaEast"));
            element.Add(this.ComputedBeaconSigmaNorth.ToXElement("ComputedBeaconSigmaNorth"));
            element.Add(this.ComputedBeaconSigmaElevation.ToXElement("ComputedBeaconSigmaElevation"));
            element.Add(this.ComputedBeaconCovarianceXy.ToXElement("ComputedBeaconCovarianceXY"));
            element.Add(this.ComputedBeaconCovarianceXz.ToXElement("ComputedBeaconCovarianceXZ"));
            element.Add(this.ComputedBeaconCovarianceYz.ToXElement("ComputedBeaconCovarianceYZ"));

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element changes nothing, so the current values stay.
            if (element == null)
            {
                return;
            }

            // Reads the flag from an attribute, with false as the fallback when it is absent.
            this.IsBoxinCalculated = element.GetAttributeValue<bool>("IsBoxinCalculated", false);

            // A missing element gives Geographic2D.Invalid, not the empty Geographic2D that the
            // constructor assigns.
            this.ComputedBeaconGeo2D = element.Element("ComputedBeaconGeo2D") != null ? new Geographic2D(element.Element("ComputedBeaconGeo2D")) : Geographic2D.Invalid;
            // A missing element gives Length.Invalid, whereas the constructor starts elevation at
            // Length.Empty.
            this.ComputedBeaconElevation = element.Element("ComputedBeaconElevation") != null ? new Length(element.Element("ComputedBeaconElevation")) : Length.Invalid;
            // The sigma and covariance elements are passed straight to the Length and Area
            // constructors with no presence check, unlike the position and elevation above.
            this.ComputedBeaconSigmaEast = new Length(element.Element("ComputedBeaconSigmaEast"));
            this.ComputedBeaconSigmaNorth = new Length(element.Element("ComputedBeaconSigmaNorth"));
            this.ComputedBeaconSigmaElevation = new Length(element.Element("ComputedBeaconSigmaElevation"));
            // Element names here must match the upper-case spellings written by ToXElement.
            this.ComputedBeaconCovarianceXy = new Area(element.Element("ComputedBeaconCovarianceXY"));
            this.ComputedBeaconCovarianceXz = new Area(element.Element("ComputedBeaconCovarianceXZ"));
            this.ComputedBeaconCovarianceYz = new Area(element.Element("ComputedBeaconCovarianceYZ"));
        }
    }
}
