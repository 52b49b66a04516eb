using System;

namespace ElleVo.Common;

/// <summary>
/// The access level of whoever runs the program, and what it allows. The levels are ordered:
/// an administrator is also a supervisor and a user, a supervisor is also a user. Views and
/// commands ask IsUser (may edit and operate), IsSupervisor (may change the set-up) or
/// IsAdministrator (may manage workspaces and licences). The program has no user management of
/// its own, so the level stays at Administrator unless the start-up code sets another.
/// </summary>
public static class Security
{
    public enum AccessLevel
    {
        /// <summary>
        /// May look, not change.
        /// </summary>
        Viewer = 0,
        User = 1,
        Supervisor = 2,
        Administrator = 3,
    }

    public static AccessLevel Level { get; set; } = AccessLevel.Administrator;

    public static bool IsUser => Level >= AccessLevel.User;

    public static bool IsSupervisor => Level >= AccessLevel.Supervisor;

    public static bool IsAdministrator => Level >= AccessLevel.Administrator;

    /// <summary>
    /// Who makes changes, as recorded with them (for example in the configuration history):
    /// the Windows account running the program, as DOMAIN\user.
    /// </summary>
    public static string UserId
    {
        get
        {
            var domain = Environment.UserDomainName;
            return string.IsNullOrEmpty(domain) ? Environment.UserName : domain + "\\" + Environment.UserName;
        }
    }
}
