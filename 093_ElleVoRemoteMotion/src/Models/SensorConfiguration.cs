/*
 * Holds the sensor's position and a matching translation matrix that Transform applies to points.
 * Every path that sets SensorPosition rebuilds the matrix, so Transform reflects the current
 * position. The position can be saved to and restored from XML.
 */
using System;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;

namespace ElleVo.RemoteMotion.Models
{
    internal class SensorConfiguration
    {
        private Matrix3D transform;

        #region Object creation and management

        public SensorConfiguration()
        {
            SensorPosition = new Engineering3D();
            UpdateTransform();
        }

        public SensorConfiguration(Engineering3D sensorPosition)
        {
            SensorPosition = new Engineering3D(sensorPosition);
            UpdateTransform();
        }

        public XElement ToXElement(XName name) => new XElement(name, SensorPosition.ToXElement("SensorPosition"));

        /// <summary>
        /// A null element leaves the current position and matrix unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            SensorPosition = new Engineering3D(element.Element("SensorPosition"));
            UpdateTransform();
        }
        #endregion Object creation and management

        #region Data members
        public Engineering3D SensorPosition { get; private set; }
        #endregion Data members

        #region Methods
        private void UpdateTransform()
        {
            transform = Matrix3D.Identity;
            // Translation only, no rotation: a position of (1, 2, 0) m maps the point (0, 0, 5) to
            // (1, 2, 5).
            transform.Translate(new Vector3D(SensorPosition.X.Metres,
                                             SensorPosition.Y.Metres,
                                             SensorPosition.Z.Metres));
        }

        public Point3D Transform(Point3D sensorToTarget) => transform.Transform(sensorToTarget);
        #endregion Methods
    }
}
