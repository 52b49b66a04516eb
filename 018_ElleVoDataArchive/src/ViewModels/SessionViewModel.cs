using System;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Time;

namespace ElleVo.DataArchive.ViewModels
{
    /// <summary>
    /// The view-model for a session.
    /// </summary>
    internal class SessionViewModel : ViewModelBase
    {
        private DateTime start;
        private DateTime end;
        
        /// <summary>
        /// Constructs a new session view-model.
        /// </summary>
        /// <param name="sessionId">The session's database identifier.</param>
        /// <param name="start">The time the session starts.</param>
        /// <param name="end">The time the session ends.</param>
        public SessionViewModel(int sessionId, DateTime start, DateTime end)
        {
            SessionId = sessionId;
            // Assigning through the properties raises change notifications during construction as
            // well.
            Start = start;
            End = end;
        }

        /// <summary>
        /// The session's database ID.
        /// </summary>
        public int SessionId { get; private set; }

        /// <summary>
        /// The description of the session.
        /// </summary>
        public string SessionDescription => $"{Start.ToDateTimeUserString()} -> {End.ToDateTimeUserString()}";

        /// <summary>
        /// Gets or sets the session's start time.
        /// </summary>
        public DateTime Start
        {
            get { return start; }
            set 
            {
                // An unchanged value returns early so no redundant change notification is raised.
                if (value == start)
                {
                    return;
                }

                start = value;
                RaisePropertyChanged(nameof(Start));
            }
        }

        /// <summary>
        /// Gets or sets the session's end time.
        /// </summary>
        public DateTime End
        {
            get { return end; }
            set 
            {
                if (value == end)
                {
                    return;
                }

                end = value;
                RaisePropertyChanged(nameof(End));
            }
        }
    }
}
