/*
 * A ControlData subtype with no members of its own, set apart only by its type.
 */
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    public class SeparatorData : ControlData
    {
    }
}
