using System.Security.Principal;
using ElleVo.Common;

namespace ElleVo.AppCore
{
    /// <summary>
    /// The program keeps no users of its own: whoever runs it works at the administrator level.
    /// </summary>
    public class NoUserManager : IUserManager
    {
        public Security.AccessLevel GetAccessLevel(IIdentity identity, string applicationName)
        {
            return Security.AccessLevel.Administrator;
        }
    }
}
