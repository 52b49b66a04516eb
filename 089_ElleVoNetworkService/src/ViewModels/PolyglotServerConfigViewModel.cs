using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.ViewModels
{
    /// <summary>
    /// Edits a copy of the Redis and MongoDB server settings of an <see cref="IHaveServerConfig"/>.
    /// The owner sees the edits only when they are saved.
    /// </summary>
    public class PolyglotServerConfigViewModel : PropertyChangedBase
    {
        private readonly IHaveServerConfig owner;
        private PolyglotServerConfig serverConfig;

        public PolyglotServerConfigViewModel(IHaveServerConfig owner)
        {
            this.owner = owner;
            serverConfig = owner.GetServerConfig();
        }

        public bool IsRedisEnabled
        {
            get => serverConfig.RedisSettings.IsEnabled;
            set
            {
                serverConfig.RedisSettings.IsEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        public string RedisConnectionString
        {
            get => serverConfig.RedisSettings.ConnectionString;
            set
            {
                serverConfig.RedisSettings.ConnectionString = value;
                NotifyOfPropertyChange();
            }
        }

        public bool RedisPreferSlave
        {
            get => serverConfig.RedisSettings.PreferSlave;
            set
            {
                serverConfig.RedisSettings.PreferSlave = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsMongoEnabled
        {
            get => serverConfig.MongoSettings.IsEnabled;
            set
            {
                serverConfig.MongoSettings.IsEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        public string MongoConnectionString
        {
            get => serverConfig.MongoSettings.ConnectionString;
            set
            {
                serverConfig.MongoSettings.ConnectionString = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// True when the edited settings differ from the owner's current ones.
        /// </summary>
        public bool HasChanges()
        {
            return !serverConfig.Equals(owner.GetServerConfig());
        }

        /// <summary>
        /// Hands the edited settings to the owner without waiting for its reconnection.
        /// </summary>
        public void SaveChanges()
        {
            _ = SaveChangesAsync();
        }

        public Task SaveChangesAsync()
        {
            // The owner gets its own copy, so further edits here do not reach it unsaved.
            return owner.UpdateServerConfigAsync(new PolyglotServerConfig(serverConfig));
        }

        /// <summary>
        /// Drops the edits and shows the owner's current settings again.
        /// </summary>
        public void RevertChanges()
        {
            serverConfig = owner.GetServerConfig();
            Refresh();
        }
    }
}
