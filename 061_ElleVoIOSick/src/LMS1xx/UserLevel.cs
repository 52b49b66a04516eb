/*
 * Byte-backed user access levels numbered 2 to 4, none below.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum UserLevel : byte
    {
        Maintenance = 2,
        AuthorizedClient = 3,
        Service = 4
    }
}
