/*
 * Base of the per-observation conduit: Create reads the configured observation type and the
 * primary property type of that observation type, then builds the matching closed generic subclass
 * through reflection, so callers hold only this non-generic base. Id, Name, Description and
 * IsEnabled all read through Config, which the subclass replaces in UpdateConfig, while data
 * source access, config updates and publishing are left to that subclass.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    /// <summary>
    /// UserObservation acts like a conduit where changes made on one end, show up on the other end magically.
    /// </summary>
    internal abstract class UserObservation : IUniqueName
    {
        public static UserObservation Create(UserObservationConfig config)
        {
            var (obsType, primocType) = (config.ObservationType, config.ObservationType.GetPrimaryPropertyType());
            // For example, an observation type whose primary property type is double yields
            // UserObservation<thatType, double>, and its constructor converts the config's Value
            // through its Unit into that double.
            var userObsType = typeof(UserObservation<,>).MakeGenericType(obsType, primocType);
            return Activator.CreateInstance(userObsType, config) as UserObservation;
        }

        protected UserObservation(UserObservationConfig config)
        {
            Config = config;
        }

        public XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;
        public bool IsEnabled => Config.IsEnabled;

        public UserObservationConfig Config { get; protected set; }

        public abstract DataSource GetDataSource();

        public abstract void UpdateConfig(UserObservationConfig config);

        public abstract void Publish(TimeSpan systemTime);
    }
}
