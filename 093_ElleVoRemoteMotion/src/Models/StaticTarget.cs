/*
 * A remote target whose lever arm is fixed. The lever arm is saved to and restored from its XML
 * element and changed only through Update. Update also sets name, description and the RMS sample
 * period, then raises ConfigChanged.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.RemoteMotion.Models
{
    internal class StaticTarget : RemoteTarget
    {
        #region Object creation and management

        public StaticTarget(Guid id) : base(id)
        {
            // ignored
        }

        internal StaticTarget(XElement element) : base(element)
        {
            LeverArm = new Engineering3D(element.Element("LeverArm")) ?? Engineering3D.Zero;
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(LeverArm.ToXElement("LeverArm"));
            return element;
        }
        #endregion Object creation and management
        #region Methods
        public void Update(string name, string description, Engineering3D value, TimeSpan rmsSamplePeriod)
        {
            // A null lever arm rejects the whole update, so name, description and period stay as
            // they were.
            if (value == null)
            {
                return;
            }

            Name = name;
            Description = description;
            LeverArm = new Engineering3D(value);
            BodyLinearZVelocityRmsSamplePeriod = rmsSamplePeriod;
            NotifyConfigChanged();
        }
        #endregion Methods
    }
}
