/*
 * An internal class with an empty public constructor and no members.
 */
namespace ElleVo.Maps3D.Lib3D.Controls
{
    internal class ArrowControl
    {
        public ArrowControl()
        {
        }
    }
}
