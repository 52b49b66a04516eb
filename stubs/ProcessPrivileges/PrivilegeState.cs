// Stand-in for ProcessPrivileges: the state of a privilege in a process token.
namespace ProcessPrivileges
{
    /// <summary>
    /// Removed means the token does not hold the privilege at all.
    /// </summary>
    public enum PrivilegeState
    {
        Disabled,
        Enabled,
        Removed
    }
}
