/*
 * Mutable holder for whether access is authorized and at which level.
 */
namespace ElleVo.Common.Interfaces
{
    public class AuthenticationContext
    {
        public bool IsAuthorized { get; set; }

        public AuthorizationLevel AuthLevel { get; set; }
    }
}
