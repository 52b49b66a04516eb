/*
 * Takes a user name and password and returns an AuthenticationContext.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IAuthenticationService
    {
        AuthenticationContext Authenticate(string userName, string password);
    }
}
