/*
 * Holds the choices for opening a project. A base directory and a project name raise
 * ProjectChanged when either actually changes, while the plain station options raise nothing.
 */
using System;

namespace ElleVo.Framework.Services
{
    public class OpenProjectData
    {
        string baseDirectory;
        string project;

        public OpenProjectData(string baseDirectory)
        {
            // No handler can be attached during construction, so nothing is raised here. Project
            // starts as an empty string rather than null.
            this.BaseDirectory = baseDirectory;
            this.project = string.Empty;
        }

        public event EventHandler<EventArgs> ProjectChanged;

        public string BaseDirectory
        {
            get { return this.baseDirectory; }
            set
            {
                // The != comparison is ordinal and case-sensitive, so assigning an equal value
                // raises no event, while changing "a" to "A" does.
                if (value != this.baseDirectory)
                {
                    this.baseDirectory = value;
                    this.NotifyProjectChanged();
                }
            }
        }
        public string Project
        {
            get { return this.project; }
            set
            {
                if (value != this.project)
                {
                    this.project = value;
                    this.NotifyProjectChanged();
                }
            }
        }
        public string ExistingStation { get; set; }
        public bool IsNewStation { get; set; }
        public string NewStation { get; set; }
        public bool IsActiveStation { get; set; }
        public bool IsOverrideExistingStationIsActiveStation { get; set; }

        protected void NotifyProjectChanged()
        {
            // The local copy keeps the handler from becoming null between the check and the call.
            var handler = this.ProjectChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

    }
}
