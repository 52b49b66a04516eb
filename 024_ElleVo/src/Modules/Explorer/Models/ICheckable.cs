namespace ElleVo.Modules.Explorer.Models
{
    /// <summary>
    /// A tree item with a check state that spreads to its children and parent; null is the mixed
    /// state.
    /// </summary>
    public interface ICheckable
    {
        bool? IsChecked { get; set; }

        void SetIsChecked(bool? value, bool updateChildren, bool updateParent);

        void VerifyCheckState();
    }
}
