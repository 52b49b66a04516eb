/*
 * Maps between ObservationType values and observation classes through the
 * ObservationObjectTypeAttribute on each enum field. The reverse lookup scans every enum value and
 * returns the first one whose attribute names the class, or None when no value matches.
 */
using System.Reflection;

namespace ElleVo.NavViewCore.Observations
{
    public static class ObservationTypes
    {
        public static System.Type GetObservationObjectType(this ObservationType o)
        {
            ObservationObjectTypeAttribute attr = GetAttr(o);

            return attr?.ObservationType;
        }

        public static ObservationType GetObservationType(this System.Type type)
        {
            foreach (var o in System.Enum.GetValues(typeof(ObservationType)))
            {
                if (((ObservationType) o).GetObservationObjectType() == type)
                    return (ObservationType) o;
            }
            return ObservationType.None;
        }

        private static ObservationObjectTypeAttribute GetAttr(ObservationType o)
            => (ObservationObjectTypeAttribute) System.Attribute.GetCustomAttribute(ForValue(o),
                typeof(ObservationObjectTypeAttribute));

        /// <summary>
        /// Enum.GetName returns null for a number with no named field, and GetField(null) then
        /// throws ArgumentNullException.
        /// </summary>
        private static MemberInfo ForValue(ObservationType o) => typeof(ObservationType).GetField(System.Enum.GetName(typeof(ObservationType), o));
    }
}
