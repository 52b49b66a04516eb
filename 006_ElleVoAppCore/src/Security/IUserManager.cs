using System.Security.Principal;
using ElleVo.Common;

namespace ElleVo.AppCore
{
    /// <summary>
    /// Decides the access level of whoever runs the program.
    /// </summary>
    public interface IUserManager
    {
        Security.AccessLevel GetAccessLevel(IIdentity identity, string applicationName);
    }
}
