// Stand-in for Caliburn.Micro 3.x: IHaveDisplayName, an instance with a display name.
namespace Caliburn.Micro
{
    /// <summary>Denotes an instance which has a display name.</summary>
    public interface IHaveDisplayName
    {
        /// <summary>Gets or sets the display name.</summary>
        string DisplayName { get; set; }
    }
}
