namespace ElleVo.Framework
{
    /// <summary>
    /// A list editor whose add button offers several kinds of item; the chosen kind is passed as a
    /// parameter (see AddRemoveButtonsParametersViewModel).
    /// </summary>
    public interface IAddRemoveParam
    {
        bool CanAdd(string parameter);

        void Add(string parameter);

        bool CanRemove();

        void Remove();
    }
}
