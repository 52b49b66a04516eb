// Stand-in for ProcessPrivileges: the privileges that callers query (SeSystemtimePrivilege).
namespace ProcessPrivileges
{
    /// <summary>
    /// A Windows privilege, named as in the process token.
    /// </summary>
    public enum Privilege
    {
        SystemTime
    }
}
