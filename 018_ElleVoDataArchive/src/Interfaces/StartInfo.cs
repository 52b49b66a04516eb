/*
 * Holds a database name and a session name as plain settable values, with no checks.
 */
namespace ElleVo.DataArchive.Interfaces
{
    public class StartInfo
    {
        public string DatabaseName { get; set; }
        public string SessionName { get; set; }
    }
}
