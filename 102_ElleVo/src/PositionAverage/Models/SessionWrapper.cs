using ElleVo.DataArchive.DataModels;

namespace ElleVo.PositionAverage.Models
{
    /// <summary>
    /// A logging session of a station and whether its data is used.
    /// </summary>
    public class SessionWrapper
    {
        public SessionWrapper(Session session, bool isUsed)
        {
            Session = session;
            IsUsed = isUsed;
        }

        public Session Session { get; }

        public bool IsUsed { get; set; }
    }
}
