using System;
using System.Security.Principal;
using System.Threading;
using ElleVo.Common;

namespace ElleVo.AppCore
{
    /// <summary>
    /// The principal the program runs under: the Windows identity with the access level its user
    /// manager gives it. Its roles are the access levels, and a level includes those below it.
    /// </summary>
    public class CustomPrincipal : IPrincipal
    {
        public CustomPrincipal(IIdentity identity, Security.AccessLevel accessLevel)
        {
            Identity = identity;
            AccessLevel = accessLevel;
        }

        public IIdentity Identity { get; }

        public Security.AccessLevel AccessLevel { get; }

        public bool IsInRole(string role)
        {
            return Enum.TryParse(role, true, out Security.AccessLevel level) && AccessLevel >= level;
        }

        /// <summary>
        /// Makes the principal the current thread's and sets the program's access level from it.
        /// Throws SecurityException where the caller may not set the principal.
        /// </summary>
        public static CustomPrincipal Attach(IIdentity identity, string applicationName, IUserManager userManager)
        {
            var principal = new CustomPrincipal(identity, userManager.GetAccessLevel(identity, applicationName));
            Thread.CurrentPrincipal = principal;
            Security.Level = principal.AccessLevel;
            return principal;
        }
    }
}
