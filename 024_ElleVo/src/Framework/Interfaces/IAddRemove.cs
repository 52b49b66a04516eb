namespace ElleVo.Framework
{
    /// <summary>
    /// A list editor behind the add and remove buttons (see AddRemoveButtonsViewModel).
    /// </summary>
    public interface IAddRemove
    {
        bool CanAdd();

        void Add();

        bool CanRemove();

        void Remove();
    }
}
