namespace ElleVo.Framework
{
    /// <summary>
    /// A list editor behind the move up and move down buttons (see MoveUpDownButtonsViewModel).
    /// </summary>
    public interface IMoveUpDown
    {
        bool CanMoveUp();

        void MoveUp();

        bool CanMoveDown();

        void MoveDown();
    }
}
