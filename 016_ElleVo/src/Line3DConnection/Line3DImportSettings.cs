using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.Line3DConnection
{

    /// <summary>
    ///     Line3DImportSettings defines the interface to import settings supporting
    ///     plug-in architecture.
    /// </summary>
    public class Line3DImportSettings : ImportSettings
    {
        /// <summary>
        ///     Default constructor
        /// </summary>
        public Line3DImportSettings()
        {
            // Reference values start invalid and are written and read only when IsLocal is true.
            IsLocal = false;
            ReferenceGeo2D = Geographic2D.Invalid;
            ReferenceElevation = Length.Invalid;
            ReferenceRotation = Angle.Invalid;
        }

        /// <summary>
        ///     Constructor with XElement stream
        /// </summary>
        /// <param name="element">The XElement stream to Initialize the object</param>
        public Line3DImportSettings(XElement element) : this()
        {
            // Base settings are read from the top element first, and then again from the nested
            // BaseImportSettings element inside FromXElement, which overrides the first read where
            // that element is present.
            base.FromXElement(element);
            FromXElement(element);
        }


        /// <summary>
        ///     Gets or sets the horizontal crs to match the files coordinates.
        /// </summary>
        /// <value>The horizontal CRS.</value>
        public IHorizontalCrs HorizontalCrs { get; set; }

        /// <summary>
        ///     Gets or sets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        public bool IsLocal { get; set; }

        /// <summary>
        ///     Gets or sets the reference geo2D.
        /// </summary>
        /// <value>The reference geo2D.</value>
        public Geographic2D ReferenceGeo2D { get; set; }

        /// <summary>
        ///     Gets or sets the reference elevation.
        /// </summary>
        /// <value>The reference elevation.</value>
        public Length ReferenceElevation { get; set; }

        /// <summary>
        ///     Gets or sets the reference rotation.
        /// </summary>
        /// <value>The reference rotation.</value>
        public Angle ReferenceRotation { get; set; }

        /// <summary>
        ///     Serializes the receiver to an XElement stream
        /// </summary>
        /// <param name="xName">The XName</param>
        public override XElement ToXElement(XName xName)
        {
            var element = new XElement(xName,
                HorizontalCrs != null ? new XElement("HorizontalCrs", HorizontalCrs.CrsCode) : null,
                new XElement("IsLocal", IsLocal));

            if (IsLocal)
            {
                element.Add(ReferenceGeo2D.ToXElement("ReferenceGeo2D"),
                    ReferenceElevation.ToXElement("ReferenceElevation"),
                    ReferenceRotation.ToXElement("ReferenceRotation"));
            }

            // Nested under its own element so base fields cannot collide with the names written
            // above.
            element.Add(base.ToXElement("BaseImportSettings"));
            return element;
        }

        /// <summary>
        ///     Initializes the import settings from an XElement stream
        /// </summary>
        /// <param name="element">The XElement stream</param>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // The CRS is stored as its integer code only and is looked up again among the
            // projected systems on load.
            var crsCode = (int?)element.Element("HorizontalCrs");
            if (crsCode != null)
            {
                try
                {
                    // First throws when no projected system has this code; the catch then keeps
                    // the previous HorizontalCrs.
                    HorizontalCrs = (from i in Geodesy.Instance.ProjectedSystems
                                     where i.CrsCode == crsCode.Value
                                     select i).First();
                }
                catch (Exception exception)
                {
                    System.Diagnostics.Trace.WriteLine($"{Name} failed to load CRS: {exception.GetBaseException().Message}");
                }
            }
            else
                HorizontalCrs = null;

            // A missing IsLocal element is read as false, so the reference values are left as they
            // were.
            IsLocal = (bool?)element.Element("IsLocal") ?? false;
            if (IsLocal)
            {
                ReferenceGeo2D = new Geographic2D(element.Element("ReferenceGeo2D"), Geographic2D.Invalid);
                ReferenceElevation = new Length(element.Element("ReferenceElevation"), Length.Invalid);
                // Unlike the two lines above, no invalid default is passed for a missing rotation
                // element.
                ReferenceRotation = new Angle(element.Element("ReferenceRotation"));
            }

            base.FromXElement(element.Element("BaseImportSettings"));
            // Raised once after all fields are set, so listeners never see a partially loaded
            // state.
            NotifyChanged();
        }

        /// <summary>
        ///     Saves the import settings to the persistence store.
        /// </summary>
        /// <param name="fileName">The file to save the settings to.</param>
        public override void SaveToFile(string fileName)
        {
            try
            {
                // Failures are only traced, so a caller cannot tell whether the file was written.
                XDocumentHelper.SaveDocument(fileName, new XComment("Contoso Custom File Import Settings"),
                    ToXElement("ImportSettings"));
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine("Failed to save Line 3D import settings\n" + exception.Message);
            }
        }

        /// <summary>
        ///     Loads the import settings from the persistence store.
        /// </summary>
        /// <param name="fileName">The file to load the settings from.</param>
        public override void LoadFromFile(string fileName)
        {
            try
            {
                // Only the ImportSettings element is passed on; load errors are traced and the
                // current values kept.
                XDocumentHelper.LoadDocument(fileName, "ImportSettings", FromXElement);
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine("Failed to load Line 3D import settings\n" + exception.Message);
            }
        }
    }
}
