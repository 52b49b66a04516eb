/*
 * Extension methods that turn DeviceState and DeviceStatus values into display text, with spaces
 * added in multiword names such as "In Preparation".
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    static class TypeHelpers
    {
        public static string ToStringEx(this DeviceState value)
        {
            switch (value)
            {
                case DeviceState.Busy: return "Busy";
                case DeviceState.Ready: return "Ready";
                case DeviceState.Error: return "Error";
                // Any value without a case, including an arbitrary integer cast to the enum, falls
                // through to "--".
                default: return "--";
            }
        }

        public static string ToStringEx(this DeviceStatus value)
        {
            switch (value)
            {
                case DeviceStatus.Undefined: return "Undefined";
                case DeviceStatus.Initialization: return "Initialization";
                case DeviceStatus.Configuration: return "Configuration";
                case DeviceStatus.Idle: return "Idle";
                case DeviceStatus.Rotating: return "Rotating";
                case DeviceStatus.InPreparation: return "In Preparation";
                case DeviceStatus.Ready: return "Ready";
                case DeviceStatus.MeasurementActive: return "Measurement Active";
                // As with DeviceState, any status value that is not listed above is shown as "--".
                default: return "--";
            }
        }
    }
}
