/*
 * Wraps a FixedStatus model as a read-only view model made of formatted strings and sensor
 * sub-view-models. The DisplayName, Category and ExpandableObject attributes tell a property grid
 * how to label, group and expand each property. Every getter reads the wrapped model at call time,
 * so the grid shows the model as it is when the property is read. The sensor properties build a
 * new wrapper on each get instead of caching one. AgeLast combines the elapsed time since the
 * status timestamp with the timestamp itself.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Time;
using System;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ElleVo.Acoustics.ViewModels
{
    [DisplayName("Fixed Status")]
    public class FixedStatusViewModel
    {
        private FixedStatus fixedStatus;

        public FixedStatusViewModel(FixedStatus fixedStatus)
        {
            // Rejecting null here lets every getter below dereference fixedStatus without its own
            // check.
            if (fixedStatus == null)
            {
                throw new ArgumentNullException();
            }

            this.fixedStatus = fixedStatus;
        }

        public string AgeLast
        {
            get
            {
                // Age is measured against TimeController.UtcNow, so this text changes each time
                // the property is re-read even when the model has not changed.
                var age = TimeController.UtcNow - fixedStatus.UtcTimeStamp;
                return $"({age.ToAgeString()}) {fixedStatus.UtcTimeStamp.ToDateTimeUserString()}";
            }
        }
        public string UID => fixedStatus.UID;

        [DisplayName("Function Level")]
        public string FunctionLevel => fixedStatus.FunctionLevel.ToString();

        [DisplayName("Firmware Version")]
        public string FirmwareVersion => fixedStatus.FirmwareVersion;

        [DisplayName("Protocol Version")]
        public string ProtocolVersion => fixedStatus.ProtocolVersion;

        [Category("Sensors")]
        [ExpandableObject]
        public TransducerViewModel Transducer => new TransducerViewModel(fixedStatus.Transducer);

        [Category("Sensors")]
        [ExpandableObject]
        [DisplayName("Temperature Sensor")]
        public TemperatureSensorViewModel TemperatureSensor => new TemperatureSensorViewModel(fixedStatus.TemperatureSensor);

        [Category("Sensors")]
        [ExpandableObject]
        [DisplayName("Pressure Sensor")]
        public PressureSensorViewModel PressureSensor => new PressureSensorViewModel(fixedStatus.PressureSensor);

        [Category("Sensors")]
        [ExpandableObject]
        public InclinometerViewModel Inclinometer => new InclinometerViewModel(fixedStatus.Inclinometer);

        [Category("Sensors")]
        [ExpandableObject]
        [DisplayName("Sound Velocimeter")]
        public SoundVelocimeterViewModel SoundVelocimeter => new SoundVelocimeterViewModel(fixedStatus.SoundVelocimeter);

        [Category("Sensors")]
        [ExpandableObject]
        public GyroViewModel Gyro => new GyroViewModel(fixedStatus.Gyro);
    }
}
