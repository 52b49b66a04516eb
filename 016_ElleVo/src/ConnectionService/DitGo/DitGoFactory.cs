/*
 * Builds DitGo connections for the connection service, which finds this factory through its MEF
 * export as IConnectionFactory. A connection is created either fresh from an id and a name, or
 * from a saved XML element whose Type attribute picks the class. In the second case the Config is
 * restored from that element before the connection is built. Every connection gets a logger from
 * the injected logger factory.
 */
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.ConnectionService.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

#nullable enable

namespace ElleVo.ConnectionService.DitGo
{
    [Export(typeof(IConnectionFactory))]
    public class DitGoFactory : IConnectionFactory
    {
        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// MEF calls this constructor and supplies the logger factory, which is kept so that each
        /// created connection can get its own logger.
        /// </summary>
        [ImportingConstructor]
        public DitGoFactory(ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
        }

        public IConnection CreateLocalConnection(Guid defaultId, string defaultName) => new LocalDitGo(new Config(defaultId) { Name = defaultName }, loggerFactory.CreateLogger<DitGo>());

        public IConnection? CreateConnection(XElement element)
        {
            // A missing Type attribute casts to null and falls to the default branch, so the
            // method returns null rather than throwing.
            var type = (string?)element.Attribute("Type");

            switch (type)
            {
                case LocalDitGo.SerializationTypeName:
                    {
                        var config = new Config(Config.ParseId(element));
                        config.FromXElement(element);
                        return new LocalDitGo(config, loggerFactory.CreateLogger<DitGo>());
                    }
                case "RemoteDitGo":
                    {
                        var config = new Config(Config.ParseId(element));
                        config.FromXElement(element);
                        return new RemoteDitGo(config, loggerFactory.CreateLogger<DitGo>());
                    }
                default:
                    return null;
            }
        }

        public IConnection? CreateRemoteConnection(XElement element)
        {
            var type = (string?)element.Attribute("Type");

            // Both stored type names are accepted and either one yields a RemoteDitGo, so a
            // connection saved as local can also be opened as a remote one.
            if (type != LocalDitGo.SerializationTypeName && type != "RemoteDitGo")
            {
                return null;
            }

            var config = new Config(Config.ParseId(element));
            config.FromXElement(element);
            return new RemoteDitGo(config, loggerFactory.CreateLogger<DitGo>());
        }

        public void DestroyConnection(IConnection value)
        {
            return;
        }

        public string TypeName => "Cable DitGo";

        public string TypeDescription => "Cable body distance to go";

        public string LicenseGroup => string.Empty;

        public Type LocalType => typeof(LocalDitGo);

        public Type RemoteType => typeof(RemoteDitGo);
    }
}
