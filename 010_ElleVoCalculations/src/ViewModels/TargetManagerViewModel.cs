/*
 * Lets a view add and remove target configurations held by a model, passing the model's
 * RemoteTargets list to Reset on the bindable collection after each change. The model list is
 * changed first, then the bindable collection is reset from it, and a Refresh is queued on the UI
 * dispatcher without waiting. TargetFactory supplies new configurations with fresh GUIDs. The two
 * concrete managers differ only in the factory method they hand to the generic base.
 */
using ElleVo.Calculations.Models;
using System;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using System.Linq;

namespace ElleVo.Calculations.ViewModels
{
    public static class TargetFactory
    {        
        public static TargetConfig Create()
        {
            return new TargetConfig(Guid.NewGuid());
        }

        public static RelativeStaticTargetConfig CreateRelative()
        {
            return new RelativeStaticTargetConfig(Guid.NewGuid());
        }
    }

    public class TargetManagerViewModel<T> : BindableObject where T : TargetConfig
    {
        private IHaveTargetConfigs<T> Config;
        private AddRangeObservableCollection<T> remoteTargets;

        private RelayCommand addRemoteTargetCommand;
        private RelayCommand removeRemoteTargetCommand;
        private Func<T> createNewTarget;

        /// <summary>
        /// The relative-static interface is tested first. Any other model is handed to the plain
        /// TargetConfig manager through an as conversion, which yields null when the model does not
        /// implement IHaveTargetConfigs&lt;TargetConfig&gt;.
        /// </summary>
        public static BindableObject Create(IHaveTargetConfigs<T> model)
        {
            if (model is IHaveTargetConfigs<RelativeStaticTargetConfig>)
            {
                return new RelativeStaticTargetConfigManagerViewModel(model as IHaveTargetConfigs<RelativeStaticTargetConfig>);
            }
            else
            {
                return new TargetConfigManagerViewModel(model as IHaveTargetConfigs<TargetConfig>);
            }        
        }

        /// <summary>
        /// The bindable collection must exist before UpdateFromModel, which fills it from the
        /// model's list.
        /// </summary>
        public TargetManagerViewModel(IHaveTargetConfigs<T> model, Func<T> createNewTarget)
        {
            this.createNewTarget = createNewTarget;

            Config = model;

            RemoteTargets = new AddRangeObservableCollection<T>();
            UpdateFromModel();
        }

        public AddRangeObservableCollection<T> RemoteTargets
        {
            get { return remoteTargets; }
            private set { remoteTargets = value; }
        }

        /// <summary>
        /// Each command is created on first access and cached, and both report that they can always
        /// execute.
        /// </summary>
        public ICommand AddRemoteTargetCommand => addRemoteTargetCommand ?? (addRemoteTargetCommand = new RelayCommand(param =>
        {
            AddRemoteTarget();
        },
            param => true));

        public ICommand RemoveRemoteTargetCommand => removeRemoteTargetCommand ?? (removeRemoteTargetCommand = new RelayCommand(param => DeleteRemoteTargetCommand(param), param => true));

        private void AddRemoteTarget()
        {
            var newItem = createNewTarget.Invoke();
            // The new name is derived from the last target in the model list. When the list is
            // empty, or that target's name is null or empty, the factory's default name is kept.
            var previousItem = Config.RemoteTargets.LastOrDefault();

            if (previousItem != null && !string.IsNullOrEmpty(previousItem.Name))
            {
                    newItem.Name = previousItem.Name.IncrementAlphanumeric();
            }

            Config.RemoteTargets.Add(newItem);

            RemoteTargets.Reset(Config.RemoteTargets);
            // This uses Application.Current, so add and remove depend on a current WPF Application
            // instance.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() => { Refresh(); });
        }

        private void RemoveRemoteTarget(T item)
        {
            if (item == null)
                return;

            Config.RemoteTargets.Remove(item);

            RemoteTargets.Reset(Config.RemoteTargets);
            Application.Current.Dispatcher.InvokeWithoutBlocking(() => { Refresh(); });
        }

        public void UpdateFromModel()
        {
            RemoteTargets.Reset(Config.RemoteTargets);
        }

        /// <summary>
        /// A parameter that is not a T becomes null and is ignored by RemoveRemoteTarget.
        /// </summary>
        private void DeleteRemoteTargetCommand(object param)
        {

            RemoveRemoteTarget(param as T);
        }
    }

    public class TargetConfigManagerViewModel : TargetManagerViewModel<TargetConfig>
    {
        public TargetConfigManagerViewModel(IHaveTargetConfigs<TargetConfig> model) : base(model, () => TargetFactory.Create()){ }    
    }

    public class RelativeStaticTargetConfigManagerViewModel : TargetManagerViewModel<RelativeStaticTargetConfig>
    {
        public RelativeStaticTargetConfigManagerViewModel(IHaveTargetConfigs<RelativeStaticTargetConfig> model) : base(model, () => TargetFactory.CreateRelative()) { }    
    }
}
