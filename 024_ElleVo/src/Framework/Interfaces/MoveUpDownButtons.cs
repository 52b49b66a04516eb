using System;

namespace ElleVo.Framework
{
    /// <summary>
    /// Which of the move buttons are shown.
    /// </summary>
    [Flags]
    public enum MoveUpDownButtons
    {
        None = 0,
        MoveUp = 1,
        MoveDown = 2,

        Up = MoveUp,
        Down = MoveDown,
    }
}
