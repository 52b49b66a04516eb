using ElleVo.Common.Units;

namespace ElleVo.Common.Catenary
{
    /// <summary>
    /// One station along a catenary: horizontal distance from touchdown, length of line to that
    /// point, its height and the line tension there with its horizontal and vertical parts.
    /// </summary>
    public class CatenaryStateItem
    {
        public Length X { get; set; }

        public Length S { get; set; }

        public Length Height { get; set; }

        public Force Tension { get; set; }

        public Force TensionHorizontal { get; set; }

        public Force TensionVertical { get; set; }
    }
}
