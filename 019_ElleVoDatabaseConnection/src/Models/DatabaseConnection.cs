/*
 * Holds the database service settings: SQL Server properties that start as LocalDB defaults, an
 * enabled flag and the location of the database files, and saves or restores them as XML.
 * UpdateConfigAsync replaces the server settings, raises ConfigChanged, and then probes the
 * server, so ReadyChanged listeners first see false and then the probe result.
 * ProjectConnectionProvider builds a new ConnectionProvider on each read. Earlier providers keep
 * their old file location but share the same properties object.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Sql;
using ElleVo.DatabaseConnection.Interfaces;

namespace ElleVo.DatabaseConnection.Models
{
    public class DatabaseConnection : IDatabaseConnection, IConfigChanged
    {
        private readonly SqlServerConnectionProperties connectionProperties;
        private string customFileLocation;

        public DatabaseConnection()
        {
            connectionProperties = SqlServerConnectionProperties.DefaultLocalDb;
            SetDefaultLocation();
        }

        /// <summary>
        /// Runs from the constructor, so creating an instance also creates the project Database
        /// folder on disk if it is missing.
        /// </summary>
        private void SetDefaultLocation()
        {
            UseCustomFileLocation = true;
            FilesInProjectFolder = true;
            if(Directory.Exists(ProjectFolderLocation) == false)
            {
                Directory.CreateDirectory(ProjectFolderLocation);
            }

            // Stored through the CustomFileLocation setter, which converts the path against the
            // current directory.
            CustomFileLocation = ProjectFolderLocation;
        }
        #region Methods

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(new XElement("EnableDatabaseServices", IsEnabled));
            element.Add(ConnectionProperties.ToXElement("SQLServerConnection"));
            element.Add(new XElement("CustomLocation",
                new XAttribute("FilesInProjectFolder", FilesInProjectFolder),
                new XAttribute("UseCustomLocation", UseCustomFileLocation),
                new XAttribute("Path", CustomFileLocation ?? string.Empty)
            ));

            return element;
        }

        /// <summary>
        /// A null element changes nothing. Missing CustomLocation attributes keep their current
        /// values, but the EnableDatabaseServices element is required, because the explicit bool
        /// cast throws when it is absent.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            
            // Loaded into the existing readonly properties object, so providers created earlier
            // see the new server settings too.
            ConnectionProperties.FromXElement(element.Element("SQLServerConnection"));

            IsEnabled = (bool)element.Element("EnableDatabaseServices");

            var customElement = element.Element("CustomLocation");

            if (customElement != null)
            {
                FilesInProjectFolder = (bool?)customElement.Attribute("FilesInProjectFolder") ?? FilesInProjectFolder;
                UseCustomFileLocation = (bool?)customElement.Attribute("UseCustomLocation") ?? UseCustomFileLocation;
                CustomFileLocation = (string)customElement.Attribute("Path") ?? CustomFileLocation;
            }
        }


        #endregion Methods

        #region Properties

        public SqlServerConnectionProperties ConnectionProperties
        {
            get { return connectionProperties; }
        }

        public bool IsEnabled { get; private set; }

        public bool IsConnectionReady { get; private set; }

        public IConnectionProvider ProjectConnectionProvider
        {
            get
            {
                // The folder passed is the project Database folder when FilesInProjectFolder is
                // set, and CustomFileLocation otherwise; UseCustomFileLocation still decides
                // whether connection strings include it.
                return new ConnectionProvider
                    (ConnectionProperties, 
                    UseCustomFileLocation,
                    FilesInProjectFolder ? ProjectFolderLocation : CustomFileLocation
                    );
            }
        }

        /// <summary>
        /// Recomputed on each read from the current directory and the Database subfolder of
        /// Config.SharedDataProjectFolder.
        /// </summary>
        private string ProjectFolderLocation
            => FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), Path.Combine(Config.SharedDataProjectFolder, "Database"));
        

        public bool FilesInProjectFolder { get; set; }

        public bool UseCustomFileLocation { get; set; }

        public string CustomFileLocation
        {
            get { return customFileLocation; }
            set { customFileLocation = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), value); }
        }

        #endregion properties

        #region Public methods

        public async Task InitializeAsync()
        {
            // Only records readiness; unlike UpdateConfigAsync, it raises no ReadyChanged event.
            IsConnectionReady = await TestConnectionReadyAsync(connectionProperties);
        }

        public async Task UpdateConfigAsync(bool isEnabled, string serverName, SqlServerAuthentication authentication, string userName, string password)
        {
            // Cleared and announced before the settings change, so listeners see the connection as
            // not ready while the new probe runs.
            IsConnectionReady = false;
            NotifyReadyChanged(false);

            IsEnabled = isEnabled;
            connectionProperties.ServerName = serverName;
            connectionProperties.Authentication = authentication;
            connectionProperties.UserName = userName;
            connectionProperties.Password = password;
            NotifyConfigChanged();

            IsConnectionReady = await TestConnectionReadyAsync(connectionProperties);
            NotifyReadyChanged(IsConnectionReady);
        }

        public static async Task<bool> TestConnectionReadyAsync(SqlServerConnectionProperties connectionProperties)
        {
            // Probes with null for both the database name and the file location.
            return await new SqlServerManager().IsServerOnlineAsync(connectionProperties.GetConnectionString(null, null));
        }

        #endregion Public methods

        #region Events

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<bool> ReadyChanged;

        public void NotifyReadyChanged(bool isReady)
        {
            ReadyChanged?.Invoke(this, isReady);
        }

        #endregion events
    }
}
